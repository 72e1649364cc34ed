/*
 * Runs a script activity that takes a filter value and a filter type, which defaults to All, and
 * binds returned network objects and a result code. CacheMetadata demands the Filter value only
 * when FilterType is bound to a literal other than All. Execute passes Filter with its linked
 * object, FilterType, and both outputs to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class NetworkStatistics : PolicyExecutor.ScriptActivity
    {
        
        public NetworkStatistics()
       {
               this.DisplayName = GVCommon.Activity_ResourceText.NetworkStatistics_DisplayName;
        // Assigning a string to an InArgument<string> binds it as a Literal<string>, which is the
        // one case CacheMetadata can inspect.
        FilterType = "All";
               }
       
       protected override void CacheMetadata(NativeActivityMetadata metadata)
       {
           base.CacheMetadata(metadata);

           // The filter type can only be read here when FilterType is bound to a literal; any other
           // expression is evaluated at run time, so no filter value is demanded while metadata is cached.
           Activity<string> FilterActivity = FilterType.Expression;
           Literal<string> FilterLiteral = FilterActivity as Literal<string>;
           // String.Compare here is case-sensitive, so a literal "all" still requires Filter. A
           // literal "Name" requires it too, while a null literal value compares as different from
           // "All" and also triggers the check.
           if (FilterLiteral != null && String.Compare("All", FilterLiteral.Value) != 0)
           {
               ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.NetworkStatistics_IP_Filter_Label, Filter_DisplayArg);
           }
       }
        protected override void Execute(NativeActivityContext context)
       {
            List<ScriptArgument> alSA = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
        alSA.Add(new ScriptArgument("Filter", Filter_ItemProp, typeof(string), Filter.Get(context), Filter.Direction.ToString(),true));
    AddLinkedOjbect("Filter", Filter_Item.Get(context));
        // FilterType has no linked property and no linked object; it uses the five-argument value
        // constructor, so LinkedPropertyName stays null.
        alSA.Add(new ScriptArgument("FilterType", typeof(string), FilterType.Get(context), FilterType.Direction.ToString(),true));
        alSA.Add(new ScriptArgument("NetworkObjects", typeof(IEnumerable<object>), context, NetworkObjects, false));
        alSA.Add(new ScriptArgument("Result",  typeof(Int32), context, Result, false));
        ExecuteDebug(alSA);
       
       }

       public InArgument<string> Filter { get; set; }
        public string Filter_DisplayArg { get; set; }
        public InArgument<object> Filter_Item { get; set; }
        public string Filter_ItemProp { get; set; }

        /// <summary>
        /// RequiredArgument makes workflow validation fail when FilterType is left unbound.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> FilterType { get; set; }
        public OutArgument<IEnumerable<object>> NetworkObjects { get; set; }

    }

}
