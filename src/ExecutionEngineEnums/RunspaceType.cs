namespace ExecutionEngineEnums
{
    /// <summary>Which runspace a script needs: a plain one, Exchange's, or the script's own.</summary>
    public enum RunspaceType
    {
        rtNone,
        rtExchange,
        rtScript
    }
}
