using System;
using System.Activities;
using System.Collections.Generic;
using log4net;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Activity for SetADAccountPassword command
    /// </summary>
    public sealed class SetADAccountPassword : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SetADAccountPassword()
        {
            // No defaults are set; Domain, UserDN and Password are all enforced in CacheMetadata.
            DisplayName = Activity_ResourceText.SetADAccountPassword_DisplayName;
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
        /// The CommonName
        /// </summary>
        public InArgument<string> CommonName { get; set; }
        /// <summary>
        /// The CommonName display name
        /// </summary>
        public string CommonName_DisplayArg { get; set; }
        /// <summary>
        /// The CommonName item
        /// </summary>
        public InArgument<Object> CommonName_Item { get; set; }
        /// <summary>
        /// The CommonName item property name
        /// </summary>
        public string CommonName_ItemProp { get; set; }


        /// <summary>
        /// UserDN, In Active Directory Domain Service, user DN or Distinguished Name is the DN
        /// </summary>
        public InArgument<string> UserDN { get; set; }
        /// <summary>
        /// The UserDN display name
        /// </summary>
        public string UserDN_DisplayArg { get; set; }
        /// <summary>
        /// The UserDN item
        /// </summary>
        public InArgument<Object> UserDN_Item { get; set; }
        /// <summary>
        /// The UserDN item property name
        /// </summary>
        public string UserDN_ItemProp { get; set; }


        /// <summary>
        /// Password, the password
        /// </summary>
        public InArgument<Password> Password { get; set; }
        /// <summary>
        /// Password display name
        /// </summary>
        public string Password_DisplayArg { get; set; }
        /// <summary>
        /// Password item
        /// </summary>
        public InArgument<Object> Password_Item { get; set; }
        /// <summary>
        /// Password item property name
        /// </summary>
        public string Password_ItemProp { get; set; }


        ///// <summary>
        ///// Cahce metadata
        ///// </summary>
        ///// <param name="metadata">NativeActivityMetadata</param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Domain needs both a value and a valid domain-name form.
            ValidateRequiredString(metadata, Activity_ResourceText.SetADAccountPassword_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, DisplayName);

            // UserDN must be present and parse as a distinguished name; CommonName has no such
            // check.
            ValidateRequiredString(metadata, Activity_ResourceText.SetADAccountPassword_IP_UserDN_Label, UserDN_DisplayArg);
            ActiveDirectoryUtil.ValidateDistinguishedNameArgument(metadata, UserDN, DisplayName);

            // Only presence of the password is checked here; its content is handled in Execute.
            ValidateRequiredString(metadata, Activity_ResourceText.SetADAccountPassword_IP_Password_Label, Password_DisplayArg);
        }


        /// <summary>
        /// Execute method  
        /// </summary>
        /// <param name="context">NativeActivityContext</param>
        protected override void Execute(NativeActivityContext context)
        {
            var oRunParm = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // The domain is space-cleaned before it reaches the script.
            oRunParm.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            // CommonName and UserDN pass false, unlike Domain and Password.
            oRunParm.Add(new ScriptArgument("CommonName", CommonName_ItemProp, typeof(string), CommonName.Get(context), CommonName.Direction.ToString(), false));
            AddLinkedOjbect("CommonName", CommonName_Item.Get(context));
            oRunParm.Add(new ScriptArgument("UserDN", UserDN_ItemProp, typeof(string), UserDN.Get(context), UserDN.Direction.ToString(), false));
            AddLinkedOjbect("UserDN", UserDN_Item.Get(context));
            // The stored password value is decrypted just before it is handed to the script; the
            // cast to string assumes the Password value converts to the encrypted text. The extra
            // false flag sets it apart like AssemblyName.
            oRunParm.Add(new ScriptArgument("Password", Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
            // The linked password item is registered under the same name as the argument.
            AddLinkedOjbect("Password", Password_Item.Get(context));
            oRunParm.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            oRunParm.Add(new ScriptArgument("Result", typeof(int), context, Result));
            
            // Result is written from the script outcome during this call.
            ExecuteDebug(oRunParm);
        }
    }
}
