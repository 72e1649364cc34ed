/*
 * Defines a workflow activity that removes one registry property under BaseKey and Key.
 * CacheMetadata checks the display text of Key and Property. Execute packs all three inputs, each
 * with its item property and linked object, plus Result into ScriptArgument objects for
 * ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class RemoveRegistryValue : ScriptActivity
    {
        public RemoveRegistryValue()
        {
            DisplayName = Activity_ResourceText.RemoveRegistryValue_DisplayName;
        }
        /// <summary>
        /// This BaseKey has display and item partners but has neither [RequiredArgument] nor a
        /// ValidateRequiredString call, so design-time validation does not demand it.
        /// </summary>
        public InArgument<String> BaseKey { get; set; }
        public string BaseKey_DisplayArg { get; set; }
        public InArgument<Object> BaseKey_Item { get; set; }
        public string BaseKey_ItemProp { get; set; }
        public InArgument<String> Key { get; set; }
        public string Key_DisplayArg { get; set; }
        public InArgument<Object> Key_Item { get; set; }
        public string Key_ItemProp { get; set; }
        public InArgument<String> Property { get; set; }
        public string Property_DisplayArg { get; set; }
        public InArgument<Object> Property_Item { get; set; }
        public string Property_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveRegistryValue_IP_Key_Label, Key_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveRegistryValue_IP_Property_Label, Property_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var list = new List<ScriptArgument>();
            // m_dicRunParameters is cleared at the start of every Execute, so leftovers from an
            // earlier run of this instance do not mix into this one.
            m_dicRunParameters.Clear();

            list.Add(new ScriptArgument("BaseKey", BaseKey_ItemProp, typeof(String), BaseKey.Get(context), BaseKey.Direction.ToString(), true));
            AddLinkedOjbect("BaseKey", BaseKey_Item.Get(context));
            // Only Key goes through RemoveLeadingString with a backslash; BaseKey and Property are
            // packed as read.
            list.Add(new ScriptArgument("Key", Key_ItemProp, typeof(String), Key.Get(context).RemoveLeadingString(@"\"), Key.Direction.ToString(), true));
            AddLinkedOjbect("Key", Key_Item.Get(context));
            list.Add(new ScriptArgument("Property", Property_ItemProp, typeof(String), Property.Get(context), Property.Direction.ToString(), true));
            AddLinkedOjbect("Property", Property_Item.Get(context));
            list.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            base.ExecuteDebug(list);
        }
    }
}
