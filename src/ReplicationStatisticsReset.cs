/*
 * Wraps a script step that resets replication statistics, either for all VMs or for one named VM.
 * The all-VMs switch defaults to false. The VM name is checked at design time only while that
 * switch is still the plain literal false and no name text is set. Execute passes the switch, the
 * name, its linked item and Result to ExecuteDebug every time.
 */
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class ReplicationStatisticsReset : ScriptActivity
    {
        public InArgument<bool> ResetStatsforAllVMS { get; set; }

        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }


        public ReplicationStatisticsReset()
        {
            DisplayName = GVCommon.Activity_ResourceText.ReplicationStatisticsReset_DisplayName;
            // Assigning false relies on the implicit bool-to-InArgument<bool> conversion, which
            // wraps the value in a literal that CacheMetadata can inspect.
            ResetStatsforAllVMS = false;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The constructor's false becomes a literal whose text is "False". A bound variable or
            // any other expression gives different text and skips the check, and so does non-empty
            // display text.
            if (ResetStatsforAllVMS != null && "False".Equals(ResetStatsforAllVMS.Expression.ToString()) && (string.IsNullOrEmpty(VMName_DisplayArg)))
            {
                ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ReplicationStatisticsReset_IP_VMName_Label, VMName_DisplayArg);
            }
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // The switch has no item binding, so it uses the shorter constructor with only name,
            // type, value and direction.
            dInLineArgCollection.Add(new ScriptArgument("ResetStatsforAllVMS", typeof(bool), ResetStatsforAllVMS.Get(context), ResetStatsforAllVMS.Direction.ToString(), true));

            dInLineArgCollection.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
