namespace CommunityOffsetModules
{
    /// <summary>
    /// The type of the value that an offset holds.
    /// </summary>
    public enum FSUIPCOffsetType
    {
        Integer,
        Float,
        String
    }
}
