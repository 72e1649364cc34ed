/*
 * Workflow activity that passes a migration subnet plus a new priority and a new subnet to a
 * script through the ScriptActivity base and returns only the inherited Result. CacheMetadata
 * requires the subnet, checks the priority as an optional number and rejects a design where both
 * the new priority and the new subnet are left blank. Each of the three inputs is sent with its
 * item property name, and the object bound to its _Item argument is registered under the same
 * name.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Validation;
using System.ComponentModel;
using GVCommon;
using System.Management.Automation.Runspaces;
using log4net;

namespace PolicyExecutor
{
    public sealed class UpdateMigrationNetwork : ScriptActivity
    {                
        public UpdateMigrationNetwork()
            : base()
        {
            DisplayName = Activity_ResourceText.UpdateMigrationNetwork_DisplayName;
        }

        public string MigSubnet_DisplayArg
        {
            get;
            set;
        }

        public InArgument<string> MigSubnet
        {
            get;
            set;
        }

        public string MigSubnet_ItemProp
        {
            get;
            set;
        }
        public InArgument<object> MigSubnet_Item
        {
            get;
            set;
        }

        public string NewPriority_DisplayArg
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so that an unset priority reads as null rather than zero.
        /// </summary>
        public InArgument<double?> NewPriority
        {
            get;
            set;
        }

        public string NewPriority_ItemProp
        {
            get;
            set;
        }
        public InArgument<object> NewPriority_Item
        {
            get;
            set;
        }

        public string NewMigSubnet_DisplayArg
        {
            get;
            set;
        }

        public InArgument<string> NewMigSubnet
        {
            get;
            set;
        }

        public string NewMigSubnet_ItemProp
        {
            get;
            set;
        }
        public InArgument<object> NewMigSubnet_Item
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);          
            ValidateRequiredString(metadata, Activity_ResourceText.UpdateMigrationNetwork_IP_MigSubnet_Label, MigSubnet_DisplayArg);

            // NewPriority may be left blank; the check receives both its display text and the
            // bound argument.
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.UpdateMigrationNetwork_IP_NewPriority_Label, NewPriority_DisplayArg, NewPriority);

            // Validate that one of the two parameters are set: New priority or New Migration Subnet
            if (String.IsNullOrEmpty(NewPriority_DisplayArg) && String.IsNullOrEmpty(NewMigSubnet_DisplayArg))
            {
                // The check uses the designer display text only: with both fields blank this error
                // is added, while a priority of 2 with a blank new subnet passes.
                metadata.AddValidationError(new ValidationError(GVCommon.ResourceText.Activities_UpdateMigrationNetwork_EnterOneOrBothPrioritySubnet));
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listArguments = new List<ScriptArgument>();

            // Emptied before this run registers its linked objects, so entries from an earlier run
            // of the same instance are not kept.
            m_dicRunParameters.Clear();

            listArguments.Add(new ScriptArgument("MigSubnet", MigSubnet_ItemProp, typeof(string), MigSubnet.Get(context), MigSubnet.Direction.ToString(), true));
            AddLinkedOjbect("MigSubnet", MigSubnet_Item.Get(context));

            // The argument type is given as double? to match the nullable input.
            listArguments.Add(new ScriptArgument("NewPriority", NewPriority_ItemProp, typeof(double?), NewPriority.Get(context), NewPriority.Direction.ToString(), true));
            AddLinkedOjbect("NewPriority", NewPriority_Item.Get(context));

            listArguments.Add(new ScriptArgument("NewMigSubnet", NewMigSubnet_ItemProp, typeof(string), NewMigSubnet.Get(context), NewMigSubnet.Direction.ToString(), true));
            AddLinkedOjbect("NewMigSubnet", NewMigSubnet_Item.Get(context));

            // OUTPUT            
            listArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(listArguments);
        }
    }
}
