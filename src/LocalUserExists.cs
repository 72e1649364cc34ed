/*
 * Defines an activity that decides in-process, through a WMI query, whether exactly one local user
 * account has the given name. Execute computes the answer first and writes it by position into the
 * Result and Conditional entries of the list, then passes the list to ExecuteAppLoader.
 */
namespace PolicyExecutor
{
    using GVCommon;
    using System;
    using System.Activities;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Management;
    public class LocalUserExists : ScriptActivity
    {

        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "\"\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "LocalUserExists_IP_UserName_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "LocalUserExists_IP_UserName_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> User { get; set; }

        public string User_DisplayArg { get; set; }

        public InArgument<object> User_Item { get; set; }

        public string User_ItemProp { get; set; }

        [LocalizedDisplayName(typeof(Activity_ResourceText), "ScriptActivity_OP_Conditional_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "ScriptActivity_OP_Conditional_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "ScriptActivity_Output")]
        public OutArgument<string> Conditional { get; set; }

        public LocalUserExists()
        {
            DisplayName = Activity_ResourceText.LocalUserExists_DisplayName;
        }

        protected override void CacheMetadata(System.Activities.NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.LocalUserExists_IP_UserName_Label, User_DisplayArg);
        }

        protected override void Execute(System.Activities.NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            // The script argument and linked object use the key "UserName", not the property name
            // User.
            args.Add(new ScriptArgument("UserName", User_ItemProp, typeof(string), User.Get(context), User.Direction.ToString(), true));
            AddLinkedOjbect("UserName", User_Item.Get(context));
            bool exists = UserExists(User.Get(context));
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            args.Add(new ScriptArgument("Conditional", typeof(string), context, Conditional, false));
            // Index 1 is Result and index 2 Conditional; Result is always 0, and Conditional gets
            // "True" or "False" even after a caught error.
            args[1].SetResult(0);
            args[2].SetResult(exists.ToString());
            ExecuteAppLoader(args);

        }
        private bool UserExists(string name)
        {
            try
            {
                // Backslashes are doubled before quotes are escaped: a\b'c becomes a\\b\'c. A null
                // name becomes empty.
                var escapedName = (name ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                // LocalAccount=True limits the match to accounts on this machine.
                var query = new ObjectQuery(string.Format("SELECT * FROM Win32_UserAccount WHERE Name='{0}' AND LocalAccount=True", escapedName));
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    var users = searcher.Get();
                    // No match and several matches both yield false.
                    if (users.Count == 1)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch(Exception ex)
            {
                // Any exception is shown in red and reported as not found.
                m_scriptEvents.OnDisplayMessage("RED", string.Format("Error {0}", ex.Message));
                return false;
            }
        }
    }
}
