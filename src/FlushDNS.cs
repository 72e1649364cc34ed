using GVCommon;
using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PolicyExecutor
{
    /// <summary>
    /// Step that flushes the DNS resolver cache on the computer named in Computer.
    /// </summary>
    public sealed class FlushDNS : ScriptActivity
    {
        /// <summary>
        /// Constructor for the activity that initializes the display name.
        /// </summary>
        public FlushDNS() : base()
        {
            DisplayName = Activity_ResourceText.FlushDNS_DisplayName;
        }

        /// <summary>
        /// Server Computer Name or IP Address
        /// </summary>
        public InArgument<string> Computer { get; set; }
        /// <summary>
        /// Displayed Input Argument as entered by user.  Used for both display and expression evaluation at runtime.
        /// </summary>
        public string Computer_DisplayArg { get; set; }
        /// <summary>
        /// Object containing the linked item, if any.  Note that the item will not exist, if this step is run remotely.
        /// </summary>
        public InArgument<object> Computer_Item { get; set; }
        /// <summary>
        /// Name of the property to retrieve from the linked item.
        /// </summary>
        public string Computer_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The label here is a literal string rather than resource text, so it is not
            // localized.
            ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();

            // When Computer_ItemProp is set, the value comes from that property of the linked
            // item. A linked item does not exist when the step runs remotely.
            lstScriptArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            // AssemblyName is passed with its value directly and without a linked item. Its final
            // flag differs from the other inputs.
            lstScriptArgs.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // Result is always appended last.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }


}
