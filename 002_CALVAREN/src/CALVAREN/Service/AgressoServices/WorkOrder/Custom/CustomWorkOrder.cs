using Agresso.Foundation;
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using Agresso.Module.PCB.Project;
using Agresso.Server.Foundation;

namespace CALVAREN.Service.AgressoServices.WorkOrder.Custom
{
    /// <summary>
    /// Service for work orders.
    /// </summary>
    internal sealed class CustomWorkOrder : Agresso.Module.PCB.Project.WorkOrder, ICustomWorkOrder
    {
        /// <summary>
        /// Holds the manager for the service.
        /// </summary>
        private CustomWorkOrderManager _mgr;

        /// <inheritdoc />
        protected override ManagerBase MyManager => this._mgr ?? (this._mgr = new CustomWorkOrderManager());
    }
}
