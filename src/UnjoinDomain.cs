/*
 * Defines a workflow activity that unjoins a computer from a domain by passing the computer name,
 * a user and a password to a script through the ScriptActivity base. CacheMetadata requires
 * display values only for the computer and user. Execute clears the inherited run-parameter
 * dictionary, adds each input as a ScriptArgument with its linked item, appends the Result output,
 * and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class UnjoinDomain : ScriptActivity
    {
        public UnjoinDomain()
        {
            this.DisplayName = Activity_ResourceText.UnjoinDomain_DisplayName;
        }
        /// <summary>
        /// Each input comes with a _DisplayArg checked at design time, an _Item recorded with
        /// AddLinkedOjbect, and an _ItemProp passed into its ScriptArgument.
        /// </summary>
        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg{ get; set; }
        public InArgument<object> Computer_Item{ get; set; }
        public string Computer_ItemProp { get; set; }

        public InArgument<string> ComputerUser { get; set; }
        public string ComputerUser_DisplayArg{ get; set; }
        public InArgument<object> ComputerUser_Item{ get; set; }
        public string ComputerUser_ItemProp { get; set; }

        /// <summary>
        /// ComputerPassword has no required-value check in CacheMetadata, so an empty password
        /// reaches Decrypt unchecked.
        /// </summary>
        public InArgument<Password> ComputerPassword { get; set; }
        public string ComputerPassword_DisplayArg{ get; set; }
        public InArgument<object> ComputerPassword_Item{ get; set; }
        public string ComputerPassword_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // After base registration, only Computer and ComputerUser are validated.
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.UnjoinDomain_IP_Computer_Label, Computer_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UnjoinDomain_IP_ComputerUser_Label, ComputerUser_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
            // The dictionary is emptied before the linked items are recorded, which keeps an
            // earlier run's entries from leaking into this one.
            m_dicRunParameters.Clear();
                        
            scriptArguments.Add( new ScriptArgument("Computer", Computer_ItemProp, typeof(String), Computer.Get(context), Computer.Direction.ToString(),true));
            AddLinkedOjbect("Computer" ,Computer_Item.Get(context));
            scriptArguments.Add( new ScriptArgument("ComputerUser", ComputerUser_ItemProp, typeof(String), ComputerUser.Get(context), ComputerUser.Direction.ToString(),true));
            AddLinkedOjbect("ComputerUser" ,ComputerUser_Item.Get(context));
            // The password is decrypted with EncryptUtil.Decrypt, as in JoinDomain; the extra false
            // flag is set only on the Password arguments.
            scriptArguments.Add( new ScriptArgument("ComputerPassword", ComputerPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(ComputerPassword.Get(context)), ComputerPassword.Direction.ToString(),true,false));
            AddLinkedOjbect("ComputerPassword" ,ComputerPassword_Item.Get(context));

            // Result is bound to the context as an Int32 output after all inputs have been added.
            scriptArguments.Add(new ScriptArgument("Result",typeof(Int32),context,this.Result,false));
            ExecuteDebug(  scriptArguments);
        }

    }
}
