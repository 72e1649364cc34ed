/*
 * Workflow activity that puts a folder and a new location, both required and each with its linked
 * source object, into a script argument list and runs it through ExecuteDebug with a Result
 * output. CacheMetadata checks that both display arguments hold text, so an empty one fails
 * validation before execution.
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
    public sealed class MoveFolder : ScriptActivity
    {
        public MoveFolder() 
        {
            DisplayName = Activity_ResourceText.MoveFolder_DisplayName;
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
        public InArgument<string> NewLocation { get; set; }
        [RequiredArgument]
        public string NewLocation_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> NewLocationn_Item { get; set; }
        [RequiredArgument]
        public string NewLocation_ItemProp { get; set; }


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Each call pairs the label to report with the display text to check, once for the
            // folder and once for the new location.
            this.ValidateRequiredString(metadata, Activity_ResourceText.MoveFolder_IP_Folder_Label, Folder_DisplayArg);
            this.ValidateRequiredString(metadata, Activity_ResourceText.MoveFolder_IP_NewLocation_Label, NewLocation_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> al = new List<ScriptArgument>();
            // Emptying m_dicRunParameters first keeps entries from an earlier execution of this
            // instance out of this one.
            m_dicRunParameters.Clear();
            al.Add(new ScriptArgument() { Name = "Folder", LinkedPropertyName = Folder_ItemProp, type = typeof(string), Value = Folder.Get(context), Direction = Folder.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("Folder", Folder_Item.Get(context));

            al.Add(new ScriptArgument() { Name = "NewLocation", LinkedPropertyName = NewLocation_ItemProp, type = typeof(string), Value = NewLocation.Get(context), Direction = NewLocation.Direction.ToString(), IsRequired = true });
            // The linked object registered as "NewLocation" is read from the NewLocationn_Item
            // property.
            AddLinkedOjbect("NewLocation", NewLocationn_Item.Get(context));

            // Result is handed over as the OutArgument plus the context, not as a value, so
            // nothing is read from it here.
            al.Add(new ScriptArgument() { Name = "Result", type = typeof(int), context = context, Arg = Result, Direction = Result.Direction.ToString() });
            ExecuteDebug(al);
        }
    }
}
