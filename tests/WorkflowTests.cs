using System.Activities;
using System.Activities.Expressions;
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.VisualBasic.Activities;
using PolicyExecutor;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>The workflow run-time under the project's own activities: sequences, policy XAML, nesting limit.</summary>
    public class WorkflowTests
    {
        [Fact]
        public void SequenceChildrenRunInOrderAndSeeAVariableAnEarlierOneSet()
        {
            // Only the first FormatString stores its result in Msg, and the second reads Msg back,
            // so the second text shows both the order and the sharing of the sequence's variable.
            // The leading "{}" escapes the XAML markup-extension syntax, so "{0}" reaches
            // FormatString as literal text.
            string amp = PolicyRunner.Write(PolicyRunner.TempFolder(), "",
                "<p:IfObject TypeName=\"IfObject\" Type=\"string\" VariableString=\"a\" VariableString_DisplayArg=\"a\" Condition=\"equals\" ValueString=\"a\" ValueString_DisplayArg=\"a\">"
                + "<p:IfObject.IfOption><ActivityAction><p:SequenceActivity DisplayName=\"If\">"
                + "<p:SequenceActivity.Variables><Variable x:TypeArguments=\"x:String\" Name=\"Msg\" /></p:SequenceActivity.Variables>"
                + "<p:SequenceActivity.Activities>"
                + "<p:FormatString TypeName=\"FormatString\" Text=\"first\" Input0=\"x\" Input0_DisplayArg=\"x\" FormattedString=\"[Msg]\" />"
                + "<p:FormatString TypeName=\"FormatString\" Text=\"{}{0}, then second\" Input0=\"[Msg]\" Input0_DisplayArg=\"[Msg]\" />"
                + "</p:SequenceActivity.Activities></p:SequenceActivity></ActivityAction></p:IfObject.IfOption></p:IfObject>");

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.Equal(0, exit);
            // Output lines look like "FormattedString: value". The order of the array checks that
            // the children ran in order.
            Assert.Equal(new[] { "first", "first, then second" },
                output.Split('\n').Where(l => l.Contains("FormattedString:")).Select(l => l.Split(": ")[1].Trim()));
        }

        [Fact]
        public void PolicyXamlLoadsIntoADynamicActivityWithTheAttributeValuesGiven()
        {
            string amp = PolicyRunner.Write(PolicyRunner.TempFolder(),
                "<Variable x:TypeArguments=\"x:String\" Name=\"Greeting\" Default=\"hello\" /><Variable x:TypeArguments=\"scg:IEnumerable(x:Object)\" Name=\"Tokens\" />"
                + Password("One") + Password("Two"),
                "<p:Wait TypeName=\"Wait\" DisplayName=\"Pause\" WaitTime=\"2.5\" WaitTime_DisplayArg=\"2.5\" />"
                + "<p:SplitString TypeName=\"SplitString\" StringToSplit=\"[Greeting]\" StringToSplit_DisplayArg=\"[Greeting]\" Separator=\"l\" Separator_DisplayArg=\"l\" Tokens=\"[Tokens]\" />");
            XNamespace ns = PolicyRunner.Activities;

            // The policy file wraps the workflow in an Activity element. Only that element is
            // handed to the XAML loader.
            var workflow = Assert.IsType<DynamicActivity>(ActivityXamlServices.Load(XDocument.Load(amp).Root.Element(ns + "Activity").CreateReader()));

            Assert.Equal("Test", workflow.Name);
            Assert.Contains(workflow.Properties, p => p.Name == "PolicyGUID" && p.Type == typeof(InArgument<string>));
            var root = Assert.IsType<PolicySequence>(workflow.Implementation());
            Assert.Equal("hello", Assert.IsType<Literal<string>>(Assert.IsType<Variable<string>>(root.Variables[0]).Default).Value);
            // Each password variable keeps its own value (structs given as a Literal's content).
            Assert.Equal(new[] { "One", "Two" }, root.Variables.Skip(2).Select(v => Assert.IsType<Literal<Password>>(((Variable<Password>)v).Default).Value.PasswordValue));
            var wait = Assert.IsType<Wait>(root.Activities[0]);
            Assert.Equal("Pause", wait.DisplayName);
            Assert.Equal(2.5, Assert.IsType<Literal<double>>(wait.WaitTime.Expression).Value);
            var split = Assert.IsType<SplitString>(root.Activities[1]);
            // Bracketed attribute values load as VB expressions: a value for inputs and a
            // reference for Tokens, which is written to. Unbracketed values load as Literals.
            Assert.Equal("Greeting", Assert.IsType<VisualBasicValue<string>>(split.StringToSplit.Expression).ExpressionText);
            Assert.Equal("l", Assert.IsType<Literal<string>>(split.Separator.Expression).Value);
            Assert.Equal("Tokens", Assert.IsType<VisualBasicReference<IEnumerable<object>>>(split.Tokens.Expression).ExpressionText);
        }

        /// <summary>
        /// Each variable is named "P" plus its value, so every call gets its own variable name.
        /// </summary>
        private static string Password(string value) =>
            "<Variable x:TypeArguments=\"p:Password\" Name=\"P" + value + "\"><Variable.Default><Literal x:TypeArguments=\"p:Password\"><p:Password PasswordValue=\"" + value + "\" /></Literal></Variable.Default></Variable>";

        [Fact]
        public void NestingPastTheLimitRefusesThePolicy()
        {
            string inner = ControlTests.Say("deep");
            // The wrapping works from the inside out. Even levels add an IfElse and odd levels add
            // a ForEachLoop, so the five wrappers end with an IfElse on the outside.
            for (int level = 0; level < 5; level++)
                inner = level % 2 == 0
                    ? "<p:IfElse TypeName=\"IfElse\" Type=\"string\" VariableString=\"a\" VariableString_DisplayArg=\"a\" Condition=\"equals\" ValueString=\"a\" ValueString_DisplayArg=\"a\">"
                        + ControlTests.Branch("IfElse", "IfOption", "If", inner) + ControlTests.Branch("IfElse", "ElseOption", "Else", ControlTests.Say("else")) + "</p:IfElse>"
                    : "<p:ForEachLoop TypeName=\"ForEachLoop\" CollectionName=\"[Tokens]\" CollectionDisplayName=\"Tokens\" ItemValue=\"[Item]\"><p:ForEachLoop.Each>"
                        + "<p:ForEachSequence DisplayName=\"Each\"><p:ForEachSequence.Activities>" + inner + "</p:ForEachSequence.Activities></p:ForEachSequence></p:ForEachLoop.Each></p:ForEachLoop>";
            string amp = PolicyRunner.Write(PolicyRunner.TempFolder(),
                "<Variable x:TypeArguments=\"scg:IEnumerable(x:Object)\" Name=\"Tokens\" /><Variable x:TypeArguments=\"x:Object\" Name=\"Item\" />", inner);

            var (exit, output) = PolicyRunner.Run(amp);

            // Exit code 2 and no FormattedString line show the policy was refused, not run
            // partway.
            Assert.Equal(2, exit);
            Assert.Contains("Object nesting level exceeded.", output);
            Assert.DoesNotContain("FormattedString", output);
        }
    }
}
