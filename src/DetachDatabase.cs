/*
 * Workflow activity that passes a server name, a database name and an UpdateStatistics flag to the
 * inherited script runner. CacheMetadata requires display text for both Server and Database.
 * Execute reads each argument and registers its linked object. It then adds the AssemblyName and
 * Result entries and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class DetachDatabase : ScriptActivity
    {
        public DetachDatabase()
            : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.DetachDatabase_DisplayName;

            // Through InArgument<Boolean>'s implicit conversion, UpdateStatistics starts as false
            // on each new instance.
            UpdateStatistics = false;
        }

        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.DetachDatabase_IP_Server_Label)]
        public InArgument<String> Server { get; set; }
        public String Server_DisplayArg { get; set; }
        public InArgument<object> Server_Item { get; set; }
        public String Server_ItemProp { get; set; }

        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.DetachDatabase_IP_Database_Label)]
        public InArgument<String> Database { get; set; }
        public String Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public String Database_ItemProp { get; set; }

        /// <summary>
        /// Unlike Server and Database, this argument has no display-text or item-property member.
        /// Its ScriptArgument therefore uses the constructor without an item-property string.
        /// </summary>
        public InArgument<Boolean> UpdateStatistics { get; set; }
        public InArgument<object> UpdateStatistics_Item { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Both names are checked, Server first, after the base registration has run.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.DetachDatabase_IP_Server_Label, Server_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.DetachDatabase_IP_Database_Label, Database_DisplayArg);
        }

        #region Execute
        /// <summary>
        /// Script Execution Method
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> parameters = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // Server
            parameters.Add(new ScriptArgument("Server", Server_ItemProp, typeof(String), Server.Get(context), this.Server.Direction.ToString(), true));
            this.AddLinkedOjbect("Server", Server_Item.Get(context));

            // Database
            parameters.Add(new ScriptArgument("Database", Database_ItemProp, typeof(String), Database.Get(context), this.Database.Direction.ToString(), true));
            this.AddLinkedOjbect("Database", Database_Item.Get(context));

            // UpdateStatistics
            parameters.Add(new ScriptArgument("UpdateStatistics", typeof(String), UpdateStatistics.Get(context), this.UpdateStatistics.Direction.ToString(), true));
            this.AddLinkedOjbect("UpdateStatistics", UpdateStatistics_Item.Get(context));

            // AssemblyName
            parameters.Add(new ScriptArgument("AssemblyName", typeof(String), AssemblyName.Get(context), this.AssemblyName.Direction.ToString(), true, false));

            // Standard Result
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // The list now holds five entries in order: Server, Database, UpdateStatistics,
            // AssemblyName and Result. AssemblyName is not declared in this class and has no
            // linked object.
            ExecuteDebug(parameters);
        }
        #endregion
    }
}
