using System;
using PolicyExecutionEngine;

namespace PolicyHost
{
    /// <summary>Shows what the steps report; an exception counts as a failed step.</summary>
    public class ScriptEvents : IScriptEvents
    {
        public int Exceptions { get; private set; }

        public void OnDisplayMessage(string strColor, string strData)
        {
            Console.WriteLine(strData);
        }

        public void OnException(object e)
        {
            Exceptions++;
            Console.Error.WriteLine(e is Exception ? ((Exception)e).Message : Convert.ToString(e));
        }
    }
}
