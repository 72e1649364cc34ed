/*
 * Workflow activity that passes a Sequence number and the Result output as ScriptArgument entries
 * to ExecuteDebug from ScriptActivity. Validation reports a missing Sequence only when display
 * text for it was given. Execute sends a null Sequence value when no display argument is set, and
 * registers the linked Sequence item either way.
 */
using System;
using System.Activities;
using GVCommon;
using System.Activities.Validation;

namespace PolicyExecutor
{
    public sealed class RestoreComputer : ScriptActivity
    {
        public InArgument<Double> Sequence { get; set; }
        public string Sequence_DisplayArg { get; set; }
        public InArgument<Object> Sequence_Item { get; set; }
        public string Sequence_ItemProp { get; set; }

        public RestoreComputer()
        {
            this.DisplayName = Activity_ResourceText.RestoreComputer_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // IsNullOrWhiteSpace already covers the empty check, so display text of "" or "   "
            // adds no error; "5" with no Sequence does.
            if ((Sequence == null) && (!string.IsNullOrEmpty(Sequence_DisplayArg)) && (!string.IsNullOrWhiteSpace(Sequence_DisplayArg)))
            {
                metadata.AddValidationError(new ValidationError(ResourceText.Activities_RestoreComputer_EnterNumericSequence));
            }
        }
        protected override void Execute(NativeActivityContext context)
        {
            var parameters = new System.Collections.Generic.List<ScriptArgument>();

            m_dicRunParameters.Clear();
            if (Sequence_DisplayArg != null)
            {
                parameters.Add(new ScriptArgument("Sequence", Sequence_ItemProp, typeof(int), Sequence.Get(context), Sequence.Direction.ToString(), true));
            }
            else
            {
                // With no display argument the value is sent as null, and Sequence is not read
                // from the context.
                parameters.Add(new ScriptArgument("Sequence", Sequence_ItemProp, typeof(int), null, Sequence.Direction.ToString(), true));
            }
            AddLinkedOjbect("Sequence", Sequence_Item.Get(context));
            parameters.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(parameters);
            return;
        }
    }
}
