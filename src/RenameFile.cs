/*
 * Workflow activity that places a file name and a new name, both required and each with its linked
 * source object and item property name, into a script argument list and runs it via ExecuteDebug
 * with a Result output. CacheMetadata rejects the activity when either display argument is
 * missing.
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
    public sealed class RenameFile : ScriptActivity
    {
        public RenameFile() 
        {
            DisplayName = Activity_ResourceText.RenameFile_DisplayName;
        }

        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<string> FileName { get; set; }
        [RequiredArgument]
        public string FileName_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> FileName_Item { get; set; }
        [RequiredArgument]
        public string FileName_ItemProp { get; set; }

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
            // Both display arguments are checked, each reported under its own label, so either one
            // left empty stops validation.
            this.ValidateRequiredString(metadata, Activity_ResourceText.RenameFile_IP_FileName_Label, FileName_DisplayArg);
            this.ValidateRequiredString(metadata, Activity_ResourceText.RenameFile_IP_NewName_Label, NewName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> al = new List<ScriptArgument>();
            // m_dicRunParameters is cleared first so each execution starts without entries left
            // from an earlier one.
            m_dicRunParameters.Clear();
            al.Add(new ScriptArgument() { Name = "FileName", LinkedPropertyName = FileName_ItemProp, type = typeof(string), Value = FileName.Get(context), Direction = FileName.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("FileName", FileName_Item.Get(context));

            al.Add(new ScriptArgument() { Name = "NewName", LinkedPropertyName = NewName_ItemProp, type = typeof(string), Value = NewName.Get(context), Direction = NewName.Direction.ToString(), IsRequired = true });
            // Each value is paired with its item property name as LinkedPropertyName, and its
            // source object is registered under the same argument name.
            AddLinkedOjbect("NewName", NewName_Item.Get(context));

            // Result carries the context and the OutArgument instead of a value, so it isn't read
            // before the script runs.
            al.Add(new ScriptArgument() { Name = "Result", type = typeof(int), context = context, Arg = Result, Direction = Result.Direction.ToString() });
            ExecuteDebug(al);
        }
    }
}
