/*
 * Defines an activity that takes a VM name and a user name and gives ExecuteDebug a list of
 * ScriptArgument objects holding both, followed by a Result slot. CacheMetadata requires display
 * strings for both inputs. Execute clears the inherited m_dicRunParameters and adds each input
 * with its linked item before Result.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    ///  DataProvider:HyperV
    ///  Category:VirtualMachine
    /// </summary>
    public sealed class GrantConnectAccess : ScriptActivity
    {
        #region Designer's Arguments

        #region ----- InArgument<string> VMName (Required):VMName -----

        /// <summary>
        /// Each input is a value, a display string checked at design time, an object item
        /// registered by name, and an item-property string passed into the ScriptArgument.
        /// </summary>
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }
        #endregion

        #region ----- InArgument<string> UserName (Required):UserName -----

        public InArgument<string> UserName { get; set; }
        public string UserName_DisplayArg { get; set; }
        public InArgument<object> UserName_Item { get; set; }
        public string UserName_ItemProp { get; set; }
        #endregion

        #endregion

        #region Constructors

        public GrantConnectAccess()
        {
            this.DisplayName = Activity_ResourceText.GrantConnectAccess_DisplayName;
        }

        #endregion

        #region Overrides

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Verify Properties with no default values have values set
            base.CacheMetadata(metadata);

            // Validate that required arguments are not null
            ValidateRequiredString(metadata, Activity_ResourceText.GrantConnectAccess_IP_VMName_Label, VMName_DisplayArg);
            // Both display strings are checked, after the base registration has run.
            ValidateRequiredString(metadata, Activity_ResourceText.GrantConnectAccess_IP_UserName_Label, UserName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lScriptArguments = new List<ScriptArgument>();
            // Emptied on every run so an earlier Execute on this instance leaves nothing behind.
            m_dicRunParameters.Clear();

            //Required
            #region ----- Set required attributes -----

            lScriptArguments.Add(new ScriptArgument("VMName",
                VMName_ItemProp,
                typeof (string),
                VMName.Get(context),
                VMName.Direction.ToString(),
                true));
            // The linked item is keyed by the same name as its ScriptArgument.
            AddLinkedOjbect("VMName", VMName_Item.Get(context));

            lScriptArguments.Add(new ScriptArgument("UserName",
                UserName_ItemProp,
                typeof (string),
                UserName.Get(context),
                UserName.Direction.ToString(),
                true));
            // UserName is registered the same way, keyed "UserName".
            AddLinkedOjbect("UserName", UserName_Item.Get(context));
            #endregion

            #region ----- Result -----

            // The only output is Result, passed with the context and false as the final flag.
            lScriptArguments.Add(new ScriptArgument("Result",
                typeof (int),
                context,
                this.Result,
                false));

            #endregion

            // The two inputs and Result are handed over in one call.
            ExecuteDebug(lScriptArguments);
        }

        #endregion
    }
}
