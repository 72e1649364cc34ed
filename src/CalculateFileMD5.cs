/*
 * Defines a workflow activity with one file-name input and a string Hash output. CacheMetadata
 * requires the file field to be filled in. Execute packs the input, its linked object and the Hash
 * and Result outputs into ScriptArgument entries and hands the list to ExecuteDebug, inherited
 * from ScriptActivity.
 */
using System.Activities;
using ValnoLix;

namespace PolicyExecutor
{
    public sealed class CalculateFileMD5 : ScriptActivity
    {
        public CalculateFileMD5()
        {
            DisplayName = Activity_ResourceText.CalculateFileMD5_DisplayName; //needed for proper customization in workflow designer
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
            // The requirement is checked against FileName_DisplayArg, the plain string property,
            // not against the FileName InArgument itself.
            ValidateRequiredString(metadata, Activity_ResourceText.CalculateFileMD5_IP_File_Label, FileName_DisplayArg);
            #endregion

        }

        protected override void Execute(NativeActivityContext context)
        {
            var listScriptArguments = new System.Collections.Generic.List<ScriptArgument>();
            // Cleared first on every run so entries from an earlier execution of this same
            // instance do not remain in the inherited dictionary.
            m_dicRunParameters.Clear();

            listScriptArguments.Add(new ScriptArgument("FileName", this.FileName_ItemProp, typeof(string), this.FileName.Get(context), this.FileName.Direction.ToString(), true));
            AddLinkedOjbect("FileName", this.FileName_Item.Get(context));
            // Output arguments pass the context and the OutArgument itself with a final false
            // flag, instead of a current value and true.
            listScriptArguments.Add(new ScriptArgument("Hash", typeof(string), context, this.Hash, false));
            listScriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(listScriptArguments);
        }
    }
}
