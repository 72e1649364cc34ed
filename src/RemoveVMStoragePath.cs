/*
 * Workflow activity that sends a storage path, a resource pool name and a resource pool type to a
 * script through the ScriptActivity base, getting back only the inherited Result. Path and
 * ResourcePoolName each pair a value with an item property name and an _Item object registered
 * under the same argument name, while ResourcePoolType is a plain value.
 */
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
    public sealed class RemoveVMStoragePath : ScriptActivity
    {
        public RemoveVMStoragePath()
            : base()
        {
            DisplayName = Activity_ResourceText.RemoveVMStoragePath_DisplayName;
        }

        /// <summary>
        /// RequiredArgument makes the workflow runtime reject the activity when this argument is
        /// not bound.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> ResourcePoolType { get; set; }

        public string ResourcePoolName_DisplayArg
        {
            get;
            set;
        }

        public InArgument<string> ResourcePoolName
        {
            get;
            set;
        }

        public string ResourcePoolName_ItemProp
        {
            get;
            set;
        }
        public InArgument<object> ResourcePoolName_Item
        {
            get;
            set;
        }

        public string Path_DisplayArg
        {
            get;
            set;
        }

        public InArgument<string> Path
        {
            get;
            set;
        }

        public string Path_ItemProp
        {
            get;
            set;
        }
        public InArgument<object> Path_Item
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Path and ResourcePoolName are required through their designer display text rather
            // than the bound arguments, and a missing one is reported with its resource-text
            // label.
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveVMStoragePath_IP_Path_Label, Path_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveVMStoragePath_IP_ResourcePoolName_Label, ResourcePoolName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listArguments = new List<ScriptArgument>();
  
            // Emptied before any AddLinkedOjbect call of this run, so objects from an earlier
            // execution are not left behind.
            m_dicRunParameters.Clear();

            listArguments.Add(new ScriptArgument("Path", Path_ItemProp, typeof(string), Path.Get(context), Path.Direction.ToString(), true));
            AddLinkedOjbect("Path", Path_Item.Get(context));

            listArguments.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(string), ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));
            AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));

            // ResourcePoolType carries no item property or linked object; it goes after the two
            // linked arguments and before the Result output.
            listArguments.Add(new ScriptArgument("ResourcePoolType", typeof(string), ResourcePoolType.Get(context), ResourcePoolType.Direction.ToString(), true));
            // OUTPUT
            listArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            
            ExecuteDebug(listArguments);
        }
    }
}
