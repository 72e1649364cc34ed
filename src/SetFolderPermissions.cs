/*
 * Workflow activity that builds a script argument list from a resource path, user and domain, each
 * with its linked source object, plus five permission settings and AssemblyName. It adds the
 * Result output and runs the list through ExecuteDebug. The permission settings are plain strings
 * that default to "None" in the constructor. CacheMetadata checks only the path, user and domain
 * display arguments.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Validation;
using System.Activities.XamlIntegration;
using System.Diagnostics;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class SetFolderPermissions : ScriptActivity
    {
        public SetFolderPermissions()
        {
            DisplayName = Activity_ResourceText.SetFolderPermissions_DisplayName;
            // Each permission InArgument<string> is built from the literal "None" by implicit
            // conversion, so a setting the workflow leaves alone reaches the script as "None"
            // rather than null.
            FullControl = "None";
            Read = "None";
            Write = "None";
            Modify = "None";
            ExecutePriv = "None";
        }

        /// <summary>
        /// Each argument comes as a group of four: the value, its display text checked in
        /// CacheMetadata, the object it is linked to, and that object's property name, which
        /// Execute sends as LinkedPropertyName.
        /// </summary>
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

        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<string> User { get; set; }
        [RequiredArgument]
        public string User_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> User_Item { get; set; }
        [RequiredArgument]
        public string User_ItemProp { get; set; }

        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<string> Domain { get; set; }
        [RequiredArgument]
        public string Domain_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> Domain_Item { get; set; }
        [RequiredArgument]
        public string Domain_ItemProp { get; set; }

        [ArgumentOrigin]
        public InArgument<string> Read { get; set; }
        [RequiredArgument]
        public string Read_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> Read_Item { get; set; }
        [RequiredArgument]
        public string Read_ItemProp { get; set; }

        [ArgumentOrigin]
        public InArgument<string> Write { get; set; }
        [RequiredArgument]
        public string Write_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> Write_Item { get; set; }
        [RequiredArgument]
        public string Write_ItemProp { get; set; }

        [ArgumentOrigin]
        public InArgument<string> Modify { get; set; }
        [RequiredArgument]
        public string Modify_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> Modify_Item { get; set; }
        [RequiredArgument]
        public string Modify_ItemProp { get; set; }

        [ArgumentOrigin]
        public InArgument<string> ExecutePriv { get; set; }
        [RequiredArgument]
        public string ExecutePriv_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> ExecutePriv_Item { get; set; }
        [RequiredArgument]
        public string ExecutePriv_ItemProp { get; set; }

        [ArgumentOrigin]
        public InArgument<string> FullControl { get; set; }
        [RequiredArgument]
        public string FullControl_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> FullControl_Item { get; set; }
        [RequiredArgument]
        public string FullControl_ItemProp { get; set; }

        [ArgumentOrigin]
        public OutArgument<List<EventLogEntry>> Events { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // After the base registration, only the three identity arguments are checked. The
            // permission settings need no check because each has a constructor default.
            base.CacheMetadata(metadata);
            // Validate required Input Args
            this.ValidateRequiredString(metadata, Activity_ResourceText.SetFolderPermissions_IP_ResourcePath_Label, ResourcePath_DisplayArg);
            this.ValidateRequiredString(metadata, Activity_ResourceText.SetFolderPermissions_IP_User_Label, User_DisplayArg);
            this.ValidateRequiredString(metadata, Activity_ResourceText.SetFolderPermissions_IP_Domain_Label, Domain_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> al = new List<ScriptArgument>();
            // m_dicRunParameters is cleared at the start of every Execute, so nothing from an
            // earlier execution of this instance stays in it.
            m_dicRunParameters.Clear();
            al.Add(new ScriptArgument() { Name = "ResourcePath", LinkedPropertyName = ResourcePath_ItemProp, type = typeof(string), Value = ResourcePath.Get(context), Direction = ResourcePath.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("ResourcePath", ResourcePath_Item.Get(context));

            // User and Domain follow the same pattern as ResourcePath: the value,
            // LinkedPropertyName from the matching _ItemProp, and the _Item object registered
            // under the argument's Name.
            al.Add(new ScriptArgument() { Name = "User", LinkedPropertyName = User_ItemProp, type = typeof(string), Value = User.Get(context), Direction = User.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("User", User_Item.Get(context));

            al.Add(new ScriptArgument() { Name = "Domain", LinkedPropertyName = Domain_ItemProp, type = typeof(string), Value = Domain.Get(context), Direction = Domain.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            // The five permission values are sent as required but without LinkedPropertyName or a
            // linked object, so their _Item and _ItemProp properties are not read during Execute.
            al.Add(new ScriptArgument() { Name = "FullControl", type = typeof(string), Value = FullControl.Get(context), Direction = FullControl.Direction.ToString(), IsRequired = true });
            al.Add(new ScriptArgument() { Name = "Read", type = typeof(string), Value = Read.Get(context), Direction = Read.Direction.ToString(), IsRequired = true });
            al.Add(new ScriptArgument() { Name = "Write", type = typeof(string), Value = Write.Get(context), Direction = Write.Direction.ToString(), IsRequired = true });
            al.Add(new ScriptArgument() { Name = "Modify", type = typeof(string), Value = Modify.Get(context), Direction = Modify.Direction.ToString(), IsRequired = true });
            al.Add(new ScriptArgument() { Name = "ExecutePriv", type = typeof(string), Value = ExecutePriv.Get(context), Direction = ExecutePriv.Direction.ToString(), IsRequired = true });
            // AssemblyName is not declared in this class. Its value is read from the context like
            // the others and sent as required.
            al.Add(new ScriptArgument() { Name = "AssemblyName", type = typeof(string), Value = AssemblyName.Get(context), Direction = AssemblyName.Direction.ToString(), IsRequired = true });

            // Result is passed with the context and the OutArgument itself, so no value is read
            // from it at this point.
            al.Add(new ScriptArgument() { Name = "Result", type = typeof(int), context = context, Arg = Result, Direction = Result.Direction.ToString() });
            ExecuteDebug(al);
        }
    }
}
