namespace CALVAREN.Common.Context.Account
{
    /// <summary>
    /// Flag of a dimension in an account rule (aglrules.dim_N_flag); the value is the flag's
    /// character.
    /// </summary>
    public enum DimFlag
    {
        Mandatory = 'M',
        Optional = 'O',
        Fixed = 'F',
        NoCheck = 'N'
    }
}
