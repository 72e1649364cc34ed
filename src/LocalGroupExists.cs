/*
 * Defines an activity that decides in-process, through a WMI query, whether exactly one local
 * group has the given name. Execute computes that answer first and writes it into the Result and
 * Conditional entries of the argument list. Only then does it pass the list to ExecuteAppLoader.
 */
namespace PolicyExecutor
{
    using GVCommon;
    using System;
    using System.Activities;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Management;
    public class LocalGroupExists : ScriptActivity
    {
        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "\"\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "LocalGroupExists_IP_GroupName_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "LocalGroupExists_IP_GroupName_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> Group { get; set; }

        public string Group_DisplayArg { get; set; }

        public InArgument<object> Group_Item { get; set; }

        public string Group_ItemProp { get; set; }

        [LocalizedDisplayName(typeof(Activity_ResourceText), "ScriptActivity_OP_Conditional_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "ScriptActivity_OP_Conditional_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "ScriptActivity_Output")]
        public OutArgument<string> Conditional { get; set; }

        public LocalGroupExists()
        {
            DisplayName = Activity_ResourceText.LocalGroupExists_DisplayName;
        }

        protected override void CacheMetadata(System.Activities.NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.LocalGroupExists_IP_GroupName_Label, Group_DisplayArg);
        }

        protected override void Execute(System.Activities.NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            // List order matters: index 1 must be Result and index 2 Conditional, because the
            // SetResult calls below address them by position.
            args.Add(new ScriptArgument("Group", Group_ItemProp, typeof(string), Group.Get(context), Group.Direction.ToString(), true));
            AddLinkedOjbect("Group", Group_Item.Get(context));
            bool exists = GroupExists(Group.Get(context));
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            args.Add(new ScriptArgument("Conditional", typeof(string), context, Conditional, false));
            // Result is always 0, even when GroupExists caught an error and returned false;
            // Conditional gets "True" or "False" from bool.ToString.
            args[1].SetResult(0);
            args[2].SetResult(exists.ToString());
            ExecuteAppLoader(args);


        }

        public bool GroupExists(string name)
        {
            try
            {
                // Backslashes are doubled before quotes are escaped, so the backslash added for a
                // quote is not doubled again: a\b'c becomes a\\b\'c. A null name becomes an empty
                // one.
                var escapedName = (name ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                var query = new ObjectQuery(string.Format("SELECT * FROM Win32_Group WHERE Name='{0}' AND LocalAccount=True", escapedName));
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    var groups = searcher.Get();
                    // Zero matches and more than one match both give false.
                    if (groups.Count == 1)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed WMI query, is shown in red and treated as not
                // found.
                m_scriptEvents.OnDisplayMessage("RED", string.Format("Error {0}", ex.Message));
                return false;
            }
        }
    }
}
