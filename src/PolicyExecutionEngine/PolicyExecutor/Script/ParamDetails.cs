/*
 * Holds a named, typed parameter value in three independent settable properties.
 */
namespace PolicyExecutionEngine.PolicyExecutor.Script
{
    public class ParamDetails
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public object Value { get; set; }
    }
}
