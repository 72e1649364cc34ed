/*
 * Internal lookup keyed by script name that returns input and output argument lists, a
 * description, an ID and the script text.
 */
using System.Collections.Generic;
using PolicyExecutor;

namespace PolicyExecutionEngine
{
    internal interface IScriptRepository
    {
        List<ScriptArgument> InputParameters(string strScriptName);
        List<ScriptArgument> OutputParameters(string strScriptName);
        string Description(string strScriptName);
        string ID(string strScriptName);
        string Script(string strScriptName);
    }
}
