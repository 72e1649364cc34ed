using System;
using System.Activities;
using System.Collections.Generic;
using log4net;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Activity for SearchDeletedADObjects command
    /// </summary>
    public sealed class SearchDeletedADObjects : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchDeletedADObjects()
        {
            // Only the display name is set; Domain is enforced in CacheMetadata and AccountType by
            // its RequiredArgument attribute.
            DisplayName = Activity_ResourceText.SearchDeletedADObjects_DisplayName;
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

            // Domain must be supplied before the workflow is considered valid.
            ValidateRequiredString(metadata, Activity_ResourceText.SearchDeletedADObjects_IP_Domain_Label, Domain_DisplayArg);

            // Domain format is checked at design time as well as presence.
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
            // Only Domain and AccountType are sent; the expired, disabled and locked properties
            // are never passed to the script.
            oRunParm.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            oRunParm.Add(new ScriptArgument("AccountType", typeof(string), AccountType.Get(context), AccountType.Direction.ToString(), true));
            // AssemblyName uses the extra false flag like the other account activities.
            oRunParm.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            oRunParm.Add(new ScriptArgument("Result", typeof(int), context, Result));
            // The script output is named "DeletedObjects" but is written into the AccountList
            // property; the name must match what the script emits.
            oRunParm.Add(new ScriptArgument("DeletedObjects", typeof(IEnumerable<Object>), context, AccountList));

            // AccountList and Result are filled from the script during this call.
            ExecuteDebug(oRunParm);
        }
    }
}
