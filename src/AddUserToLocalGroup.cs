/*
 * Defines a Windows Workflow activity that collects four string inputs (Computer, UserName,
 * GroupName and Domain) into a list of ScriptArgument objects. It hands that list, together with
 * the inherited Int32 Result output, to the inherited ExecuteDebug. Each input is a group of four
 * properties: the bound value, a display string that CacheMetadata validates, an object registered
 * through AddLinkedOjbect, and an item-property string passed to the ScriptArgument. CacheMetadata
 * runs when the workflow is validated; Execute runs each time the activity executes.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.DirectoryServices;

namespace PolicyExecutor
{
    public sealed class AddUserToLocalGroup : ScriptActivity
    {
        public InArgument<string> Computer
        {
            get;
            set;
        }
        public string Computer_DisplayArg
        { get; set; }
        public System.Activities.InArgument<object> Computer_Item
        {
            get;
            set;
        }
        public string Computer_ItemProp
        { get; set; }
        public InArgument<string> UserName
        {
            get;
            set;
        }
        public string UserName_DisplayArg
        { get; set; }
        public System.Activities.InArgument<object> UserName_Item
        {
            get;
            set;
        }
        public string UserName_ItemProp
        { get; set; }
        public InArgument<string> Domain
        {
            get;
            set;
        }
        public string Domain_DisplayArg
        { get; set; }
        public System.Activities.InArgument<object> Domain_Item
        {
            get;
            set;
        }
        public string Domain_ItemProp
        { get; set; }
        public InArgument<string> GroupName
        {
            get;
            set;
        }
        public string GroupName_DisplayArg
        { get; set; }
        public System.Activities.InArgument<object> GroupName_Item
        {
            get;
            set;
        }
        public string GroupName_ItemProp
        { get; set; }

        public AddUserToLocalGroup()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.AddUserToLocalGroup_DisplayName;
        }

        /// <summary>
        /// Validation reads the _DisplayArg strings, not the bound InArgument expressions, so it
        /// depends on what the designer stored in them. Domain has no check and may be left empty.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddUserToLocalGroup_IP_UserName_Label, UserName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddUserToLocalGroup_IP_GroupName_Label, GroupName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddUserToLocalGroup_IP_Computer_Label, Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            // The inherited run-parameter dictionary is emptied before this execution adds
            // anything. Otherwise, whatever an earlier execution of the same activity instance
            // left in it would still be there.
            m_dicRunParameters.Clear();

            // Direction.ToString() on an InArgument gives "In". Each input is added as a
            // ScriptArgument, and then its _Item object is registered under the same name string,
            // so keep both names in step when renaming an input.
            actArguments.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            actArguments.Add(new ScriptArgument("UserName", this.UserName_ItemProp, typeof(string), this.UserName.Get(context), this.UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));

            actArguments.Add(new ScriptArgument("GroupName", this.GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            AddLinkedOjbect("GroupName", GroupName_Item.Get(context));

            actArguments.Add(new ScriptArgument("Domain", this.Domain_ItemProp, typeof(string), this.Domain.Get(context), this.Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            // Result goes last and uses the overload that takes the context and the output
            // argument itself rather than a value read from it.
            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));
            ExecuteDebug(actArguments);
        }

    }
}
