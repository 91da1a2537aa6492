namespace CALVAREN.Common.Context.Structure
{
    /// <summary>
    /// Flag of a document archive index (adsdoctypedet.doc_key_flag); the value is the flag's
    /// character.
    /// </summary>
    public enum DocArchiveFlag
    {
        Mandatory = 'M'
    }
}
