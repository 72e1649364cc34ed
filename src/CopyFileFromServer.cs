/*
 * Gathers a file name, a copy name, a user name and a stored password, and passes them to the
 * script engine inherited from ScriptActivity. CacheMetadata demands designer text for the two
 * names only. Execute empties the inherited run parameter dictionary. It then adds one
 * ScriptArgument per input plus an int Result output, registers each input's linked item under the
 * same key, and runs the list through ExecuteDebug.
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

    public sealed class CopyFileFromServer : ScriptActivity
    {

        /// <summary>
        /// The display name comes from the resource table, so renaming the class does not change
        /// what the designer shows.
        /// </summary>
        public CopyFileFromServer()
        {
            this.DisplayName = Activity_ResourceText.CopyFileFromServer_DisplayName;
        }
        /// <summary>
        /// Each input is a set of four members sharing a prefix: the bound value, the designer text
        /// that CacheMetadata checks, a linked item object, and an item property name that goes
        /// into the ScriptArgument.
        /// </summary>
        public InArgument<string> FileName { get; set; }
        public string FileName_DisplayArg { get; set; }
        public InArgument<object> FileName_Item { get; set; }
        public string FileName_ItemProp { get; set; }
        public InArgument<string> CopyName { get; set; }
        public string CopyName_DisplayArg { get; set; }
        public InArgument<object> CopyName_Item { get; set; }
        public string CopyName_ItemProp { get; set; }
        public InArgument<string> UserName { get; set; }
        public string UserName_DisplayArg { get; set; }
        public InArgument<object> UserName_Item { get; set; }
        public string UserName_ItemProp { get; set; }
        public InArgument<Password> Password { get; set; }
        public string Password_DisplayArg { get; set; }
        public InArgument<object> Password_Item { get; set; }
        public string Password_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The checks read the _DisplayArg text rather than the InArgument, and UserName and
            // Password have no check here.
            ValidateRequiredString(metadata, 
                Activity_ResourceText.CopyFileFromServer_IP_FileName_Label, FileName_DisplayArg);
            ValidateRequiredString(metadata, 
                Activity_ResourceText.CopyFileFromServer_IP_CopyName_Label, CopyName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            
            // This method gets called when the activity is executed inside a workflow at runtime.
            m_dicRunParameters.Clear();
            lstArgs.Add(new ScriptArgument("FileName", FileName_ItemProp, typeof (string), FileName.Get(context), FileName.Direction.ToString(), true));
			AddLinkedOjbect("FileName", FileName_Item.Get(context));
lstArgs.Add(new ScriptArgument("CopyName", CopyName_ItemProp, typeof (string), CopyName.Get(context), CopyName.Direction.ToString(), true));
			AddLinkedOjbect("CopyName", CopyName_Item.Get(context));
lstArgs.Add(new ScriptArgument("UserName", UserName_ItemProp, typeof (string), UserName.Get(context), UserName.Direction.ToString(), true));
			AddLinkedOjbect("UserName", UserName_Item.Get(context));
// The password is run through EncryptUtil.Decrypt before it goes into the argument, and this call
// passes one more false than the other inputs.
lstArgs.Add(new ScriptArgument("Password", Password_ItemProp, typeof (Password), EncryptUtil.Decrypt(Password.Get(context)), Password.Direction.ToString(), true, false));
			AddLinkedOjbect("Password", Password_Item.Get(context));
lstArgs.Add(new ScriptArgument("Result", typeof (int), context, Result, false));

            ExecuteDebug(lstArgs);
        }

    }
}
