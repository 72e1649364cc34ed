/*
 * Defines a workflow activity that creates a bucket by passing the bucket name, region and
 * credentials to a script through the ScriptActivity base. CacheMetadata requires display values
 * for the bucket name, access key and secret key, but not for the region. Execute builds an
 * ordered ScriptArgument list from the context, records each linked item with AddLinkedOjbect, and
 * runs it with ExecuteDebug. Result is the only output.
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
    public sealed class NewBucket : ScriptActivity
    {
        public InArgument<string> BucketName { get; set; }
        public string BucketName_DisplayArg {get;set;}
        public InArgument<object> BucketName_Item {get;set;}
        public string BucketName_ItemProp { get; set; }

        /// <summary>
        /// Region is not checked in CacheMetadata, so a workflow can leave it empty and the script
        /// then receives whatever Region.Get returns.
        /// </summary>
        public InArgument<string> Region { get; set; }
        public string Region_DisplayArg {get;set;}
        public InArgument<object> Region_Item {get;set;}
        public string Region_ItemProp { get; set; }

        public InArgument<string> AccessKey { get; set; }
        public string AccessKey_DisplayArg {get;set;}
        public InArgument<object> AccessKey_Item {get;set;}
        public string AccessKey_ItemProp { get; set; }

        public InArgument<Password> SecretKey { get; set; }
        public string SecretKey_DisplayArg {get;set;}
        public InArgument<object> SecretKey_Item {get;set;}
        public string SecretKey_ItemProp { get; set; }

        public NewBucket()
        {
            this.DisplayName = Activity_ResourceText.NewBucket_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Three of the four inputs are checked as required after base registration, and Region
            // is left out.
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.NewBucket_IP_BucketName_Label, BucketName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.NewBucket_IP_AccessKey_Label, AccessKey_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.NewBucket_IP_SecretKey_Label, SecretKey_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
            // Emptying the inherited run-parameter dictionary keeps the previous run's linked
            // items from mixing with this one.
            m_dicRunParameters.Clear();
                        
            scriptArguments.Add( new ScriptArgument("BucketName", BucketName_ItemProp, typeof(String), BucketName.Get(context), BucketName.Direction.ToString(),true));
            AddLinkedOjbect("BucketName" ,BucketName_Item.Get(context));
            scriptArguments.Add( new ScriptArgument("Region", Region_ItemProp, typeof(String), Region.Get(context), Region.Direction.ToString(),true));
            AddLinkedOjbect("Region" ,Region_Item.Get(context));
            scriptArguments.Add( new ScriptArgument("AccessKey", AccessKey_ItemProp, typeof(String), AccessKey.Get(context), AccessKey.Direction.ToString(),true));
            AddLinkedOjbect("AccessKey" ,AccessKey_Item.Get(context));
            // The secret key is cast to String and passed through EncryptUtil.Decrypt; the
            // trailing false flag appears only on this Password argument.
            scriptArguments.Add( new ScriptArgument("SecretKey", SecretKey_ItemProp, typeof(Password), EncryptUtil.Decrypt((String)SecretKey.Get(context)), SecretKey.Direction.ToString(),true,false));
            AddLinkedOjbect("SecretKey" ,SecretKey_Item.Get(context));

            // Result is bound as an Int32 output to the context for the script run to fill.
            scriptArguments.Add(new ScriptArgument("Result",typeof(Int32),context,this.Result,false));
            ExecuteDebug(  scriptArguments);
        }
    }
}
