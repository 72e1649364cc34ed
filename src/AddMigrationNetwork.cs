/*
 * Workflow activity that packs a subnet and a priority, each with its linked source object, into a
 * list of script arguments and runs that list through ExecuteDebug from the ScriptActivity base.
 * CacheMetadata runs when the workflow is prepared and checks only that the subnet's display
 * argument is filled in. Execute runs on each execution and reads every argument value from the
 * activity context.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Validation;
using System.Activities.XamlIntegration;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class AddMigrationNetwork : ScriptActivity
    {

        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<string> Subnet { get; set; }
        [RequiredArgument]
        public string Subnet_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> Subnet_Item { get; set; }
        [RequiredArgument]
        public string Subnet_ItemProp { get; set; }

        [ArgumentOrigin]
        public InArgument<double?> Priority { get; set; }
        [RequiredArgument]
        public string Priority_DisplayArg { get; set; }
        [RequiredArgument]
        [ArgumentOrigin]
        public InArgument<object> Priority_Item { get; set; }
        [RequiredArgument]
        public string Priority_ItemProp { get; set; }

        public AddMigrationNetwork() 
        {
            DisplayName = Activity_ResourceText.AddMigrationNetwork_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            this.ValidateRequiredString(metadata, Activity_ResourceText.AddMigrationNetwork_IP_Subnet_Label, Subnet_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> al = new List<ScriptArgument>();
            // Each Execute starts from an empty m_dicRunParameters, so nothing recorded by an
            // earlier execution of this same activity instance remains in it.
            m_dicRunParameters.Clear();
            al.Add(new ScriptArgument() { Name = "Subnet", LinkedPropertyName = Subnet_ItemProp, type = typeof(string), Value = Subnet.Get(context), Direction = Subnet.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("Subnet", Subnet_Item.Get(context));

            al.Add(new ScriptArgument() { Name = "Priority", LinkedPropertyName = Priority_ItemProp, type = typeof(double?), Value = Priority.Get(context), Direction = Priority.Direction.ToString(), IsRequired = true });
            AddLinkedOjbect("Priority", Priority_Item.Get(context));

            // Result goes in as the argument itself together with the context rather than as a
            // value, so nothing is read from it at this point.
            al.Add(new ScriptArgument() { Name = "Result", type = typeof(int), context = context, Arg = Result });
            ExecuteDebug(al);
        }
    }
}
