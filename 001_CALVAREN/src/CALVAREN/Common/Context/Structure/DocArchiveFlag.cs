namespace CALVAREN.Common.Structure
{
    /// <summary>How a document-archive index is filled.</summary>
    public enum DocArchiveFlag
    {
        Optional,
        Mandatory
    }
}
