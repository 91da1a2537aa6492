using Agresso.Foundation;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.Attribute
{
    /// <summary>
    /// The use case the attribute service saves attribute values through (implemented by
    /// CustomAttribute).
    /// </summary>
    internal interface ICustomAttribute : IUseCase
    {
        CalvarenServiceContext Ctx { get; set; }

        void SetAttributeId(string attributeId);

        bool UseOptimisticConcurrency { get; set; }
    }
}
