using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Security;

namespace PolicyHost
{
    /// <summary>
    /// The PowerShell host the policies run in, named AgentHost as the activities expect; what
    /// scripts write goes to the console, and nothing is asked of a user.
    /// </summary>
    public class AgentHost : PSHost
    {
        private readonly Guid instanceId = Guid.NewGuid();
        private readonly ConsoleUI ui = new ConsoleUI();

        public override string Name { get { return "AgentHost"; } }
        public override Version Version { get { return new Version(1, 0); } }
        public override Guid InstanceId { get { return instanceId; } }
        public override PSHostUserInterface UI { get { return ui; } }
        public override CultureInfo CurrentCulture { get { return CultureInfo.CurrentCulture; } }
        public override CultureInfo CurrentUICulture { get { return CultureInfo.CurrentUICulture; } }
        public override void SetShouldExit(int exitCode) { }
        public override void EnterNestedPrompt() { throw new NotSupportedException(); }
        public override void ExitNestedPrompt() { throw new NotSupportedException(); }
        public override void NotifyBeginApplication() { }
        public override void NotifyEndApplication() { }

        private class ConsoleUI : PSHostUserInterface
        {
            private readonly RawUI rawUI = new RawUI();

            public override PSHostRawUserInterface RawUI { get { return rawUI; } }
            public override void Write(string value) { Console.Write(value); }
            public override void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value) { Console.Write(value); }
            public override void WriteLine(string value) { Console.WriteLine(value); }
            public override void WriteErrorLine(string value) { Console.Error.WriteLine(value); }
            public override void WriteDebugLine(string message) { }
            public override void WriteVerboseLine(string message) { }
            public override void WriteWarningLine(string message) { Console.Error.WriteLine("WARNING: " + message); }
            public override void WriteProgress(long sourceId, ProgressRecord record) { }
            public override string ReadLine() { throw new NotSupportedException("The agent host takes no input."); }
            public override SecureString ReadLineAsSecureString() { throw new NotSupportedException("The agent host takes no input."); }
            public override Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions) { throw new NotSupportedException("The agent host takes no input."); }
            public override int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice) { return defaultChoice; }
            public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName) { throw new NotSupportedException("The agent host takes no input."); }
            public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName, PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options) { throw new NotSupportedException("The agent host takes no input."); }
        }

        private class RawUI : PSHostRawUserInterface
        {
            public override ConsoleColor BackgroundColor { get; set; } = ConsoleColor.Black;
            public override ConsoleColor ForegroundColor { get; set; } = ConsoleColor.Gray;
            public override Size BufferSize { get; set; } = new Size(160, 3000);
            public override Coordinates CursorPosition { get; set; }
            public override int CursorSize { get; set; }
            public override bool KeyAvailable { get { return false; } }
            public override Size MaxPhysicalWindowSize { get { return BufferSize; } }
            public override Size MaxWindowSize { get { return BufferSize; } }
            public override Coordinates WindowPosition { get; set; }
            public override Size WindowSize { get; set; } = new Size(160, 50);
            public override string WindowTitle { get; set; } = "AgentHost";
            public override void FlushInputBuffer() { }
            public override BufferCell[,] GetBufferContents(Rectangle rectangle) { throw new NotSupportedException(); }
            public override KeyInfo ReadKey(ReadKeyOptions options) { throw new NotSupportedException("The agent host takes no input."); }
            public override void ScrollBufferContents(Rectangle source, Coordinates destination, Rectangle clip, BufferCell fill) { }
            public override void SetBufferContents(Coordinates origin, BufferCell[,] contents) { }
            public override void SetBufferContents(Rectangle rectangle, BufferCell fill) { }
        }
    }
}
