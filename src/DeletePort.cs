using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PolicyExecutor
{
    /// <summary>
    /// Used to delete inboundport from firewall
    /// </summary> 
    public sealed class DeletePort : ScriptActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeletePort"/> class.
        /// </summary>
        public DeletePort()
        {
            this.DisplayName = "Delete Inbound Port";
        }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        public InArgument<double> Port { get; set; }

        /// <summary>
        /// Gets or sets the  display arg of Port.
        /// </summary>
        /// <value>The display arg of port.</value>
        public string Port_DisplayArg { get; set; }

        /// <summary>
        /// Gets or sets the  item arg of Port.
        /// </summary>
        /// <value>The item arg of port.</value>
        public InArgument<object> Port_Item { get; set; }
        /// <summary>
        /// The _ItemProp strings are passed into each ScriptArgument together with the value.
        /// </summary>
        public string Port_ItemProp { get; set; }

        /// <summary>
        /// Gets or sets the Port name.
        /// </summary>
        /// <value>The Port name.</value>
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
        /// Gets or sets the Protocol.
        /// </summary>
        /// <value>The Protocol.</value>
        [RequiredArgument]
        public InArgument<string> Protocol { get; set; }

        /// <summary>
        /// <see cref="M:System.Activities.CodeActivity.CacheMetadata(CodeActivityMetadata)"/>
        /// </summary>
        /// <param name="metadata"></param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Port and PortName need display text. Protocol relies only on its RequiredArgument
            // attribute.
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, "Port", Port_DisplayArg);
            ValidateRequiredString(metadata, "PortName", PortName_DisplayArg);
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

            // Port is passed as double here, while AddInboundPort and DeleteInboundPort pass the
            // same double input under typeof(int).
            argList.Add(new ScriptArgument("Port", Port_ItemProp, typeof(double), Port.Get(context), Port.Direction.ToString(), true));
            AddLinkedOjbect("Port", Port_Item.Get(context));
            argList.Add(new ScriptArgument("PortName", PortName_ItemProp, typeof(string), PortName.Get(context), PortName.Direction.ToString(), true));
            AddLinkedOjbect("PortName", PortName_Item.Get(context));

            // Protocol has no display or item companions, so it is passed by value only.
            argList.Add(new ScriptArgument("Protocol", typeof(string), Protocol.Get(context), Protocol.Direction.ToString(), true));

            argList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(argList);
        }
    }
}
