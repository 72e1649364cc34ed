/*
 * Defines a workflow activity that imports a registry file. CacheMetadata checks the display text
 * of RegistryFile, and Execute packs the file path and the Int32 Result into ScriptArgument
 * objects for ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class ImportRegistryFile : ScriptActivity
    {
        public ImportRegistryFile()
        {
            DisplayName = Activity_ResourceText.ImportRegistryFile_DisplayName;
        }
        public InArgument<String> RegistryFile { get; set; }
        public string RegistryFile_DisplayArg { get; set; }
        public InArgument<Object> RegistryFile_Item { get; set; }
        public string RegistryFile_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Only the display text is checked here: unlike BackupRegistry, there is no .reg
            // extension test on a literal path.
            ValidateRequiredString(metadata, Activity_ResourceText.ImportRegistryFile_IP_RegistryFile_Label, RegistryFile_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var list = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            list.Add(new ScriptArgument("RegistryFile", RegistryFile_ItemProp, typeof(String), RegistryFile.Get(context), RegistryFile.Direction.ToString(), true));
            AddLinkedOjbect("RegistryFile", RegistryFile_Item.Get(context));

            list.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            base.ExecuteDebug(list);
        }
    }
}
