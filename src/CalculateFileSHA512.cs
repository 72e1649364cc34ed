/*
 * Defines a workflow activity that takes a file name and exposes a string Hash output next to the
 * inherited int Result. At design time it requires the file field. At run time it turns the input,
 * its linked object and both outputs into ScriptArgument entries for ExecuteDebug.
 */
using System.Activities;
using ValnoLix;

namespace PolicyExecutor
{
    public sealed class CalculateFileSHA512 : ScriptActivity
    {
        public CalculateFileSHA512()
        {
            DisplayName = Activity_ResourceText.CalculateFileSHA512_DisplayName; //needed for proper customization in workflow designer
        }

        #region Arguments & Variables Definition SECTION

        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        public InArgument<string> FileName { get; set; }
        public string FileName_DisplayArg { get; set; }
        public InArgument<object> FileName_Item { get; set; }
        public string FileName_ItemProp { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument

        public OutArgument<string> Hash { get; set; }

        #endregion //Arguments & Variables Definition SECTION

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            #region Add Check For Required Args
            // Only FileName is validated, and the check reads the FileName_DisplayArg string
            // rather than the InArgument.
            ValidateRequiredString(metadata, Activity_ResourceText.CalculateFileSHA512_IP_File_Label, FileName_DisplayArg);
            #endregion

        }

        protected override void Execute(NativeActivityContext context)
        {
            var listScriptArguments = new System.Collections.Generic.List<ScriptArgument>();
            // Reset per run so linked objects from a previous execution of this instance are not
            // kept.
            m_dicRunParameters.Clear();

            listScriptArguments.Add(new ScriptArgument("FileName", this.FileName_ItemProp, typeof(string), this.FileName.Get(context), this.FileName.Direction.ToString(), true));
            // Registered under the same name string as the ScriptArgument above; keep the two
            // identical when renaming.
            AddLinkedOjbect("FileName", this.FileName_Item.Get(context));
            listScriptArguments.Add(new ScriptArgument("Hash", typeof(string), context, this.Hash, false));
            listScriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(listScriptArguments);
        }
    }
}
