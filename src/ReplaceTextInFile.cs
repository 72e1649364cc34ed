/*
 * Defines a workflow activity taking a file, a search text, a replacement text and a
 * regular-expression switch, with a string Found output and the inherited int Result.
 * CacheMetadata requires the file, search and replacement fields. Execute packages each text input
 * with its linked object, then the switch, then the two outputs, and passes the list to
 * ExecuteDebug.
 */
using System.Activities;
using ValnoLix;

namespace PolicyExecutor
{
    public sealed class ReplaceTextInFile : ScriptActivity
    {
        public ReplaceTextInFile()
        {
            DisplayName = Activity_ResourceText.ReplaceTextInFile_DisplayName; //needed for proper customization in workflow designer

            // Implicitly becomes a literal InArgument<bool> of false, so plain-text matching is
            // the default until the workflow changes it.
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
        public InArgument<string> ReplaceWith { get; set; }
        public string ReplaceWith_DisplayArg { get; set; }
        public InArgument<object> ReplaceWith_Item { get; set; }
        public string ReplaceWith_ItemProp { get; set; }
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
            ValidateRequiredString(metadata, Activity_ResourceText.ReplaceTextInFile_IP_File_Label, File_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ReplaceTextInFile_IP_SearchFor_Label, SearchFor_DisplayArg);
            // ReplaceWith is required alongside File and SearchFor; UseRegularExpression is left
            // out because the constructor gives it a default.
            ValidateRequiredString(metadata, Activity_ResourceText.ReplaceTextInFile_IP_ReplaceWith_Label, ReplaceWith_DisplayArg);

            #endregion

        }

        protected override void Execute(NativeActivityContext context)
        {
            var listScriptArguments = new System.Collections.Generic.List<ScriptArgument>();
            // Clearing at the start of each run keeps linked objects from a previous execution of
            // this instance out of the inherited dictionary.
            m_dicRunParameters.Clear();

            listScriptArguments.Add(new ScriptArgument("File", this.File_ItemProp, typeof(string), this.File.Get(context), this.File.Direction.ToString(), true));
            AddLinkedOjbect("File", this.File_Item.Get(context));
            listScriptArguments.Add(new ScriptArgument("SearchFor", this.SearchFor_ItemProp, typeof(string), this.SearchFor.Get(context), this.SearchFor.Direction.ToString(), true));
            AddLinkedOjbect("SearchFor", this.SearchFor_Item.Get(context));
            // Follows the same shape as File and SearchFor (name, item property, type, current
            // value, direction text and true), and is followed by AddLinkedOjbect under the same
            // name.
            listScriptArguments.Add(new ScriptArgument("ReplaceWith", this.ReplaceWith_ItemProp, typeof(string), this.ReplaceWith.Get(context), this.ReplaceWith.Direction.ToString(), true));
            AddLinkedOjbect("ReplaceWith", this.ReplaceWith_Item.Get(context));
            // No _Item or _ItemProp exists for the switch, so it uses the overload without an item
            // property and registers no linked object.
            listScriptArguments.Add(new ScriptArgument("UseRegularExpression", typeof(bool), this.UseRegularExpression.Get(context), this.UseRegularExpression.Direction.ToString(), true));
            // Outputs pass the context and the OutArgument rather than a value, and end with false
            // instead of true.
            listScriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            listScriptArguments.Add(new ScriptArgument("Found", typeof(string), context, this.Found, false));

            ExecuteDebug(listScriptArguments);
        }
    }
}
