/*
 * Workflow activity that passes two numbers and an operation name to a script through the
 * ScriptActivity base and receives numeric output. Design-time checks in CacheMetadata require
 * both numbers, and the Operation argument must be bound because of its RequiredArgument
 * attribute. At run time each number is added as a script argument together with its item property
 * name, and the object bound to its _Item argument is registered under the same name.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class Math : ScriptActivity
    {
        public Math()
            : base()
        {
            DisplayName = Activity_ResourceText.Math_DisplayName;
        }

        public string Number0_DisplayArg
        {
            get;
            set;
        }

        public InArgument<double> Number0
        {
            get;
            set;
        }

        public string Number0_ItemProp
        {
            get;
            set;
        }
        public InArgument<object> Number0_Item
        {
            get;
            set;
        }

        public string Number1_DisplayArg
        {
            get;
            set;
        }

        public InArgument<double> Number1
        {
            get;
            set;
        }

        public string Number1_ItemProp
        {
            get;
            set;
        }
        public InArgument<object> Number1_Item
        {
            get;
            set;
        }

        [RequiredArgument]
        public InArgument<string> Operation
        {
            get;
            set;
        }

        /// <summary>
        /// OUTPUT
        /// </summary>
        public OutArgument<double> NumberResult
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Both numbers are checked using their display text and the bound argument, and a
            // failure is reported against the label taken from the resource text.
            ValidateRequiredNumber(metadata, Activity_ResourceText.Math_IP_Number0_Label, Number0_DisplayArg, Number0);

            ValidateRequiredNumber(metadata, Activity_ResourceText.Math_IP_Number1_Label, Number1_DisplayArg, Number1);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            listArguments.Add(new ScriptArgument("Number0", Number0_ItemProp, typeof(double), Number0.Get(context), Number0.Direction.ToString(), true));
            AddLinkedOjbect("Number0", Number0_Item.Get(context));

            listArguments.Add(new ScriptArgument("Number1", Number1_ItemProp, typeof(double), Number1.Get(context), Number1.Direction.ToString(), true));
            AddLinkedOjbect("Number1", Number1_Item.Get(context));

            // Operation is passed without an item property or linked object, unlike the two
            // numbers.
            listArguments.Add(new ScriptArgument("Operation", typeof(string), Operation.Get(context), Operation.Direction.ToString(), false));
            // OUTPUT
            listArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // Two outputs come back: the inherited int Result and the double NumberResult.
            listArguments.Add(new ScriptArgument("NumberResult", typeof(double), context, NumberResult, false));

            ExecuteDebug(listArguments);
        }
    }
}
