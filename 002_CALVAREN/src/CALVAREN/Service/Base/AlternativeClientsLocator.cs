using CALVAREN.Service.Base.Types;

namespace CALVAREN.Service.Base
{
    /// <summary>
    /// Finds the companies a company uses for its customers, exchange rates and suppliers.
    /// </summary>
    internal sealed class AlternativeClientsLocator
    {
        internal AlternativeClientsDefinition GetAlternativeClients(string client)
        {
            return new CALVARENService().GetAlternativeClientsTable(client);
        }
    }
}
