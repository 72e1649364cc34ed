using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    /// <summary>
    /// Used to add new inbound port with provided settings
    /// 2.2.64
    /// </summary> 
    public sealed class AddInboundPort : ScriptActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddInboundPort"/> class.
        /// </summary>
        public AddInboundPort() : base()
        {
            // The display name comes from a resource, so what the designer shows is set there and
            // not in this class.
            this.DisplayName = GVCommon.Activity_ResourceText.AddInboundPort_DisplayName;
        }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        public InArgument<double> Port { get; set; }

        /// <summary>
        /// Gets or sets the  display arg of port.
        /// </summary>
        /// <value>The display arg of port.</value>
        public string Port_DisplayArg { get; set; }

        /// <summary>
        /// Gets or sets the  item arg of Port.
        /// </summary>
        /// <value>The item arg of Port.</value>
        public InArgument<object> Port_Item { get; set; }
        public string Port_ItemProp { get; set; }

        /// <summary>
        /// Gets or sets the port name.
        /// </summary>
        /// <value>The port name.</value>
        public InArgument<string> PortName { get; set; }

        /// <summary>
        /// Gets or sets the  display arg of Port name.
        /// </summary>
        /// <value>The display arg of Port name.</value>
        public string PortName_DisplayArg { get; set; }

        /// <summary>
        /// Gets or sets the  item arg of Port name.
        /// </summary>
        /// <value>The item arg of Port name.</value>
        public InArgument<object> PortName_Item { get; set; }
        public string PortName_ItemProp { get; set; }

        /// <summary>
        /// Gets or sets the protocol.
        /// </summary>
        /// <value>The Protocol type.</value>
        [RequiredArgument]
        public InArgument<string> Protocol { get; set; }

        /// <summary>
        /// <see cref="M:System.Activities.CodeActivity.CacheMetadata(CodeActivityMetadata)"/>
        /// </summary>
        /// <param name="metadata"></param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Port must be a number and PortName must have display text. Protocol relies only on
            // its RequiredArgument attribute.
            ValidateRequiredNumber(metadata, GVCommon.Activity_ResourceText.AddInboundPort_IP_Port_Label, Port_DisplayArg, Port);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddInboundPort_IP_PortName_Label, PortName_DisplayArg);
        }

        /// <summary>
        /// <see cref="M:System.Activities.NativeActivity`1.Execute(NativeActivityContext)"/>
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();

            // must clear every time, otherwise, there will be any accumulated values.
            m_dicRunParameters.Clear();

            // Port is declared as InArgument<double> but described to the script as typeof(int).
            argList.Add(new ScriptArgument("Port", Port_ItemProp, typeof(int), Port.Get(context), Port.Direction.ToString(), true));
            AddLinkedOjbect("Port", Port_Item.Get(context));
            argList.Add(new ScriptArgument("PortName", PortName_ItemProp, typeof(string), PortName.Get(context), PortName.Direction.ToString(), true));
            AddLinkedOjbect("PortName", PortName_Item.Get(context));

            // Protocol is required by attribute and has no display or item companions.
            argList.Add(new ScriptArgument("Protocol", typeof(string), Protocol.Get(context), Protocol.Direction.ToString(), true));

            argList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(argList);
        }
    }
}
