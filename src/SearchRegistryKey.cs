/*
 * Defines a workflow activity that searches under a registry key for text. CacheMetadata checks
 * the display text of Key and SearchText. Execute packs BaseKey, Key and SearchText with their
 * item properties, registers each item through AddLinkedOjbect, and adds two outputs, Keys typed
 * as IEnumerable<Object> and Result.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class SearchRegistryKey : ScriptActivity
    {
        public SearchRegistryKey()
        {
            DisplayName = Activity_ResourceText.SearchRegistryKey_DisplayName;
        }
        /// <summary>
        /// This BaseKey has no required check, unlike the BaseKey of the create, delete, get and
        /// set activities.
        /// </summary>
        public InArgument<String> BaseKey { get; set; }
        public string BaseKey_DisplayArg { get; set; }
        public InArgument<Object> BaseKey_Item { get; set; }
        public string BaseKey_ItemProp { get; set; }
        public InArgument<String> Key { get; set; }
        public string Key_DisplayArg { get; set; }
        public InArgument<Object> Key_Item { get; set; }
        public string Key_ItemProp { get; set; }
        public InArgument<String> SearchText { get; set; }
        public string SearchText_DisplayArg { get; set; }
        public string SearchText_ItemProp { get; set; }
        public InArgument<Object> SearchText_Item { get; set; }
        public OutArgument<IEnumerable<Object>> Keys { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.SearchRegistryKey_IP_Key_Label, Key_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.SearchRegistryKey_IP_SearchText_Label, SearchText_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var list = new List<ScriptArgument>();
            // Clearing m_dicRunParameters first keeps entries from an earlier Execute of this
            // instance out of this run.
            m_dicRunParameters.Clear();

            list.Add(new ScriptArgument("BaseKey", BaseKey_ItemProp, typeof(String), BaseKey.Get(context), BaseKey.Direction.ToString(), true));
            AddLinkedOjbect("BaseKey", BaseKey_Item.Get(context));
            // Key goes through RemoveLeadingString with a backslash before packing, while BaseKey
            // and SearchText go in unchanged.
            list.Add(new ScriptArgument("Key", Key_ItemProp, typeof(String), Key.Get(context).RemoveLeadingString(@"\"), Key.Direction.ToString(), true));
            AddLinkedOjbect("Key", Key_Item.Get(context));
            list.Add(new ScriptArgument("SearchText", SearchText_ItemProp, typeof(String), SearchText.Get(context), SearchText.Direction.ToString(), true));
            AddLinkedOjbect("SearchText", SearchText_Item.Get(context));
            list.Add(new ScriptArgument("Keys", typeof(IEnumerable<Object>), context, Keys, false));
            list.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            base.ExecuteDebug(list);
        }
    }
}
