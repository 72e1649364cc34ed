/*
 * Defines a workflow activity that sends one required Powerplan string and a Result code binding
 * to the inherited ExecuteDebug runner.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class SetPowerPlan : ScriptActivity
    {
         public SetPowerPlan()
            : base()
        {
            DisplayName = GVCommon.Activity_ResourceText.SetPowerPlan_DisplayName;
        }

        /// <summary>
        /// RequiredArgument makes workflow validation report an error while Powerplan is left
        /// unbound, so CacheMetadata adds no separate check for it.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Powerplan { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata); // For ACtivityValidationService
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> parameters = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Sent under the exact name "Powerplan", which is the key the receiving script gets,
            // so renaming the property alone does not change it.
            parameters.Add(new ScriptArgument("Powerplan", typeof(string), Powerplan.Get(context), Powerplan.Direction.ToString(), true));
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(parameters);
        }
    }
}
