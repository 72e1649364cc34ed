using System.Activities;
//Using directives placed here will apply to all classes within the file 
using GVCommon;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that hands a virtual disk path and its optional settings to a script and
    /// returns only the script's Result code. It declares no outputs of its own.
    /// </summary>
    public sealed class SetVHDProperties : ScriptActivity
    {
        #region *   Constructor  +++++++++++++++++++++++++++++++++
        //Populate basic information displayed on MMC GUI
        public SetVHDProperties()
        {
            // The display name comes from the resource file, so the designer label and any
            // localisation are kept there rather than in code.
            this.DisplayName = Activity_ResourceText.SetVHDProperties_DisplayName;

            //Use constructor to set properties default values.
            this.IgnoreIDMismatch = false;
        }
        #endregion

        #region *   Input properties  +++++++++++++++++++++++++++++++++
        /// <summary>
        /// Path of the disk to change. It is the only input checked at design time. ParentPath,
        /// LeafPath and PhysicalSectorSizeBytes may all be left empty.
        /// </summary>
        public InArgument<string> VHDPath{ get; set;}

        public string VHDPath_DisplayArg{ get; set;}    //It is for GUI display only.
        public InArgument<object> VHDPath_Item{ get; set;}    //It is for GUI display only.
        public string VHDPath_ItemProp{ get; set;}       //It is for GUI display only.
        public InArgument<string> ParentPath{ get; set;}

        public string ParentPath_DisplayArg{ get; set;}    //It is for GUI display only.
        public InArgument<object> ParentPath_Item{ get; set;}    //It is for GUI display only.
        public string ParentPath_ItemProp{ get; set;}       //It is for GUI display only.
        public InArgument<bool> IgnoreIDMismatch{ get; set;}
        public string IgnoreIDMismatch_DisplayArg{ get; set;}    //It is for GUI display only.
        public InArgument<object> IgnoreIDMismatch_Item{ get; set;}    //It is for GUI display only.
        public string IgnoreIDMismatch_ItemProp{ get; set;}       //It is for GUI display only.
        public InArgument<string> LeafPath{ get; set;}

        public string LeafPath_DisplayArg{ get; set;}    //It is for GUI display only.
        public InArgument<object> LeafPath_Item{ get; set;}    //It is for GUI display only.
        public string LeafPath_ItemProp{ get; set;}       //It is for GUI display only.
        /// <summary>
        /// This is kept as a string, not a number, and passed to the script as typeof(string). Any
        /// number parsing therefore happens in the script, not here.
        /// </summary>
        public InArgument<string> PhysicalSectorSizeBytes{ get; set;}
        #endregion

        #region *   Output properties   +++++++++++++++++++++++++++++++++
        #endregion

        #region *   Validate properties   +++++++++++++++++++++++++++++++++
        /// <summary>
        /// Validation runs when the workflow is built, not when it runs. Only the VHDPath display
        /// text is checked, so a bound expression that gives null at run time still gets through.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.SetVHDProperties_IP_VHDPath_Label, VHDPath_DisplayArg);
        }
        #endregion * Validate properties

        #region *   Execute   ++++++++++++++++++++++++++++++++++
        protected override void Execute(NativeActivityContext context)
        {
            List <ScriptArgument> lstAudits = new List<ScriptArgument>();
            // The run parameters are cleared first so linked objects from an earlier run of this
            // same activity instance are not passed on again.
            m_dicRunParameters.Clear();

            #region *   Prepare input argments   ++++++++++++++++++++++++++++++++++
            // Each argument name string must match the script's parameter name exactly. Renaming
            // the C# property alone leaves the script binding unchanged.
            lstAudits.Add(new ScriptArgument("VHDPath", VHDPath_ItemProp, typeof(string),  VHDPath.Get(context), VHDPath.Direction.ToString(), true));
            AddLinkedOjbect("VHDPath", VHDPath_Item.Get(context));
            lstAudits.Add(new ScriptArgument("ParentPath", ParentPath_ItemProp, typeof(string),  ParentPath.Get(context), ParentPath.Direction.ToString(), true));
            AddLinkedOjbect("ParentPath", ParentPath_Item.Get(context));
            // IgnoreIDMismatch registers its linked object like the path arguments do.
            lstAudits.Add(new ScriptArgument("IgnoreIDMismatch", IgnoreIDMismatch_ItemProp, typeof(bool),  IgnoreIDMismatch.Get(context), IgnoreIDMismatch.Direction.ToString(), true));
            AddLinkedOjbect("IgnoreIDMismatch", IgnoreIDMismatch_Item.Get(context));
            lstAudits.Add(new ScriptArgument("LeafPath", LeafPath_ItemProp, typeof(string),  LeafPath.Get(context), LeafPath.Direction.ToString(), true));
            AddLinkedOjbect("LeafPath", LeafPath_Item.Get(context));
            lstAudits.Add(new ScriptArgument("PhysicalSectorSizeBytes", typeof(string),  PhysicalSectorSizeBytes.Get(context), PhysicalSectorSizeBytes.Direction.ToString(), true));
            #endregion * Prepare input argments

            #region *   Prepare output argments   ++++++++++++++++++++++++++++++++++
            // Result is the int status filled in by the script after the run. The false flag marks
            // it as an output, not an input.
            lstAudits.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            #endregion * Prepare output argments

            // The script runs through ExecuteDebug. The Office 365 steps in this folder use
            // Execute64bit instead.
            ExecuteDebug(lstAudits);
        }
        #endregion * Execute
    }
}
