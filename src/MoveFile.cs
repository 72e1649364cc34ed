/*
 * Workflow activity that gathers a file name, a destination and an overwrite flag into a script
 * argument list. It records each argument's linked source object through AddLinkedOjbect, adds the
 * Result output and runs the list with ExecuteDebug. File name and destination must have display
 * text at validation time. The flag has a constructor default and is sent as optional.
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
    public sealed class MoveFile : ScriptActivity
    {
        public MoveFile() 
        {
            DisplayName = Activity_ResourceText.MoveFile_DisplayName;
            // InArgument<bool> converts implicitly from a bool into a literal argument, so
            // Overwrite is false unless the workflow sets something else.
            Overwrite = false;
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
        public InArgument<string> Destination { get; set; }
        [RequiredArgument]
        public string Destination_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> Destination_Item { get; set; }
        [RequiredArgument]
        public string Destination_ItemProp { get; set; }

        [ArgumentOrigin]
        public InArgument<bool> Overwrite { get; set; }
        [RequiredArgument]
        public string Overwrite_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> Overwriten_Item { get; set; }
        [RequiredArgument]
        public string Overwrite_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only file name and destination are validated here. Overwrite already has a default
            // from the constructor.
            this.ValidateRequiredString(metadata, Activity_ResourceText.MoveFile_IP_FileName_Label, FileName_DisplayArg);
            this.ValidateRequiredString(metadata, Activity_ResourceText.MoveFile_IP_Destination_Label, Destination_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> al = new List<ScriptArgument>();
            // m_dicRunParameters is cleared at the start of each Execute, so nothing from a
            // previous execution of this instance stays in it.
            m_dicRunParameters.Clear();
            al.Add(new ScriptArgument() { Name = "FileName", LinkedPropertyName = FileName_ItemProp, type = typeof(string), Value = FileName.Get(context), Direction = FileName.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("FileName", FileName_Item.Get(context));

            al.Add(new ScriptArgument() { Name = "Destination", LinkedPropertyName = Destination_ItemProp, type = typeof(string), Value = Destination.Get(context), Direction = Destination.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("Destination", Destination_Item.Get(context));

            // Overwrite is the only argument here with IsRequired false, matching its constructor
            // default. Its linked object is read from Overwriten_Item and registered under
            // "Overwrite".
            al.Add(new ScriptArgument() { Name = "Overwrite", LinkedPropertyName = Overwrite_ItemProp, type = typeof(bool), Value = Overwrite.Get(context), Direction = Overwrite.Direction.ToString(), IsRequired = false });
            AddLinkedOjbect("Overwrite", Overwriten_Item.Get(context));

            // Result is passed with the context and the OutArgument itself, so no value is read
            // from it at this point.
            al.Add(new ScriptArgument() { Name = "Result", type = typeof(int), context = context, Arg = Result, Direction = Result.Direction.ToString() });
            ExecuteDebug(al);
        }
    }
}
