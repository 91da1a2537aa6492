namespace CALVAREN.License
{
    /// <summary>
    /// The kind of a licence server operation; JsonSettings reads it back as an int.
    /// </summary>
    public enum OperationType
    {
        LicenseRequest,
        LicenseValidate,
        StatisticsGenerate,
        StatisticsLoad
    }
}
