/*
 * Defines a workflow activity that uploads a local file to a bucket by handing the bucket name,
 * remote path, file key, file path, credentials and an ACL to a script through the ScriptActivity
 * base. CacheMetadata requires display values for six of the seven inputs, with ACL the one left
 * optional. Execute clears the inherited run-parameter dictionary and walks the inputs in a fixed
 * order. For each input it adds a ScriptArgument and records its linked item, then it binds Result
 * and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Core;
using System.Security.Cryptography;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class UploadFile : ScriptActivity
    {
        /// <summary>
        /// Each input has a _DisplayArg checked at design time, an _Item recorded with
        /// AddLinkedOjbect, and an _ItemProp passed into its ScriptArgument.
        /// </summary>
        public InArgument<string> BucketName { get; set; }
        public string BucketName_DisplayArg {get;set;}
        public InArgument<object> BucketName_Item {get;set;}
        public string BucketName_ItemProp { get; set; }

        public InArgument<string> RemotePath { get; set; }
        public string RemotePath_DisplayArg {get;set;}
        public InArgument<object> RemotePath_Item {get;set;}
        public string RemotePath_ItemProp { get; set; }

        public InArgument<string> FileKey { get; set; }
        public string FileKey_DisplayArg {get;set;}
        public InArgument<object> FileKey_Item {get;set;}
        public string FileKey_ItemProp { get; set; }

        public InArgument<string> FilePath { get; set; }
        public string FilePath_DisplayArg {get;set;}
        public InArgument<object> FilePath_Item {get;set;}
        public string FilePath_ItemProp { get; set; }

        public InArgument<string> AccessKey { get; set; }
        public string AccessKey_DisplayArg {get;set;}
        public InArgument<object> AccessKey_Item {get;set;}
        public string AccessKey_ItemProp { get; set; }

        public InArgument<Password> SecretKey { get; set; }
        public string SecretKey_DisplayArg {get;set;}
        public InArgument<object> SecretKey_Item {get;set;}
        public string SecretKey_ItemProp { get; set; }

        /// <summary>
        /// ACL is not validated in CacheMetadata, so it can be left blank and is still passed to
        /// the script.
        /// </summary>
        public InArgument<string> ACL { get; set; }
        public string ACL_DisplayArg {get;set;}
        public InArgument<object> ACL_Item {get;set;}
        public string ACL_ItemProp { get; set; }

        public UploadFile()
        {
            this.DisplayName = Activity_ResourceText.UploadFile_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // After base registration, every input except ACL is checked for a display value.
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.UploadFile_IP_BucketName_Label, BucketName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UploadFile_IP_RemotePath_Label, RemotePath_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UploadFile_IP_FileKey_Label, FileKey_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UploadFile_IP_FilePath_Label, FilePath_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UploadFile_IP_AccessKey_Label, AccessKey_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UploadFile_IP_SecretKey_Label, SecretKey_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
            // Clearing the dictionary first keeps linked items from a previous run out of this
            // one.
            m_dicRunParameters.Clear();
                        
            scriptArguments.Add( new ScriptArgument("BucketName", BucketName_ItemProp, typeof(String), BucketName.Get(context), BucketName.Direction.ToString(),true));
            AddLinkedOjbect("BucketName" ,BucketName_Item.Get(context));
            scriptArguments.Add( new ScriptArgument("RemotePath", RemotePath_ItemProp, typeof(String), RemotePath.Get(context), RemotePath.Direction.ToString(),true));
            AddLinkedOjbect("RemotePath" ,RemotePath_Item.Get(context));
            scriptArguments.Add( new ScriptArgument("FileKey", FileKey_ItemProp, typeof(String), FileKey.Get(context), FileKey.Direction.ToString(),true));
            AddLinkedOjbect("FileKey" ,FileKey_Item.Get(context));
            // FilePath is passed as given; unlike LocalPath in DownloadFile, environment variables
            // in it are not expanded here.
            scriptArguments.Add( new ScriptArgument("FilePath", FilePath_ItemProp, typeof(String), FilePath.Get(context), FilePath.Direction.ToString(),true));
            AddLinkedOjbect("FilePath" ,FilePath_Item.Get(context));
            scriptArguments.Add( new ScriptArgument("AccessKey", AccessKey_ItemProp, typeof(String), AccessKey.Get(context), AccessKey.Direction.ToString(),true));
            AddLinkedOjbect("AccessKey" ,AccessKey_Item.Get(context));
            // The secret key is cast to String and passed through EncryptUtil.Decrypt; this
            // Password argument alone gets the trailing false flag.
            scriptArguments.Add( new ScriptArgument("SecretKey", SecretKey_ItemProp, typeof(Password), EncryptUtil.Decrypt((String)SecretKey.Get(context)), SecretKey.Direction.ToString(),true,false));
            AddLinkedOjbect("SecretKey" ,SecretKey_Item.Get(context));
            // ACL is added after the credentials with its linked item, whether or not a value was
            // supplied.
            scriptArguments.Add( new ScriptArgument("ACL", ACL_ItemProp, typeof(String), ACL.Get(context), ACL.Direction.ToString(),true));
            AddLinkedOjbect("ACL" ,ACL_Item.Get(context));
            // Result is bound last as an Int32 output for the script run to fill.
            scriptArguments.Add(new ScriptArgument("Result",typeof(Int32),context,this.Result,false));
            ExecuteDebug(  scriptArguments);
        }
    }
}
