using System;
using System.Activities;
using System.Collections.Generic;
using log4net;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Activity for SearchADAccount command
    /// </summary>
    public sealed class SearchADAccount : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchADAccount()
        {
            // All three filters default to false so a new search returns accounts regardless of
            // expiry, disabled or locked state.
            DisplayName = Activity_ResourceText.SearchADAccount_DisplayName;
            AccountExpired = false;
            AccountDisabled = false;
            LockedAccount = false;
        }



        /// <summary>
        /// Domain
        /// </summary>
        public InArgument<string> Domain { get; set; }
        /// <summary>
        /// Domain display name
        /// </summary>
        public string Domain_DisplayArg { get; set; }
        /// <summary>
        /// Domain item
        /// </summary>
        public InArgument<Object> Domain_Item { get; set; }
        /// <summary>
        /// Domain item property name
        /// </summary>
        public string Domain_ItemProp { get; set; }



        /// <summary>
        /// OrgUnit
        /// </summary>
        public InArgument<string> OrgUnit { get; set; }
        /// <summary>
        /// OrgUnit display name
        /// </summary>
        public string OrgUnit_DisplayArg { get; set; }
        /// <summary>
        /// OrgUnit item
        /// </summary>
        public InArgument<Object> OrgUnit_Item { get; set; }
        /// <summary>
        /// OrgUnit item property name
        /// </summary>
        public string OrgUnit_ItemProp { get; set; }



        /// <summary>
        /// Ignore expired accounts, ignore expired accounts
        /// </summary>
        public InArgument<bool> AccountExpired { get; set; }


        /// <summary>
        /// Ignore disabled accounts, ignore disabled accounts
        /// </summary>
        public InArgument<bool> AccountDisabled { get; set; }


        /// <summary>
        /// Include the locked accounts
        /// </summary>
        public InArgument<bool> LockedAccount { get; set; }


        /// <summary>
        /// Account type
        /// </summary>
        [RequiredArgument]
        public InArgument<string> AccountType { get; set; }


        /// <summary>
        /// AD accounts
        /// </summary>
        public OutArgument<IEnumerable<Object>> AccountList { get; set; }



        ///// <summary>
        ///// Cahce metadata
        ///// </summary>
        ///// <param name="metadata">NativeActivityMetadata</param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Domain is the only required text field; OrgUnit may be left empty to search the
            // whole domain.
            ValidateRequiredString(metadata, Activity_ResourceText.SearchADAccount_IP_Domain_Label, Domain_DisplayArg);

            // Rejects domain values of the wrong form at design time, before the script can run.
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, DisplayName);
        }


        /// <summary>
        /// Execute method  
        /// </summary>
        /// <param name="context">NativeActivityContext</param>
        protected override void Execute(NativeActivityContext context)
        {
            var oRunParm = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // The domain is space-cleaned before being passed, matching the other domain-based
            // activities.
            oRunParm.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            // OrgUnit is passed with false where other inputs pass true, consistent with it being
            // optional.
            oRunParm.Add(new ScriptArgument("OrgUnit", OrgUnit_ItemProp, typeof(string), OrgUnit.Get(context), OrgUnit.Direction.ToString(), false));
            AddLinkedOjbect("OrgUnit", OrgUnit_Item.Get(context));
            oRunParm.Add(new ScriptArgument("AccountExpired", typeof(bool), AccountExpired.Get(context), AccountExpired.Direction.ToString(), true));
            oRunParm.Add(new ScriptArgument("AccountDisabled", typeof(bool), AccountDisabled.Get(context), AccountDisabled.Direction.ToString(), true));
            // LockedAccount also passes false, unlike the expired and disabled flags.
            oRunParm.Add(new ScriptArgument("LockedAccount", typeof(bool), LockedAccount.Get(context), LockedAccount.Direction.ToString(), false));
            // AccountType is required, so the script always gets a value here.
            oRunParm.Add(new ScriptArgument("AccountType", typeof(string), AccountType.Get(context), AccountType.Direction.ToString(), true));
            oRunParm.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            oRunParm.Add(new ScriptArgument("Result", typeof(int), context, Result));
            // The account list output is added after Result; order in the list does not change how
            // outputs are bound by name.
            oRunParm.Add(new ScriptArgument("AccountList", typeof(IEnumerable<Object>), context, AccountList));
            
            // AccountList and Result are populated from the script during this call.
            ExecuteDebug(oRunParm);
        }
    }
}
