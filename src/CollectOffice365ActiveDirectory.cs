/*
 * Declares a workflow activity that takes an administrator username, an encrypted password and a
 * domain name, and collects directory data through the inherited script runner. CacheMetadata
 * requires designer display values for all three inputs. Execute clears the inherited run
 * parameters and packs each input, with its linked designer object, into a ScriptArgument list. It
 * then appends outputs for the domain, users, groups, both group-membership sets and raw output
 * strings, and hands the list to Execute64bit with XML output. Results reach the caller only
 * through the OutArguments bound in that list.
 */
using System.Activities;
//Using directives placed here will apply to all classes within the file 
using GVCommon;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class CollectOffice365ActiveDirectory : ScriptActivity
    {
        #region *   Constructor  +++++++++++++++++++++++++++++++++
        //Populate basic information displayed on MMC GUI
        public CollectOffice365ActiveDirectory()
        {
            this.DisplayName = Activity_ResourceText.CollectOffice365ActiveDirectory_DisplayName;

        }
        #endregion

        #region *   Input properties  +++++++++++++++++++++++++++++++++
        /// <summary>
        /// Username value sent to the script. The _DisplayArg, _Item and _ItemProp members below go
        /// with it, and each other input follows the same four-member pattern.
        /// </summary>
        public InArgument<string> SOffice365AdminUsername{ get; set;}

        public string SOffice365AdminUsername_DisplayArg{ get; set;}    //It is for GUI display only.
        /// <summary>
        /// Execute reads this value at run time and passes it to AddLinkedOjbect under the name
        /// SOffice365AdminUsername, so it does reach the run.
        /// </summary>
        public InArgument<object> SOffice365AdminUsername_Item{ get; set;}    //It is for GUI display only.
        /// <summary>
        /// Passed as the second ScriptArgument parameter for the username input.
        /// </summary>
        public string SOffice365AdminUsername_ItemProp{ get; set;}       //It is for GUI display only.
        /// <summary>
        /// Execute casts the value held here to string and passes it through EncryptUtil.Decrypt,
        /// so the stored form is expected to be an encrypted string.
        /// </summary>
        public InArgument<Password> SOffice365AdminPassword{ get; set;}

        public string SOffice365AdminPassword_DisplayArg{ get; set;}    //It is for GUI display only.
        public InArgument<object> SOffice365AdminPassword_Item{ get; set;}    //It is for GUI display only.
        public string SOffice365AdminPassword_ItemProp{ get; set;}       //It is for GUI display only.
        public InArgument<string> DomainName{ get; set;}

        public string DomainName_DisplayArg{ get; set;}    //It is for GUI display only.
        public InArgument<object> DomainName_Item{ get; set;}    //It is for GUI display only.
        public string DomainName_ItemProp{ get; set;}       //It is for GUI display only.
        #endregion

        #region *   Output properties   +++++++++++++++++++++++++++++++++
        /// <summary>
        /// Single object output, formatted with the four fields Name, ObjectGUID, Description and
        /// IsOffice365 under the label Domain.
        /// </summary>
        public OutArgument<object> Domain{ get; set;}
        public OutArgument<IEnumerable<object>> Users{ get; set;}
        public OutArgument<IEnumerable<object>> Groups{ get; set;}
        public OutArgument<IEnumerable<object>> Group_Users{ get; set;}
        public OutArgument<IEnumerable<object>> Group_Groups{ get; set;}
        public OutArgument<string> OutPut_64{ get; set;}
        public OutArgument<string> ResultString{ get; set;}
        public OutArgument<IEnumerable<object>> Results_x64{ get; set;}
        #endregion

        /// <summary>
        /// Field order for each user record formatted into Users, fourteen names in all. Its first
        /// entry, DomainGuid, also leads groupResultElements and groupMemberElements.
        /// </summary>
        public static readonly string[] UserResultElements = {"DomainGuid","DisplayName","ObjectGuid","Email","ManagerGuid","City","Country","State","StreetAddress","PostalCode","PostalBox","JobTitle","Company","Department"};
        public static readonly string[] groupResultElements = {"DomainGuid","Name","ObjectGuid"};
        /// <summary>
        /// Shared by the Group_Users and Group_Groups formatters, which differ only in their label
        /// string, so editing this array changes both outputs.
        /// </summary>
        public static string[] groupMemberElements = {"DomainGuid","GroupGuid","MemberGuid"};
        #region *   Validate properties   +++++++++++++++++++++++++++++++++
        /// <summary>
        /// Checks the designer-entered display strings rather than run-time values. All three
        /// inputs are required, and each is reported with its own resource label.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.CollectOffice365ActiveDirectory_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.CollectOffice365ActiveDirectory_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.CollectOffice365ActiveDirectory_IP_DomainName_Label, DomainName_DisplayArg);
        }
        #endregion * Validate properties

        #region *   Execute   ++++++++++++++++++++++++++++++++++
        /// <summary>
        /// Builds the full argument list in order (inputs, then outputs, then the inherited Result)
        /// and only then runs it. Nothing is written to the OutArguments directly here.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List <ScriptArgument> lstAudits = new List<ScriptArgument>();
            // Clears the inherited run-parameter dictionary first, so entries from an earlier
            // Execute on the same activity instance don't mix into this run.
            m_dicRunParameters.Clear();

            #region *   Prepare input argments   ++++++++++++++++++++++++++++++++++
            lstAudits.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string),  SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // Passes the decrypted password, typed as Password, with one more trailing boolean
            // than the other inputs take.
            lstAudits.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password),  EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
            lstAudits.Add(new ScriptArgument("DomainName", DomainName_ItemProp, typeof(string),  DomainName.Get(context), DomainName.Direction.ToString(), true));
            AddLinkedOjbect("DomainName", DomainName_Item.Get(context));
            #endregion * Prepare input argments

            #region *   Prepare output argments   ++++++++++++++++++++++++++++++++++
            // Output arguments take the context and the bound OutArgument instead of a value,
            // since they are filled after the script runs. The formatter lists the fields kept for
            // each record and a label.
            lstAudits.Add(new ScriptArgument("Domain", typeof(object), context, Domain, false, new ResultsFormatterDic(new string[]{"Name","ObjectGUID","Description","IsOffice365"}, "Domain")));
            lstAudits.Add(new ScriptArgument("Users", typeof(IEnumerable<object>), context, Users, false, new ResultsFormatterDic(UserResultElements, "DomainUser")));
            lstAudits.Add(new ScriptArgument("Groups", typeof(IEnumerable<object>), context, Groups, false, new ResultsFormatterDic(groupResultElements, "DomainGroup")));
            lstAudits.Add(new ScriptArgument("Group_Users", typeof(IEnumerable<object>), context, Group_Users, false, new ResultsFormatterDic(groupMemberElements, "Group_Users")));
            lstAudits.Add(new ScriptArgument("Group_Groups", typeof(IEnumerable<object>), context, Group_Groups, false, new ResultsFormatterDic(groupMemberElements, "Group_Groups")));
            lstAudits.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstAudits.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            lstAudits.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Result is declared by the ScriptActivity base, not in this class, and is added after
            // every other argument.
            lstAudits.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            #endregion * Prepare output argments

                // Runs the assembled list with no runspace type and XML output, so the list must
                // be complete before this call.
                Execute64bit(lstAudits, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
        #endregion * Execute
    }
}
