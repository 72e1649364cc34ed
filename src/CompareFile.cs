/*
 * Workflow activity that passes two file path strings to the shared script runner, each with an
 * optional linked item object and property name, along with the Differences and Result outputs.
 * CacheMetadata requires both display values to be filled. Execute clears the run parameters,
 * builds a ScriptArgument list, registers each linked item under its argument name and hands the
 * list to ExecuteDebug.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using GVCommon;
using System.Collections;

namespace PolicyExecutor
{
    public sealed class CompareFile : ScriptActivity
    {
        // Define an activity input argument of type string
        public CompareFile()
        {
            DisplayName = Activity_ResourceText.CompareFiles_DisplayName;
        }

        public InArgument<string> File1 { get; set; }
        public string File1_DisplayArg { get; set; }
        public InArgument<object> File1_Item { get; set; }
        public string File1_ItemProp { get; set; }

        public InArgument<string> File2 { get; set; }
        public string File2_DisplayArg { get; set; }
        public InArgument<object> File2_Item { get; set; }
        public string File2_ItemProp { get; set; }

        public OutArgument<IEnumerable<Object>> Differences { get; set; }

        /// <summary>
        /// The required-string checks report failures under the literal names File1 and File2,
        /// using the display text rather than the bound argument value.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, "File1", File1_DisplayArg);
            ValidateRequiredString(metadata, "File2", File2_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();
            // Cleared before AddLinkedOjbect runs below, so each execution starts from an empty
            // parameter set.
            m_dicRunParameters.Clear();

            args.Add(new ScriptArgument("File1", File1_ItemProp, typeof(string), File1.Get(context), File1.Direction.ToString(), true));
            AddLinkedOjbect("File1", File1_Item.Get(context));
            args.Add(new ScriptArgument("File2", File2_ItemProp, typeof(string), File2.Get(context), File2.Direction.ToString(), true));
            AddLinkedOjbect("File2", File2_Item.Get(context));

            // Outputs use the ScriptArgument overload that takes the context and the target
            // argument instead of a value.
            args.Add(new ScriptArgument("Differences", typeof(IEnumerable<Object>), context, Differences));
            args.Add(new ScriptArgument("Result", typeof(Int32), context, Result));
            ExecuteDebug(args);
        }
    }
}
