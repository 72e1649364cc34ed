/*
 * Collects a file name pattern, a folder path and a numeric age limit, and passes them to the
 * script engine inherited from ScriptActivity. CacheMetadata requires designer text for the
 * pattern and the folder. Execute empties the inherited run parameter dictionary. It then builds
 * one ScriptArgument per input plus an int Result output, records each linked item under the
 * matching key, and runs the list through ExecuteDebug.
 */
#region Using
using System.Activities;
using System.Collections.Generic;
using GVCommon;

#endregion
namespace PolicyExecutor
{
    /// <summary>
    /// This class inherits from ScriptActivity, which is what allows it to
    /// be seen inside the Activity Library Explorer.
    /// </summary> 

    public sealed class DeleteFilesOlderThanXDays : ScriptActivity
    {

        public DeleteFilesOlderThanXDays()
        {
            this.DisplayName = Activity_ResourceText.DeleteFilesOlderThanXDays_DisplayName;
        }
        public InArgument<string> FileNamePattern { get; set; }
        public string FileNamePattern_DisplayArg { get; set; }
        public InArgument<object> FileNamePattern_Item { get; set; }
        public string FileNamePattern_ItemProp { get; set; }
        public InArgument<string> FolderPath { get; set; }
        public string FolderPath_DisplayArg { get; set; }
        public InArgument<object> FolderPath_Item { get; set; }
        public string FolderPath_ItemProp { get; set; }
        /// <summary>
        /// olderThanLimit keeps its lower-case spelling both in the property and in the
        /// ScriptArgument key. It is a double, so a fractional limit such as 1.5 is passed on as
        /// given.
        /// </summary>
        public InArgument<double> olderThanLimit { get; set; }
        public string olderThanLimit_DisplayArg { get; set; }
        public InArgument<object> olderThanLimit_Item { get; set; }
        public string olderThanLimit_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only the two string inputs are checked here, by their _DisplayArg text; the age
            // limit has no check in this method.
            ValidateRequiredString(metadata, 
                Activity_ResourceText.DeleteFilesOlderThanXDays_IP_FileNamePattern_Label, FileNamePattern_DisplayArg);
            ValidateRequiredString(metadata, 
                Activity_ResourceText.DeleteFilesOlderThanXDays_IP_FolderPath_Label, FolderPath_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            
            // This method gets called when the activity is executed inside a workflow at runtime.
            m_dicRunParameters.Clear();
            lstArgs.Add(new ScriptArgument("FileNamePattern", FileNamePattern_ItemProp, typeof (string), FileNamePattern.Get(context), FileNamePattern.Direction.ToString(), true));
			AddLinkedOjbect("FileNamePattern", FileNamePattern_Item.Get(context));
lstArgs.Add(new ScriptArgument("FolderPath", FolderPath_ItemProp, typeof (string), FolderPath.Get(context), FolderPath.Direction.ToString(), true));
			AddLinkedOjbect("FolderPath", FolderPath_Item.Get(context));
// The declared type is typeof(double), matching InArgument<double>.
lstArgs.Add(new ScriptArgument("olderThanLimit", olderThanLimit_ItemProp, typeof (double), olderThanLimit.Get(context), olderThanLimit.Direction.ToString(), true));
			AddLinkedOjbect("olderThanLimit", olderThanLimit_Item.Get(context));
lstArgs.Add(new ScriptArgument("Result", typeof (int), context, Result, false));

            ExecuteDebug(lstArgs);
        }

    }
}
