namespace PolicyExecutor
{
	using System;
	using System.Activities;
	using System.Collections.Generic;
    using System.Management.Automation.Runspaces;
    using Microsoft.PowerShell;
    using GVCommon;
    
    /// <summary>
    /// Workflow step passing computer, counter, sample interval and maximum sample count to its
    /// script and returning the counter samples in Counter and a status in Result.
    /// </summary>
    public sealed class GetPerformanceCounter : ScriptActivity
	{
		
		public GetPerformanceCounter()
			: base()
		{
			this.DisplayName = Activity_ResourceText.GetPerformanceCounter_DisplayName; 
		}

		public InArgument<string> Computer {get;set;}

		public string Computer_DisplayArg {get;set;}

		public InArgument<object> Computer_Item { set; get; }


        public string Computer_ItemProp {get;set;}

		public InArgument<string> PerfCntr {get;set;}

		public string PerfCntr_DisplayArg {get;set;}

		public InArgument<object> PerfCntr_Item { set; get; }


        public string PerfCntr_ItemProp {get;set;}

		public InArgument<string> SampleInterval {get;set;}

		public string SampleInterval_DisplayArg {get;set;}

		public InArgument<object> SampleInterval_Item { set; get; }


        public string SampleInterval_ItemProp {get;set;}

		public InArgument<string> MaxSample {get;set;}

		public string MaxSample_DisplayArg {get;set;}

		public InArgument<object> MaxSample_Item { set; get; }


        public string MaxSample_ItemProp {get;set;}

		public OutArgument<IEnumerable<object>> Counter { get; set; }

		
		/// <param name="metadata"></param>
		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			// All four inputs are required, checked against their display values rather than the
			// bound arguments.
			base.CacheMetadata(metadata);

		 	//Add Validation code for input fields that are InArgument<String> and required
			ValidateRequiredString(metadata, Activity_ResourceText.GetPerformanceCounter_IP_Computer_Label, Computer_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.GetPerformanceCounter_IP_PerfCntr_Label, PerfCntr_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.GetPerformanceCounter_IP_SampleInterval_Label, SampleInterval_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.GetPerformanceCounter_IP_MaxSample_Label, MaxSample_DisplayArg);
		}
		
		/// <param name="context"></param>
		protected override void Execute(NativeActivityContext context)
		{
			List<ScriptArgument> lActivityParamaters = new List<ScriptArgument>();

            // Cleared per run so values from an earlier execution of this instance are not reused.
            m_dicRunParameters.Clear();

            lActivityParamaters.Add(new ScriptArgument("Computer", 
            	Computer_ItemProp, typeof(System.String), 
            	Computer.Get(context), 
            	Computer.Direction.ToString(), true));

            // Each input also registers its linked object under the same name, so a value can come
            // from an upstream object property given by the _ItemProp name.
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            lActivityParamaters.Add(new ScriptArgument("PerfCntr", 
            	PerfCntr_ItemProp, typeof(System.String), 
            	PerfCntr.Get(context), 
            	PerfCntr.Direction.ToString(), true));

            AddLinkedOjbect("PerfCntr", PerfCntr_Item.Get(context));

            lActivityParamaters.Add(new ScriptArgument("SampleInterval", 
            	SampleInterval_ItemProp, typeof(System.String), 
            	SampleInterval.Get(context), 
            	SampleInterval.Direction.ToString(), true));

            AddLinkedOjbect("SampleInterval", SampleInterval_Item.Get(context));

            lActivityParamaters.Add(new ScriptArgument("MaxSample", 
            	MaxSample_ItemProp, typeof(System.String), 
            	MaxSample.Get(context), 
            	MaxSample.Direction.ToString(), true));

            AddLinkedOjbect("MaxSample", MaxSample_Item.Get(context));

            // Output arguments are appended after all inputs; Execute's positional unpacking of an
            // Object[] result relies on this Out order, Counter before Result.
            lActivityParamaters.Add(new ScriptArgument("Counter", typeof(IEnumerable<object>), context, Counter, false));
			
			lActivityParamaters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
			ExecuteDebug(lActivityParamaters);
		}
	}


    public class Pdh
    {
        // Windows API functions used
        [System.Runtime.InteropServices.DllImport("pdh.dll", EntryPoint = "PdhLookupPerfNameByIndex", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = false, PreserveSig = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern long PdhLookupPerfNameByIndex(string MachineName, uint dwNameIndex, System.Text.StringBuilder lpNameBuffer, ref uint nNameBufferSize);

        /// <summary>
        /// Looks up a performance counter namy by index. When an application needs to access a performance counter on localized systems, it cannot use the names of the performance counters because they are localized. 
        /// Instead, the applications uses the index of the counter. To determine the index of a given performance counter, look in the registry under the following location: 
        /// HKEY_LOCAL_MACHINE\software\microsoft\windows nt\currentversion\perflib\&lt;current language ID&gt;\Counter. The counter index is a DWORD value that corresponds to the Counter name. 
        /// The Help key contains the index of the performance counter help and explanation. The counter name is a string that consequently contains the index of the performance counter name. 
        /// On local systems, an application can also retrieve the index of a specific performance counter by called PdhLookupPerfIndexByName
        /// </summary>
        /// <param name="NameIndex">Specifies the index of the performance name to retrieve.</param>
        /// <returns>Returns the kernel mode performance counter name specified by dwNameIndex.</returns>
        public static String LookupCounterNameByIndex(UInt32 NameIndex)
        {
            // The size is passed in characters and matches the StringBuilder capacity; a longer
            // name is not retrieved and the return status is ignored, so failure yields an empty
            // string.
            UInt32 sz = 1024;
            System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
            PdhLookupPerfNameByIndex(null, NameIndex, sb, ref sz);
            return sb.ToString();
        }
    }
}
