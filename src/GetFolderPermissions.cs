/*
 * Workflow activity that sends a folder's resource path, with its linked source object, and
 * AssemblyName to ExecuteDebug as script arguments. ResourceAclList and Result come back as
 * outputs, which are handed over without being read. CacheMetadata rejects the activity while the
 * path's display argument is null, empty or whitespace.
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
    public sealed class GetFolderPermissions : ScriptActivity
    {
        public GetFolderPermissions()
        {
            DisplayName = Activity_ResourceText.GetFolderPermissions_DisplayName;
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
                // This error is recorded during validation, so a workflow with no path display
                // text is stopped before Execute is ever reached.
                AddValidationError(metadata, Activity_ResourceText.GetFolderPermissions_IP_ResourcePath_Label);
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> al = new List<ScriptArgument>();
            // Clearing m_dicRunParameters first means each execution of this instance starts
            // without entries left from a previous one.
            m_dicRunParameters.Clear();
            al.Add(new ScriptArgument() { Name = "ResourcePath", LinkedPropertyName = ResourcePath_ItemProp, type = typeof(string), Value = ResourcePath.Get(context), Direction = ResourcePath.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("ResourcePath", ResourcePath_Item.Get(context));
            al.Add(new ScriptArgument() { Name = "AssemblyName", type = typeof(string), Value = AssemblyName.Get(context), Direction = AssemblyName.Direction.ToString(), IsRequired = true });
            // ResourceAclList and Result carry the context and the argument itself rather than a
            // value. Direction.ToString() yields the ArgumentDirection name, Out for
            // ResourceAclList.
            al.Add(new ScriptArgument() { Name = "ResourceAclList", type = typeof(IEnumerable<object>), context = context, Arg = ResourceAclList, Direction = ResourceAclList.Direction.ToString() });
            al.Add(new ScriptArgument() { Name = "Result", type = typeof(int), context = context, Arg = Result, Direction = Result.Direction.ToString() });
            ExecuteDebug(al);
        }
    }
}
