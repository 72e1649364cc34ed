/*
 * Defines a workflow activity that takes a description and a restore point type, then packs them
 * with the Int32 Result into ScriptArgument objects for ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class CreateRestorePoint : ScriptActivity 
    {
        public InArgument<String> Description { get; set; }
        public string Description_DisplayArg { get; set; }
        public InArgument<Object> Description_Item { get; set; }
        public string Description_ItemProp { get; set; }
        /// <summary>
        /// [RequiredArgument] makes workflow validation report RestorePointType when it is left
        /// unbound. Description is checked instead by passing its display text to
        /// ValidateRequiredString.
        /// </summary>
        [RequiredArgument]
        public InArgument<String> RestorePointType { get; set; }

        public CreateRestorePoint()
        {
            DisplayName = Activity_ResourceText.CreateRestorePoint_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata,Activity_ResourceText.CreateRestorePoint_IP_Description_Label, Description_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            var list = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // Unlike the other activities shown, each argument here carries a
            // ResultFormatterString named after it, and the one for Result is labelled "Results".
            list.Add(new ScriptArgument("Description", Description_ItemProp, typeof(String), Description.Get(context), Description.Direction.ToString(), true, new ResultFormatterString("Description")));
            AddLinkedOjbect("Description", Description_Item.Get(context));
            list.Add(new ScriptArgument("RestorePointType", typeof(String), RestorePointType.Get(context), RestorePointType.Direction.ToString(), true, new ResultFormatterString("RestorePointType")));
            list.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false, new ResultFormatterString("Results")));


            base.ExecuteDebug(list);
        }
    }
}
