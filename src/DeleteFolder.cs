/*
 * Workflow activity that passes a folder, a recurse flag and a force flag, each with a linked
 * object, plus the Result output to ExecuteDebug in a ScriptArgument list. CacheMetadata checks
 * only the folder display text. The constructor sets Recurse to true and Force to false. Execute
 * clears the shared dictionary, then adds each input and registers its linked object under the
 * same name.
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
    public sealed class DeleteFolder : ScriptActivity
    {
        public InArgument<string> Folder { get; set; }
        public string Folder_DisplayArg { get; set; }
        public InArgument<Object> Folder_Item { get; set; }
        public string Folder_ItemProp { get; set; }

        /// <summary>
        /// Recurse and Force each have a linked object but no display text or ItemProp.
        /// </summary>
        public InArgument<bool> Recurse { get; set; }
        public InArgument<Object> Recurse_Item { get; set; }

        public InArgument<bool> Force { get; set; }
        public InArgument<Object> Force_Item { get; set; }

        public DeleteFolder()
            : base()
        {
            this.DisplayName = Activity_ResourceText.DeleteFolder_DisplayName;
            // Assigning bools creates literal InArguments, so an unbound activity recurses but
            // does not force.
            Recurse = true;
            Force = false;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only the folder is checked, by its display text, because both flags have defaults.
            ValidateRequiredString(metadata, Activity_ResourceText.DeleteFolder_IP_Folder_Label, Folder_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgument = new List<ScriptArgument>();

            // The dictionary is an instance field, so it is cleared before any AddLinkedOjbect
            // call in this run.
            m_dicRunParameters.Clear();
            
            lstScriptArgument.Add(new ScriptArgument("Folder", this.Folder_ItemProp, typeof(string), this.Folder.Get(context), this.Folder.Direction.ToString(), true));
            AddLinkedOjbect("Folder", this.Folder_Item.Get(context));

            lstScriptArgument.Add(new ScriptArgument("Recurse", typeof(string), this.Recurse.Get(context), this.Recurse.Direction.ToString(), true));
            AddLinkedOjbect("Recurse", this.Recurse_Item.Get(context));

            // Force's bool value is passed through the short overload, and "Force" is also the key
            // for its linked object.
            lstScriptArgument.Add(new ScriptArgument("Force", typeof(string), this.Force.Get(context), this.Force.Direction.ToString(), true));
            AddLinkedOjbect("Force", this.Force_Item.Get(context));

            // Result is passed as the argument object with the context, after all three inputs.
            lstScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            ExecuteDebug(lstScriptArgument);
        }
    }
}
