/*
 * Defines a workflow activity that lists buckets for a set of credentials through the
 * ScriptActivity base. Execute puts the access key and the Decrypt-processed secret key into an
 * ordered ScriptArgument list, records each linked item, and hands the list to ExecuteDebug. The
 * Buckets and Result outputs are bound to the context so that the script run can fill them.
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
    public sealed class GetBuckets : ScriptActivity
    {
        public InArgument<string> AccessKey { get; set; }
        public string AccessKey_DisplayArg {get;set;}
        public InArgument<object> AccessKey_Item {get;set;}
        public string AccessKey_ItemProp { get; set; }

        public InArgument<Password> SecretKey { get; set; }
        public string SecretKey_DisplayArg {get;set;}
        public InArgument<object> SecretKey_Item {get;set;}
        public string SecretKey_ItemProp { get; set; }

        /// <summary>
        /// Buckets is bound as an output ScriptArgument typed IEnumerable&lt;object&gt;, and it
        /// comes before Result in the argument list.
        /// </summary>
        public OutArgument<IEnumerable<object>> Buckets { get; set; }

        public GetBuckets()
        {
            this.DisplayName = Activity_ResourceText.GetBuckets_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Both inputs are required by their display values; no other check is made here.
            ValidateRequiredString(metadata, Activity_ResourceText.GetBuckets_IP_AccessKey_Label, AccessKey_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.GetBuckets_IP_SecretKey_Label, SecretKey_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
            // The inherited run-parameter dictionary is emptied before this run's linked items are
            // recorded.
            m_dicRunParameters.Clear();
                        
            scriptArguments.Add( new ScriptArgument("AccessKey", AccessKey_ItemProp, typeof(String), AccessKey.Get(context), AccessKey.Direction.ToString(),true));
            AddLinkedOjbect("AccessKey" ,AccessKey_Item.Get(context));
            // The secret key is cast to String and passed through EncryptUtil.Decrypt before it
            // goes into the argument list.
            scriptArguments.Add( new ScriptArgument("SecretKey", SecretKey_ItemProp, typeof(Password), EncryptUtil.Decrypt((String)SecretKey.Get(context)), SecretKey.Direction.ToString(),true,false));
            AddLinkedOjbect("SecretKey" ,SecretKey_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("Buckets",typeof(IEnumerable<object>),context,this.Buckets,false));
            scriptArguments.Add(new ScriptArgument("Result",typeof(Int32),context,this.Result,false));
            ExecuteDebug(  scriptArguments);
        }
    }
}
