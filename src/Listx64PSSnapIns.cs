/*
 * Defines an activity with one required input, a computer name, that runs through Execute64bit
 * with RunspaceType.rtNone and OutputType.Xml. CacheMetadata checks Computer_DisplayArg through
 * ValidateRequiredString. Execute builds a ScriptArgument list: first the computer value, then
 * five context-bound outputs, namely the snap-in list, Result, OutPut_64, ResultString and
 * Results_x64.
 */
namespace PolicyExecutor
{
    using GVCommon;
    using System.Activities;
    using System.Collections.Generic;
    using System.ComponentModel;

    public sealed class Listx64PSSnapIns : ScriptActivity
    {
        public Listx64PSSnapIns()
        {
            DisplayName = Activity_ResourceText.Listx64PSSnapIns_DisplayName;
        }

        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "\"\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "Listx64PSSnapIns_IP_Computer_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "Listx64PSSnapIns_IP_Computer_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> Computer { get; set; }

        /// <summary>
        /// Designer text for Computer; CacheMetadata validates this string, not the Computer
        /// argument itself.
        /// </summary>
        public string Computer_DisplayArg { get; set; }

        /// <summary>
        /// Its runtime value is registered under the key "Computer" through AddLinkedOjbect in
        /// Execute.
        /// </summary>
        public InArgument<object> Computer_Item { get; set; }

        /// <summary>
        /// Passed as the second ScriptArgument parameter for Computer in Execute.
        /// </summary>
        public string Computer_ItemProp { get; set; }

        [LocalizedDisplayName(typeof(Activity_ResourceText), "Listx64PSSnapIns_OP_PSSnapInList_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "Listx64PSSnapIns_OP_PSSnapInList_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Output")]
        public OutArgument<IEnumerable<object>> PSSnapInList { get; set; }

        [LocalizedDisplayName(typeof(Activity_ResourceText), "ScriptActivity_OP_OutPut_64_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "ScriptActivity_OP_OutPut_64_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "ScriptActivity_Output")]
        public OutArgument<string> OutPut_64 { get; set; }

        [LocalizedDisplayName(typeof(Activity_ResourceText), "ScriptActivity_OP_ResultString_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "ScriptActivity_OP_ResultString_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "ScriptActivity_Output")]
        public OutArgument<string> ResultString { get; set; }

        [LocalizedDisplayName(typeof(Activity_ResourceText), "ScriptActivity_OP_Results_64_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "ScriptActivity_OP_Results_64_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "ScriptActivity_Output")]
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.Listx64PSSnapIns_IP_Computer_Label, Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            // Cleared before the linked object is added, so each run starts without run parameters
            // left from an earlier Execute on this instance.
            m_dicRunParameters.Clear();
            args.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            // The outputs are bound through the context and their OutArgument, not given values
            // here, and follow the single input in the list.
            args.Add(new ScriptArgument("PSSnapInList", typeof(IEnumerable<object>), context, PSSnapInList, false));
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            args.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            args.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            args.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Unlike the activities that call ExecuteDebug, this one uses Execute64bit and names
            // the runspace type and output format explicitly.
            Execute64bit(args, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
