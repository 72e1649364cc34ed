/*
 * Defines a workflow activity for a registry backup path. CacheMetadata runs during workflow
 * validation and checks the path's display text and, for a literal, its extension. Execute runs
 * each time the activity runs: it packs the path and the Int32 Result into ScriptArgument objects
 * and hands them to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Validation;
using System.Collections.Generic;
using System.IO;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class BackupRegistry : ScriptActivity
    {
        public BackupRegistry()
        {
            DisplayName = Activity_ResourceText.BackupRegistry_DisplayName;
        }
        public InArgument<String> BackupPath { get; set; }
        public string BackupPath_DisplayArg { get; set; }
        public InArgument<Object> BackupPath_Item { get; set; }
        public string BackupPath_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.BackupRegistry_IP_BackupPath_Label, BackupPath_DisplayArg);

            // The extension test runs only when BackupPath is a Literal<String>, since only a
            // literal's text is known at design time, so a bound expression skips it. Example:
            // "D:\bk\hive.REG" passes because the compare ignores case, while "D:\bk\hive.txt" and
            // "D:\bk\hive" (extension "") add the error.
            if (BackupPath != null && BackupPath.Expression is Literal<String> && !string.IsNullOrEmpty(BackupPath.Expression.ToString()) &&
                !Path.GetExtension(BackupPath.Expression.ToString()).Equals(".reg", StringComparison.OrdinalIgnoreCase))
            {
                metadata.AddValidationError(new ValidationError(ResourceText.Activities_Cache_BackupRegistry));
            }
        }

        protected override void Execute(NativeActivityContext context)
        {

           var list = new List<ScriptArgument>();
           // Clearing m_dicRunParameters at the start of Execute keeps entries from an earlier run
           // of this instance out of this one.
           m_dicRunParameters.Clear();

           list.Add(new ScriptArgument("BackupPath", BackupPath_ItemProp, typeof(String), BackupPath.Get(context), BackupPath.Direction.ToString(), true));
           AddLinkedOjbect("BackupPath", BackupPath_Item.Get(context));

           
           list.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));


           base.ExecuteDebug(list);
        }
    }
}
