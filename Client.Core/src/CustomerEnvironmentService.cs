/*
 * Loads the environments a user can reach by fetching the user's data from the cloud under a
 * bootstrap identity and flattening each organization's environments into CustomerEnvironment
 * values. Each failure path shown (an unsuccessful or empty response, a remote call exception, or
 * unreadable JSON) surfaces as an OperationFailedException tagged with the load-environments
 * operation kind.
 */
using Client.Core.Contract;
using Client.Core.Failures;
using Client.Core.Login;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Glossary;
using ElbeRix.Framework.Util;
using System.Text.Json;

namespace Client.Core;

public interface ICustomerEnvironmentService
{
    ValueTask<IReadOnlyCollection<CustomerEnvironment>> GetEnvironments(
        Installation installation,
        AccessToken accessToken,
        CancellationToken cancellationToken);
}

public class CustomerEnvironmentService : ICustomerEnvironmentService
{
    private readonly IRemoteChannel _remoteChannel;
    private readonly ICloudRequests _cloudRequests;

    public CustomerEnvironmentService(
        IRemoteChannel remoteChannel,
        ICloudRequests cloudRequests)
    {
        _remoteChannel = remoteChannel;
        _cloudRequests = cloudRequests;
    }

    public async ValueTask<IReadOnlyCollection<CustomerEnvironment>> GetEnvironments(
        Installation installation,
        AccessToken accessToken,
        CancellationToken cancellationToken)
    {
        try
        {
            // The response is disposed when the try block ends, so its content stream has to be
            // fully read inside it.
            using var response = await _remoteChannel.Get(_cloudRequests.GetEnvironments(),
                new RemoteIdentity.Bootstrap(installation, accessToken), cancellationToken);

            // A successful status with no readable content is treated the same as a failed status.
            if (!(response.IsSuccess && response.Content.TryGetValue(out var stream)))
            {
                throw new OperationFailedException(response.ToOperationFailure(OperationKind
                    .LoadCustomerEnvironments));
            }

            var user = await JsonSerializer.DeserializeAsync<UserDto>(
                stream,
                ClientCoreJsonContext.Default.UserDto,
                cancellationToken);

            // A JSON null body yields an empty list rather than a failure.
            if (user == null)
            {
                return [];
            }

            // Each environment carries its organization's id and name and leaves the edge URL
            // unset; for example, two organizations with three and one environments give four
            // entries.
            return user.Organizations.SelectMany(o => o.Environments.Select(e =>
                new CustomerEnvironment(o.Id, o.Name, e.Id, e.Name, e.Type.GetName(), Order: e.Order))).ToList();
        }
        catch (RemoteCallFailedException ex)
        {
            throw new OperationFailedException(ex.For(OperationKind
                .LoadCustomerEnvironments));
        }
        catch (Exception ex) when (ex is JsonException or NotSupportedException)
        {
            throw new OperationFailedException(new OperationFailure(
                new OperationContext.Named(OperationKind.LoadCustomerEnvironments),
                new FailureReason.Known(KnownReasonKind.InvalidResponse),
                ex.ToFailureDetailsText()));
        }
    }
}
