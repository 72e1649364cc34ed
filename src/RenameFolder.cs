/*
 * Workflow activity that sends a folder and a new name, each required and each linked to a source
 * object by property name, to ExecuteDebug as script arguments with a Result output. CacheMetadata
 * requires display text for both, so a missing one fails validation before Execute.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Validation;
using System.Activities.XamlIntegration;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class RenameFolder : ScriptActivity
    {
        public RenameFolder() 
        {
            DisplayName = Activity_ResourceText.RenameFolder_DisplayName;
        }

        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<string> Folder { get; set; }
        [RequiredArgument]
        public string Folder_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> Folder_Item { get; set; }
        [RequiredArgument]
        public string Folder_ItemProp { get; set; }

        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<string> NewName { get; set; }
        [RequiredArgument]
        public string NewName_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> NewName_Item { get; set; }
        [RequiredArgument]
        public string NewName_ItemProp { get; set; }


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Folder and new name are validated separately, each under its own label.
            this.ValidateRequiredString(metadata, Activity_ResourceText.RenameFolder_IP_Folder_Label, Folder_DisplayArg);
            this.ValidateRequiredString(metadata, Activity_ResourceText.RenameFolder_IP_NewName_Label, NewName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> al = new List<ScriptArgument>();
            // Starting from an empty m_dicRunParameters keeps leftovers from an earlier execution
            // of this instance out of this run.
            m_dicRunParameters.Clear();
            al.Add(new ScriptArgument() { Name = "Folder", LinkedPropertyName = Folder_ItemProp, type = typeof(string), Value = Folder.Get(context), Direction = Folder.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("Folder", Folder_Item.Get(context));

            al.Add(new ScriptArgument() { Name = "NewName", LinkedPropertyName = NewName_ItemProp, type = typeof(string), Value = NewName.Get(context), Direction = NewName.Direction.ToString(), IsRequired = true });
            // The new name's source object comes from NewName_Item and is registered under
            // "NewName", matching the argument's Name.
            AddLinkedOjbect("NewName", NewName_Item.Get(context));

            // Result is added with the context and the argument itself, not a value, so nothing is
            // read from it here.
            al.Add(new ScriptArgument() { Name = "Result", type = typeof(int), context = context, Arg = Result, Direction = Result.Direction.ToString() });
            ExecuteDebug(al);
        }
    }
}
