/*
 * Defines a workflow activity that writes one registry property under BaseKey and Key. BaseKey and
 * PropertyType are enforced by [RequiredArgument], while Key, PropertyName and PropertyValue have
 * their display text checked in CacheMetadata. Execute packs all five inputs plus Result into
 * ScriptArgument objects for ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class SetRegistryValue : ScriptActivity
    {
        [RequiredArgument]
        public InArgument<String> BaseKey { get; set; }
        public InArgument<String> Key { get; set; }
        public string Key_DisplayArg { get; set; }
        public InArgument<Object> Key_Item { get; set; }
        public string Key_ItemProp { get; set; }
        public InArgument<String> PropertyName { get; set; }
        public string PropertyName_DisplayArg { get; set; }
        public InArgument<Object> PropertyName_Item { get; set; }
        public string PropertyName_ItemProp { get; set; }
        /// <summary>
        /// PropertyType has no display or item partners, so it is packed without an item property
        /// and no AddLinkedOjbect call follows it.
        /// </summary>
        [RequiredArgument]
        public InArgument<String> PropertyType { get; set; }
        public InArgument<String> PropertyValue { get; set; }
        public string PropertyValue_DisplayArg { get; set; }
        public InArgument<Object> PropertyValue_Item { get; set; }
        public string PropertyValue_ItemProp { get; set; }

        public SetRegistryValue()
        {
            DisplayName = Activity_ResourceText.SetRegistryValue_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // PropertyType and BaseKey are not checked here because their [RequiredArgument]
            // attributes already make workflow validation report them when unbound.
            ValidateRequiredString(metadata, Activity_ResourceText.SetRegistryValue_IP_Key_Label, Key_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.SetRegistryValue_IP_PropertyName_Label, PropertyName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.SetRegistryValue_IP_PropertyValue_Label, PropertyValue_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var list = new List<ScriptArgument>();
            // Clearing m_dicRunParameters at the start of Execute keeps entries from an earlier
            // run of this instance out of this one.
            m_dicRunParameters.Clear();

            list.Add(new ScriptArgument("BaseKey", typeof(String), BaseKey.Get(context), BaseKey.Direction.ToString(), true));
            // Key goes through RemoveLeadingString with a backslash before packing; BaseKey,
            // PropertyName, PropertyType and PropertyValue are packed as read.
            list.Add(new ScriptArgument("Key", Key_ItemProp, typeof(String), Key.Get(context).RemoveLeadingString(@"\"), Key.Direction.ToString(), true));
            AddLinkedOjbect("Key", Key_Item.Get(context));
            list.Add(new ScriptArgument("PropertyName", PropertyName_ItemProp, typeof(String), PropertyName.Get(context), PropertyName.Direction.ToString(), true));
            AddLinkedOjbect("PropertyName", PropertyName_Item.Get(context));
            list.Add(new ScriptArgument("PropertyType", typeof(String), PropertyType.Get(context), PropertyType.Direction.ToString(), true));
            list.Add(new ScriptArgument("PropertyValue", PropertyValue_ItemProp, typeof(String), PropertyValue.Get(context),  PropertyValue.Direction.ToString(), true));
                         // Each argument with an _Item partner is followed by AddLinkedOjbect
                         // under the same name as its ScriptArgument, here "PropertyValue".
                         AddLinkedOjbect("PropertyValue", PropertyValue_Item.Get(context));
            list.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            base.ExecuteDebug(list);
        }
    }
}
