/*
 * Declares a workflow activity that gathers five string inputs (Computer, Path, Domain, Server,
 * Comment) and an integer Result into one ordered ScriptArgument list, then hands that list to the
 * inherited ExecuteDebug. Each string input is spread over four properties: the bound InArgument
 * value, a designer display string, an optional linked object and an item property name.
 * CacheMetadata checks four of the display strings while the workflow is being prepared. Execute
 * runs for each activity instance and rebuilds the list from that run's context.
 */
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class BackupGPO : ScriptActivity
    {
        public BackupGPO()
        {
            this.DisplayName = "Backup GroupPolicy";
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

        public InArgument<string> Comment { get; set; }

        public string Comment_DisplayArg { get; set; }

        public InArgument<object> Comment_Item { get; set; }

        public string Comment_ItemProp { get; set; }

        /// <summary>
        /// The workflow runtime calls this while building the activity tree, before any Execute.
        /// base.CacheMetadata runs first so the inherited registration is in place before the
        /// display strings are checked. Comment is the one string input not passed to
        /// ValidateRequiredString.
        /// </summary>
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

            // The inherited m_dicRunParameters is emptied at the start of every run, so nothing
            // from an earlier Execute on the same activity object is left in it.
            m_dicRunParameters.Clear();
            // Each input adds its ScriptArgument and then its linked object under the same name.
            // The order is Computer, Path, Domain, Server, Comment, with Result last.
            // Direction.ToString() on an InArgument yields "In".
            scriptArgument.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Path", Path_ItemProp, typeof(string), Path.Get(context), Path.Direction.ToString(), true));
            AddLinkedOjbect("Path", Path_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), Domain.Get(context), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Server", Server_ItemProp, typeof(string), Server.Get(context), Server.Direction.ToString(), true));
            AddLinkedOjbect("Server", Server_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Comment", Comment_ItemProp, typeof(string), Comment.Get(context), Comment.Direction.ToString(), true));
            AddLinkedOjbect("Comment", Comment_Item.Get(context));
            // Result uses a different overload that takes the context and this.Result, typed as
            // int, instead of a value read from an argument.
            scriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            ExecuteDebug(scriptArgument);
        }
    }
}
