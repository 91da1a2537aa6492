namespace CALVAREN.Common.Context.Structure
{
    /// <summary>
    /// Flag of a document archive index (adsdoctypedet.doc_key_flag, 1 for a mandatory index); the
    /// value is the flag's character.
    /// </summary>
    public enum DocArchiveFlag
    {
        Mandatory = '1'
    }
}
