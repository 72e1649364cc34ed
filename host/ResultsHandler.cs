using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Text;
using PolicyExecutionEngine;
using PolicyExecutor;

namespace PolicyHost
{
    /// <summary>
    /// Turns each step's output arguments into the text reported for it (ResultString), and
    /// writes the texts of the run to a file on request.
    /// </summary>
    public class ResultsHandler : IResultsHandler
    {
        private readonly StringBuilder current = new StringBuilder();
        private readonly StringBuilder all = new StringBuilder();

        public string ResultsDirectory { get; set; }
        public List<ICollection<PSObject>> Results { get; set; } = new List<ICollection<PSObject>>();
        public string FileName { get; set; }
        public Policy Policy { get; set; }
        public string ResultString { get { return current.ToString(); } }

        public void Clear()
        {
            current.Clear();
        }

        public void OutputObjectResults(ScriptElement se)
        {
            current.AppendLine(se.DisplayName);
            foreach (ScriptArgument sa in se.Arguments)
            {
                bool output = string.Compare("Out", sa.Direction, true) == 0 || string.Compare("InOut", sa.Direction, true) == 0;
                if (!output || !sa.ShowValue || sa.Hidden)
                    continue;
                current.Append("".PadLeft(3)).Append(sa.Name).Append(": ").AppendLine(Format(sa.Result));
                if (sa.Result is PSObject && ((PSObject)sa.Result).BaseObject is ICollection)
                    Results.Add(((ICollection)((PSObject)sa.Result).BaseObject).Cast<object>().Select(PSObject.AsPSObject).ToList());
            }
            all.Append(current);
        }

        public void Write()
        {
            Console.Write(all.ToString());
        }

        public void WriteFile()
        {
            File.WriteAllText(Path.Combine(ResultsDirectory ?? ".", FileName ?? "results.txt"), all.ToString());
        }

        private static string Format(object value)
        {
            if (value is PSObject && !(((PSObject)value).BaseObject is PSCustomObject))
                value = ((PSObject)value).BaseObject;
            if (value is IEnumerable && !(value is string))
                return string.Join(", ", ((IEnumerable)value).Cast<object>().Select(v => Format(v)));
            return Convert.ToString(value);
        }
    }
}
