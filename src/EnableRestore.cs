/*
 * Workflow activity that turns its Drive input, the item linked to Drive and the Result output
 * into ScriptArgument entries, then hands the list to ExecuteDebug from ScriptActivity.
 * CacheMetadata adds a required-string check on Drive with its display argument. Execute clears
 * m_dicRunParameters before it registers the linked Drive object, so each run starts from an empty
 * dictionary.
 */
using System;
using System.Activities;
using GVCommon;
using System.Activities.Validation;

namespace PolicyExecutor
{
    public sealed class EnableRestore : ScriptActivity
    {
        public InArgument<String> Drive { get; set; }
        public string Drive_DisplayArg { get; set; }
        public InArgument<Object> Drive_Item { get; set; }
        public string Drive_ItemProp { get; set; }

        public EnableRestore()
        {
            this.DisplayName = Activity_ResourceText.EnableRestore_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, "Drive", Drive_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {

            var parameters = new System.Collections.Generic.List<ScriptArgument>();

            m_dicRunParameters.Clear();
            parameters.Add(new ScriptArgument("Drive", Drive_ItemProp, typeof(string), Drive.Get(context), Drive.Direction.ToString(), true));
            AddLinkedOjbect("Drive", Drive_Item.Get(context));

            parameters.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(parameters);
        }
        
    }
}
