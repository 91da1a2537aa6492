using Agresso.Foundation;
using Agresso.Server.Foundation;

namespace CALVAREN.Service.AgressoServices.Roles
{
    /// <summary>The use case the role services save roles through (implemented by CustomRoles).</summary>
    internal interface ICustomRoles : IUseCase
    {
    }
}

namespace CALVAREN.Service.AgressoServices.Roles.Custom
{
    /// <summary>Use case over the custom roles manager.</summary>
    internal sealed class CustomRoles : UseCase<CustomRolesManager>, ICustomRoles
    {
        public CustomRoles() => this.Manager = new CustomRolesManager();
    }
}
