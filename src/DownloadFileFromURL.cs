/*
 * Workflow activity that passes a remote file URL and a save-as file name, each with a linked
 * object, together with an overwrite flag and the Result output to ExecuteDebug as a
 * ScriptArgument list. CacheMetadata requires display text for the URL and the file name. The
 * overwrite flag carries the RequiredArgument attribute and defaults to true. Execute clears the
 * shared dictionary, then reads each value in the current context, in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Activities.XamlIntegration;

using GVCommon;

namespace PolicyExecutor
{
    public sealed class DownloadFileFromURL : ScriptActivity
    {
        /// <summary>
        /// The URL is held as a plain string, and nothing here parses or checks it beyond the
        /// display-text check.
        /// </summary>
        public InArgument<string> RemoteFileURL { get; set; }
        public string RemoteFileURL_DisplayArg { get; set; }
        public InArgument<Object> RemoteFileURL_Item { get; set; }
        public string RemoteFileURL_ItemProp { get; set; }

        public InArgument<string> SaveAsFileName { get; set; }
        public string SaveAsFileName_DisplayArg { get; set; }
        public InArgument<Object> SaveAsFileName_Item { get; set; }
        public string SaveAsFileName_ItemProp { get; set; }

        /// <summary>
        /// Marked as required, but the constructor's default satisfies that unless the binding is
        /// removed.
        /// </summary>
        [RequiredArgumentAttribute]
        public InArgument<bool> OverwriteExistingFile { get; set; }
                
        public DownloadFileFromURL(): base()
        {
            this.DisplayName = Activity_ResourceText.DownloadFileFromURL_DisplayName;
            // The bool is converted to a literal InArgument, so an existing file is overwritten by
            // default.
            OverwriteExistingFile = true;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.DownloadFileFromURL_IP_RemoteFileURL_Label, RemoteFileURL_DisplayArg);
            // Both checks use the _DisplayArg text, and the overwrite flag is left to its
            // attribute.
            ValidateRequiredString(metadata, Activity_ResourceText.DownloadFileFromURL_IP_SaveAsFileName_Label, SaveAsFileName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgument = new List<ScriptArgument>();

            // This is an instance field, so it is cleared before this run's linked objects are
            // registered.
            m_dicRunParameters.Clear();
            
            lstScriptArgument.Add(new ScriptArgument("RemoteFileURL", this.RemoteFileURL_ItemProp, typeof(string), this.RemoteFileURL.Get(context), this.RemoteFileURL.Direction.ToString(), true));
            AddLinkedOjbect("RemoteFileURL", this.RemoteFileURL_Item.Get(context));

            lstScriptArgument.Add(new ScriptArgument("SaveAsFileName", this.SaveAsFileName_ItemProp, typeof(string), this.SaveAsFileName.Get(context), this.SaveAsFileName.Direction.ToString(), true));
            AddLinkedOjbect("SaveAsFileName", this.SaveAsFileName_Item.Get(context));

            // The flag is passed with typeof(bool), has no linked object, and has a trailing false
            // where the string inputs have true.
            lstScriptArgument.Add(new ScriptArgument("OverwriteExistingFile", typeof(bool), this.OverwriteExistingFile.Get(context), this.OverwriteExistingFile.Direction.ToString(), false));
            
            // Result is given the context and the OutArgument itself rather than a value.
            lstScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(lstScriptArgument);
        }
    }
}
