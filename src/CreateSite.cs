/*
 * Workflow activity that passes a site name, a path and two boolean switches to a script through
 * its ScriptActivity base. Only Site is required at validation time; Path, Servers and NTDS are
 * not checked here. Execute registers the integer Result output first, then adds the inputs, and
 * calls ExecuteDebug with the list.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using GVCommon;
using System.Security.Principal;


namespace PolicyExecutor
{
    public sealed class CreateSite : ScriptActivity
    {
        public InArgument<string> Site { get; set; }
        public string Site_DisplayArg { get; set; }
        public InArgument<object> Site_Item { get; set; }
        public string Site_ItemProp { get; set; }

        public InArgument<string> Path { get; set; }
        public string Path_DisplayArg { get; set; }
        public InArgument<object> Path_Item { get; set; }
        public string Path_ItemProp { get; set; }
        /// <summary>
        /// Servers and NTDS are plain InArgument&lt;bool&gt; values with no _DisplayArg, _Item or
        /// _ItemProp companions, so no linked item is registered for them.
        /// </summary>
        public InArgument<bool> Servers { get; set; }
        public InArgument<bool> NTDS { get; set; }
        public OutArgument<string> _Result { get; set; } 

        public CreateSite()
        {
            // The display name here is a literal string rather than a resource string.
            this.DisplayName = "Create Site";
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The label given to ValidateRequiredString is the literal "Site", the same string
            // used as the script argument name.
            ValidateRequiredString(metadata, "Site", Site_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // Result is added before the inputs here, while the other activities in this set add
            // it last; ExecuteDebug receives the list in this order.
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            arguments.Add(new ScriptArgument("Site", Site_ItemProp, typeof(string), Site.Get(context), Site.Direction.ToString(), true));
            AddLinkedOjbect("Site", Site_Item.Get(context));

            arguments.Add(new ScriptArgument("Path", Path_ItemProp, typeof(string), Path.Get(context), Path.Direction.ToString(), true));
            AddLinkedOjbect("Path", Path_Item.Get(context));

            arguments.Add(new ScriptArgument("Servers", typeof(string), Servers.Get(context), Servers.Direction.ToString(), true));
            arguments.Add(new ScriptArgument("NTDS", typeof(string), NTDS.Get(context), NTDS.Direction.ToString(), true));

            ExecuteDebug(arguments);
        }
    }
}
