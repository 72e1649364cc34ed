/*
 * Defines sealed ScriptActivity workflow activities that differ in their inputs and outputs but
 * follow the same two steps. CacheMetadata runs when the workflow is validated and calls
 * ValidateRequiredString on the _DisplayArg strings of the inputs each activity treats as
 * required. Execute empties the inherited m_dicRunParameters and reads each input from the context
 * into a ScriptArgument, registering the input's _Item object through AddLinkedOjbect under the
 * same name. It then appends any outputs together with the Int32 Result and passes the list to
 * ExecuteDebug. The two activities that take a Password pass it through EncryptUtil.Decrypt before
 * it enters the list.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.DirectoryServices;

namespace PolicyExecutor
{
    /// <summary>
    /// Takes Computer, UserName, Password and Description. Password is required through its
    /// attribute; the other three are required through ValidateRequiredString on their display
    /// strings.
    /// </summary>
    public sealed class CreateLocalUser : ScriptActivity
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
        /// <summary>
        /// With [RequiredArgument], the workflow runtime reports a validation error when Password
        /// is not bound. For that reason, CacheMetadata does not check a Password display string.
        /// </summary>
        [RequiredArgument]
        public InArgument<Password> Password
        {
            get;
            set;
        }
        public string Password_DisplayArg
        { get; set; }
        public System.Activities.InArgument<object> Password_Item
        {
            get;
            set;
        }
        public string Password_ItemProp
        { get; set; }
        public InArgument<string> Description
        {
            get;
            set;
        }
        public string Description_DisplayArg 
        { get; set; }
        public System.Activities.InArgument<object> Description_Item
        {
            get;
            set;
        }
        public string Description_ItemProp 
        { get; set; }

        public CreateLocalUser()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.CreateLocalUser_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Description is checked as required here, like UserName and Computer, so an empty
            // Description display string fails validation for this activity.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.CreateLocalUser_IP_UserName_Label, UserName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.CreateLocalUser_IP_Description_Label, Description_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.CreateLocalUser_IP_Computer_Label, Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            // Cleared first so that parameters from an earlier execution of this instance do not
            // remain alongside the ones added below.
            m_dicRunParameters.Clear();
            
            // The Password value is cast to string and passed through EncryptUtil.Decrypt, and the
            // result of Decrypt is what goes into the ScriptArgument. This call passes one more
            // trailing false than the string inputs do. Password is added first here, whereas
            // SetLocalUserPassword adds it after Computer and UserName.
            actArguments.Add(new ScriptArgument("Password", this.Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));            
            AddLinkedOjbect("Password", Password_Item.Get(context));

            actArguments.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            actArguments.Add(new ScriptArgument("UserName", this.UserName_ItemProp, typeof(string), this.UserName.Get(context), this.UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));

            actArguments.Add(new ScriptArgument("Description", this.Description_ItemProp, typeof(string), this.Description.Get(context), this.Description.Direction.ToString(), true));
            AddLinkedOjbect("Description", Description_Item.Get(context));

            // Result is appended after all inputs, with the context and the output argument rather
            // than a value.
            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));            
            ExecuteDebug(actArguments);
        }

    }

    /// <summary>
    /// Needs Computer and UserName, and both have their display strings checked in CacheMetadata.
    /// </summary>
    public sealed class DeleteLocalUser : ScriptActivity
    {
        public DeleteLocalUser()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.DeleteLocalUser_DisplayName;
        }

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

        public OutArgument<List<EventLogEntry>> Events
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Computer is validated before UserName here, the reverse of the order used by
            // CreateLocalUser.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.DeleteLocalUser_IP_Computer_Label, Computer_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.DeleteLocalUser_IP_UserName_Label, UserName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            // Emptied before any argument of this execution is added.
            m_dicRunParameters.Clear();

            actArguments.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            actArguments.Add(new ScriptArgument("UserName", this.UserName_ItemProp, typeof(string), this.UserName.Get(context), this.UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));

            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));          
            ExecuteDebug(actArguments);
        }

    }

    /// <summary>
    /// Has no Computer input, so its argument list holds only UserName and Result.
    /// </summary>
    public sealed class DisableLocalUser : ScriptActivity
    {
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

        public DisableLocalUser()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.DisableLocalUser_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // UserName is the only input, and it must have a non-empty display string.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.DisableLocalUser_IP_UserName_Label, UserName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            actArguments.Add(new ScriptArgument("UserName", this.UserName_ItemProp, typeof(string), this.UserName.Get(context), this.UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));

            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));      
            ExecuteDebug(actArguments);
        }

    }
    /// <summary>
    /// Has the same shape as DisableLocalUser (one required UserName input plus Result); only the
    /// resource strings differ.
    /// </summary>
    public sealed class EnableLocalUser : ScriptActivity
    {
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

        public EnableLocalUser()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.EnableLocalUser_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.EnableLocalUser_IP_UserName_Label, UserName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            actArguments.Add(new ScriptArgument("UserName", this.UserName_ItemProp, typeof(string), this.UserName.Get(context), this.UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));

            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));         
            ExecuteDebug(actArguments);
        }

    }
    /// <summary>
    /// Takes Computer and fills the Users output. CacheMetadata only calls the base, so Computer is
    /// not validated and an empty Computer display string is accepted.
    /// </summary>
    public sealed class GetLocalUsers : ScriptActivity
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

        public OutArgument<IEnumerable<dynamic>> Users
        {
            get;
            set;
        }

        public GetLocalUsers()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetLocalUsers_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            actArguments.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            // Users gets a ResultsFormatterDic built from the four names AccountName, FullName,
            // Description and Sid, with the tag "object". GetLoggedOnUsers passes its Users output
            // with no formatter.
            actArguments.Add(new ScriptArgument("Users"
                    , typeof(IEnumerable<dynamic>)
                    , context
                    , Users, false, new ResultsFormatterDic(new List<string> { "AccountName", "FullName", "Description", "Sid" }, "object")));
            
            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));            
            ExecuteDebug(actArguments);
        }

    }
    /// <summary>
    /// Reads a Computer and a Group and fills the Users output.
    /// </summary>
    public sealed class GetLocalUsersInGroup : ScriptActivity
    {
        public GetLocalUsersInGroup()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetLocalUsersInGroup_DisplayName;
            // A non-empty default means the Computer check in CacheMetadata passes for a newly
            // created activity. If the designer clears the string, the check applies again.
            this.Computer_DisplayArg = ".";
        }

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
        public InArgument<string> Group
        {
            get;
            set;
        } 
        public string Group_DisplayArg
        { get; set; }
        public System.Activities.InArgument<object> Group_Item
        {
            get;
            set;
        }
        public string Group_ItemProp
        { get; set; }

        public OutArgument<IEnumerable<dynamic>> Users
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The label here is the literal "Computer", while the Group check below takes its
            // label from a resource string.
            ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetLocalUsersInGroup_IP_Group_Label, Group_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            actArguments.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            actArguments.Add(new ScriptArgument("Group", this.Group_ItemProp, typeof(string), this.Group.Get(context), this.Group.Direction.ToString(), true, new ResultFormatterString("Group", ResultFormatterString.StringResultType.Object)));
            AddLinkedOjbect("Group", Group_Item.Get(context));

            // The formatter names here (Name, Group and Sid) come from a string array, whereas
            // GetLocalUsers and GetLocalGroups use a List<string>.
            actArguments.Add(new ScriptArgument("Users"
                , typeof(IEnumerable<dynamic>)
                , context
                , Users, false, new ResultsFormatterDic(new string[] { "Name", "Group", "Sid" }, "object")));
            
            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));            
            ExecuteDebug(actArguments);
        }

    }
    /// <summary>
    /// Takes a required Computer and fills the Users output.
    /// </summary>
    public sealed class GetLoggedOnUsers : ScriptActivity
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

        public OutArgument<IEnumerable<dynamic>> Users
        {
            get;
            set;
        }

        public GetLoggedOnUsers()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetLoggedOnUsers_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetLoggedOnUsers_IP_Computer_Label, Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            actArguments.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            // Users is added without a formatter, unlike the Users output of GetLocalUsers and
            // GetLocalUsersInGroup.
            actArguments.Add(new ScriptArgument("Users", typeof(IEnumerable<dynamic>), context, Users, false));
            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));            
            ExecuteDebug(actArguments);
        }

    }
    /// <summary>
    /// Has no inputs, so CacheMetadata checks nothing and Execute builds only two arguments.
    /// </summary>
    public sealed class ListLocalProfiles : ScriptActivity
    {
        public ListLocalProfiles()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ListLocalProfiles_DisplayName;
        }

        public OutArgument<IEnumerable<dynamic>> ProfileList
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            
            // Result is added before ProfileList here, the reverse of the other activities, which
            // add their outputs first and Result last.
            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));
            actArguments.Add(new ScriptArgument("ProfileList", typeof(IEnumerable<dynamic>), context, ProfileList, false));
            ExecuteDebug(actArguments);
        }

    }
    /// <summary>
    /// Takes a ProfileName and a RemoveAll flag. The flag decides at validation time whether
    /// ProfileName must be filled in.
    /// </summary>
    public sealed class RemoveLocalProfiles : ScriptActivity
    {
        public RemoveLocalProfiles()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RemoveLocalProfiles_DisplayName;
            // Assigning a bool to an InArgument<bool> wraps it in a Literal<bool>, which is the
            // expression CacheMetadata looks for. With this default, the ProfileName check is
            // active.
            this.RemoveAll = false;
        }

        public InArgument<string> ProfileName
        {
            get;
            set;
        } 
        public string ProfileName_DisplayArg
        { get; set; }
        public System.Activities.InArgument<object> ProfileName_Item
        {
            get;
            set;
        }
        public string ProfileName_ItemProp
        { get; set; }
        public InArgument<bool> RemoveAll
        {
            get;
            set;
        } 
        public System.Activities.InArgument<object> RemoveAll_Item
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // This check assumes RemoveAll is set; a variable or other expression bound to it is
            // known only at run time, so ProfileName is not checked then. When RemoveAll is true,
            // ProfileName may be empty.
            Literal<bool> removeAllLiteral = RemoveAll.Expression as Literal<bool>;
            // For example, the constructor's Literal<bool>(false) enters this block, so a new
            // activity with an empty ProfileName display string fails validation until RemoveAll
            // is set to true.
            if (removeAllLiteral != null && !removeAllLiteral.Value)
            {
                ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveLocalProfiles_IP_ProfileName_Label, ProfileName_DisplayArg);
            }            
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // ProfileName is passed even when RemoveAll is true and the name may be empty.
            actArguments.Add(new ScriptArgument("ProfileName", this.ProfileName_ItemProp, typeof(string), this.ProfileName.Get(context), this.ProfileName.Direction.ToString(), true));
            AddLinkedOjbect("ProfileName", ProfileName_Item.Get(context));
            // RemoveAll has no _DisplayArg or _ItemProp property, so it uses the overload without
            // an item-property string. The bool read from the context is passed with
            // typeof(string) as its declared type.
            actArguments.Add(new ScriptArgument("RemoveAll", typeof(string), RemoveAll.Get(context), RemoveAll.Direction.ToString(), true));
            AddLinkedOjbect("RemoveAll", RemoveAll_Item.Get(context));
            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));            
            ExecuteDebug(actArguments);
        }

    }
    /// <summary>
    /// Has the same four inputs, validation calls and argument order as AddUserToLocalGroup, with
    /// Domain unchecked in both. Only the resource strings differ.
    /// </summary>
    public sealed class RemoveUserFromLocalGroup : ScriptActivity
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

        public RemoveUserFromLocalGroup()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RemoveUserFromLocalGroup_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveUserFromLocalGroup_IP_UserName_Label, UserName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveUserFromLocalGroup_IP_GroupName_Label, GroupName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveUserFromLocalGroup_IP_Computer_Label, Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // The four inputs are added in the same order as in AddUserToLocalGroup, and each is
            // paired with its linked object under the same name.
            actArguments.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            actArguments.Add(new ScriptArgument("UserName", this.UserName_ItemProp, typeof(string), this.UserName.Get(context), this.UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));

            actArguments.Add(new ScriptArgument("GroupName", this.GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            AddLinkedOjbect("GroupName", GroupName_Item.Get(context));

            actArguments.Add(new ScriptArgument("Domain", this.Domain_ItemProp, typeof(string), this.Domain.Get(context), this.Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));            
            ExecuteDebug(actArguments);
        }

    }
    /// <summary>
    /// Takes UserName, NewUserName and FullName, and has no Computer input.
    /// </summary>
    public sealed class RenameLocalUserAccount : ScriptActivity
    {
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
        public InArgument<string> NewUserName
        {
            get;
            set;
        } 
        public string NewUserName_DisplayArg
        { get; set; }
        public System.Activities.InArgument<object> NewUserName_Item
        {
            get;
            set;
        }
        public string NewUserName_ItemProp 
        { get; set; }
        public InArgument<string> FullName
        {
            get;
            set;
        } 
        public string FullName_DisplayArg 
        { get; set; }
        public System.Activities.InArgument<object> FullName_Item
        {
            get;
            set;
        }
        public string FullName_ItemProp
        { get; set; }

        public RenameLocalUserAccount()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RenameLocalUserAccount_DisplayName;
        }

        /// <summary>
        /// FullName is not checked, so only UserName and NewUserName must have display strings.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RenameLocalUserAccount_IP_UserName_Label, UserName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RenameLocalUserAccount_IP_NewUserName_Label, NewUserName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            actArguments.Add(new ScriptArgument("UserName", this.UserName_ItemProp, typeof(string), this.UserName.Get(context), this.UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));

            actArguments.Add(new ScriptArgument("NewUserName", this.NewUserName_ItemProp, typeof(string), this.NewUserName.Get(context), this.NewUserName.Direction.ToString(), true));
            AddLinkedOjbect("NewUserName", NewUserName_Item.Get(context));

            // FullName is passed with false in the position after the direction string, where
            // every other string input in this file passes true.
            actArguments.Add(new ScriptArgument("FullName", this.FullName_ItemProp, typeof(string), this.FullName.Get(context), this.FullName.Direction.ToString(), false));
            AddLinkedOjbect("FullName", FullName_Item.Get(context));

            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));            
            ExecuteDebug(actArguments);
        }

    }
    /// <summary>
    /// Takes Computer, UserName and a required Password.
    /// </summary>
    public sealed class SetLocalUserPassword : ScriptActivity
    {
        public SetLocalUserPassword()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.SetLocalUserPassword_DisplayName;
        }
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
        /// <summary>
        /// As in CreateLocalUser, the attribute makes the runtime require a bound Password, so
        /// CacheMetadata checks only Computer and UserName.
        /// </summary>
        [RequiredArgument]
        public InArgument<Password> Password
        {
            get;
            set;
        } 
        public string Password_DisplayArg 
        { get; set; }
        public System.Activities.InArgument<object> Password_Item
        {
            get;
            set;
        }
        public string Password_ItemProp
        { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SetLocalUserPassword_IP_Computer_Label, Computer_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SetLocalUserPassword_IP_UserName_Label, UserName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            actArguments.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            actArguments.Add(new ScriptArgument("UserName", this.UserName_ItemProp, typeof(string), this.UserName.Get(context), this.UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));
            // Password is decrypted the same way as in CreateLocalUser, but here it is added after
            // Computer and UserName rather than first.
            actArguments.Add(new ScriptArgument("Password", this.Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
            AddLinkedOjbect("Password", Password_Item.Get(context));
            // Result closes the list before ExecuteDebug receives it.
            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));            
            ExecuteDebug(actArguments);
        }

    }
}
