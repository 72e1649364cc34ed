/*
 * Defines a workflow activity that downloads a bucket object to a local path by handing its inputs
 * to a script through the ScriptActivity base, then reports the local path as its Path output.
 * CacheMetadata checks that all five inputs have a display value. Execute reads each input from
 * the workflow context, records its linked item with AddLinkedOjbect, and builds an ordered
 * ScriptArgument list. ExecuteDebug runs that list, and only after it returns is Path filled in.
 * The position of Path in the list matters.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Core;
using System.Security.Cryptography;
using System.ComponentModel;
using System.IO;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class DownloadFile : ScriptActivity
    {
        /// <summary>
        /// Each input is a group of four members: the workflow argument, a _DisplayArg string that
        /// CacheMetadata checks as required, an _Item object passed to AddLinkedOjbect, and an
        /// _ItemProp string passed into the ScriptArgument.
        /// </summary>
        public InArgument<string> BucketName { get; set; }
        public string BucketName_DisplayArg {get;set;}
        public InArgument<object> BucketName_Item {get;set;}
        public string BucketName_ItemProp { get; set; }

        public InArgument<string> FileKey { get; set; }
        public string FileKey_DisplayArg {get;set;}
        public InArgument<object> FileKey_Item {get;set;}
        public string FileKey_ItemProp { get; set; }

        public InArgument<string> LocalPath { get; set; }
        public string LocalPath_DisplayArg {get;set;}
        public InArgument<object> LocalPath_Item {get;set;}
        public string LocalPath_ItemProp { get; set; }

        public InArgument<string> AccessKey { get; set; }
        public string AccessKey_DisplayArg {get;set;}
        public InArgument<object> AccessKey_Item {get;set;}
        public string AccessKey_ItemProp { get; set; }

        public InArgument<Password> SecretKey { get; set; }
        public string SecretKey_DisplayArg {get;set;}
        public InArgument<object> SecretKey_Item {get;set;}
        public string SecretKey_ItemProp { get; set; }

        /// <summary>
        /// Path is filled by Execute after ExecuteDebug returns, with the environment-expanded
        /// LocalPath rather than a value chosen by the script.
        /// </summary>
        public OutArgument<string> Path { get; set; }

        public DownloadFile()
        {
            this.DisplayName = Activity_ResourceText.DownloadFile_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The base registration runs first, and then the five required display values are
            // checked.
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.DownloadFile_IP_BucketName_Label, BucketName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.DownloadFile_IP_FileKey_Label, FileKey_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.DownloadFile_IP_LocalPath_Label, LocalPath_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.DownloadFile_IP_AccessKey_Label, AccessKey_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.DownloadFile_IP_SecretKey_Label, SecretKey_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
            // Clearing the inherited run-parameter dictionary first means that entries from an
            // earlier Execute on the same instance do not remain for this run.
            m_dicRunParameters.Clear();
            // The path is expanded once and reused for the script argument and for Path. For
            // example, "%TEMP%\a.txt" becomes the full temp directory path followed by "\a.txt";
            // an unknown variable is left as written.
            string sLocalPath = Environment.ExpandEnvironmentVariables(LocalPath.Get(context));
                        
            scriptArguments.Add( new ScriptArgument("BucketName", BucketName_ItemProp, typeof(String), BucketName.Get(context), BucketName.Direction.ToString(),true));
            AddLinkedOjbect("BucketName" ,BucketName_Item.Get(context));
            scriptArguments.Add( new ScriptArgument("FileKey", FileKey_ItemProp, typeof(String), FileKey.Get(context), FileKey.Direction.ToString(),true));
            AddLinkedOjbect("FileKey" ,FileKey_Item.Get(context));
            scriptArguments.Add( new ScriptArgument("LocalPath", LocalPath_ItemProp, typeof(String), sLocalPath, LocalPath.Direction.ToString(),true));
            AddLinkedOjbect("LocalPath" ,LocalPath_Item.Get(context));
            scriptArguments.Add( new ScriptArgument("AccessKey", AccessKey_ItemProp, typeof(String), AccessKey.Get(context), AccessKey.Direction.ToString(),true));
            AddLinkedOjbect("AccessKey" ,AccessKey_Item.Get(context));
            // The SecretKey value is cast to String before EncryptUtil.Decrypt is applied. This
            // argument alone gets the trailing false flag.
            scriptArguments.Add( new ScriptArgument("SecretKey", SecretKey_ItemProp, typeof(Password), EncryptUtil.Decrypt((String)SecretKey.Get(context)), SecretKey.Direction.ToString(),true,false));
            AddLinkedOjbect("SecretKey" ,SecretKey_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("Result",typeof(Int32),context,this.Result,false));
            scriptArguments.Add(new ScriptArgument("Path",typeof(String),context,this.Path,false));
            ExecuteDebug(  scriptArguments);
            // The index 6 points at the Path argument, counting BucketName 0, FileKey 1, LocalPath
            // 2, AccessKey 3, SecretKey 4, Result 5 and Path 6. Adding or reordering arguments
            // above it would set the wrong argument.
            scriptArguments[6].SetResult(sLocalPath);
        }
    }
}
