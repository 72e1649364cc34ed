/*
 * Runs a script-backed lookup of distribution group information as a workflow activity. Execute
 * reads the admin credentials, a group-selection value and an optional group name from the
 * workflow context. It packs each input into a ScriptArgument and registers its linked item
 * object, then adds bindings for the output arguments. The whole list goes to Execute64bit with no
 * runspace type and XML output. CacheMetadata runs when the workflow is prepared and checks only
 * the username and password entries.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class Office365DistributionGroupGetGroupInformation : ScriptActivity
    {
        /// <summary>
        /// Each input comes as a set of four properties: the value argument, a _DisplayArg string
        /// that CacheMetadata checks, an _Item object handed to AddLinkedOjbect, and an _ItemProp
        /// string passed into the ScriptArgument.
        /// </summary>
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }
        
        /// <summary>
        /// Marked required for the workflow runtime, and the constructor presets it to AllGroups,
        /// so a newly created activity already has a value.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> GETALLORONEGROUP { get; set; }
        
        /// <summary>
        /// CacheMetadata does not check this one, so it may be left unset, for example while
        /// GETALLORONEGROUP keeps its AllGroups default.
        /// </summary>
        public InArgument<string> GroupName { get; set; }
        public string GroupName_DisplayArg { get; set; }
        public InArgument<Object> GroupName_Item { get; set; }
        public string GroupName_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> DistributionGroups { get; set; }

        public OutArgument<int> GroupsCount { get; set; }

        public OutArgument<string> OutPut_64 { get; set; }

        public OutArgument<string> ResultString { get; set; }

        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
    
        public Office365DistributionGroupGetGroupInformation()
        {
            DisplayName = Activity_ResourceText.Office365DistributionGroupGetMembers_DisplayName;
            GETALLORONEGROUP = "AllGroups";
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The check is given the _DisplayArg string, not the InArgument, so it looks at that
            // string rather than at the value the argument yields at run time.
            ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupGetMembers_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupGetMembers_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();
            // Inherited state that lives on the activity instance; clearing it at the start keeps
            // entries from an earlier run out of this one.
            m_dicRunParameters.Clear();

            argList.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));
            // The stored password is cast to string and decrypted before it goes into the
            // ScriptArgument, and this entry carries an extra false flag that the plain string
            // inputs lack.
            argList.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));
            argList.Add(new ScriptArgument("GETALLORONEGROUP", typeof(string), this.GETALLORONEGROUP.Get(context), this.GETALLORONEGROUP.Direction.ToString(), true));
            argList.Add(new ScriptArgument("GroupName", this.GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            AddLinkedOjbect("GroupName", this.GroupName_Item.Get(context));
            // Output entries take the context and the OutArgument itself instead of a value, which
            // ties each script output name to its workflow binding.
            argList.Add(new ScriptArgument("DistributionGroups", typeof(IEnumerable<object>), context, this.DistributionGroups, false));
            argList.Add(new ScriptArgument("GroupsCount", typeof(int), context, this.GroupsCount, false));
            argList.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
            argList.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
            argList.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, this.Results_x64, false));
            // Result is not declared in this class; it is inherited from ScriptActivity and is
            // bound the same way as the outputs above.
            argList.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // Called last, after every input and output has been added to argList, because the
            // list is handed over in one call.
            Execute64bit(argList, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
