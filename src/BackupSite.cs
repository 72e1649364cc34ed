/*
 * Runs a script that backs up a site to a path. CacheMetadata checks the display text of both
 * inputs. Execute clears the shared run parameters, adds SiteURL and Path with their linked
 * objects, then adds four output slots, and calls the 64-bit runner with XML output. The steps
 * match the site-user activity, without the credential inputs.
 */
using System;
using System.Collections.Generic;
using System.Activities;           // for DisplayName
using System.ComponentModel;
using System.Windows.Markup;
using System.Management.Automation;
using System.Transactions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.Xml;
using PolicyExecutionEngine;
using GVCommon;
using ICSharpCode.SharpZipLib.Zip;

namespace PolicyExecutor
{
    public sealed class BackupSite : ScriptActivity
    {

        /// <summary>
        /// SiteURL and Path each have a value, display text checked in CacheMetadata, a linked item
        /// and an item property name.
        /// </summary>
        public InArgument<string> SiteURL { get; set; }
        public string SiteURL_DisplayArg { get; set; }
        public InArgument<object> SiteURL_Item { get; set; }
        public string SiteURL_ItemProp { get; set; }

        public InArgument<string> Path { get; set; }
        public string Path_DisplayArg { get; set; }
        public InArgument<object> Path_Item { get; set; }
        public string Path_ItemProp { get; set; }

        public OutArgument<System.String> OutPut_64 { get; set; }
        public OutArgument<System.String> ResultString { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set; }

        public BackupSite()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.BackupSite_DisplayName;
        }

        /// <summary>
        /// Both checks run after the base call, one per input label.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.BackupSite_IP_SiteURL_Label, SiteURL_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.BackupSite_IP_Path_Label, Path_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Emptied at the start of each run so linked objects from a previous run of this
            // instance are gone before the two new ones are added.
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("SiteURL", SiteURL_ItemProp, typeof(string), this.SiteURL.Get(context), this.SiteURL.Direction.ToString(), true));
            AddLinkedOjbect("SiteURL", SiteURL_Item.Get(context));

            // Path passes its ItemProp, like SiteURL, and gets a linked object.
            arguments.Add(new ScriptArgument("Path", Path_ItemProp, typeof(string), this.Path.Get(context), this.Path.Direction.ToString(), true));
            AddLinkedOjbect("Path", Path_Item.Get(context));

            // Here Result is added before ResultString; each output is built from the context and
            // its OutArgument.
            arguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64, false));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            arguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString, false));
            arguments.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));

            // Runs only after all inputs and outputs are in the list.
            Execute64bit(arguments, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
        }
    }
}
