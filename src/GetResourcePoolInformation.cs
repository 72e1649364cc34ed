/*
 * Workflow activity that looks up one resource pool. It sends the pool name and a resource type as
 * inputs and asks for switches, name, pool type, parent names, a metering flag and Result as
 * outputs. Only the pool name carries an item property and a linked object, and only it is checked
 * in CacheMetadata. Execute builds the argument list in declaration order and passes it to the
 * inherited ExecuteDebug.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using GVCommon;

namespace PolicyExecutor
{
    // @"Gets resource pool information."
    public sealed class GetResourcePoolInformation : ScriptActivity
    {
        public InArgument<string> ResourcePoolName { get; set; }
        public string ResourcePoolName_DisplayArg { get; set; }
        public InArgument<object> ResourcePoolName_Item { get; set; }
        public string ResourcePoolName_ItemProp { get; set; }
        /// <summary>
        /// The input is named ResourceType while the output further down is ResourcePoolType. The
        /// names passed to ScriptArgument in Execute repeat these property names, so renaming a
        /// property also means changing its string.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> ResourceType { get; set; }
        public OutArgument<IEnumerable<object>> VMSwitches { get; set; }
        public OutArgument<string> Name { get; set; }
        public OutArgument<string> ResourcePoolType { get; set; }
        /// <summary>
        /// ParentName is a collection of objects, unlike the single-string Name and
        /// ResourcePoolType outputs, and its ScriptArgument uses the same IEnumerable&lt;object&gt;
        /// type.
        /// </summary>
        public OutArgument<IEnumerable<object>> ParentName { get; set; }
        public OutArgument<bool> ResourceMeteringEnabled { get; set; }

        public GetResourcePoolInformation()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetResourcePoolInformation_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetResourcePoolInformation_IP_ResourcePoolName_Label, ResourcePoolName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listScriptArgument = new List<ScriptArgument>();
            // The dictionary is emptied before the linked object for the pool name is added.
            m_dicRunParameters.Clear();
            listScriptArgument.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(String), ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));
            AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));
            // With no item property or linked object for ResourceType, the shorter ScriptArgument
            // constructor is used.
            listScriptArgument.Add(new ScriptArgument("ResourceType", typeof(String), ResourceType.Get(context), ResourceType.Direction.ToString(), true));
            listScriptArgument.Add(new ScriptArgument("VMSwitches", typeof(IEnumerable<object>), context, VMSwitches, false));
            listScriptArgument.Add(new ScriptArgument("Name", typeof(String), context, Name, false));
            listScriptArgument.Add(new ScriptArgument("ResourcePoolType", typeof(String), context, ResourcePoolType, false));
            listScriptArgument.Add(new ScriptArgument("ParentName", typeof(IEnumerable<object>), context, ParentName, false));
            listScriptArgument.Add(new ScriptArgument("ResourceMeteringEnabled", typeof(bool), context, ResourceMeteringEnabled, false));
            listScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(listScriptArgument);
        }
    }
}
