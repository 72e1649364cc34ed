/*
 * Turns a custom view's argument mappings into a result during a workflow run. CustomViewActivity
 * reads each mapped value from workflow variables and clears values that do not parse as their
 * declared date or number type. It sets DynamicResult from the mappings, then reports them through
 * the inherited results handler and display event, rendered by CustomViewResultsFormatter as XML
 * rows or text. CustomViewManager keeps a process-wide list of custom objects from the data
 * provider, guarded by one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Reflection;
using log4net;
using System.CodeDom.Compiler;
using PolicyExecutor;
using CloudSAAS.Shared.Model;
using PolicyExecutionEngine.DataProvider;
using DataProvider.Core;

namespace PolicyExecutionEngine.PolicyExecutor.CustomViews
{
    public class CustomViewActivity : ScriptActivity
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(CustomViewActivity));

        public List<ArgumentMapping> ArgumentMappings { get; set; }

        public System.Activities.InArgument<string> ArgumentMappingSource { get; set; }

        public string ArgumentMappingSource_DisplayArg { get; set; }

        public System.Activities.InArgument<object> ArgumentMappingSource_Item { get; set; }

        public string ArgumentMappingSource_ItemProp { get; set; }

        public System.Activities.OutArgument<object> DynamicResult { get; set; }

        public string CustomObjectId { get; set; }

        public CustomViewActivity()
        {
            Logger.Info("CustomViewActivity");
            try
            {
                this.DisplayName = null;
                ArgumentMappings = new List<ArgumentMapping>();
                DynamicResult = new System.Activities.OutArgument<object>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw;
            }
        }

        protected override void Execute(System.Activities.NativeActivityContext context)
        {
            Logger.Info("Execute");
            try
            {
                // Values are written onto the mapping objects the activity holds, so a mapping
                // with no SourceOutputParameter keeps whatever value it already had, including one
                // from an earlier run.
                foreach (ArgumentMapping arg in ArgumentMappings)
                {
                    if (!String.IsNullOrEmpty(arg.SourceOutputParameter) && arg.IsPartOfForEachLoop())
                    {
                        // Inside a for-each loop, the variable named SourceForEachLoopName is
                        // found ignoring case, and the property SourceOutputParameter is read from
                        // it as text. If no variable matches, pdLab is null and the next line
                        // throws.
                        System.ComponentModel.PropertyDescriptor pdLab =
                            context.DataContext.GetProperties().Find(arg.SourceForEachLoopName, true);
                        object objInstance = pdLab.GetValue(context.DataContext);
                        arg.SourceOutputParameterValue =
                            (string)ReflectionUtil.GetPropertyValueToString(objInstance, arg.SourceOutputParameter);
                    }
                    else if (!String.IsNullOrEmpty(arg.SourceOutputParameter))
                    {
                        System.ComponentModel.PropertyDescriptor pdLab =
                            context.DataContext.GetProperties().Find(arg.SourceOutputParameter, true);
                        // A variable of another type (a number, a date) is taken as its text.
                        arg.SourceOutputParameterValue = Convert.ToString(pdLab.GetValue(context.DataContext));
                    }

                    // A date that DateTime.TryParse rejects becomes an empty string; an accepted
                    // one is kept in its original text, not reformatted.
                    if (arg.SourceDataType == global::PolicyExecutor.DataType.DateTime)
                    {
                        DateTime date = new DateTime();
                        if (!DateTime.TryParse(arg.SourceOutputParameterValue, out date))
                        {
                            arg.SourceOutputParameterValue = string.Empty;
                        }
                    }

                    // Numbers must parse as a long: 42 is kept, while 4.5 or abc become empty.
                    if (arg.SourceDataType == global::PolicyExecutor.DataType.Number)
                    {
                        long num = 0;
                        if (!long.TryParse(arg.SourceOutputParameterValue, out num))
                        {
                            arg.SourceOutputParameterValue = string.Empty;
                        }
                    }
                }

                // Built after the loop so DynamicResult reflects the values as read and checked
                // above.
                dynamic outputObject =
                    ArgumentMapping.BuildOutputParameterObject(ArgumentMappings.Clone());
                DynamicResult.Set(context, outputObject);

                ScriptArgument scriptArgumentDynamicResult = new global::PolicyExecutor.ScriptArgument
                {
                    Direction = "Out",
                    Name = "DynamicResult",
                    type = typeof(string),
                    m_rf = new CustomViewResultsFormatter(this.DisplayName, ArgumentMappings.Clone()),
                    Result = 1
                };

                var outputMessage = new global::PolicyExecutor.ScriptObject(typeof(CustomViewActivity).Name, this.DisplayName, scriptArgumentDynamicResult);

                Dictionary<string, string> svrTaskAttrDict = new Dictionary<string, string>();
                svrTaskAttrDict["type"] = "CustomObject";
                // CustomObjectId must be set before execution; its upper-case form tags the
                // output, for example abc-12 becomes ABC-12.
                svrTaskAttrDict["customObjectId"] = CustomObjectId.ToUpper();
                outputMessage.ServerTaskAttributes = svrTaskAttrDict;

                // The output is stored in the run's results, sent to the results handler, then
                // shown as text in black, in that order.
                m_policyResults.Add(new ResultObject(outputMessage));
                m_resultsHandler.OutputObjectResults(outputMessage);
                m_scriptEvents.OnDisplayMessage("BLACK", scriptArgumentDynamicResult.GetFormatter().ToText(7));
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw;
            }
        }

        protected override void CacheMetadata(System.Activities.NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }
    }

    public static class CustomViewManager
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static object Locker { get; set; }
        private static IList<CustomObject> customViews;
        /// <summary>
        /// Runs once before the class is first used, so that first access pays for a data provider
        /// connection.
        /// </summary>
        static CustomViewManager()
        {
            Locker = new object();

            RefreshCustomViews();
        }

        public static void RefreshCustomViews()
        {
            // The lock is held across connect and fetch, so CustomViews and GetCustomViewByName
            // wait until a refresh finishes.
            lock (Locker)
            {
                try
                {
                    var dataProvider = DataProviderFactory.GetDataProvider();
                    dataProvider.Connect(true);
                    customViews = dataProvider.GetCustomObjects();
                }
                catch (Exception ex)
                {
                    // A failed load is logged and leaves an empty list, so CustomViews returns an
                    // empty list instead of the provider error.
                    log.Warn("Problem getting CustomViews", ex);
                    customViews = new List<CustomObject>();
                }
            }
        }

        /// <summary>
        /// The lock guards reading the reference; callers receive the shared list object itself.
        /// </summary>
        public static IList<CustomObject> CustomViews
        {
            get
            {
                lock (Locker)
                {
                    return customViews;
                }
            }
        }

        public static CustomObject GetCustomViewByName(string name)
        {
            lock (Locker)
            {
                // Matches Name exactly and case-sensitively and returns the first match; First
                // throws InvalidOperationException when no view has that name.
                return customViews.Where(item => item.Name == name).First();
            }
        }
    }

    public class CustomViewResultsFormatter : IResultsFormatter
    {
        #region IResultsFormatter Members

        public List<ArgumentMapping> ArgumentMappings { get; private set; }

        public String Name { get; set; }

        public CustomViewResultsFormatter(string name, List<ArgumentMapping> argumentMappings)
        {
            ArgumentMappings = argumentMappings;
            Name = name;
        }

        /// <summary>
        /// Produces one row per mapping, e.g. &lt;object&gt;&lt;row ColumnId="1" Value="42"
        /// DataType="Number" /&gt;&lt;/object&gt;, with DataType written as the enum's name.
        /// </summary>
        public string ToXml()
        {
            XElement root = new XElement("object");
            foreach (var argMapping in ArgumentMappings)
            {
                var row = new XElement("row");
                row.Add(new XAttribute("ColumnId", argMapping.Id));
                // A null value is written as an empty attribute, since XAttribute does not accept
                // null.
                row.Add(new XAttribute("Value", argMapping.SourceOutputParameterValue == null ? string.Empty : argMapping.SourceOutputParameterValue));
                row.Add(new XAttribute("DataType", argMapping.SourceDataType));
                root.Add(row);
            }

            return root.ToString();
        }

        /// <summary>
        /// Writes a header line and then three lines per mapping; the indent argument does not
        /// change the output.
        /// </summary>
        public string ToText(int indent)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Custom View {0} Mapping Results\r\n", Name);
            foreach (var argMapping in ArgumentMappings)
            {
                // try to find the source output parameter display name
                var sourceOutputParameter = argMapping.SourceOutputParameterDisplayName;
                sourceOutputParameter = string.IsNullOrEmpty(sourceOutputParameter) ? "Not Mapped" : sourceOutputParameter;

                sb.AppendFormat(
                    "Source: {0}\r\n\tDestination: {1}\r\n\tValue: {2}\r\n",
                    sourceOutputParameter,
                    argMapping.DisplayName,
                    argMapping.SourceOutputParameterValue);
            }

            return sb.ToString();
        }

        public void SetValue(object val)
        {
            // Values come only from the mappings given to the constructor; setting one is
            // rejected.
            throw new NotSupportedException();
        }

        #endregion
    }
}
