/*
 * Workflow activity that gathers a folder, a computer and a recurse flag into a ScriptArgument
 * list and passes it to ExecuteDebug, with Result as the output. CacheMetadata requires display
 * text for the folder and the computer. Recurse defaults to true, has no linked object, and goes
 * through the shorter ScriptArgument overload. Execute clears the shared dictionary before adding
 * anything, so each run starts empty.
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
    public sealed class DecompressFolder : ScriptActivity
    {
        public InArgument<string> Folder { get; set; }
        public string Folder_DisplayArg { get; set; }
        public InArgument<Object> Folder_Item { get; set; }
        public string Folder_ItemProp { get; set; }

        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<Object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        /// <summary>
        /// Recurse is a bare InArgument with no display text, linked object or ItemProp companions.
        /// </summary>
        public InArgument<bool> Recurse { get; set; }
        
        public DecompressFolder(): base()
        {
            this.DisplayName = Activity_ResourceText.DecompressFolder_DisplayName;
            // This literal conversion makes the default true when nothing else is bound.
            Recurse = true;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only the two string inputs are checked, and each check looks at its _DisplayArg
            // text.
            ValidateRequiredString(metadata, Activity_ResourceText.DecompressFolder_IP_Folder_Label, Folder_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.DecompressFolder_IP_Computer_Label, Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgument = new List<ScriptArgument>();

            // The dictionary belongs to the activity instance, so it is cleared before this run's
            // linked objects are added.
            m_dicRunParameters.Clear();
            
            lstScriptArgument.Add(new ScriptArgument("Folder", this.Folder_ItemProp, typeof(string), this.Folder.Get(context), this.Folder.Direction.ToString(), true));
            AddLinkedOjbect("Folder", this.Folder_Item.Get(context));

            lstScriptArgument.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            // The computer's linked object is read in this context and registered under
            // "Computer".
            AddLinkedOjbect("Computer", this.Computer_Item.Get(context));

            // No AddLinkedOjbect call follows Recurse, since it has no _Item property.
            lstScriptArgument.Add(new ScriptArgument("Recurse", typeof(string), this.Recurse.Get(context), this.Recurse.Direction.ToString(), true));
            
            // Result is added last as the argument object plus the context.
            lstScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            ExecuteDebug(lstScriptArgument);
        }
    }
}
