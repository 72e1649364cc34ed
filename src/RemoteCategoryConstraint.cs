/*
 * Builds a workflow validation constraint that rejects a PolicySequence whose child activities
 * belong to two different remote categories. A child's category is found by searching the
 * activity-category tables for its type, and that category is mapped to a RemoteCategory whose
 * name is compared. The constraint walks the policy's subtree once, remembering the first remote
 * category it meets and any later different one, and an AssertValidation after the walk reports
 * the pair under the Policy property.
 */
using System;
using System.Activities;
using System.Activities.Validation;

using System.Activities.Statements;
using PolicyExecutor;

namespace PolicyExecutor
{
    public static class RemoteCategoryConstraint
    {

        /// <summary>
        /// Filled by getErrMessage with the two RemoteCategory names, the first-seen category
        /// first.
        /// </summary>
        private static string ERR_TEMPLATE = "{0} objects and {1} objects are not allowed in the same policy";

        /// <summary>
        /// Returns the first key of CATEGORY_TABLE whose activity dictionary in
        /// ActivityCategoryDictionary.ACTIVITIES holds t as a value, or an empty string when none
        /// does. Keys missing from ACTIVITIES are skipped, and if t appears under several keys the
        /// dictionary's enumeration order decides which one is returned.
        /// </summary>
        public static string getCategory(Type t)
        {
            foreach (var key in RemoteCategoryTable.CATEGORY_TABLE.Keys)
            {
                if (ActivityCategoryDictionary.ACTIVITIES.ContainsKey(key))
                {
                    if (ActivityCategoryDictionary.ACTIVITIES[key].ContainsValue(t))
                    {
                        return key;
                    }
                }
               
            }
            return string.Empty;
        }

        /// <summary>
        /// Maps t to the name of its RemoteCategory; a type with no category gives "NONE", the same
        /// text as a category mapped to NONE, and the constraint treats both as non-remote.
        /// </summary>
        public static string getRemoteCategory(Type t) {
            string category = getCategory(t);
            RemoteCategory remote = RemoteCategory.NONE;
            if (!string.IsNullOrEmpty(category))
            {
                remote = RemoteCategoryTable.CATEGORY_TABLE[category];
                return remote.ToString();
            }
            return RemoteCategory.NONE.ToString();
        }

        /// <summary>
        /// True only when both types have a category and the two are equal; a type without a
        /// category never matches.
        /// </summary>
        private static bool categoryEquals(Type t1, Type t2)
        {
            string category1 = getCategory(t1);
            string category2 = getCategory(t2);
            return !string.IsNullOrEmpty(category1) && !string.IsNullOrEmpty(category2) && string.Equals(category1, category2);
        }

        /// <summary>
        /// Formats the conflict message; the constraint calls it only once result is false, which
        /// happens only after category2 has been set, so both slots are filled.
        /// </summary>
        private static string getErrMessage(string category1, string category2)
        {
            return string.Format(ERR_TEMPLATE, category1, category2);
        }

        public static Constraint GetConstraint()
        {
            // result starts true and is only ever set to false, so one conflict anywhere in the
            // subtree fails validation; the string variables start empty, meaning not yet seen.
            Variable<bool> result = new Variable<bool>("result", true);
            Variable<string> category1 = new Variable<string>("category1", "");            
            Variable<string> category2 = new Variable<string>("category2", "");
            Variable<string> errMessage = new Variable<string>("errMessage", "");

            DelegateInArgument<PolicySequence> element = new DelegateInArgument<PolicySequence>();
            DelegateInArgument<ValidationContext> validationContext = new DelegateInArgument<ValidationContext>();
            DelegateInArgument<Activity> treeActivity = new DelegateInArgument<Activity>();
            // The constraint targets PolicySequence, so only policy sequences are checked; the
            // AssertValidation after the loop reports errMessage when result is false.
            return new Constraint<PolicySequence>
            {
                Body = new ActivityAction<PolicySequence, ValidationContext>
                {
                    Argument1 = element,
                    Argument2 = validationContext,
                    Handler = new Sequence
                    {
                        Variables =
                        {
                           result,
                           errMessage,
                           category1,
                           category2
                        },
                        Activities =
                        {
                            new ForEach<Activity>
                            {
                                // GetChildSubtree supplies the activities below the
                                // PolicySequence, and four If steps run in order for each one:
                                // fill category1, fill category2, clear result, build the message.
                                Values = new GetChildSubtree
                                {
                                    ValidationContext = (InArgument<ValidationContext>)validationContext
                                },
                                Body = new ActivityAction<Activity>
                                {
                                    Argument = treeActivity,
                                    Handler = new Sequence
                                    {
                                        Activities =
                                        {
                                            new If()
                                            {
                                                // category1 takes the first child whose remote
                                                // category is neither empty nor NONE and is never
                                                // changed after that. A later child whose remote
                                                // category differs from it is written to category2,
                                                // overwriting any earlier value, and a non-empty
                                                // category2 sets result to false and formats
                                                // errMessage. Example: children of remote categories
                                                // A, A, B leave category1 A and category2 B, so
                                                // validation fails with 'A objects and B objects are
                                                // not allowed in the same policy'; a following C
                                                // would change the message to name A and C.
                                                Condition = new InArgument<bool>(ac=> category1.Get(ac).Length == 0 && !category1.Get(ac).ToString().Equals("NONE")),
                                                Then = new If() {
                                                    Condition = new InArgument<bool>(ac=> getRemoteCategory(treeActivity.Get(ac).GetType()).Length > 0 && !getRemoteCategory(treeActivity.Get(ac).GetType()).ToString().Equals("NONE")),
                                                    Then = new Assign<string>()
                                                    {
                                                        To = category1,
                                                        Value = new InArgument<string>(ac=> getRemoteCategory(treeActivity.Get(ac).GetType()))
                                                    }
                                                }
                                            },
                                            new If()
                                            {
                                                Condition = new InArgument<bool>(ac=> category1.Get(ac).Length > 0 && !category1.Get(ac).ToString().Equals("NONE")),
                                                Then = new If()
                                                {
                                                    Condition = new InArgument<bool>(ac=> getRemoteCategory(treeActivity.Get(ac).GetType()).Length > 0 && !getRemoteCategory(treeActivity.Get(ac).GetType()).ToString().Equals("NONE")),
                                                    Then = new If()
                                                    {
                                                        Condition = new InArgument<bool>(ac => !string.Equals(category1.Get(ac), getRemoteCategory(treeActivity.Get(ac).GetType())) && !getRemoteCategory(treeActivity.Get(ac).GetType()).ToString().Equals("NONE")),
                                                        Then = new Assign<string>()
                                                        {
                                                            To = category2,
                                                            Value = new InArgument<string>(ac=> getRemoteCategory(treeActivity.Get(ac).GetType()))
                                                        }
                                                    }
                                                }
                                            },
                                            new If()
                                            {
                                                Condition = new InArgument<bool>(ac=> category2.Get(ac).Length > 0 && !category2.Get(ac).ToString().Equals("NONE")),
                                                Then = new Assign<bool>()
                                                {
                                                    To = result,
                                                    Value = false
                                                }
                                            },
                                            new If()
                                            {
                                                Condition= new InArgument<bool>(ac => !result.Get(ac)),
                                                Then = new Assign<string>()
                                                {
                                                    To = errMessage,
                                                    Value = new InArgument<string>((ac) =>
                                                       RemoteCategoryConstraint.getErrMessage(category1.Get(ac), category2.Get(ac) )
                                                    )
                                                }
                                            }
                                        }
                                    }
                                }
                            },
                            new AssertValidation {
                                Assertion = new InArgument<bool> (result),
                                Message = new InArgument<string> (errMessage),
                                PropertyName = "Policy"
                            }
                        }
                    }
                }
            };
        }
    }
}
