using System;
using System.Activities;
using System.Activities.Statements;
using System.Activities.Validation;

namespace PolicyExecutor
{
    /// <summary>
    /// Collects, during validation, the remote service categories used by the activities of a
    /// PolicySequence.
    /// </summary>
    public static class RemoteCategoryTracker
    {
        // track which categories have been seen while processing sequence
        public static RemoteCategory remoteCategories;
        /// <summary>
        /// Adds the category of activity type t to the running set and returns the whole set; types
        /// with no category leave the set unchanged.
        /// </summary>
        public static RemoteCategory setCategories(Type t)
        {
            string category = RemoteCategoryConstraint.getCategory(t);
            if (!string.IsNullOrEmpty(category))
            {
                // The indexer throws if the category name is not a key in CATEGORY_TABLE, so any
                // new category name must be added there.
                remoteCategories |= RemoteCategoryTable.CATEGORY_TABLE[category];
            }
            return remoteCategories;
        }
        /// <summary>
        /// Clears the running set so categories from an earlier validation do not carry into the
        /// next one.
        /// </summary>
        public static RemoteCategory resetCategories()
        {
            remoteCategories = RemoteCategory.NONE;
            return remoteCategories;
        }
        // construct constraint
        public static Constraint GetConstraint()
        {
            //initial value for remoteCategories
            var variable = new Variable<RemoteCategory>("categories",RemoteCategory.NONE);

            // the input argument
            var policySequenceDelegateArgument = new DelegateInArgument<PolicySequence>();

            // the instance of ValidationContext during validation run
            var validationContextDelegateArgument = new DelegateInArgument<ValidationContext>();

            // represents the child activities in the body of the ForEach activity below
            var activityDelegateArgument = new DelegateInArgument<Activity>();
            // The constraint resets the set, walks every child activity adding its category, then
            // asserts true, so it records categories and never raises a validation error.
            var constraint = new Constraint<PolicySequence>()
            {
                // the body of the constraint, containing a Sequence with our custom activities
                Body = new ActivityAction<PolicySequence, ValidationContext>
                {
                    // Define the arguments
                    Argument1 = policySequenceDelegateArgument,
                    Argument2 = validationContextDelegateArgument,

                    // Define the Handler property, which contains sequence with validation logic.
                    // Here the Handler is a Sequence, with child Assign, ForEach and AssertValidation activities. 
                    Handler = new Sequence
                    {
                        // the variable to hold remote categories
                        Variables ={ variable },

                        Activities =
    	                {
                            // set the variable to empty
                            new Assign<RemoteCategory>
                            {
                                // Reset comes first so only the activities of this sequence are
                                // counted.
                                To=variable,
                                Value=new InArgument<RemoteCategory>(ac=>resetCategories())
                            },
    		                // the ForEach iterates over the collection returned by GetChildSubtree activity
    		                new ForEach<Activity>
                            {
                                // the collection is retrieved via the GetChildSubtree activity
                                Values = new GetChildSubtree
                                {
                                    // retrieves the ValidationContext
                                    ValidationContext = validationContextDelegateArgument
                                },

                                // each item retrieved by the above values will be handled in the body of ForEach
                                Body = new ActivityAction<Activity>
                                {
                                    Argument = activityDelegateArgument,
                                    Handler = new Sequence
    			                    {
    		                            Activities=
    		                            {
    		                                new Assign<RemoteCategory>
                                            {
                                                // Each child's runtime type is looked up, and the
                                                // variable takes the accumulated set after that
                                                // child.
                                                To=variable,
                                                Value=new InArgument<RemoteCategory>(ac=>setCategories(activityDelegateArgument.Get(ac).GetType()))
                                            }
    		                            }
    		                        }
                                }

                            },

    			            // the AssertValidation activity
    			            new AssertValidation
                            {
                                // setting the user-defined properties of AssertValidation
                                Assertion = new InArgument<bool>(true),
                                Message = new InArgument<string>("No error"),
                                PropertyName = new InArgument<string>("Policy")
                            }
                        }
                    }
                }
            };
            return constraint;
        }
    }
}
