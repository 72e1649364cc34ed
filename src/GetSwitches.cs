using System;
using System.Activities;
using System.Collections.Generic;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity gets Switch details based on its type or name
    /// </summary>
    public sealed class GetSwitches : ScriptActivity
    {
        // Define an activity input arguments of type string
        public InArgument<string> Type { get; set; }
        /// <summary>
        /// Type defaults to "All" in the constructor, so no required validation is applied to it.
        /// </summary>
        public string Type_DisplayArg { get; set; }
        /// <summary>
        /// Type_Item is linked by Execute, as Name_Item is.
        /// </summary>
        public InArgument<object> Type_Item { get; set; }
        public string Type_ItemProp { get; set; }
        // Define an activity input arguments of type string
        public InArgument<string> Name { get; set; }
        public string Name_DisplayArg { get; set; }
        public InArgument<object> Name_Item { get; set; }
        /// <summary>
        /// Name is optional here; with no value, selection rests on Type alone.
        /// </summary>
        public string Name_ItemProp { get; set; }

        // Define an activity output arguments of type IEnumerable<Object>
        public OutArgument<IEnumerable<Object>> Switches { get; set; }

        /// <summary>
        /// Neither input is required; "All" is the default filter.
        /// </summary>
        public GetSwitches()
        {
            // Display name comes from the resource table.
            this.DisplayName = GVCommon.Activity_ResourceText.GetSwitches_DisplayName;
            // Initialize activity optional input parameters
            this.Type = "All";
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // No validation is added, because both inputs are optional.
            base.CacheMetadata(metadata);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();
            // Type is passed with AddLinkedOjbect, like Name.
            lstArgs.Add(new ScriptArgument("Type", this.Type_ItemProp, typeof(string), this.Type.Get(context), Enum.GetName(typeof(ArgumentDirection), this.Type.Direction), true));
            AddLinkedOjbect("Type", this.Type_Item.Get(context));
            lstArgs.Add(new ScriptArgument("Name", this.Name_ItemProp, typeof(string), this.Name.Get(context), Enum.GetName(typeof(ArgumentDirection), this.Name.Direction), true));
            // Name is linked under the key "Name", matching its argument.
            AddLinkedOjbect("Name", this.Name_Item.Get(context));

            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("Switches", typeof(IEnumerable<Object>), context, this.Switches));
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
