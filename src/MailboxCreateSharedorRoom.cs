/*
 * Passes the Office 365 admin credentials, a Name, an Alias and a SharedOrRoom choice to a 64-bit
 * script run, and names OutPut_64, ResultString, Results_x64 and the inherited int Result as
 * outputs. CacheMetadata checks the display strings of the four linked inputs when metadata is
 * cached. At run time, Execute clears m_dicRunParameters and decrypts the Password-typed
 * credential. It pairs each linked input with its _Item object via AddLinkedOjbect and calls
 * Execute64bit only once the whole list is built. The constructor defaults SharedOrRoom to "Room".
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GVCommon;

namespace PolicyExecutor
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Powershell64")]
    public sealed class MailboxCreateSharedorRoom : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MailboxCreateSharedorRoom()
            : base()
        {
            DisplayName = Activity_ResourceText.MailboxCreateSharedorRoom_DisplayName;

			// Binding a default here keeps the [RequiredArgument] SharedOrRoom bound on a freshly
			// created activity, and a workflow can still replace it.
			SharedOrRoom = "Room";
        }

        #region Properties

		/// <summary>
		/// SOffice365AdminUsername input argument
		/// </summary>
		public InArgument<string> SOffice365AdminUsername { get; set; }
		/// <summary>
		/// The _DisplayArg string is read only in CacheMetadata. The _Item value goes to
		/// AddLinkedOjbect under the same name, and _ItemProp is the second ScriptArgument
		/// parameter. The same trio repeats for each linked input.
		/// </summary>
		public string            SOffice365AdminUsername_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminUsername_Item { get; set; }
		public string             SOffice365AdminUsername_ItemProp { get; set; }

		/// <summary>
		/// SOffice365AdminPassword input argument
		/// </summary>
		public InArgument<Password> SOffice365AdminPassword { get; set; }
		public string            SOffice365AdminPassword_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminPassword_Item { get; set; }
		public string             SOffice365AdminPassword_ItemProp { get; set; }

		/// <summary>
		/// Name input argument
		/// </summary>
		public InArgument<string> Name { get; set; }
		public string            Name_DisplayArg { get; set; }
		public InArgument<object> Name_Item { get; set; }
		public string             Name_ItemProp { get; set; }

		/// <summary>
		/// Alias input argument
		/// </summary>
		public InArgument<string> Alias { get; set; }
		public string            Alias_DisplayArg { get; set; }
		public InArgument<object> Alias_Item { get; set; }
		public string             Alias_ItemProp { get; set; }

		/// <summary>
		/// SharedOrRoom input argument
		/// </summary>
		[RequiredArgument]
		public InArgument<string> SharedOrRoom { get; set; }

        /// <summary>
        /// OutPut_64 output argument
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }

        /// <summary>
        /// ResultString output argument
        /// </summary>
        public OutArgument<string> ResultString { get; set; }

        /// <summary>
        /// Results_x64 output argument
        /// </summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        #endregion

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The base call comes first so that the base class still registers the public argument
            // properties; the checks below only add to that.
            base.CacheMetadata(metadata);

            // Each label resource is paired with the _DisplayArg of the same input; SharedOrRoom
            // gets no such call and relies on its [RequiredArgument] attribute.
            ValidateRequiredString(metadata, Activity_ResourceText.MailboxCreateSharedorRoom_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.MailboxCreateSharedorRoom_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.MailboxCreateSharedorRoom_IP_Name_Label, Name_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.MailboxCreateSharedorRoom_IP_Alias_Label, Alias_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Cleared first so that entries from an earlier Execute on this instance are not in
            // the dictionary when this run links its objects.
            m_dicRunParameters.Clear();

			// In:
			arguments.Add(new ScriptArgument("SOffice365AdminUsername",
				SOffice365AdminUsername_ItemProp, typeof(String), SOffice365AdminUsername.Get(context),
				SOffice365AdminUsername.Direction.ToString(), true));
        	AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));

			// The stored Password is decrypted just before it enters the list, while the declared
			// type stays typeof(Password); only this entry passes the extra trailing false.
			arguments.Add(new ScriptArgument("SOffice365AdminPassword",
				SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)),
				SOffice365AdminPassword.Direction.ToString(), true, false));
        	AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

			arguments.Add(new ScriptArgument("Name", 
				Name_ItemProp, typeof(String), Name.Get(context),
				Name.Direction.ToString(), true));
        	AddLinkedOjbect("Name", Name_Item.Get(context));

			arguments.Add(new ScriptArgument("Alias",
				Alias_ItemProp, typeof(String), Alias.Get(context),
				Alias.Direction.ToString(), true));
        	AddLinkedOjbect("Alias", Alias_Item.Get(context));

			// SharedOrRoom has no linked item, so it uses the shorter constructor without an
			// _ItemProp and gets no AddLinkedOjbect call.
			arguments.Add(new ScriptArgument("SharedOrRoom", typeof(String), SharedOrRoom.Get(context),
				SharedOrRoom.Direction.ToString(), true));

            // Out:
            arguments.Add(new ScriptArgument("OutPut_64", typeof(String), context, OutPut_64));
            arguments.Add(new ScriptArgument("ResultString", typeof(String), context, ResultString));
            arguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));

			// Called only after every input and output is in the list; it asks for no runspace
			// type and XML output.
			Execute64bit(arguments, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);

        }
    }
}
