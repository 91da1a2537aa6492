namespace CALVAREN.Common.Interface
{
    /// <summary>
    /// Loads the ERP definitions into the context caches and clears them again.
    /// </summary>
    [Implement("CALVAREN.Common.Implementation.ContextHandler", "CALVAREN.Common")]
    public interface IContextHandler
    {
        void RefreshContext();
        void CleanContext();
    }
}
