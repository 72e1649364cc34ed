/*
 * Defines a workflow activity that sends a resource pool's name and type, with an optional new
 * name, a new parent name and a flag about the parent, as script arguments to the inherited
 * ExecuteDebug. ResourcePoolName, NewResourcePoolName and NewParentName use the four-member layout
 * of value, _DisplayArg, _Item and _ItemProp, while ResourcePoolType and RemoveParent are single
 * arguments. CacheMetadata requires the pool name and rejects RemoveParent set to false when
 * nothing else would change. Execute clears the run-parameter dictionary, builds one
 * ScriptArgument per argument plus a trailing Result, and hands the list on.
 */
#region Using Directives

using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using GVCommon;
using log4net;

#endregion

namespace PolicyExecutor
{
    [Designer(typeof(ActivityDesignerCommon))]
    [CategoryForActivity(GVCommon.ActivityCategory.VirtualServerManagement, GVCommon.ActivitySubCategory.SCVMM)]
    public sealed class ModifyResourcePool : ScriptActivity
    {
        //Basic Settings

        [Description(Activity_ResourceText.ModifyResourcePool_IP_ResourcePoolName_Label)]
        [Category(Activity_ResourceText.Activity_Category_Basic_Label)]
        public InArgument<string> ResourcePoolName { get; set; }

        public string ResourcePoolName_DisplayArg { get; set; }

        public InArgument<object> ResourcePoolName_Item { get; set; }

        public string ResourcePoolName_ItemProp { get; set; }

        /// <summary>
        /// RequiredArgument makes the workflow runtime report a validation error when this argument
        /// is left unbound. The pool name is checked differently, through its designer text in
        /// CacheMetadata.
        /// </summary>
        [RequiredArgument]
        [Description(Activity_ResourceText.ModifyResourcePool_IP_ResourcePoolType_Label)]
        [Category(Activity_ResourceText.Activity_Category_Basic_Label)]
        public InArgument<string> ResourcePoolType { get; set; }

        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        [Description(Activity_ResourceText.ModifyResourcePool_IP_NewResourcePoolName_Label)]
        public InArgument<string> NewResourcePoolName { get; set; }

        public string NewResourcePoolName_DisplayArg { get; set; }

        public InArgument<object> NewResourcePoolName_Item { get; set; }

        public string NewResourcePoolName_ItemProp { get; set; }

        /// <summary>
        /// DefaultValue only informs the designer. The actual starting value is assigned in the
        /// constructor.
        /// </summary>
        [DefaultValue(typeof(bool), "false")]
        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        [Description(Activity_ResourceText.ModifyResourcePool_IP_RemoveParent_Label)]
        public InArgument<bool> RemoveParent { get; set; }

        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        [Description(Activity_ResourceText.ModifyResourcePool_IP_NewParentName_Label)]
        public InArgument<string> NewParentName { get; set; }

        public string NewParentName_DisplayArg { get; set; }

        public InArgument<object> NewParentName_Item { get; set; }

        public string NewParentName_ItemProp { get; set; }

        public ModifyResourcePool()
        {
            DisplayName = Activity_ResourceText.ModifyResourcePool_DisplayName;
            // Assigning false converts it to an InArgument<bool> holding a literal. RemoveParent
            // is therefore non-null on a new instance, and the check in CacheMetadata applies from
            // the start.
            RemoveParent = false;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The pool name is checked from its _DisplayArg string, not from the argument itself.
            ValidateRequiredString(metadata, Activity_ResourceText.ModifyResourcePool_IP_ResourcePoolName_Label, ResourcePoolName_DisplayArg);

            // Compares the text of the configured expression, because no run-time value exists
            // here. The comparison is ordinal and case-sensitive, so only text exactly equal to
            // "False" (what Boolean.ToString gives for false) reaches the inner test. Any other
            // expression text skips the test.
            if (RemoveParent != null && !String.IsNullOrEmpty(RemoveParent.Expression.ToString()))
            {
                if ("False".Equals(RemoveParent.Expression.ToString()))
                {
                    // With RemoveParent false, at least one of the new parent or the new name must
                    // be given. For example, setting only NewResourcePoolName passes, while
                    // leaving both empty adds the error.
                    if (String.IsNullOrEmpty(NewParentName_DisplayArg) && String.IsNullOrEmpty(NewResourcePoolName_DisplayArg))
                    {
                        metadata.AddValidationError(ResourceText.Activities_Cache_ModifyResourcePool);
                    }
                }
                
            }

        }

        /// <summary>
        /// Builds the argument list in declaration order, appends Result and passes the list to
        /// ExecuteDebug.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {

            List<ScriptArgument> scriptArgumentList = new List<ScriptArgument>();

            // Clears the inherited dictionary so that entries from an earlier run of this instance
            // are gone before new linked objects are added.
            m_dicRunParameters.Clear();

            scriptArgumentList.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(string), ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));

            AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));

            // ResourcePoolType and RemoveParent have no _Item companions. They use the overload
            // without an item property and get no AddLinkedOjbect call.
            scriptArgumentList.Add(new ScriptArgument("ResourcePoolType", typeof(string), ResourcePoolType.Get(context), ResourcePoolType.Direction.ToString(), true));

            scriptArgumentList.Add(new ScriptArgument("NewResourcePoolName", NewResourcePoolName_ItemProp, typeof(string), NewResourcePoolName.Get(context), NewResourcePoolName.Direction.ToString(), true));

            AddLinkedOjbect("NewResourcePoolName", NewResourcePoolName_Item.Get(context));

            scriptArgumentList.Add(new ScriptArgument("RemoveParent", typeof(bool), RemoveParent.Get(context), RemoveParent.Direction.ToString(), true));

            scriptArgumentList.Add(new ScriptArgument("NewParentName", NewParentName_ItemProp, typeof(string), NewParentName.Get(context), NewParentName.Direction.ToString(), true));

            AddLinkedOjbect("NewParentName", NewParentName_Item.Get(context));

            // Result comes last. It is built from the context and the inherited Result, with a
            // false flag where every other entry has true.
            scriptArgumentList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(scriptArgumentList);
        }
    }
}
