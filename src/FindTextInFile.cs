/*
 * Defines a workflow activity with a file input, a search-text input and a regular-expression
 * switch, returning a string Found output alongside the inherited Result. CacheMetadata requires
 * the file and search fields. Execute turns the inputs, their linked objects and the two outputs
 * into ScriptArgument entries and passes them to ExecuteDebug.
 */
using System.Activities;
using ValnoLix;

namespace PolicyExecutor
{
    public sealed class FindTextInFile : ScriptActivity
    {
        public FindTextInFile()
        {
            DisplayName = Activity_ResourceText.FindTextInFile_DisplayName; //needed for proper customization in workflow designer

            // The bool becomes a literal InArgument through the implicit conversion, so the switch
            // is false unless the workflow sets it.
            UseRegularExpression = false;
        }


        #region Arguments & Variables Definition SECTION

        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        public InArgument<string> File { get; set; }
        public string File_DisplayArg { get; set; }
        public InArgument<object> File_Item { get; set; }
        public string File_ItemProp { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        public InArgument<string> SearchFor { get; set; }
        public string SearchFor_DisplayArg { get; set; }
        public InArgument<object> SearchFor_Item { get; set; }
        public string SearchFor_ItemProp { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument

        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        public InArgument<bool> UseRegularExpression { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        public OutArgument<string> Found { get; set; }
        
        #endregion //Arguments & Variables Definition SECTION

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            #region Add Check For Required Args
            ValidateRequiredString(metadata, Activity_ResourceText.FindTextInFile_IP_File_Label, File_DisplayArg);
            // UseRegularExpression is not checked here, since the constructor already gives it a
            // value.
            ValidateRequiredString(metadata, Activity_ResourceText.FindTextInFile_IP_SearchFor_Label, SearchFor_DisplayArg);

            #endregion

        }

        protected override void Execute(NativeActivityContext context)
        {
            var listScriptArguments = new System.Collections.Generic.List<ScriptArgument>();
            m_dicRunParameters.Clear();

            listScriptArguments.Add(new ScriptArgument("File", this.File_ItemProp, typeof(string), this.File.Get(context), this.File.Direction.ToString(), true));
            // Each linked object is registered under the same name string as its ScriptArgument;
            // keep the two identical when renaming.
            AddLinkedOjbect("File", this.File_Item.Get(context));
            listScriptArguments.Add(new ScriptArgument("SearchFor", this.SearchFor_ItemProp, typeof(string), this.SearchFor.Get(context), this.SearchFor.Direction.ToString(), true));
            AddLinkedOjbect("SearchFor", this.SearchFor_Item.Get(context));
            // The switch has no _Item or _ItemProp, so this ScriptArgument overload takes no item
            // property and no AddLinkedOjbect call follows.
            listScriptArguments.Add(new ScriptArgument("UseRegularExpression", typeof(bool), this.UseRegularExpression.Get(context), this.UseRegularExpression.Direction.ToString(), true));
            // Result is not declared in this class; it comes from the ScriptActivity base and is
            // passed as int.
            listScriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            listScriptArguments.Add(new ScriptArgument("Found", typeof(string), context, this.Found, false));

            ExecuteDebug(listScriptArguments);
        }
    }
}
