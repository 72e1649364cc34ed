/*
 * Workflow activity that packages a process name, a PID string and a Force flag, plus an int
 * Result output, into script arguments for ExecuteDebug. CacheMetadata adds no checks of its own,
 * so none of the three inputs is required at design time.
 */
namespace PolicyExecutor
{
    using System.Activities;
    using System.Security;
    using System.Collections.Generic;
    using GVCommon;
    using CloudSAAS.Shared.Model;

    public sealed class StopProcess : ScriptActivity
    {
        public InArgument<string> Process { get; set; }

        public string Process_DisplayArg { get; set; }

        public InArgument<object> Process_Item { get; set; }

        public string Process_ItemProp { get; set; }

        public InArgument<string> PID { get; set; }

        public string PID_DisplayArg { get; set; }

        public InArgument<object> PID_Item { get; set; }

        public string PID_ItemProp { get; set; }

        public InArgument<bool> Force { get; set; }

        
        public StopProcess() : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.StopProcess_DisplayName;
            // Force is assigned the literal false through InArgument's implicit conversion, so an
            // unbound Force still yields false when Execute reads it.
            Force = false;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> Args = new List<ScriptArgument>();
            // Clearing first keeps values from an earlier run of this instance out of the
            // parameters built below.
            m_dicRunParameters.Clear();

            // Process and PID are passed with false as the final ScriptArgument flag, whereas
            // Force gets true.
            Args.Add(new ScriptArgument("Process", Process_ItemProp, typeof(string), this.Process.Get(context), Process.Direction.ToString(), false));
            AddLinkedOjbect("Process", this.Process_Item.Get(context));
            Args.Add(new ScriptArgument("PID", PID_ItemProp, typeof(string), this.PID.Get(context), PID.Direction.ToString(), false));
            AddLinkedOjbect("PID", this.PID_Item.Get(context));
            Args.Add(new ScriptArgument("Force", typeof(bool), this.Force.Get(context), Force.Direction.ToString(), true));
            Args.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(Args);
        }

        
    }
}
