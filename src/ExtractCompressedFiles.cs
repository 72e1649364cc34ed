/*
 * Extracts a compressed file by building a script call instead of touching the file itself. The
 * designer sets FileName and Destination, and CacheMetadata checks that both display strings were
 * filled in. Execute packs each value and its linked item, together with the inherited
 * AssemblyName and Result, into a ScriptArgument list and hands it to ExecuteDebug.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
namespace PolicyExecutor
{
    /// <summary>
    /// Extract a compressed file to the destination.
    /// </summary>
    public sealed class ExtractCompressedFiles : ScriptActivity
    {
        public ExtractCompressedFiles()
        {
            this.DisplayName = Activity_ResourceText.ExtractCompressedFiles_DisplayName;
        }

        public InArgument<string> FileName
        {
            get;
            set;
        }

        public string FileName_DisplayArg { get; set; }

        /// <summary>
        /// Paired with FileName in Execute: its runtime value goes to AddLinkedOjbect under the
        /// same "FileName" key, and FileName_ItemProp is passed as the second ScriptArgument
        /// parameter.
        /// </summary>
        public InArgument<object> FileName_Item { get; set; }

        public string FileName_ItemProp { get; set; }

        public InArgument<string> Destination
        {
            get;
            set;
        }

        public string Destination_DisplayArg { get; set; }

        public InArgument<object> Destination_Item { get; set; }

        public string Destination_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.ExtractCompressedFiles_IP_FileName_Label, FileName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ExtractCompressedFiles_IP_Destination_Label, Destination_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();

            // Cleared before any argument is linked, so nothing left from an earlier Execute on
            // this instance remains in the run parameters.
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("FileName", FileName_ItemProp, typeof(String), FileName.Get(context), FileName.Direction.ToString(), true));
            AddLinkedOjbect("FileName", FileName_Item.Get(context));
            arguments.Add(new ScriptArgument("Destination", Destination_ItemProp, typeof(String), Destination.Get(context), Destination.Direction.ToString(), true));
            AddLinkedOjbect("Destination", Destination_Item.Get(context));
            arguments.Add(new ScriptArgument("AssemblyName", typeof(String), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // Result and AssemblyName are inherited from ScriptActivity. Outputs are passed as the
            // context plus the argument object instead of a value.
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(arguments);
        }
    }
}
