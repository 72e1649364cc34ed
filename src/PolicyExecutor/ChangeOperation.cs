namespace PolicyExecutor
{
    /// <summary>How a cached result changed since the previous run.</summary>
    public enum ChangeOperation : byte
    {
        Add,
        Modify,
        Remove
    }
}
