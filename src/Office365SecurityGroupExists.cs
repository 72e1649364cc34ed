/*
 * Sends an admin user name, a stored admin password and a group name to the script engine
 * inherited from ScriptActivity. CacheMetadata requires designer text for all three inputs.
 * Execute clears the run parameter dictionary, adds one ScriptArgument per input with its linked
 * item, and binds Conditional and the other outputs. It always calls Execute64bit with no runspace
 * type and XML output; unlike the site activities, it has no OS flag and no ExecuteDebug path.
 */
#region Using
using System.Activities;
using System.Collections.Generic;
using GVCommon;

#endregion
namespace PolicyExecutor
{
    /// <summary>
    /// This class inherits from ScriptActivity, which is what allows it to
    /// be seen inside the Activity Library Explorer.
    /// </summary> 

    public sealed class Office365SecurityGroupExists : ScriptActivity
    {

        public Office365SecurityGroupExists()
        {
            // The designer name comes from the resource table.
            this.DisplayName = Activity_ResourceText.Office365SecurityGroupExists_DisplayName;
        }
        
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        public InArgument<string> GroupName { get; set; }
        public string GroupName_DisplayArg { get; set; }
        public InArgument<object> GroupName_Item { get; set; }
        public string GroupName_ItemProp { get; set; }

        /// <summary>
        /// Conditional is a string output, bound in Execute alongside the standard outputs.
        /// </summary>
        public OutArgument<string> Conditional { get; set; }

        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, 
                Activity_ResourceText.Office365SecurityGroupExists_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            // The password field is checked by its designer text, just like the two string inputs.
            ValidateRequiredString(metadata, 
                Activity_ResourceText.Office365SecurityGroupExists_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, 
                Activity_ResourceText.Office365SecurityGroupExists_IP_GroupName_Label, GroupName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            
            // This method gets called when the activity is executed inside a workflow at runtime.
            m_dicRunParameters.Clear();
            
            lstArgs.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof (string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
			AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
// The admin password is decrypted with EncryptUtil before it becomes the argument value, and the
// call has one more false than the string inputs.
lstArgs.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof (Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
			AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
lstArgs.Add(new ScriptArgument("GroupName", GroupName_ItemProp, typeof (string), GroupName.Get(context), GroupName.Direction.ToString(), true));
			AddLinkedOjbect("GroupName", GroupName_Item.Get(context));
lstArgs.Add(new ScriptArgument("Conditional", typeof (string), context, Conditional, false));

// Every output, including OutPut_64 and Results_x64, is bound on each run.
lstArgs.Add(new ScriptArgument("OutPut_64", typeof (string), context, OutPut_64, false));
            lstArgs.Add(new ScriptArgument("ResultString", typeof (string), context, ResultString, false));
            lstArgs.Add(new ScriptArgument("Results_x64", typeof (IEnumerable<object>), context, Results_x64, false));
lstArgs.Add(new ScriptArgument("Result", typeof (int), context, Result, false));
            // This activity calls Execute64bit directly, with no OS branch before it.
            Execute64bit(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
        }

    }
}
