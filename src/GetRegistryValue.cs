/*
 * Defines a workflow activity that reads one registry property under BaseKey and Key.
 * CacheMetadata passes the display text of Key and Property to ValidateRequiredString. Execute
 * packs the inputs plus two outputs, Result and Value, into ScriptArgument objects for
 * ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class GetRegistryValue : ScriptActivity
    {
        /// <summary>
        /// BaseKey has no display or item partners, so [RequiredArgument] is its only check, and
        /// workflow validation reports it when it is unbound.
        /// </summary>
        [RequiredArgument]
        public InArgument<String> BaseKey { get; set; }
        public InArgument<String> Key { get; set; }
        public string Key_DisplayArg { get; set; }
        public InArgument<Object> Key_Item { get; set; }
        public string Key_ItemProp { get; set; }
        public InArgument<String> Property { get; set; }
        public string Property_DisplayArg { get; set; }
        public InArgument<Object> Property_Item { get; set; }
        public string Property_ItemProp { get; set; }
        public OutArgument<String> Value { get; set; }

        public GetRegistryValue()
        {
            DisplayName = Activity_ResourceText.GetRegistryValue_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.GetRegistryValue_IP_Key_Label, Key_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.GetRegistryValue_IP_Property_Label, Property_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var list = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            list.Add(new ScriptArgument("BaseKey", typeof(String), BaseKey.Get(context), BaseKey.Direction.ToString(), true));
            list.Add(new ScriptArgument("Key", Key_ItemProp, typeof(String), Key.Get(context).RemoveLeadingString(@"\"), Key.Direction.ToString(), true));
            AddLinkedOjbect("Key", Key_Item.Get(context));
            list.Add(new ScriptArgument("Property", Property_ItemProp, typeof(String), Property.Get(context), Property.Direction.ToString(), true));
            AddLinkedOjbect("Property", Property_Item.Get(context));

            list.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));
            // In this method the outputs are built from the context and the OutArgument itself
            // with the flag false. The inputs instead pass a value read with Get and the flag
            // true.
            list.Add(new ScriptArgument("Value", typeof(String), context, Value, false));

            base.ExecuteDebug(list);
        }
    }
}
