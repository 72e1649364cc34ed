using System;
using System.Activities;
using System.Collections.Generic;
using log4net;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Activity for RequireADUserPasswordChange command
    /// </summary>
    public sealed class RequireADUserPasswordChange : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RequireADUserPasswordChange()
        {
            // Only the display name is set; UserName and Domain have no defaults and are enforced
            // in CacheMetadata.
            DisplayName = Activity_ResourceText.RequireADUserPasswordChange_DisplayName;
        }



        /// <summary>
        /// User name
        /// </summary>
        public InArgument<string> UserName { get; set; }
        /// <summary>
        /// User name display name
        /// </summary>
        public string UserName_DisplayArg { get; set; }
        /// <summary>
        /// User name item
        /// </summary>
        public InArgument<Object> UserName_Item { get; set; }
        /// <summary>
        /// User name item property name
        /// </summary>
        public string UserName_ItemProp { get; set; }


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



        ///// <summary>
        ///// Cahce metadata
        ///// </summary>
        ///// <param name="metadata">NativeActivityMetadata</param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Both user name and domain must be filled in before the workflow validates.
            ValidateRequiredString(metadata, Activity_ResourceText.RequireADUserPasswordChange_IP_UserName_Label, UserName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.RequireADUserPasswordChange_IP_Domain_Label, Domain_DisplayArg);

            // Checks the domain value's form as well as its presence; the display name tags any
            // resulting error.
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
            oRunParm.Add(new ScriptArgument("UserName", UserName_ItemProp, typeof(string), UserName.Get(context), UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));
            // Spaces in the domain name are normalised before the script sees it, so the script
            // receives the cleaned form, not the raw input.
            oRunParm.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            // The extra false flag sets AssemblyName apart from the user-facing arguments.
            oRunParm.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            oRunParm.Add(new ScriptArgument("Result", typeof(int), context, Result));
            
            // Result is written from the script's outcome during this call.
            ExecuteDebug(oRunParm);
        }
    }
}
