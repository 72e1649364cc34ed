/*
 * Defines a workflow activity that deletes the registry key named by BaseKey and Key. It checks
 * Key's display text at design time and packs both inputs with Result into ScriptArgument objects
 * for ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class DeleteRegistryKey : ScriptActivity
    {
        public DeleteRegistryKey()
        {
            DisplayName = Activity_ResourceText.DeleteRegistryKey_DisplayName;
        }
        [RequiredArgument]
        public InArgument<String> BaseKey { get; set; }
        public InArgument<String> Key { get; set; }
        public string Key_DisplayArg { get; set; }
        public InArgument<Object> Key_Item { get; set; }
        public string Key_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.DeleteRegistryKey_IP_Key_Label, Key_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var list = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            list.Add(new ScriptArgument("BaseKey", typeof(String), BaseKey.Get(context), BaseKey.Direction.ToString(), true));
            // Key goes through RemoveLeadingString with a backslash before packing. Key_ItemProp
            // travels with the value, and Key_Item is registered through AddLinkedOjbect under the
            // same "Key" name.
            list.Add(new ScriptArgument("Key", Key_ItemProp, typeof(String), Key.Get(context).RemoveLeadingString(@"\"), Key.Direction.ToString(), true));
            AddLinkedOjbect("Key", Key_Item.Get(context));

            list.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            base.ExecuteDebug(list);
        }
    }
}
