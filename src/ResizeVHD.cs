/*
 * Wraps a script step that resizes a virtual disk at a given path, either to a stated new size or
 * down to its minimum. Only the path is checked at design time. Execute reads the path, the shrink
 * switch and the new size from the context, links the bound items for path and size, adds Result
 * and calls ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ResizeVHD : ScriptActivity
    {
        public InArgument<string> VHDPath { get; set; }

        public string VHDPath_DisplayArg { get; set; }

        public InArgument<object> VHDPath_Item { get; set; }

        public string VHDPath_ItemProp { get; set; }


        public InArgument<bool> ShrinkToMinimumSize { get; set; }


        /// <summary>
        /// The size is passed as text, not a number, so no numeric check applies to it here.
        /// </summary>
        public InArgument<string> NewSize { get; set; }

        public string NewSize_DisplayArg { get; set; }

        public InArgument<object> NewSize_Item { get; set; }

        public string NewSize_ItemProp { get; set; }



        public ResizeVHD()
        {
            DisplayName = GVCommon.Activity_ResourceText.ResizeVHD_DisplayName;
            // Defaults the shrink switch to a literal false so Get(context) in Execute has a
            // value.
            ShrinkToMinimumSize = false;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ResizeVHD_IP_VHDPath_Label, VHDPath_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            dInLineArgCollection.Add(new ScriptArgument("VHDPath", VHDPath_ItemProp, typeof(string), VHDPath.Get(context), VHDPath.Direction.ToString(), true));
            AddLinkedOjbect("VHDPath", VHDPath_Item.Get(context));
            dInLineArgCollection.Add(new ScriptArgument("ShrinkToMinimumSize", typeof(bool), ShrinkToMinimumSize.Get(context), ShrinkToMinimumSize.Direction.ToString(), true));
            // NewSize is sent even when the shrink switch is on; nothing here makes the two
            // exclusive.
            dInLineArgCollection.Add(new ScriptArgument("NewSize", NewSize_ItemProp, typeof(string), NewSize.Get(context), NewSize.Direction.ToString(), true));
            AddLinkedOjbect("NewSize", NewSize_Item.Get(context));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
