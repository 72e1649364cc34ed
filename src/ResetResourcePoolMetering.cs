/*
 * Wraps a script step that resets metering for a named resource pool of a given type. The pool
 * name is checked as design-time text in CacheMetadata. The pool type relies on the
 * RequiredArgument attribute, so the workflow runtime reports it if it is unbound. Execute passes
 * the name, the linked pool item, the type and Result to ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class ResetResourcePoolMetering : ScriptActivity
    {
        public InArgument<string> ResourcePoolName { get; set; }

        public string ResourcePoolName_DisplayArg { get; set; }

        public InArgument<object> ResourcePoolName_Item { get; set; }

        public string ResourcePoolName_ItemProp { get; set; }


        /// <summary>
        /// Enforced by the workflow runtime's own argument validation rather than by a
        /// ValidateRequired call.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> ResourcePoolType { get; set; }



        public ResetResourcePoolMetering()
        {
            DisplayName = GVCommon.Activity_ResourceText.ResetResourcePoolMetering_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ResetResourcePoolMetering_IP_ResourcePoolName_Label, ResourcePoolName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            dInLineArgCollection.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(string), ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));
            AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));
            // Unlike the name, the type has no display text, item binding or item-property
            // selector, so it uses the short constructor.
            dInLineArgCollection.Add(new ScriptArgument("ResourcePoolType", typeof(string), ResourcePoolType.Get(context), ResourcePoolType.Direction.ToString(), true));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
