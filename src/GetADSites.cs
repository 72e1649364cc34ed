/*
 * Workflow activity that sends one computer identifier to a script through its ScriptActivity base
 * and binds a collection output named VolumeList plus the integer Result. Computer is required at
 * validation under the literal label "Computer".
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;

using GVCommon;
using System.Security.Principal;


namespace PolicyExecutor
{
    public sealed class GetADSites : ScriptActivity
    {
        public GetADSites()
        {
            this.DisplayName = "Get AD Sites";
        }
        
        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }
        public OutArgument<IEnumerable<object>> VolumeList { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();


            arguments.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            // The linked item is registered under "Computer", matching the script argument name.
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            // VolumeList is registered under the same string as its property, so that string is
            // the name the run sees for this output.
            arguments.Add(new ScriptArgument("VolumeList", typeof(IEnumerable<object>), context, VolumeList, false));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(arguments);
        }
    }
}
