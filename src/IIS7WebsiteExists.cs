/*
 * Checks whether an IIS website exists by running a script with the site name and an OS flag. The
 * constructor sets IsVistaOrAbove by default from the operating system it runs on. Execute reads
 * that flag to choose the path. When it is false, the step runs through ExecuteDebug without the
 * 64-bit outputs. When it is true, it also binds OutPut_64 and Results_x64 and runs through
 * Execute64bit with RunspaceType.rtNone and XML output.
 */
using System.Activities;
using System.Collections.Generic;
using System.Security.Principal;
using System.Management.Automation;
using System.Security;
using System.ComponentModel;
using System.Xml;

namespace PolicyExecutor
{
    public sealed class IIS7WebsiteExists : ScriptActivity
    {
        public InArgument<string> SiteName { get; set; }
        public string SiteName_DisplayArg { get; set; }
        public InArgument<object> SiteName_Item { get; set; }
        public string SiteName_ItemProp { get; set; }

        /// <summary>
        /// Picks the execution path in Execute. A workflow can bind a different value in place of
        /// the one set by the constructor.
        /// </summary>
        public InArgument<bool> IsVistaOrAbove { get; set; }

        public OutArgument<bool> WebsiteExists { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set; }

        public IIS7WebsiteExists()
        {
            DisplayName = "IIS 7 Website Exists";
            // Evaluated when the activity object is constructed, not when it runs; the bool
            // becomes a literal InArgument through implicit conversion.
            IsVistaOrAbove = PolicyExecutor.Utils.OSDetection.isVistaOrAbove();
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only the site name display text is required at design time.
            ValidateRequiredString(metadata, "Site Name", this.SiteName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            lstArgs.Add(new ScriptArgument("SiteName", this.SiteName_ItemProp, typeof(string), this.SiteName.Get(context), this.SiteName.Direction.ToString(), true));
            AddLinkedOjbect("SiteName", this.SiteName_Item.Get(context));
            

            // The flag is also handed to the script, registered as a string and with an extra
            // false parameter that the other inputs do not pass.
            lstArgs.Add(new ScriptArgument("IsVistaOrAbove", typeof(string), 
                this.IsVistaOrAbove.Get(context), this.IsVistaOrAbove.Direction.ToString(), true, false));

            // The flag is read again here, so the value passed to the script and the path chosen
            // come from the same binding.
            if (!IsVistaOrAbove.Get(context))
            {

                // On this path only WebsiteExists, Result and ResultString are bound; OutPut_64
                // and Results_x64 stay unset.
                lstArgs.Add(new ScriptArgument("WebsiteExists", typeof(bool), context, WebsiteExists, false));

                lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
                lstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
                ExecuteDebug(lstArgs);
            }
            else
            {
                // This path binds the same outputs plus OutPut_64 and Results_x64, which the
                // 64-bit run fills.
                lstArgs.Add(new ScriptArgument("WebsiteExists", typeof(bool), context, WebsiteExists, false));
                lstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));

                lstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));

                lstArgs.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));

                lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

                
                // Runs with RunspaceType.rtNone and XML output.
                Execute64bit(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
            }       

        }
    }
}
