/*
 * Defines an activity that decides in-process, through a WMI query on Win32_Service, whether
 * exactly one service has the given name. Execute computes that answer before building the Result
 * and Conditional entries, writes it into them by position, and hands the list to
 * ExecuteAppLoader.
 */
namespace PolicyExecutor
{
    using GVCommon;
    using System;
    using System.Activities;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Management;
    public class LocalServiceExists : ScriptActivity
    {
        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "\"\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "LocalServiceExists_IP_ServiceName_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "LocalServiceExists_IP_ServiceName_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> Service { get; set; }

        public string Service_DisplayArg { get; set; }

        public InArgument<object> Service_Item { get; set; }

        public string Service_ItemProp { get; set; }

        [LocalizedDisplayName(typeof(Activity_ResourceText), "ScriptActivity_OP_Conditional_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "ScriptActivity_OP_Conditional_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "ScriptActivity_Output")]
        public OutArgument<string> Conditional { get; set; }

        public LocalServiceExists()
        {
            DisplayName = Activity_ResourceText.LocalServiceExists_DisplayName;
        }

        protected override void CacheMetadata(System.Activities.NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.LocalServiceExists_IP_ServiceName_Label, Service_DisplayArg);
        }

        protected override void Execute(System.Activities.NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            // Order matters: index 1 must be Result and index 2 Conditional, since SetResult below
            // addresses them by position.
            args.Add(new ScriptArgument("Service", Service_ItemProp, typeof(string), Service.Get(context), Service.Direction.ToString(), true));
            AddLinkedOjbect("Service", Service_Item.Get(context));
            bool exists = ServiceExists(Service.Get(context));
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            args.Add(new ScriptArgument("Conditional", typeof(string), context, Conditional, false));
            // Result is always 0, even when ServiceExists caught an error; Conditional receives
            // "True" or "False" from bool.ToString.
            args[1].SetResult(0);
            args[2].SetResult(exists.ToString());
            ExecuteAppLoader(args);


        }

        public bool ServiceExists(string name)
        {
            try
            {
                // Backslashes are doubled first, so the backslash added before a quote is not
                // doubled again: a\b'c becomes a\\b\'c. A null name becomes empty.
                var escapedName = (name ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                // Name in Win32_Service is the service's short name, not its display name, and
                // unlike the group and user queries there is no LocalAccount filter.
                var query = new ObjectQuery(string.Format("SELECT * FROM Win32_Service WHERE Name='{0}'", escapedName));
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    var services = searcher.Get();
                    // Zero matches and several matches both yield false.
                    if (services.Count == 1)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown in red and reported as not found.
                m_scriptEvents.OnDisplayMessage("RED", string.Format("Error {0}", ex.Message));
                return false;
            }
        }
    }
}
