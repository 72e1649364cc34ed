/*
 * Workflow activity that collects a base key, a key path and a property name, plus an int Result
 * output, into script arguments and hands them to ExecuteDebug. Each input comes as four members:
 * the bound InArgument, a display string checked at design time, a linked object and an item
 * property name. Execute reads each bound value into a ScriptArgument, then registers that input's
 * linked object under the same name.
 */
namespace PolicyExecutor
{
    using System.Activities;
    using System.Collections.Generic;
    using GVCommon;
    using CloudSAAS.Shared.Model;

    public sealed class ClearRegistryValue : ScriptActivity
    {
        public InArgument<string> BaseKey { get; set; }

        public string BaseKey_DisplayArg { get; set; }

        public InArgument<object> BaseKey_Item { get; set; }

        public string BaseKey_ItemProp { get; set; }

        public InArgument<string> Key { get; set; }

        public string Key_DisplayArg { get; set; }

        public InArgument<object> Key_Item { get; set; }

        public string Key_ItemProp { get; set; }

        public InArgument<string> Property { get; set; }

        public string Property_DisplayArg { get; set; }

        public InArgument<object> Property_Item { get; set; }

        public string Property_ItemProp { get; set; }

        public ClearRegistryValue()
            : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ClearRegistryValue_DisplayName;

        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // BaseKey gets no such check; only the Key and Property display strings are passed to
            // ValidateRequiredString.
            ValidateRequiredString(metadata, Activity_ResourceText.ClearRegistryValue_IP_Key_Label, Key_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ClearRegistryValue_IP_Property_Label, Property_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> Args = new List<ScriptArgument>();
            // m_dicRunParameters is emptied before arguments are gathered, so nothing left from an
            // earlier Execute on this instance remains in it.
            m_dicRunParameters.Clear();

            Args.Add(new ScriptArgument("BaseKey", BaseKey_ItemProp, typeof(string), this.BaseKey.Get(context), BaseKey.Direction.ToString(), true));
            AddLinkedOjbect("BaseKey", this.BaseKey_Item.Get(context));
            // The Key value goes through StringUtils.RemoveLeadingString with a backslash before
            // it becomes an argument; BaseKey and Property are passed as read.
            Args.Add(new ScriptArgument("Key", Key_ItemProp, typeof(string), StringUtils.RemoveLeadingString(this.Key.Get(context), "\\"), Key.Direction.ToString(), true));
            AddLinkedOjbect("Key", this.Key_Item.Get(context));
            Args.Add(new ScriptArgument("Property", Property_ItemProp, typeof(string), this.Property.Get(context), Property.Direction.ToString(), true));
            AddLinkedOjbect("Property", this.Property_Item.Get(context));
            // Result is appended after the three inputs as the int output bound to this context.
            Args.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(Args);
        }
    }
}
