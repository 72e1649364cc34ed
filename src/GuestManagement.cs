/*
 * Three workflow activities, ShutdownGuestOS, StartGuestOS and SuspendGuestOS, share one shape and
 * differ only in display name and in how the password argument is typed. At design time
 * CacheMetadata requires server, user name and guest, and demands that port and protocol be given
 * together. At run time Execute empties the inherited m_dicRunParameters and builds a
 * ScriptArgument list in a fixed order, with the decrypted password first. It registers each bound
 * item object under its argument name through AddLinkedOjbect, appends the Result output and hands
 * the list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using log4net;
using PolicyExecutionEngine;

namespace PolicyExecutor
{
    #region ShutdownGuestOS

    /// <summary>
    /// 2D6
    /// </summary>
    public sealed class ShutdownGuestOS : ScriptActivity
    {
        /// <summary>
        /// Each input comes as a group of four members: the runtime value, a display string that
        /// CacheMetadata checks, an item object passed to AddLinkedOjbect, and an item property
        /// name passed into the ScriptArgument.
        /// </summary>
        public InArgument<string> VMServer { get; set; }
        public string VMServer_DisplayArg { get; set; }
        public InArgument<object> VMServer_Item { get; set; }
        public string VMServer_ItemProp { get; set; }
        public InArgument<string> UserName { get; set; }
        public string UserName_DisplayArg { get; set; }
        public InArgument<object> UserName_Item { get; set; }
        public string UserName_ItemProp { get; set; }

        /// <summary>
        /// RequiredArgument makes the workflow validator reject the activity when Password is left
        /// unbound; it has no display string, so CacheMetadata does not check it.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Password { get; set; }
        public InArgument<string> VMGuest { get; set; }

        public string VMGuest_DisplayArg { get; set; }
        public InArgument<object> VMGuest_Item { get; set; }
        public string VMGuest_ItemProp { get; set; }

        /// <summary>
        /// Port and protocol are optional, but CacheMetadata only accepts them as a pair.
        /// </summary>
        public InArgument<string> VMServerPort { get; set; }
        public string VMServerPort_DisplayArg { get; set; }
        public InArgument<object> VMServerPort_Item { get; set; }
        public string VMServerPort_ItemProp { get; set; }
        public InArgument<string> VMServerProtocol { get; set; }

        /// <summary>
        /// Sets only the designer caption; every argument property starts out null.
        /// </summary>
        public ShutdownGuestOS()
        {
            DisplayName = "Shutdown Guest Operating System";
        }


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // These checks are given the display strings, not the bound InArguments themselves.
            ValidateRequiredString(metadata, "VMWare Server", VMServer_DisplayArg);
            ValidateRequiredString(metadata, "User Name", UserName_DisplayArg);
            ValidateRequiredString(metadata, "VMWare Guest", VMGuest_DisplayArg);

            // A whitespace-only display string counts as a port, because the IsNullOrEmpty test
            // alone already makes this true; only a null or empty string means no port.
            var port = !string.IsNullOrEmpty(VMServerPort_DisplayArg) || !string.IsNullOrWhiteSpace(VMServerPort_DisplayArg);
            // Protocol is judged from the bound expression's text rather than from a display
            // string: no argument, no expression, or an expression whose ToString is empty all
            // count as absent.
            var protocol = VMServerProtocol != null
                           && VMServerProtocol.Expression != null
                           && (!string.IsNullOrEmpty(VMServerProtocol.Expression.ToString()) || !String.IsNullOrWhiteSpace(VMServerProtocol.Expression.ToString()));

            // The two branches exclude each other, so at most one error is added. An empty port
            // with a protocol set gives the first error, a port of "443" with no protocol gives
            // the second, and both or neither give none.
            if (!port)
            {
                if (protocol)
                {
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError("A port is required when the protocol is specified."));
                }
            }

            if (port && !protocol)
            {
                metadata.AddValidationError(new System.Activities.Validation.ValidationError("A protocol is required when a port is specified."));
            }
        }


        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();

            // must clear every time, otherwise, there will be any accumulated values.
            m_dicRunParameters.Clear();

            // The stored Password text goes through EncryptUtil.Decrypt before packing; unlike the
            // other inputs, it has no item property and no linked object.
            argList.Add(new ScriptArgument("Password", typeof(string), EncryptUtil.Decrypt(Password.Get(context)), Password.Direction.ToString(), true));
            // Each linked input is packed as a ScriptArgument and then its item object is
            // registered under the same name string; keep both strings in step when renaming.
            argList.Add(new ScriptArgument("VMServer", VMServer_ItemProp, typeof(string), VMServer.Get(context), VMServer.Direction.ToString(), true));
            AddLinkedOjbect("VMServer", VMServer_Item.Get(context));
            argList.Add(new ScriptArgument("UserName", UserName_ItemProp, typeof(string), UserName.Get(context), UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));
            argList.Add(new ScriptArgument("VMGuest", VMGuest_ItemProp, typeof(string), VMGuest.Get(context), VMGuest.Direction.ToString(), true));
            AddLinkedOjbect("VMGuest", VMGuest_Item.Get(context));
            // Port and protocol pass false as the last flag, where the required inputs above pass
            // true.
            argList.Add(new ScriptArgument("VMServerPort", VMServerPort_ItemProp, typeof(string), VMServerPort.Get(context), VMServerPort.Direction.ToString(), false));
            AddLinkedOjbect("VMServerPort", VMServerPort_Item.Get(context));
            argList.Add(new ScriptArgument("VMServerProtocol", typeof(string), VMServerProtocol.Get(context), VMServerProtocol.Direction.ToString(), false));

            // Result is passed as the OutArgument together with the context, not as a value read
            // from it.
            argList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(argList);
        }
    }
    #endregion

    #region StartGuestOS

    /// <summary>
    /// 2D3
    /// </summary>
    public sealed class StartGuestOS : ScriptActivity
    {
        /// <summary>
        /// The input groups match ShutdownGuestOS, except that Password is typed as the Password
        /// class and has its own display, item and item property members.
        /// </summary>
        public InArgument<string> VMServer { get; set; }
        public string VMServer_DisplayArg { get; set; }
        public InArgument<object> VMServer_Item { get; set; }
        public string VMServer_ItemProp { get; set; }
        public InArgument<string> UserName { get; set; }
        public string UserName_DisplayArg { get; set; }
        public InArgument<object> UserName_Item { get; set; }
        public string UserName_ItemProp { get; set; }

        /// <summary>
        /// Password is required by the workflow validator, but CacheMetadata does not check
        /// Password_DisplayArg.
        /// </summary>
        [RequiredArgument]
        public InArgument<Password> Password { get; set; }
        public string Password_DisplayArg { get; set; }
        public InArgument<object> Password_Item { get; set; }
        public string Password_ItemProp { get; set; }
        public InArgument<string> VMGuest { get; set; }

        public string VMGuest_DisplayArg { get; set; }
        public InArgument<object> VMGuest_Item { get; set; }
        public string VMGuest_ItemProp { get; set; }

        public InArgument<string> VMServerPort { get; set; }
        public string VMServerPort_DisplayArg { get; set; }
        public InArgument<object> VMServerPort_Item { get; set; }
        public string VMServerPort_ItemProp { get; set; }
        public InArgument<string> VMServerProtocol { get; set; }


        public StartGuestOS()
        {
            DisplayName = "Start Guest Operating System";
        }


        /// <summary>
        /// This validation repeats ShutdownGuestOS exactly, so a change to the port/protocol rule
        /// has to be made in all three classes.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, "VMWare Server", VMServer_DisplayArg);
            ValidateRequiredString(metadata, "User Name", UserName_DisplayArg);
            ValidateRequiredString(metadata, "VMWare Guest", VMGuest_DisplayArg);

            var port = !string.IsNullOrEmpty(VMServerPort_DisplayArg) || !string.IsNullOrWhiteSpace(VMServerPort_DisplayArg);
            var protocol = VMServerProtocol != null
                           && VMServerProtocol.Expression != null
                           && (!string.IsNullOrEmpty(VMServerProtocol.Expression.ToString()) || !String.IsNullOrWhiteSpace(VMServerProtocol.Expression.ToString()));


            if (!port)
            {
                if (protocol)
                {
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError("A port is required when the protocol is specified."));
                }
            }

            if (port && !protocol)
            {
                metadata.AddValidationError(new System.Activities.Validation.ValidationError("A protocol is required when a port is specified."));
            }
        }


        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();

            // must clear every time, otherwise, there will be any accumulated values.
            m_dicRunParameters.Clear();

            // The Password value is cast to string before decryption, so the Password type must
            // convert explicitly to string. The argument keeps typeof(Password), takes an extra
            // false flag, and its item object is linked under "Password" like the other inputs.
            argList.Add(new ScriptArgument("Password", Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)Password.Get(context)), Password.Direction.ToString(), true, false));
            AddLinkedOjbect("Password", Password_Item.Get(context));
            argList.Add(new ScriptArgument("VMServer", VMServer_ItemProp, typeof(string), VMServer.Get(context), VMServer.Direction.ToString(), true));
            AddLinkedOjbect("VMServer", VMServer_Item.Get(context));
            argList.Add(new ScriptArgument("UserName", UserName_ItemProp, typeof(string), UserName.Get(context), UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));
            argList.Add(new ScriptArgument("VMGuest", VMGuest_ItemProp, typeof(string), VMGuest.Get(context), VMGuest.Direction.ToString(), true));
            AddLinkedOjbect("VMGuest", VMGuest_Item.Get(context));
            argList.Add(new ScriptArgument("VMServerPort", VMServerPort_ItemProp, typeof(string), VMServerPort.Get(context), VMServerPort.Direction.ToString(), false));
            AddLinkedOjbect("VMServerPort", VMServerPort_Item.Get(context));
            argList.Add(new ScriptArgument("VMServerProtocol", typeof(string), VMServerProtocol.Get(context), VMServerProtocol.Direction.ToString(), false));

            argList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(argList);
        }
    }
    #endregion

    #region SuspendGuestOS

    /// <summary>
    /// 2D5
    /// </summary>
    public sealed class SuspendGuestOS : ScriptActivity
    {
        /// <summary>
        /// The members and the flow match ShutdownGuestOS; only the display name differs.
        /// </summary>
        public InArgument<string> VMServer { get; set; }
        public string VMServer_DisplayArg { get; set; }
        public InArgument<object> VMServer_Item { get; set; }
        public string VMServer_ItemProp { get; set; }
        public InArgument<string> UserName { get; set; }
        public string UserName_DisplayArg { get; set; }
        public InArgument<object> UserName_Item { get; set; }
        public string UserName_ItemProp { get; set; }

        [RequiredArgument]
        public InArgument<string> Password { get; set; }
        public InArgument<string> VMGuest { get; set; }

        public string VMGuest_DisplayArg { get; set; }
        public InArgument<object> VMGuest_Item { get; set; }
        public string VMGuest_ItemProp { get; set; }

        public InArgument<string> VMServerPort { get; set; }
        public string VMServerPort_DisplayArg { get; set; }
        public InArgument<object> VMServerPort_Item { get; set; }
        public string VMServerPort_ItemProp { get; set; }
        public InArgument<string> VMServerProtocol { get; set; }


        public SuspendGuestOS()
        {
            DisplayName = "Suspend Guest Operating System";
        }


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, "VMWare Server", VMServer_DisplayArg);
            ValidateRequiredString(metadata, "User Name", UserName_DisplayArg);
            ValidateRequiredString(metadata, "VMWare Guest", VMGuest_DisplayArg);

            // The same port/protocol pairing rule applies, with whitespace-only counting as a
            // port.
            var port = !string.IsNullOrEmpty(VMServerPort_DisplayArg) || !string.IsNullOrWhiteSpace(VMServerPort_DisplayArg);
            var protocol = VMServerProtocol != null
                           && VMServerProtocol.Expression != null
                           && (!string.IsNullOrEmpty(VMServerProtocol.Expression.ToString()) || !String.IsNullOrWhiteSpace(VMServerProtocol.Expression.ToString()));


            if (!port)
            {
                if (protocol)
                {
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError("A port is required when the protocol is specified."));
                }
            }

            if (port && !protocol)
            {
                metadata.AddValidationError(new System.Activities.Validation.ValidationError("A protocol is required when a port is specified."));
            }
        }


        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();

            // must clear every time, otherwise, there will be any accumulated values.
            m_dicRunParameters.Clear();

            // As in ShutdownGuestOS, the password is decrypted and packed without an item property
            // or a linked object.
            argList.Add(new ScriptArgument("Password", typeof(string), EncryptUtil.Decrypt(Password.Get(context)), Password.Direction.ToString(), true));
            argList.Add(new ScriptArgument("VMServer", VMServer_ItemProp, typeof(string), VMServer.Get(context), VMServer.Direction.ToString(), true));
            AddLinkedOjbect("VMServer", VMServer_Item.Get(context));
            argList.Add(new ScriptArgument("UserName", UserName_ItemProp, typeof(string), UserName.Get(context), UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));
            argList.Add(new ScriptArgument("VMGuest", VMGuest_ItemProp, typeof(string), VMGuest.Get(context), VMGuest.Direction.ToString(), true));
            AddLinkedOjbect("VMGuest", VMGuest_Item.Get(context));
            argList.Add(new ScriptArgument("VMServerPort", VMServerPort_ItemProp, typeof(string), VMServerPort.Get(context), VMServerPort.Direction.ToString(), false));
            AddLinkedOjbect("VMServerPort", VMServerPort_Item.Get(context));
            argList.Add(new ScriptArgument("VMServerProtocol", typeof(string), VMServerProtocol.Get(context), VMServerProtocol.Direction.ToString(), false));

            argList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // ExecuteDebug receives the list in the order built above: password, server, user,
            // guest, port, protocol, then Result.
            ExecuteDebug(argList);
        }
    }

    #endregion

}
