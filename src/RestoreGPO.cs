/*
 * Declares an activity that packs four linked string inputs (Computer, Path, Domain, Server), a
 * boolean All and an integer Result into an ordered ScriptArgument list for the inherited
 * ExecuteDebug. Each string input has a value, display string, linked object and item property
 * name, while All is a bare InArgument<bool>. CacheMetadata checks all four display strings when
 * the workflow is prepared. Execute rebuilds the list from the current context on every run.
 */
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class RestoreGPO : ScriptActivity
    {
        public RestoreGPO()
        {
            this.DisplayName = "Restore GroupPolicy";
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

        /// <summary>
        /// All has no display, linked-object or item-property companion and is not checked in
        /// CacheMetadata.
        /// </summary>
        public InArgument<bool> All { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
            ValidateRequiredString(metadata, "Path", Path_DisplayArg);
            ValidateRequiredString(metadata, "Domain", Domain_DisplayArg);
            ValidateRequiredString(metadata, "Server", Server_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var scriptArgument = new List<ScriptArgument>();
            // Emptied first so parameters from an earlier Execute on this activity object are gone
            // before this run's are gathered.
            m_dicRunParameters.Clear();
            scriptArgument.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Path", Path_ItemProp, typeof(string), Path.Get(context), Path.Direction.ToString(), true));
            AddLinkedOjbect("Path", Path_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), Domain.Get(context), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Server", Server_ItemProp, typeof(string), Server.Get(context), Server.Direction.ToString(), true));
            AddLinkedOjbect("Server", Server_Item.Get(context));
            // All is read from the context and added without an item property name or linked
            // object, with true as its last flag. It comes after Server and before Result.
            scriptArgument.Add(new ScriptArgument("All", typeof(string), All.Get(context), All.Direction.ToString(), true));
            scriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            ExecuteDebug(scriptArgument);
        }
    }

}
