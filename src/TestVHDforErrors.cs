/*
 * Declares a workflow activity that sends one required VHD path to a script and reads back a
 * boolean pass flag and the inherited Result code. Execute clears the inherited run parameters,
 * builds the argument list with the input before the outputs, and runs it through ExecuteDebug
 * rather than Execute64bit.
 */
using System.Activities;
//Using directives placed here will apply to all classes within the file 
using GVCommon;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class TestVHDforErrors : ScriptActivity
    {
        #region *   Constructor  +++++++++++++++++++++++++++++++++
        //Populate basic information displayed on MMC GUI
        public TestVHDforErrors()
        {
            this.DisplayName = Activity_ResourceText.TestVHDforErrors_DisplayName;

        }
        #endregion

        #region *   Input properties  +++++++++++++++++++++++++++++++++
        public InArgument<string> VHDPath{ get; set;}

        public string VHDPath_DisplayArg{ get; set;}    //It is for GUI display only.
        public InArgument<object> VHDPath_Item{ get; set;}    //It is for GUI display only.
        public string VHDPath_ItemProp{ get; set;}       //It is for GUI display only.
        #endregion

        #region *   Output properties   +++++++++++++++++++++++++++++++++
        public OutArgument<bool> PassedTest{ get; set;}
        #endregion

        #region *   Validate properties   +++++++++++++++++++++++++++++++++
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only the designer display string for the path is validated here.
            ValidateRequiredString(metadata, Activity_ResourceText.TestVHDforErrors_IP_VHDPath_Label, VHDPath_DisplayArg);
        }
        #endregion * Validate properties

        #region *   Execute   ++++++++++++++++++++++++++++++++++
        protected override void Execute(NativeActivityContext context)
        {
            List <ScriptArgument> lstAudits = new List<ScriptArgument>();
            // Clears the inherited run-parameter dictionary so linked objects from an earlier run
            // don't carry over.
            m_dicRunParameters.Clear();

            #region *   Prepare input argments   ++++++++++++++++++++++++++++++++++
            lstAudits.Add(new ScriptArgument("VHDPath", VHDPath_ItemProp, typeof(string),  VHDPath.Get(context), VHDPath.Direction.ToString(), true));
            AddLinkedOjbect("VHDPath", VHDPath_Item.Get(context));
            #endregion * Prepare input argments

            #region *   Prepare output argments   ++++++++++++++++++++++++++++++++++
            // PassedTest is bound as a bool output and filled only after the script runs.
            lstAudits.Add(new ScriptArgument("PassedTest", typeof(bool), context, PassedTest, false));
            lstAudits.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            #endregion * Prepare output argments

            // ExecuteDebug takes just the list, with no runspace type or output format argument.
            ExecuteDebug(lstAudits);
        }
        #endregion * Execute
    }
}
