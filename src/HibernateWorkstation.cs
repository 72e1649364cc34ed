/*
 * Declares an activity with no arguments of its own, so it reports its outcome only through the
 * inherited Result.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class HibernateWorkstation : ScriptActivity
    {
        public HibernateWorkstation()
        {
            DisplayName = Activity_ResourceText.HibernateWorkstation_DisplayName;
        }


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {

            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> ScriptArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
           

            // Result is the sole entry, so the list handed to ExecuteDebug always holds exactly
            // one element.
            ScriptArguments.Add(new ScriptArgument(@"Result", typeof(int), context, Result, false));

            ExecuteDebug(ScriptArguments);
        }
    }   
}
