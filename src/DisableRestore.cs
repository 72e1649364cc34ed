/*
 * Defines a workflow activity that takes a drive and checks its display text at design time. At
 * run time it packs the drive and the Int32 Result into ScriptArgument objects for ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class DisableRestore : ScriptActivity 
    {
        public InArgument<String> Drive { get; set; }
        public string Drive_DisplayArg { get; set; }
        public InArgument<Object> Drive_Item { get; set; }
        public string Drive_ItemProp { get; set; }

        public DisableRestore()
        {
            DisplayName = Activity_ResourceText.DisableRestore_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata,Activity_ResourceText.DisableRestore_IP_Drive_Label, Drive_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            var list = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // Drive_ItemProp is carried inside the ScriptArgument, while Drive_Item is registered
            // separately through AddLinkedOjbect, and both use the name "Drive".
            list.Add(new ScriptArgument("Drive", Drive_ItemProp, typeof(String), Drive.Get(context), Drive.Direction.ToString(), true));
            AddLinkedOjbect("Drive", Drive_Item.Get(context));
            list.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));


            base.ExecuteDebug(list);
        }
    }
}
