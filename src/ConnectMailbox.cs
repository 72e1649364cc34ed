/*
 * Runs a script as a workflow activity. CacheMetadata makes the Identity and Database designer
 * entries required. Execute packs the Identity, Database and User inputs into a ScriptArgument
 * list, each with its item property and linked object, and passes the list to the base class's
 * 64-bit runner. OutPut_64, Result and Results_x64 travel in the same list.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Management.Automation;
using System.Security.Principal;

namespace PolicyExecutor
{
    public sealed class ConnectMailbox : ScriptActivity
    {
        #region Input Parameters
        /// <summary>
        /// Each input comes as a group of four: the bound value, its designer display text, a
        /// linked object, and the property name used with that object.
        /// </summary>
        public InArgument<string> Identity { get; set; }
        public string Identity_DisplayArg { get; set; }
        public InArgument<object> Identity_Item { get; set; }
        public string Identity_ItemProp { get; set; }

        public InArgument<string> Database { get; set; }
        public string Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }

        public InArgument<string> User { get; set; }
        public string User_DisplayArg { get; set; }
        public InArgument<object> User_Item { get; set; }
        public string User_ItemProp { get; set; }
        #endregion // Input Parameters

        #region Output Parameters
        /// <summary>
        /// These are filled through the context-and-OutArgument ScriptArgument overload used at the
        /// end of Execute.
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
        #endregion // Output Parameters

        public ConnectMailbox()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.ConnectMailbox_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // User has no check here, so the designer accepts it empty.
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.ConnectMailbox_IP_Database_Label, Database_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.ConnectMailbox_IP_Identity_Label, Identity_DisplayArg);
           }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // The shared run-parameter dictionary is emptied at the start of every Execute, before
            // this run's linked objects are added.
            m_dicRunParameters.Clear();
            lstArgs.Add(new ScriptArgument("Identity", Identity_ItemProp,typeof(System.String), Identity.Get(context), Identity.Direction.ToString(), true));
            AddLinkedOjbect("Identity", Identity_Item.Get(context));
            lstArgs.Add(new ScriptArgument("Database",Database_ItemProp, typeof(System.String), Database.Get(context), Database.Direction.ToString(), true));
            AddLinkedOjbect("Database", Database_Item.Get(context));
            lstArgs.Add(new ScriptArgument("User", User_ItemProp, typeof(System.String), User.Get(context), User.Direction.ToString(), true));
            AddLinkedOjbect("User", User_Item.Get(context));
            // OutPut_64 takes the output, which the runner is asked for as XML below so that
            // Result comes back.
            lstArgs.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64, false));
            lstArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, Result, false));
            lstArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Unlike the event activities, this one runs through Execute64bit, with no runspace
            // type and with XML output.
            Execute64bit(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
        }
    }
}
