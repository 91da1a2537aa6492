using Agresso.Foundation;

namespace CALVAREN.Service.AgressoServices.WorkOrder
{
    /// <summary>The use case the work order services save work orders through (implemented by CustomWorkOrder).</summary>
    internal interface ICustomWorkOrder : IUseCase
    {
    }
}
