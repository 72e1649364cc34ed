/*
 * Workflow activity that passes a resource path, with its linked source object, plus AssemblyName
 * into a script argument list and runs it through ExecuteDebug. It exposes two outputs,
 * ResourceAclList and Result, which are handed over unevaluated. CacheMetadata fails validation
 * unless the path's display argument holds text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Validation;
using System.Activities.XamlIntegration;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class GetFilePermissions : ScriptActivity
    {
        public GetFilePermissions()
        {
            DisplayName = Activity_ResourceText.GetFilePermissions_DisplayName;
        }

        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<string> ResourcePath { get; set; }
        [RequiredArgument]
        public string ResourcePath_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> ResourcePath_Item { get; set; }
        [RequiredArgument]
        public string ResourcePath_ItemProp { get; set; }

        [ArgumentOrigin]
        public OutArgument<IEnumerable<object>> ResourceAclList { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Validate required Input Args
            if (String.IsNullOrEmpty(ResourcePath_DisplayArg) || String.IsNullOrWhiteSpace(ResourcePath_DisplayArg))
            {
                // Null, empty or whitespace-only display text records this error under the
                // resource path label, so the workflow fails validation before it can run.
                AddValidationError(metadata, Activity_ResourceText.GetFilePermissions_IP_ResourcePath_Label);
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> al = new List<ScriptArgument>();
            // The shared m_dicRunParameters is emptied at the start of every Execute, so entries
            // from an earlier execution of this instance don't remain.
            m_dicRunParameters.Clear();
            al.Add(new ScriptArgument() { Name = "ResourcePath", LinkedPropertyName = ResourcePath_ItemProp, type = typeof(string), Value = ResourcePath.Get(context), Direction = ResourcePath.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("ResourcePath", ResourcePath_Item.Get(context));
            al.Add(new ScriptArgument() { Name = "AssemblyName", type = typeof(string), Value = AssemblyName.Get(context), Direction = AssemblyName.Direction.ToString(), IsRequired = true });
            // Output arguments go in with the context and the OutArgument itself instead of a
            // value. Their Direction text is the ArgumentDirection name, which for ResourceAclList
            // is Out.
            al.Add(new ScriptArgument() { Name = "ResourceAclList", type = typeof(IEnumerable<object>), context = context, Arg = ResourceAclList, Direction = ResourceAclList.Direction.ToString() });
            al.Add(new ScriptArgument() { Name = "Result", type = typeof(int), context = context, Arg = Result, Direction = Result.Direction.ToString() });
            ExecuteDebug(al);
        }
    }
}
