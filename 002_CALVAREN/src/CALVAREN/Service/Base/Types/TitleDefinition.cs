namespace CALVAREN.Service.Base.Types
{
    /// <summary>
    /// One title text with its title number.
    /// </summary>
    public class TitleDefinition
    {
        public string Title { get; set; }
        public string TitleId { get; set; }
    }
}
