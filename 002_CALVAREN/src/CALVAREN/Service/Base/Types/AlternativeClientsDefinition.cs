namespace CALVAREN.Service.Base.Types
{
    /// <summary>
    /// The companies a company uses for its customers, its exchange rates and its suppliers.
    /// </summary>
    public sealed class AlternativeClientsDefinition
    {
        public string CustomerClient { get; set; }
        public string ExchRateClient { get; set; }
        public string SuppClient { get; set; }
    }
}
