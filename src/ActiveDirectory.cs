/*
 * Wraps Active Directory tasks as workflow activities, each a sealed ScriptActivity that gathers
 * its inputs and outputs into a list of ScriptArgument objects and hands that list to the
 * inherited ExecuteDebug. An input is usually described by four properties: the InArgument holding
 * the value, a _DisplayArg string that the design-time checks read, an _Item object registered as
 * a linked object, and an _ItemProp string passed along with the value. Windows Workflow runs
 * CacheMetadata while preparing an activity, before Execute. Every activity with a Domain input
 * checks its required display strings there and runs
 * ActiveDirectoryUtil.ValidateDomainNameArgument on the Domain argument. Each Execute first clears
 * the inherited m_dicRunParameters. It then adds the inputs with their linked objects, the
 * inherited AssemblyName where used, and the outputs with the inherited Result, and calls
 * ExecuteDebug last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities;

using GVCommon;

namespace PolicyExecutor
{    
    /// <summary>
    /// Get the all of the ADSI objects that are members of a specified Active Directory group
    /// </summary>    
    public sealed class GetADGroupMembers : ScriptActivity
    {        
        /// <summary>
        /// DisplayName comes from the Activity_ResourceText resources, so the label shown for the
        /// activity follows those resources rather than anything in this class.
        /// </summary>
        public GetADGroupMembers()
        {
            DisplayName = Activity_ResourceText.GetADGroupMembers_DisplayName;
        }

        #region Properties
        /// <summary>
        /// The domain of the active directory group
        /// </summary>
        public InArgument<string> Domain
        { get; set; }

        /// <summary>
        /// Execute never reads this string; CacheMetadata passes it, not the Domain argument, to
        /// ValidateRequiredString, so the required-field check looks at this text rather than at
        /// the bound Domain value.
        /// </summary>
        public string Domain_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> Domain_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string Domain_ItemProp
        { get; set; }

        /// <summary>
        /// The name of the active directory group for which to return members
        /// </summary>
        public InArgument<string> GroupName
        { get; set; }

        /// <summary>
        /// Like Domain_DisplayArg, only the required-field check in CacheMetadata reads it.
        /// </summary>
        public string GroupName_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> GroupName_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string GroupName_ItemProp
        { get; set; }


        /// <summary>
        /// The active directory objects that are members of the specified group
        /// </summary>
        public OutArgument<IEnumerable<Object>> Members
        { get; set; }

        #endregion

        #region Overridden Methods       
        /// <summary>
        /// The base call comes first, followed by the two required-field checks and the domain-name
        /// check, each of which is handed the same metadata object.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);   
            
            // The label resource names the field for the check, while the value checked is the
            // display string, not the runtime argument.
            ValidateRequiredString(metadata, Activity_ResourceText.GetADGroupMembers_IP_Domain_Label, Domain_DisplayArg);
            // Unlike the checks on either side, this one receives the Domain argument itself and
            // the activity's DisplayName rather than a display string.
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, DisplayName);
            ValidateRequiredString (metadata, Activity_ResourceText.GetADGroupMembers_IP_GroupName_Label, GroupName_DisplayArg);            
        }

        /// <summary>
        /// The activity context is only usable during this call, so every input is read through it
        /// here and captured into ScriptArgument objects before ExecuteDebug runs.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArg = new List<ScriptArgument>();

            // m_dicRunParameters belongs to the base class and outlives a single run; clearing it
            // first means that no entries left by an earlier execution remain while this run's
            // arguments are assembled.
            m_dicRunParameters.Clear();

            // The Domain value passes through ActiveDirectoryUtil.CleanDNSpaces before it is
            // stored, while GroupName below goes in as read. Direction.ToString() on an InArgument
            // yields "In", which is the direction text every input here carries.
            lstArg.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            // The linked object is keyed by the same name as the script argument, "Domain", so the
            // value and its _Item object pair up. Keep both strings in step if either is renamed.
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            lstArg.Add(new ScriptArgument("GroupName", GroupName_ItemProp, typeof(string), GroupName.Get(context), GroupName.Direction.ToString(), true));
            AddLinkedOjbect("GroupName", GroupName_Item.Get(context));
            
            // AssemblyName is inherited and uses the overload without an item property, with two
            // trailing flags: true, then false.
            lstArg.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));

            // Outputs are given the context and the OutArgument object itself rather than a value
            // read with Get. The declared type matches the property's IEnumerable<Object>.
            lstArg.Add(new ScriptArgument("Members", typeof(IEnumerable<Object>), context, Members, false));       
            // Result is inherited from the base class and is declared to the list as Int32.
            lstArg.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            // ExecuteDebug is the last step and receives the list only after every input, linked
            // object and output has been added.
            ExecuteDebug(lstArg);
        }
        #endregion
    }


    /// <summary>
    /// This  returns user account information from the Active Directory store for a given object
    /// </summary>
    public sealed class GetADUserAccountInformation : ScriptActivity
    {       
        public GetADUserAccountInformation()
        {
            DisplayName = Activity_ResourceText.GetADUserAccountInformation_DisplayName;
        }

        #region Properties
        /// <summary>
        /// CommonName is required through CommonName_DisplayArg and goes into the list unchanged,
        /// without the CleanDNSpaces step that Domain gets.
        /// </summary>
        public InArgument<string> CommonName
        { get; set; }

        public string CommonName_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> CommonName_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string CommonName_ItemProp
        { get; set; }
        
        public InArgument<string> Domain
        { get; set; }

        public string Domain_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> Domain_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string Domain_ItemProp
        { get; set; }

        /// <summary>
        /// OrgUnit is optional here: CacheMetadata does not check OrgUnit_DisplayArg, and its
        /// script argument carries false as the last flag where Domain and CommonName carry true.
        /// </summary>
        public InArgument<string> OrgUnit
        { get; set; }

        public string OrgUnit_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> OrgUnit_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string OrgUnit_ItemProp
        { get; set; }

        /// <summary>
        /// LogonCount is declared as double, like UserAccountControl; both are filled through
        /// output entries added in Execute.
        /// </summary>
        public OutArgument<double> LogonCount
        { get; set; }

        public OutArgument<string> DistinguishedName
        { get; set; }

        public OutArgument<string> SAMAccountName
        { get; set; }

        public OutArgument<string> CN
        { get; set; }

        public OutArgument<string> ADSPath
        { get; set; }

        public OutArgument<string> ObjectCategory
        { get; set; }

        public OutArgument<double> UserAccountControl
        { get; set; }

        public OutArgument<string> Name
        { get; set; }

        public OutArgument<string> ObjectGUID
        { get; set; }

        public OutArgument<string> ObjectSID
        { get; set; }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Domain's display string and domain name are checked first, then CommonName's display
        /// string. OrgUnit is left unchecked.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            ValidateRequiredString (metadata, Activity_ResourceText.GetADUserAccountInformation_IP_Domain_Label, Domain_DisplayArg);
             ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, DisplayName);
            ValidateRequiredString (metadata, Activity_ResourceText.GetADUserAccountInformation_IP_CommonName_Label, CommonName_DisplayArg);
            
        }

        /// <summary>
        /// Three inputs, then AssemblyName, then ten named outputs, then Result go into the list,
        /// in that order, before ExecuteDebug.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArg = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            lstArg.Add(new ScriptArgument("CommonName", CommonName_ItemProp, typeof(string), CommonName.Get(context), CommonName.Direction.ToString(), true));
            AddLinkedOjbect("CommonName", CommonName_Item.Get(context));
            
            lstArg.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            // The OrgUnit item is registered as a linked object in the same way as the required
            // inputs, even though the field is not required.
            lstArg.Add(new ScriptArgument("OrgUnit", OrgUnit_ItemProp, typeof(string), OrgUnit.Get(context), OrgUnit.Direction.ToString(), false));
            AddLinkedOjbect("OrgUnit", OrgUnit_Item.Get(context));

            lstArg.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            
            // Each output's string name matches its property name exactly. Renaming a property
            // without changing its string here leaves the two out of step; note that ObjectSID is
            // added before ObjectGUID.
            lstArg.Add(new ScriptArgument("LogonCount", typeof(Int32), context, LogonCount, false));
            lstArg.Add(new ScriptArgument("DistinguishedName", typeof(String), context, DistinguishedName, false));
            lstArg.Add(new ScriptArgument("SAMAccountName", typeof(String), context, SAMAccountName, false));
            lstArg.Add(new ScriptArgument("CN", typeof(String), context, CN, false));
            lstArg.Add(new ScriptArgument("ADSPath", typeof(String), context, ADSPath, false));
            lstArg.Add(new ScriptArgument("ObjectCategory", typeof(String), context, ObjectCategory, false));
            lstArg.Add(new ScriptArgument("UserAccountControl", typeof(Int32), context, UserAccountControl, false));
            lstArg.Add(new ScriptArgument("Name", typeof(String), context, Name, false));
            lstArg.Add(new ScriptArgument("ObjectSID", typeof(String), context, ObjectSID, false));
            lstArg.Add(new ScriptArgument("ObjectGUID", typeof(String), context, ObjectGUID, false));
           
            lstArg.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            ExecuteDebug(lstArg);
        }
        #endregion
    }


    /// <summary>
    /// Join a local machine to an Active Directory Domain
    /// </summary>    
    public sealed class JoinDomain : ScriptActivity
    {        
        public JoinDomain()
        {
            DisplayName = Activity_ResourceText.JoinDomain_DisplayName;
        }

        #region Properties
        public InArgument<string> Domain
        { get; set; }

        public string Domain_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> Domain_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string Domain_ItemProp
        { get; set; }

        public InArgument<string> DomainUser
        { get; set; }

        public string DomainUser_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> DomainUser_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string DomainUser_ItemProp
        { get; set; }

        /// <summary>
        /// The password is typed as Password. Execute casts the value to string, which compiles
        /// only because Password has a conversion to string.
        /// </summary>
        public InArgument<Password> DomPassword
        { get; set; }

        public string DomPassword_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> DomPassword_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string DomPassword_ItemProp
        { get; set; }

        public InArgument<string> OrgUnit
        { get; set; }

        public string OrgUnit_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> OrgUnit_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string OrgUnit_ItemProp
        { get; set; }

        public InArgument<string> Data
        { get; set; }

        public string Data_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> Data_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string Data_ItemProp
        { get; set; }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// The Domain and DomainUser display strings are required. DomPassword and OrgUnit are not
        /// checked here.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);   
            
            ValidateRequiredString(metadata, Activity_ResourceText.JoinDomain_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, DisplayName);
            ValidateRequiredString (metadata, Activity_ResourceText.JoinDomain_IP_DomainUser_Label, DomainUser_DisplayArg);
        }

        /// <summary>
        /// Unlike the lookup activities, this one adds no output beyond Result.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArg = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            lstArg.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            
            lstArg.Add(new ScriptArgument("DomainUser", DomainUser_ItemProp, typeof(string), DomainUser.Get(context), DomainUser.Direction.ToString(), true));
            AddLinkedOjbect("DomainUser", DomainUser_Item.Get(context));
            
            // The password is cast to string and passed through EncryptUtil.Decrypt before it is
            // stored, while the declared type stays Password. It is the only input built with the
            // overload that carries both an item property and two trailing flags.
            lstArg.Add(new ScriptArgument("DomPassword", DomPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)DomPassword.Get(context)), DomPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("DomPassword", DomPassword_Item.Get(context));

            // OrgUnit carries true as its last flag here, while NewADGroup, RemoveADGroup and
            // GetADUserAccountInformation pass false for their OrgUnit.
            lstArg.Add(new ScriptArgument("OrgUnit", OrgUnit_ItemProp, typeof(string), OrgUnit.Get(context), OrgUnit.Direction.ToString(), true));
            AddLinkedOjbect("OrgUnit", OrgUnit_Item.Get(context));

            lstArg.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));    

            lstArg.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            ExecuteDebug(lstArg);
        }
        #endregion
    }

    /// <summary>
    /// This returns servers that are part of an Active Directory domain
    /// </summary>
    public sealed class ListADServers : ScriptActivity
    {               
        public ListADServers()
        {
            DisplayName = Activity_ResourceText.ListADServers_DisplayName;
        }

        #region Properties
        /// <summary>
        /// Define the domain you would like for the find. 
        /// </summary>
        public InArgument<string> Domain
        { get; set; }

        public string Domain_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> Domain_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string Domain_ItemProp
        { get; set; }

        /// <summary>
        /// The servers that are part of the specified domain
        /// </summary>
        public OutArgument<IEnumerable<Object>> ServerList
        { get; set; }

        #endregion

        #region Overridden Methods
        /// <summary>
        /// Domain is the only input, so it is the only one checked.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.ListADServers_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, DisplayName);
        }

        /// <summary>
        /// Result is added before ServerList here. GetADGroupMembers does it the other way round,
        /// adding its output before Result.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArg = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            lstArg.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            lstArg.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));

            lstArg.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));
            lstArg.Add(new ScriptArgument("ServerList", typeof(IEnumerable<Object>), context, ServerList, false));

            ExecuteDebug(lstArg);
        }
        #endregion
    }

    /// <summary>
    /// Returns global catalog servers
    /// </summary>
    public sealed class ListGlobalCatalogServersInformation : ScriptActivity
    {
        /// <summary>
        /// [Forest GC Array] - Contains Global Catalog Servers information
        /// </summary>
        public OutArgument<IEnumerable<Object>> ForestGCArray
        { get; set; }

        /// <summary>
        /// The number of rows contained in the global catalog servers array
        /// </summary>
        public OutArgument<Int32> ForestGCArrayRowCount
        { get; set; }

        public ListGlobalCatalogServersInformation()
        {
            DisplayName = Activity_ResourceText.ListGlobalCatalogServersInformation_DisplayName;
        }

        /// <summary>
        /// This only calls the base; with no input arguments there is no display string or domain
        /// name to check.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        /// <summary>
        /// The list holds only the two outputs and Result, with no AssemblyName entry and no linked
        /// objects, so nothing from this activity's inputs reaches ExecuteDebug.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArg = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            lstArg.Add(new ScriptArgument("ForestGCArray", typeof(IEnumerable<Object>), context, ForestGCArray, false));
            // The row count is declared as Int32 to match OutArgument<Int32>. It is a separate
            // output from the array and is not derived from it here.
            lstArg.Add(new ScriptArgument("ForestGCArrayRowCount", typeof(Int32), context, ForestGCArrayRowCount, false));
          
            lstArg.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            ExecuteDebug(lstArg);
        }
    }

    /// <summary>
    /// This returns servers that are part of an Active Directory domain
    /// </summary>
    public sealed class ListServersInDomainByOS : ScriptActivity
    {
        public ListServersInDomainByOS()
        {
            DisplayName = Activity_ResourceText.ListServersInDomainByOS_DisplayName;

            // Each flag is assigned a plain true, which Windows Workflow turns into an
            // InArgument<bool> holding that literal through its implicit conversion. A newly
            // placed activity therefore starts with all four flags set until the designer sets one
            // to false or binds an expression.
            this.UseWin2k = true;
            this.UseWin2k3 = true;
            this.UseWin2k8 = true;
            this.UseWin2k12 = true;
        }

        #region Properties
        public InArgument<string> Domain
        { get; set; }

        public string Domain_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> Domain_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string Domain_ItemProp
        { get; set; }       

        public InArgument<bool> UseWin2k
        { get; set; }

        public InArgument<bool> UseWin2k3
        { get; set; }

        public InArgument<bool> UseWin2k8
        { get; set; }

        public InArgument<bool> UseWin2k12
        { get; set; }

        /// <summary>
        /// A string array containing the active directory objects that are members of the specified OS versions
        /// </summary>
        public OutArgument<IEnumerable<Object>> ServerList
        { get; set; }
        #endregion

        #region Overridden Methods       
        /// <summary>
        /// Domain is the only input checked; the four OS flags get their defaults from the
        /// constructor and have no check.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.ListServersInDomainByOS_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, DisplayName);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArg = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            lstArg.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            // The flags use the overload without an item property and get no linked objects, since
            // they have no _Item or _ItemProp companions. The last flag is true for UseWin2k and
            // UseWin2k3 but false for UseWin2k8 and UseWin2k12.
            lstArg.Add(new ScriptArgument("UseWin2k", typeof(Boolean), UseWin2k.Get(context), UseWin2k.Direction.ToString(), true));

            lstArg.Add(new ScriptArgument("UseWin2k3", typeof(Boolean), UseWin2k3.Get(context), UseWin2k3.Direction.ToString(), true));

            lstArg.Add(new ScriptArgument("UseWin2k8", typeof(Boolean), UseWin2k8.Get(context), UseWin2k8.Direction.ToString(), false));

            lstArg.Add(new ScriptArgument("UseWin2k12", typeof(Boolean), UseWin2k12.Get(context), UseWin2k12.Direction.ToString(), false));

            lstArg.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));

            lstArg.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));
            // ServerList is declared as IEnumerable<Object> to match the output property and is
            // added after Result, as in ListADServers.
            lstArg.Add(new ScriptArgument("ServerList", typeof(IEnumerable<Object>), context, ServerList, false));

            ExecuteDebug(lstArg);
        }
        #endregion
    }
   
    /// <summary>
    /// Create a new local group via an Active Directory Domain Controller
    /// </summary>    
    public sealed class NewADGroup : ScriptActivity
    {                  

        /// <summary>
        /// The name of the group to create
        /// </summary>
        public InArgument<string> GroupName
        { get; set; }

        public string GroupName_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> GroupName_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string GroupName_ItemProp
        { get; set; }

        public InArgument<string> Domain
        { get; set; }

        public string Domain_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> Domain_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string Domain_ItemProp
        { get; set; }

        /// <summary>
        /// The lowercase-first name is used unchanged as both the script argument name and the
        /// linked-object key in Execute. Renaming the property alone does not change those string
        /// keys.
        /// </summary>
        public InArgument<string> samAccountName
        { get; set; }

        public string samAccountName_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> samAccountName_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string samAccountName_ItemProp
        { get; set; }

        public InArgument<string> OrgUnit
        { get; set; }

        public string OrgUnit_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> OrgUnit_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string OrgUnit_ItemProp
        { get; set; }


        public NewADGroup()
        {
            DisplayName = Activity_ResourceText.NewADGroup_DisplayName;
        }

        #region Overridden Methods       
        /// <summary>
        /// Domain is checked before GroupName. samAccountName and OrgUnit are optional and not
        /// checked.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.NewADGroup_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, DisplayName);
            ValidateRequiredString(metadata, Activity_ResourceText.NewADGroup_IP_GroupName_Label, GroupName_DisplayArg);
        }

        /// <summary>
        /// GroupName is added first here, ahead of Domain. Each of the four inputs keeps its linked
        /// object under the same key as its script argument.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArg = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            lstArg.Add(new ScriptArgument("GroupName", GroupName_ItemProp, typeof(string), GroupName.Get(context), GroupName.Direction.ToString(), true));
            AddLinkedOjbect("GroupName", GroupName_Item.Get(context));

            lstArg.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            // In this class the last flag is true for the two inputs that CacheMetadata requires
            // and false for the two it does not.
            lstArg.Add(new ScriptArgument("samAccountName", samAccountName_ItemProp, typeof(string), samAccountName.Get(context), samAccountName.Direction.ToString(), false));
            AddLinkedOjbect("samAccountName", samAccountName_Item.Get(context));

            lstArg.Add(new ScriptArgument("OrgUnit", OrgUnit_ItemProp, typeof(string), OrgUnit.Get(context), OrgUnit.Direction.ToString(), false));
            AddLinkedOjbect("OrgUnit", OrgUnit_Item.Get(context));

            lstArg.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));    

            lstArg.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            ExecuteDebug(lstArg);
        }
        #endregion
    }
    
    /// <summary>
    /// Remove a group from an Active Directory Domain Controller
    /// </summary>    
    public sealed class RemoveADGroup : ScriptActivity
    {       

        public InArgument<string> CommonName
        { get; set; }

        public string CommonName_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> CommonName_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string CommonName_ItemProp
        { get; set; }

        public InArgument<string> Domain
        { get; set; }

        public string Domain_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> Domain_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string Domain_ItemProp
        { get; set; }

        public InArgument<string> OrgUnit
        { get; set; }

        public string OrgUnit_DisplayArg
        { get; set; }
        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> OrgUnit_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string OrgUnit_ItemProp
        { get; set; }

        public RemoveADGroup()
        {
            DisplayName = Activity_ResourceText.RemoveADGroup_DisplayName;
        }

        #region Overridden Methods
        /// <summary>
        /// Domain is checked first, then CommonName; OrgUnit is not checked.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.RemoveADGroup_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, DisplayName);
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveADGroup_IP_CommonName_Label, CommonName_DisplayArg);
        }

        /// <summary>
        /// This follows the same steps as NewADGroup's Execute, with CommonName in place of
        /// GroupName and no samAccountName. Result is the only output.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArg = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            lstArg.Add(new ScriptArgument("CommonName", CommonName_ItemProp, typeof(string), CommonName.Get(context), CommonName.Direction.ToString(), true));
            AddLinkedOjbect("CommonName", CommonName_Item.Get(context));

            lstArg.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            lstArg.Add(new ScriptArgument("OrgUnit", OrgUnit_ItemProp, typeof(string), OrgUnit.Get(context), OrgUnit.Direction.ToString(), false));
            AddLinkedOjbect("OrgUnit", OrgUnit_Item.Get(context));

            lstArg.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));    

            lstArg.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            ExecuteDebug(lstArg);
        }
        #endregion
    }

    /// <summary>
    /// Remove a user from an Active Directory group
    /// </summary>
    public sealed class RemoveADGroupMember : ScriptActivity
    {
        public RemoveADGroupMember()
        {
            DisplayName = Activity_ResourceText.RemoveADGroupMember_DisplayName;
        }

        #region Properties
        /// <summary>
        /// The value is passed under the name "User" rather than "UserDN", and validation uses
        /// UserDN_DisplayArg with a label resource named for User.
        /// </summary>
        public InArgument<string> UserDN
        { get; set; }

        public string UserDN_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> UserDN_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string UserDN_ItemProp
        { get; set; }

        public InArgument<string> Domain
        { get; set; }

        public string Domain_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> Domain_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string Domain_ItemProp
        { get; set; }

        /// <summary>
        /// Likewise, this value is passed under the name "Group", and its check uses a label
        /// resource named for Group.
        /// </summary>
        public InArgument<string> GroupDN
        { get; set; }

        public string GroupDN_DisplayArg
        { get; set; }

        /// <summary>
        /// Display Arg's grid attribute name
        /// </summary>
        public InArgument<object> GroupDN_Item
        { get; set; }

        /// <summary>
        /// Display Arg's prop attribute name
        /// </summary>
        public string GroupDN_ItemProp
        { get; set; }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// The checks run User, then Group, then Domain, whereas the other activities with a Domain
        /// check it first.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.RemoveADGroupMember_IP_User_Label, UserDN_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveADGroupMember_IP_Group_Label, GroupDN_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveADGroupMember_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, DisplayName);
        }

        /// <summary>
        /// All three inputs are required and carry true as the last flag. Domain is the only one
        /// passed through CleanDNSpaces; User and Group go in as read.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArg = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // The script argument is named "User", and its linked object is keyed the same.
            lstArg.Add(new ScriptArgument("User", UserDN_ItemProp, typeof(string), UserDN.Get(context), UserDN.Direction.ToString(), true));
            AddLinkedOjbect("User", UserDN_Item.Get(context));

            // The script argument is named "Group", and its linked object is keyed the same.
            lstArg.Add(new ScriptArgument("Group", GroupDN_ItemProp, typeof(string), GroupDN.Get(context), GroupDN.Direction.ToString(), true));
            AddLinkedOjbect("Group", GroupDN_Item.Get(context));        

            lstArg.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            lstArg.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));    

            // Result is the only output this activity adds.
            lstArg.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            ExecuteDebug(lstArg);
        }
        #endregion
    }
}
