/*
 * Declares an activity with no inputs or outputs of its own, whose metadata step only calls the
 * base.
 */
namespace PolicyExecutor
{
    using GVCommon;
    using System.Activities;

    public class DistributionListExists : ScriptActivity
    {
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        // A placeholder has no script to run.
        protected override void Execute(NativeActivityContext context)
        {
        }
    }
}
