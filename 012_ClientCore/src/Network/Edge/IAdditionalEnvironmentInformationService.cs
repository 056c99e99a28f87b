using Client.Core.Login;
using Client.Glossary;

namespace Client.Core.Network.Edge;

public interface IAdditionalEnvironmentInformationService
{
    Task<EdgeUrl?> ResolveEdgeUrl(Installation installation, OrganizationId organizationId, EnvironmentId environmentId, AccessToken accessToken, CancellationToken cancellationToken);
}
