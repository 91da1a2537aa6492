using Agresso.Foundation;
using Agresso.Server.Foundation;

namespace CALVAREN.Service.AgressoServices.ExchangeRate
{
    /// <summary>
    /// The use case the exchange rate service saves rates through (implemented by
    /// CustomExchangeRateService).
    /// </summary>
    internal interface ICustomExchangeRateService : IUseCase
    {
    }
}

namespace CALVAREN.Service.AgressoServices.ExchangeRate.Custom
{
    /// <summary>Use case over the custom exchange rate manager.</summary>
    internal sealed class CustomExchangeRateService : UseCase<CustomExchangeRateServiceManager>, ICustomExchangeRateService
    {
        public CustomExchangeRateService() => this.Manager = new CustomExchangeRateServiceManager();
    }
}
