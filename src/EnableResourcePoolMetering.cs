/*
 * Workflow activity that sends a resource pool name and a pool type to the inherited ExecuteDebug
 * as a list of ScriptArgument, with Result as its only output. The pool name comes with a display
 * text, an item property and a linked object. The pool type is a bare argument that the workflow
 * runtime requires to be bound.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using GVCommon;

namespace PolicyExecutor
{
    // @"Sets up resource metering for the specified resource pool."
    public sealed class EnableResourcePoolMetering : ScriptActivity
    {
        public InArgument<string> ResourcePoolName { get; set; }
        public string ResourcePoolName_DisplayArg { get; set; }
        public InArgument<object> ResourcePoolName_Item { get; set; }
        public string ResourcePoolName_ItemProp { get; set; }
        /// <summary>
        /// RequiredArgument makes the workflow runtime reject the activity when ResourcePoolType is
        /// unbound, so CacheMetadata adds no check of its own for it.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> ResourcePoolType { get; set; }

        public EnableResourcePoolMetering()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.EnableResourcePoolMetering_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.EnableResourcePoolMetering_IP_ResourcePoolName_Label, ResourcePoolName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listScriptArgument = new List<ScriptArgument>();
            // The clear runs before any linked object is added, so the dictionary starts empty on
            // every execution of this activity instance.
            m_dicRunParameters.Clear();
            listScriptArgument.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(String), ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));
            AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));
            listScriptArgument.Add(new ScriptArgument("ResourcePoolType", typeof(String), ResourcePoolType.Get(context), ResourcePoolType.Direction.ToString(), true));
            listScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(listScriptArgument);
        }
    }
}
