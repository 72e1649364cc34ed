/*
 * Defines a workflow activity with no inputs whose single output, LocalGroups, is an
 * IEnumerable<dynamic>. Execute empties the inherited run parameters and adds LocalGroups with a
 * ResultsFormatterDic built from the names Name, Description and Sid and the tag "object". It then
 * adds the Int32 Result output and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace PolicyExecutor
{
    public sealed class GetLocalGroups : ScriptActivity
    {
        public OutArgument<IEnumerable<dynamic>> LocalGroups
        {
            get;
            set;
        }

        public GetLocalGroups()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetLocalGroups_DisplayName;
        }

        /// <summary>
        /// Nothing here is required, so only the base metadata is registered and no display string
        /// is checked.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> actArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // The output is passed with the context and the OutArgument itself, not with a value.
            actArguments.Add(new ScriptArgument("LocalGroups"
                        , typeof(IEnumerable<dynamic>)
                        , context
                        , LocalGroups
                        , false
                        , new ResultsFormatterDic(new List<string> { "Name", "Description", "Sid" }, "object")));


            actArguments.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));
            ExecuteDebug(actArguments);
        }

    }
}
