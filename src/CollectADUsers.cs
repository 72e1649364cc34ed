/*
 * Defines a workflow activity that hands one Computer input to the ScriptActivity machinery and
 * declares five outputs: domain, users, groups and two group-membership lists. Execute first
 * clears the run parameters. It then wraps the input together with its linked item, and wraps each
 * output with a ResultsFormatterDic that names the fields to keep and a label. Finally it adds the
 * integer Result and passes the whole list to ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Reflection;
using log4net;
using PolicyExecutionEngine.PolicyExecutor.Templates;

namespace PolicyExecutor
{
	public sealed class CollectADUsers : ScriptActivity
	{
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
		public CollectADUsers()
		{
            DisplayName = GVCommon.Activity_ResourceText.CollectADUsers_DisplayName;
        }

        /// <summary>
        /// These are the field names kept for each user result, passed to the Users formatter under
        /// the label DomainUser. Adding or removing an entry changes which attributes the Users
        /// output carries.
        /// </summary>
        public static readonly string[] UserResultElements = new string[] {"DomainGuid", "SAMAccountName", "DistinguishedName", "DisplayName", "CN", "ObjectCategory", "ObjectSID",
            "ObjectGuid", "LastLogon", "PasswordLastSet", "AccountExpires", "UserAccountControl", "msDS-User-Account-Control-Computed", "Email",
            "ManagerGuid", "City", "Country", "State", "StreetAddress", "PostalCode", "PostalBox", "JobTitle", "Company", "Department", "ProfilePath", "LogonScript", "HomeFolder", "CtxShadow"};

        public static readonly string[] groupResultElements = new string[] { "DomainGuid", "SAMAccountName", "DistinguishedName", "Name",
            "CN", "ObjectGuid" };
        /// <summary>
        /// Both Group_Users and Group_Groups use this array, so the two lists are told apart only
        /// by the label given to their formatter.
        /// </summary>
        public static string[] groupMemberElements = new string[] { "DomainGuid", "GroupGuid", "MemberGuid" };

		public InArgument<string> Computer {get;set;}
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        public OutArgument<object> Domain {get;set;}
        public OutArgument<IEnumerable<object>> Users { get; set; }
        public OutArgument<IEnumerable<object>> Groups { get; set; }
        public OutArgument<IEnumerable<object>> Group_Users { get; set; }
        public OutArgument<IEnumerable<object>> Group_Groups { get; set; }

		protected override void CacheMetadata (NativeActivityMetadata metadata)
		{
			base.CacheMetadata (metadata);
		}
        

		protected override void Execute (NativeActivityContext context)
		{
			List<ScriptArgument> arg = new List<ScriptArgument>();
			// Emptied before any argument or linked object is added, so this run starts with no
			// parameters.
			m_dicRunParameters.Clear();
			
			// Computer is the only input. Its value, ItemProp and direction go into one
			// ScriptArgument, and the item bound to it is registered separately under the same
			// name.
			arg.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
			AddLinkedOjbect("Computer", Computer_Item.Get(context));
			arg.Add(new ScriptArgument("Domain", typeof(object), context, Domain, false, new ResultsFormatterDic(new string[] { "Name", "ObjectGUID", "Description", 
                "Mode", "ForestMode" }, "Domain")));
            arg.Add(new ScriptArgument("Users", typeof(IEnumerable<object>), context, Users, false, 
                new ResultsFormatterDic(UserResultElements, "DomainUser")));
            arg.Add(new ScriptArgument("Groups", typeof(IEnumerable<object>), context, Groups, false, 
                new ResultsFormatterDic(groupResultElements, "DomainGroup")));
            arg.Add(new ScriptArgument("Group_Users", typeof(IEnumerable<object>), context, Group_Users, false, 
                new ResultsFormatterDic(groupMemberElements, "Group_Users")));
            arg.Add(new ScriptArgument("Group_Groups", typeof(IEnumerable<object>), context, Group_Groups, false,
                new ResultsFormatterDic(groupMemberElements, "Group_Groups")));
            arg.Add(new ScriptArgument("Result", typeof(int), context, Result));

            ExecuteDebug(arg);
		}
	}
}
