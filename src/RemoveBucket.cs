/*
 * Defines a workflow activity that deletes a bucket by handing the bucket name and credentials to
 * a script through the ScriptActivity base. All three inputs must have display values at design
 * time. Execute clears the inherited run-parameter dictionary, builds the ScriptArgument list in a
 * fixed order while recording each linked item, adds the Result output, and calls ExecuteDebug.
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
    public sealed class RemoveBucket : ScriptActivity
    {
        public InArgument<string> BucketName { get; set; }
        public string BucketName_DisplayArg {get;set;}
        public InArgument<object> BucketName_Item {get;set;}
        public string BucketName_ItemProp { get; set; }

        public InArgument<string> AccessKey { get; set; }
        public string AccessKey_DisplayArg {get;set;}
        public InArgument<object> AccessKey_Item {get;set;}
        public string AccessKey_ItemProp { get; set; }

        public InArgument<Password> SecretKey { get; set; }
        public string SecretKey_DisplayArg {get;set;}
        public InArgument<object> SecretKey_Item {get;set;}
        public string SecretKey_ItemProp { get; set; }

        public RemoveBucket()
        {
            this.DisplayName = Activity_ResourceText.RemoveBucket_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base registration runs first, and then each of the three inputs is checked for a
            // display value.
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveBucket_IP_BucketName_Label, BucketName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveBucket_IP_AccessKey_Label, AccessKey_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveBucket_IP_SecretKey_Label, SecretKey_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
            // The dictionary is cleared before any AddLinkedOjbect call so that only this run's
            // linked items are present.
            m_dicRunParameters.Clear();
                        
            scriptArguments.Add( new ScriptArgument("BucketName", BucketName_ItemProp, typeof(String), BucketName.Get(context), BucketName.Direction.ToString(),true));
            AddLinkedOjbect("BucketName" ,BucketName_Item.Get(context));
            scriptArguments.Add( new ScriptArgument("AccessKey", AccessKey_ItemProp, typeof(String), AccessKey.Get(context), AccessKey.Direction.ToString(),true));
            AddLinkedOjbect("AccessKey" ,AccessKey_Item.Get(context));
            // The secret key is cast to String and passed through EncryptUtil.Decrypt before it is
            // placed in the list.
            scriptArguments.Add( new ScriptArgument("SecretKey", SecretKey_ItemProp, typeof(Password), EncryptUtil.Decrypt((String)SecretKey.Get(context)), SecretKey.Direction.ToString(),true,false));
            AddLinkedOjbect("SecretKey" ,SecretKey_Item.Get(context));

            // Result is added last and bound to the context as an Int32 output.
            scriptArguments.Add(new ScriptArgument("Result",typeof(Int32),context,this.Result,false));
            ExecuteDebug(  scriptArguments);
        }
    }
}
