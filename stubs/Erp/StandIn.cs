// Stand-in for the ERP SDK (see README).
namespace Agresso.Foundation { internal static class StandIn { } }
