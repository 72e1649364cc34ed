using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;

namespace PolicyExecutor
{
    /// <summary>
    /// Purpose: constraint that limits how deeply an activity may be nested inside the control-flow activities
    ///          ("If", "Else", "Each", "If/Else", "ForEach") of this namespace to <see cref="NESTING_LIMIT"/> levels.
    /// </summary>
    public static class LimitParentCountConstraint
    {
        /// <summary>
        /// Max allowed nesting level
        /// </summary>
        public const int NESTING_LIMIT = 4;
        /// <summary>
        /// Builds a Constraint that walks the parent chain of the validated activity and counts
        /// ancestors whose DisplayName is in the list below and whose type lives in the
        /// PolicyExecutor namespace. Both tests must hold, so a built-in If or ForEach from
        /// System.Activities.Statements is never counted even though its display name matches.
        /// </summary>
        public static Constraint GetConstraint()
        {
            // lis of all protected elements types
            List<string> prohibitedParentTypes = new List<string>()
                    { "If" , "Else" , "Each" , "If/Else" , "ForEach"};
            // variable to check again at the end to decide if the threshold in the protected types is exceeds and set
            // a error contraint validation failure.
            Variable<bool> result = new Variable<bool>("result", true);
            // The count starts at zero for each validated activity. With NESTING_LIMIT 4, four
            // matching ancestors pass and a fifth fails, because the check uses "greater than".
            Variable<int> count = new Variable<int>("count", 0);
            //search the parents of element and if find any to confirm on Per-Type and check the count
            DelegateInArgument<Activity> element = new DelegateInArgument<Activity>();
            // The ValidationContext is needed so that GetParentChain can return the ancestors of
            // the element during design-time validation.
            DelegateInArgument<ValidationContext> validationContextInArgument = new DelegateInArgument<ValidationContext>();
            // Each ancestor yielded by the parent chain is bound here, one at a time.
            DelegateInArgument<Activity> parent = new DelegateInArgument<Activity>();
            // The result starts true and is only ever set to false, so once the limit is exceeded
            // a later parent cannot clear the failure.
            return new Constraint<Activity>
            {
                Body = new ActivityAction<Activity, ValidationContext>
                {
                    Argument1 = element,
                    Argument2 = validationContextInArgument,
                    Handler = new Sequence
                    {
                        Variables = {result, count},
                        Activities =
                        {
                            new ForEach<Activity>
                            {
                                // The ForEach over an empty parent chain runs no body, so a
                                // top-level activity always passes.
                                Values = new GetParentChain { ValidationContext = validationContextInArgument },
                                Body = new ActivityAction<Activity>
                                {
                                    Argument = parent,
                                    Handler = new Sequence
                                    {
                                        Activities =
                                        {
                                            // increment the count variable for every protected parent of this namespace
                                            new If
                                            {
                                                // Matching uses the DisplayName, so renaming a
                                                // protected activity takes it out of the count, and
                                                // a custom activity shown with one of these names is
                                                // counted.
                                                Condition = new InArgument<bool>((ac) => prohibitedParentTypes.Contains(parent.Get(ac).DisplayName)),
                                                Then = new If
                                                {
                                                    Condition = new InArgument<bool>((ac) => parent.Get(ac).GetType().Namespace.Equals("PolicyExecutor")),
                                                    Then = new Assign<int>
                                                    {
                                                        To = count,
                                                        Value = new InArgument<int>((ac) => count.Get(ac) + 1)
                                                    }
                                                }
                                            },
                                            // on each step compare the constant and the variable type 'int'
                                            new If
                                            {
                                                Condition = new InArgument<bool>((ac) => count.Get(ac) > NESTING_LIMIT),
                                                Then = new Assign<bool>
                                                {
                                                    To = result,
                                                    Value = false
                                                }
                                            },
                                        },
                                    },
                                },
                            },
                            new AssertValidation
                            {
                                Assertion = result,
                                Message = new InArgument<string>("Object nesting level exceeded."),
                                PropertyName = new InArgument<string>(env => element.Get(env).DisplayName)
                            },
                        },
                    },
                },
            };
        }
    }
}
