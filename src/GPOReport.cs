/*
 * Declares an activity that collects five linked string inputs (Computer, Path, Domain, Server,
 * GPOName), a plain Type string and an integer Result, in that order, into a ScriptArgument list
 * for the inherited ExecuteDebug. Each linked input has a value, display string, linked object and
 * item property name, while Type carries only its value. Preparation-time checks cover the
 * Computer, Path and Domain display strings. Type is enforced separately through its attribute.
 */
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class GPOReport : ScriptActivity
    {
        public GPOReport()
        {
            this.DisplayName = "GPO Report";
        }

        public InArgument<string> Computer { get; set; }

        public string Computer_DisplayArg { get; set; }

        public InArgument<object> Computer_Item { get; set; }

        public string Computer_ItemProp { get; set; }

        public InArgument<string> Path { get; set; }

        public string Path_DisplayArg { get; set; }

        public InArgument<object> Path_Item { get; set; }

        public string Path_ItemProp { get; set; }

        public InArgument<string> Domain { get; set; }

        public string Domain_DisplayArg { get; set; }

        public InArgument<object> Domain_Item { get; set; }

        public string Domain_ItemProp { get; set; }

        public InArgument<string> Server { get; set; }

        public string Server_DisplayArg { get; set; }

        public InArgument<object> Server_Item { get; set; }

        public string Server_ItemProp { get; set; }

        public InArgument<string> GPOName { get; set; }

        public string GPOName_DisplayArg { get; set; }

        public InArgument<object> GPOName_Item { get; set; }

        public string GPOName_ItemProp { get; set; }

        /// <summary>
        /// [RequiredArgument] makes the workflow runtime report a validation error when Type has no
        /// binding, even though CacheMetadata never passes Type to ValidateRequiredString.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Type { get; set; }

        /// <summary>
        /// Only Computer, Path and Domain display strings are checked here; Server and GPOName are
        /// left out of ValidateRequiredString.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
            ValidateRequiredString(metadata, "Path", Path_DisplayArg);
            ValidateRequiredString(metadata, "Domain", Domain_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var scriptArgument = new List<ScriptArgument>();
            // Clearing the inherited dictionary first means each run starts without parameters
            // left from a previous Execute on this activity object.
            m_dicRunParameters.Clear();
            scriptArgument.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Path", Path_ItemProp, typeof(string), Path.Get(context), Path.Direction.ToString(), true));
            AddLinkedOjbect("Path", Path_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), Domain.Get(context), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Server", Server_ItemProp, typeof(string), Server.Get(context), Server.Direction.ToString(), true));
            AddLinkedOjbect("Server", Server_Item.Get(context));
            // GPOName is added just before Type, which gives the final order Computer, Path,
            // Domain, Server, GPOName, Type, Result.
            scriptArgument.Add(new ScriptArgument("GPOName", GPOName_ItemProp, typeof(string), GPOName.Get(context), GPOName.Direction.ToString(), true));
            AddLinkedOjbect("GPOName", GPOName_Item.Get(context));
            // Type uses the overload without an item property name and gets no AddLinkedOjbect
            // call. It passes false as its last flag, where the linked inputs pass true.
            scriptArgument.Add(new ScriptArgument("Type", typeof(string), Type.Get(context), Type.Direction.ToString(), false));
            scriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            ExecuteDebug(scriptArgument);
        }

    }
}
