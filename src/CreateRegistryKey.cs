/*
 * Defines a workflow activity that creates a registry key under BaseKey and can also add one
 * property to it. CacheMetadata requires the property's name, value and type to be given together,
 * and a MultiString type to have a comma-delimited value. Execute packs every input plus Result
 * into ScriptArgument objects for ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class CreateRegistryKey : ScriptActivity
    {
        public CreateRegistryKey()
        {
            DisplayName = Activity_ResourceText.CreateRegistryKey_DisplayName;
        }
        [RequiredArgument]
        public InArgument<String> BaseKey { get; set; }
        public InArgument<String> NewKey { get; set; }
        public string NewKey_DisplayArg { get; set; }
        public InArgument<Object> NewKey_Item { get; set; }
        public string NewKey_ItemProp { get; set; }
        public InArgument<String> PropertyName { get; set; }
        public string PropertyName_DisplayArg { get; set; }
        public InArgument<Object> PropertyName_Item { get; set; }
        public string PropertyName_ItemProp { get; set; }
        public InArgument<String> PropType { get; set; }
        public InArgument<String> Value { get; set; }
        public string Value_DisplayArg { get; set; }
        public InArgument<Object> Value_Item { get; set; }
        public string Value_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.CreateRegistryKey_IP_NewKey_Label, NewKey_DisplayArg);

            // Each bit marks one supplied property field: 1 for Value, 2 for PropertyName and 4
            // for PropType having an expression. The IsNullOrEmpty && IsNullOrWhiteSpace test is
            // true only for null or empty text, so whitespace-only text still sets its bit.
            int bitMap = 0;
            bitMap |= string.IsNullOrEmpty(Value_DisplayArg) && string.IsNullOrWhiteSpace(Value_DisplayArg) ? 0: 1;
            bitMap |= string.IsNullOrEmpty(PropertyName_DisplayArg) && string.IsNullOrWhiteSpace(PropertyName_DisplayArg) ? 0 : 2;
            bitMap |= PropType == null || PropType.Expression == null ? 0 : 4;

            // A nonzero value below 7 means only part of a property was entered. Example: a name
            // and a value with no type give 1|2 = 3, which raises the error; 0 (no property) and 7
            // (all three fields) pass.
            if (bitMap != 0 && bitMap < 7)
            {
                metadata.AddValidationError("If a property is being added then the Property Name, Value, and Type must all be entered");
            }
            if(0 < (bitMap & 4))
            {
                // Testing bit 1 first keeps Contains from being called on an absent
                // Value_DisplayArg. Example: with type MultiString, the value "a" gives the error
                // and "a,b" does not.
                if(0 == (bitMap & 1) || !Value_DisplayArg.Contains(","))
                {
                    if("MultiString".Equals( PropType.Expression.ToString()))
                    {
                        metadata.AddValidationError("Please enter a comma delimited string in the Value field");
                    }
                }
            }

        }

        protected override void Execute(NativeActivityContext context)
        {
            var list = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            list.Add(new ScriptArgument("BaseKey", typeof(String), BaseKey.Get(context), BaseKey.Direction.ToString(), false));
            // NewKey goes through RemoveLeadingString with a backslash before packing. Each
            // argument that has an _Item partner is followed by an AddLinkedOjbect call under the
            // same name.
            list.Add(new ScriptArgument("NewKey", NewKey_ItemProp, typeof(String), NewKey.Get(context).RemoveLeadingString(@"\"), NewKey.Direction.ToString(), true));
            AddLinkedOjbect("NewKey", NewKey_Item.Get(context));
            list.Add(new ScriptArgument("PropertyName", PropertyName_ItemProp, typeof(String), PropertyName.Get(context), PropertyName.Direction.ToString(), true));
            AddLinkedOjbect("PropertyName", PropertyName_Item.Get(context));
            list.Add(new ScriptArgument("PropType", typeof(String), PropType.Get(context), PropType.Direction.ToString(), true));
            list.Add(new ScriptArgument("Value", Value_ItemProp, typeof(String), Value.Get(context), Value.Direction.ToString(), true));
            AddLinkedOjbect("Value", Value_Item.Get(context));

            list.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            base.ExecuteDebug(list);
        }
    }
}
