/*
 * Defines a sealed workflow activity that takes administrator credentials and a CSV file location
 * and exposes a sequence of imported users plus a count. CacheMetadata checks the three required
 * inputs through their _DisplayArg text. Execute reads the inputs from the context, decrypts the
 * password, wraps inputs and outputs as ScriptArguments, links each input's _Item object under the
 * same name, and hands the list to Execute64bit in one call, in the same order used by the other
 * activities here.
 */
#region using statements

using System;
using System.Activities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using System.Windows;

#endregion

namespace PolicyExecutor
{
    /// <summary>
    /// Sealed like the other activities here; its argument list differs from theirs only in the CSV
    /// input and the two user outputs.
    /// </summary>
    public sealed class UserListImportfromCSV : ScriptActivity
    {  
        #region Activity Parameters
            [RequiredArgumentAttribute]
            public InArgument<string> SOffice365AdminUsername  { get; set; }
            public string SOffice365AdminUsername_DisplayArg  { get; set; }
            public InArgument<object> SOffice365AdminUsername_Item  { get; set; }
            public string SOffice365AdminUsername_ItemProp  { get; set; }
            [RequiredArgumentAttribute]
            public InArgument<Password> SOffice365AdminPassword  { get; set; }
            public string SOffice365AdminPassword_DisplayArg  { get; set; }
            public InArgument<object> SOffice365AdminPassword_Item  { get; set; }
            public string SOffice365AdminPassword_ItemProp  { get; set; }
            /// <summary>
            /// Execute opens no file itself; this path is read from the context as a string and
            /// only passed on in a ScriptArgument named "CSVFileLocation".
            /// </summary>
            [RequiredArgumentAttribute]
            [Category("Inputs")]
            [DisplayName("CSVFileLocation")]
            [Description("User CSV File Location")]
            public InArgument<string> CSVFileLocation  { get; set; }
            public string CSVFileLocation_DisplayArg  { get; set; }
            public InArgument<object> CSVFileLocation_Item  { get; set; }
            public string CSVFileLocation_ItemProp  { get; set; }
            /// <summary>
            /// Declared and registered in Execute as IEnumerable&lt;object&gt;, so the workflow
            /// sees its elements as object.
            /// </summary>
            [Category("Outputs")]
            [DisplayName("UserArray")]
            [Description("Users imported from the csv file")]
            public OutArgument<System.Collections.Generic.IEnumerable<object>> UserArray { get; set; }
            /// <summary>
            /// A separate int output; nothing in this class computes it from UserArray, so both
            /// values come from the run.
            /// </summary>
            [Category("Outputs")]
            [DisplayName("UserArrayCount")]
            [Description("Count of Users in the Array")]
            public OutArgument<int> UserArrayCount { get; set; }
            [Category("Outputs")]
            [DisplayName("OutPut_64")]
            [Description("Output from PowerShell")]
            public OutArgument<string> OutPut_64 { get; set; }
            [Category("Outputs")]
            [DisplayName("ResultString_64")]
            [Description("Result of PowerShell result as string")]
            public OutArgument<string> ResultString { get; set;}
            [Category("Outputs")]
            [DisplayName("Results_x64")]
            [Description("Collection of object that was returned by PowerShell")]
            public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set;}
        #endregion

        #region Constructors and destructats

        /// <summary>
        /// Sets only the designer caption; no argument gets a default.
        /// </summary>
        public UserListImportfromCSV()
        {
            DisplayName = GVCommon.Activity_ResourceText.UserListImportfromCSV_DisplayName;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Checks only the three inputs, by their designer text; UserArray and UserArrayCount are
        /// optional outputs and are not validated.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

                       
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.UserListImportfromCSV_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);                          
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.UserListImportfromCSV_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);                          
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.UserListImportfromCSV_IP_CSVFileLocation_Label, CSVFileLocation_DisplayArg);                          
       }

        protected override void Execute(NativeActivityContext context)
        {
            var scriptArgs = new List<ScriptArgument>();
            // Emptied first, so nothing from a previous run of this instance remains when the new
            // arguments are gathered.
            m_dicRunParameters.Clear();

            scriptArgs.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));

            // Decrypted here, right before wrapping, with the extra seventh false argument the
            // string inputs omit.
            scriptArgs.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("CSVFileLocation", CSVFileLocation_ItemProp, typeof(string), CSVFileLocation.Get(context), CSVFileLocation.Direction.ToString(), true));
            AddLinkedOjbect("CSVFileLocation", CSVFileLocation_Item.Get(context));
            // The two user outputs go in before the generic ones, each passed as its OutArgument
            // object with the context.
            scriptArgs.Add(new ScriptArgument("UserArray", typeof(System.Collections.Generic.IEnumerable<object>), context, UserArray, false));
            scriptArgs.Add(new ScriptArgument("UserArrayCount", typeof(int), context, UserArrayCount, false));
            scriptArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            scriptArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            scriptArgs.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));
            scriptArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            // Called once, after Result is added; the list is complete at this point and is not
            // changed afterwards.
            Execute64bit(scriptArgs, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);

            
        }
        
        #endregion
    }

}
