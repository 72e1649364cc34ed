/*
 * Runs a script activity that takes a site name and chooses between two execution paths based on
 * an OS check made when the activity is constructed. CacheMetadata adds a required-string check
 * for SiteName. Execute passes SiteName with its linked object, plus the IsVistaOrAbove flag. When
 * the flag is false it binds Result and ResultString and calls ExecuteDebug; when true it binds
 * OutPut_64, ResultString, Results_x64 and Result and calls Execute64bit with XML output.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Xml;

namespace PolicyExecutor
{
    public sealed class StartSite : PolicyExecutor.ScriptActivity
    {
        
        public StartSite()
       {
               this.DisplayName = GVCommon.Activity_ResourceText.StartSite_DisplayName;
                                                            // The OS check runs once, at construction, and is
                                                            // stored as a literal; a workflow can still rebind
                                                            // IsVistaOrAbove, and Execute uses whatever the
                                                            // binding evaluates to.
                                                            IsVistaOrAbove = PolicyExecutor.Utils.OSDetection.isVistaOrAbove();
        }
       
       protected override void CacheMetadata(NativeActivityMetadata metadata)
       {
           base.CacheMetadata(metadata);

         ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.StartSite_IP_SiteName_Label, SiteName_DisplayArg);
                                                            }
        protected override void Execute(NativeActivityContext context)
       {
            List<ScriptArgument> alSA = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
        alSA.Add(new ScriptArgument("SiteName", SiteName_ItemProp, typeof(string), SiteName.Get(context), SiteName.Direction.ToString(),true));
    AddLinkedOjbect("SiteName", SiteName_Item.Get(context));
            // The flag uses the constructor without a linked property and with ShowValue false, so
            // no linked object is recorded for it.
            alSA.Add(new ScriptArgument("IsVistaOrAbove", typeof(string), IsVistaOrAbove.Get(context), IsVistaOrAbove.Direction.ToString(), true, false));

            // The argument is evaluated a second time here in the same context to pick the branch.
            if (IsVistaOrAbove.Get(context) == false)
            {
                // This path binds only Result and ResultString; OutPut_64 and Results_x64 receive
                // no value on it.
                alSA.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
                alSA.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
                ExecuteDebug(alSA);

            }
            else
            {
                alSA.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
                alSA.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
                alSA.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, this.Results_x64, false));
                alSA.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
                // Here Result is added last, after the three 64-bit outputs, unlike the other
                // branch.
                Execute64bit(alSA, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
            }
        
       }

       public InArgument<string> SiteName { get; set; }
        public string SiteName_DisplayArg { get; set; }
        public InArgument<object> SiteName_Item { get; set; }
        public string SiteName_ItemProp { get; set; }

        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public InArgument<bool> IsVistaOrAbove { get; set; }

    }

}
