/*
 * Builds the argument set for an event search with nine inputs: Computer, LogName, SearchFor,
 * StartDate, EndDate, Source, EventId, MaxCount and EventType. Each input has four members: a
 * bound value, display text, a linked item and an ItemProp string. Execute turns each input into a
 * ScriptArgument plus a linked object under a matching name, then adds the Events and Result
 * outputs and calls the inherited ExecuteDebug. CacheMetadata checks only four of the inputs at
 * design time.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class SearchEvents : ScriptActivity
    {
        public SearchEvents()
            : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.SearchEvents_DisplayName;

            // InArgument<DateTime> converts implicitly from a DateTime, so both dates default to
            // the moment this object is constructed, not the moment it runs, and by default start
            // and end are the same instant.
            StartDate = this.StartDate = System.DateTime.Now;
            EndDate = this.EndDate = System.DateTime.Now;
        }

        /// <summary>
        /// Every input below follows the same four-member pattern: the bound value, the display
        /// text that validation reads, a linked object, and an ItemProp string passed to the script
        /// alongside the value.
        /// </summary>
        public InArgument<string> Computer { get; set; }

        public string Computer_DisplayArg { get; set; }

        public InArgument<object> Computer_Item { get; set; }

        public string Computer_ItemProp { get; set; }

        public InArgument<string> LogName { get; set; }

        public string LogName_DisplayArg { get; set; }

        public InArgument<object> LogName_Item { get; set; }

        public string LogName_ItemProp { get; set; }

        public InArgument<string> SearchFor { get; set; }

        public string SearchFor_DisplayArg { get; set; }

        public InArgument<object> SearchFor_Item { get; set; }

        public string SearchFor_ItemProp { get; set; }

        public InArgument<System.DateTime> StartDate { get; set; }

        public string StartDate_DisplayArg { get; set; }

        public InArgument<object> StartDate_Item { get; set; }

        public string StartDate_ItemProp { get; set; }

        public InArgument<System.DateTime> EndDate { get; set; }

        public string EndDate_DisplayArg { get; set; }

        public InArgument<object> EndDate_Item { get; set; }

        public string EndDate_ItemProp { get; set; }

        public InArgument<string> Source { get; set; }

        public string Source_DisplayArg { get; set; }

        public InArgument<object> Source_Item { get; set; }

        public string Source_ItemProp { get; set; }

        /// <summary>
        /// EventId and MaxCount are typed double, not int, and reach the script as typeof(double).
        /// </summary>
        public InArgument<double> EventId { get; set; }

        public string EventId_DisplayArg { get; set; }

        public InArgument<object> EventId_Item { get; set; }

        public string EventId_ItemProp { get; set; }

        public InArgument<double> MaxCount { get; set; }

        public string MaxCount_DisplayArg { get; set; }

        public InArgument<object> MaxCount_Item { get; set; }

        public string MaxCount_ItemProp { get; set; }

        public InArgument<string> EventType { get; set; }

        public string EventType_DisplayArg { get; set; }

        public InArgument<object> EventType_Item { get; set; }

        public string EventType_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> Events { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata); // For ACtivityValidationService
            // Only Computer, LogName, MaxCount and SearchFor are checked here, each by its display
            // text and reported under its resource label; MaxCount uses the numeric check, which
            // also receives the bound argument.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SearchEvents_IP_Computer_Label, Computer_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SearchEvents_IP_LogName_Label, LogName_DisplayArg);
            ValidateRequiredNumber(metadata, GVCommon.Activity_ResourceText.SearchEvents_IP_Count_Label, this.MaxCount_DisplayArg, this.MaxCount);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SearchEvents_IP_SearchFor_Label, SearchFor_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> parameters = new List<ScriptArgument>();

            // Emptied on every run so nothing left from an earlier Execute of this instance
            // remains.
            m_dicRunParameters.Clear();

            parameters.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", this.Computer_Item.Get(context));

            parameters.Add(new ScriptArgument("LogName", this.LogName_ItemProp, typeof(string), this.LogName.Get(context), this.LogName.Direction.ToString(), true));
            AddLinkedOjbect("LogName", this.LogName_Item.Get(context));

            parameters.Add(new ScriptArgument("SearchFor", this.SearchFor_ItemProp, typeof(string), this.SearchFor.Get(context), this.SearchFor.Direction.ToString(), true));
            AddLinkedOjbect("SearchFor", this.SearchFor_Item.Get(context));

            parameters.Add(new ScriptArgument("StartDate", this.StartDate_ItemProp, typeof(System.DateTime), this.StartDate.Get(context), this.StartDate.Direction.ToString(), true));
            AddLinkedOjbect("StartDate", this.StartDate_Item.Get(context));

            parameters.Add(new ScriptArgument("EndDate", this.EndDate_ItemProp, typeof(System.DateTime), this.EndDate.Get(context), this.EndDate.Direction.ToString(), true));
            AddLinkedOjbect("EndDate", this.EndDate_Item.Get(context));

            // Source and EventId pass false as the last constructor argument, while the other
            // inputs pass true.
            parameters.Add(new ScriptArgument("Source", this.Source_ItemProp, typeof(string), this.Source.Get(context), this.Source.Direction.ToString(), false));
            AddLinkedOjbect("Source", this.Source_Item.Get(context));

            parameters.Add(new ScriptArgument("EventId", this.EventId_ItemProp, typeof(double), this.EventId.Get(context), this.EventId.Direction.ToString(), false));
            AddLinkedOjbect("EventId", this.EventId_Item.Get(context));
            
            // MaxCount reaches the script under the name "Count", and its linked object must use
            // that same name, so a rename has to change both strings.
            parameters.Add(new ScriptArgument("Count", this.MaxCount_ItemProp, typeof(double), this.MaxCount.Get(context), this.MaxCount.Direction.ToString(), true));
            AddLinkedOjbect("Count", this.MaxCount_Item.Get(context));

            parameters.Add(new ScriptArgument("EventType", this.EventType_ItemProp, typeof(string), this.EventType.Get(context), this.EventType.Direction.ToString(), true));
            AddLinkedOjbect("EventType", this.EventType_Item.Get(context));
            
            // Unlike the list outputs of the other activities, Events is bound without a
            // ResultsFormatterDic.
            parameters.Add(new ScriptArgument("Events", typeof(IEnumerable<object>), context, this.Events, false));
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(parameters);
        }
    }
}
