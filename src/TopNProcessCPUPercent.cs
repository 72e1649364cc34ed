/*
 * Workflow activity that passes a computer, a performance counter path, a sample interval, a
 * sample limit and a count to ExecuteDebug, returning an enumerable Counter and an int Result.
 * CacheMetadata requires all five display strings. Execute does not use the bound PerfCntr value:
 * it builds the path from two Pdh name lookups, stores it back into PerfCntr and reads it out
 * again. The remaining inputs each become a ScriptArgument and a linked object under the same
 * name.
 */
namespace PolicyExecutor
{
    using System.Activities;
    using System.Security;
    using System.Collections.Generic;
    using GVCommon;
    using CloudSAAS.Shared.Model;

    public sealed class TopNProcessCPUPercent : ScriptActivity
    {
        public InArgument<string> Computer { get; set; }

        public string Computer_DisplayArg { get; set; }

        public InArgument<object> Computer_Item { get; set; }

        public string Computer_ItemProp { get; set; }

        public InArgument<string> PerfCntr { get; set; }

        public string PerfCntr_DisplayArg { get; set; }

        public InArgument<object> PerfCntr_Item { get; set; }

        public string PerfCntr_ItemProp { get; set; }

        public InArgument<string> SampleInterval { get; set; }

        public string SampleInterval_DisplayArg { get; set; }

        public InArgument<object> SampleInterval_Item { get; set; }

        public string SampleInterval_ItemProp { get; set; }

        public InArgument<string> MaxSample { get; set; }

        public string MaxSample_DisplayArg { get; set; }

        public InArgument<object> MaxSample_Item { get; set; }

        public string MaxSample_ItemProp { get; set; }

        public InArgument<double> TopCount { get; set; }

        public string TopCount_DisplayArg { get; set; }

        public InArgument<object> TopCount_Item { get; set; }

        public string TopCount_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> Counter { get; set; }

        
        public TopNProcessCPUPercent() : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.TopNProcessCPUPercent_DisplayName;
            // This fixed display string only satisfies the design-time check on
            // PerfCntr_DisplayArg; at run time the path is rebuilt from Pdh lookups.
            PerfCntr_DisplayArg = @"\Process(*)\% Processor Time";
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.TopNProcessCPUPercent_IP_Computer_Label, Computer_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.TopNProcessCPUPercent_IP_PerfCntr_Label, PerfCntr_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.TopNProcessCPUPercent_IP_SampleInterval_Label, SampleInterval_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.TopNProcessCPUPercent_IP_MaxSample_Label, MaxSample_DisplayArg);
            // The count display string is checked with ValidateRequiredString, like the other
            // four.
            ValidateRequiredString(metadata, Activity_ResourceText.TopNProcessCPUPercent_IP_Count_Label, TopCount_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> Args = new List<ScriptArgument>();
            // Emptied before each run so earlier parameters do not carry over.
            m_dicRunParameters.Clear();

            Args.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), this.Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", this.Computer_Item.Get(context));

            // Load dynamic counter
            string fileName = Pdh.LookupCounterNameByIndex(6);
            // The name for index 230 fills the first slot of the format and the name for index 6
            // (held in fileName) fills the second; lookups returning A and B give \A(*)\B.
            string processName = Pdh.LookupCounterNameByIndex(230);
            // Set runs before the Get on the next line, so the argument always carries the built
            // path, not whatever the workflow bound to PerfCntr.
            PerfCntr.Set(context, string.Format(@"\{0}(*)\{1}",processName, fileName));
            Args.Add(new ScriptArgument("PerfCntr", PerfCntr_ItemProp, typeof(string), this.PerfCntr.Get(context), PerfCntr.Direction.ToString(), true));
            AddLinkedOjbect("PerfCntr", this.PerfCntr_Item.Get(context));

            Args.Add(new ScriptArgument("SampleInterval", SampleInterval_ItemProp, typeof(string), this.SampleInterval.Get(context), SampleInterval.Direction.ToString(), true));
            AddLinkedOjbect("SampleInterval", this.SampleInterval_Item.Get(context));

            Args.Add(new ScriptArgument("MaxSample", MaxSample_ItemProp, typeof(string), this.MaxSample.Get(context), MaxSample.Direction.ToString(), true));
            AddLinkedOjbect("MaxSample", this.MaxSample_Item.Get(context));

            // TopCount is passed under the name "Count" with type double, and its linked object is
            // registered under "Count" too.
            Args.Add(new ScriptArgument("Count", TopCount_ItemProp, typeof(double), this.TopCount.Get(context), TopCount.Direction.ToString(), true));
            AddLinkedOjbect("Count", this.TopCount_Item.Get(context));

            // Both outputs come last: Counter as IEnumerable of object, then the int Result.
            Args.Add(new ScriptArgument("Counter", typeof(IEnumerable<object>), context, Counter));
            Args.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(Args);
        }
    }
}
