/*
 * Defines a workflow activity that lists the values under a registry key. BaseKey and Key go in,
 * and Execute packs them with the Int32 Result and an IEnumerable<Object> Values output into
 * ScriptArgument objects for ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class GetRegistryValues : ScriptActivity
    {
        [RequiredArgument]
        public InArgument<string> BaseKey { get; set; }
        public InArgument<String> Key { get; set; }
        public string Key_DisplayArg { get; set; }
        public InArgument<Object> Key_Item { get; set; }
        public string Key_ItemProp { get; set; }
        public OutArgument<IEnumerable<Object>> Values { get; set; }

        public GetRegistryValues()
        {
            DisplayName = Activity_ResourceText.GetRegistryValues_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.GetRegistryValues_IP_Key_Label, Key_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var list = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            list.Add(new ScriptArgument("BaseKey", typeof(String), BaseKey.Get(context), BaseKey.Direction.ToString(), true));
            // Key goes through RemoveLeadingString with a backslash before packing, as in the
            // other key-based activities, and Key_Item is registered under the same "Key" name.
            list.Add(new ScriptArgument("Key", Key_ItemProp, typeof(String), Key.Get(context).RemoveLeadingString(@"\"), Key.Direction.ToString(), true));
            AddLinkedOjbect("Key", Key_Item.Get(context));

            list.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));
            // Values is typed as IEnumerable<Object>, so this activity does not fix its element
            // type.
            list.Add(new ScriptArgument("Values", typeof(IEnumerable<Object>), context, Values, false));

            base.ExecuteDebug(list);
        }
    }
}
