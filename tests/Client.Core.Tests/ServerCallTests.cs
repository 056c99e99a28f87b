/*
 * Exercises the client's server-facing services end to end against the shared LocalServer fixture.
 * Each test signs in, builds a channel from that session, and wires a real service, using fakes
 * for dependencies the call does not need. Most tests check both an accepted call and a refused
 * one. Covered are environment listing, app package download and unpacking, execution tokens,
 * connector tasks, blob upload and download, connector token exchange and trace upload.
 */
using System.Text.Json;
using Client.Core.Authentication;
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Failures;
using Client.Core.Login;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Core.Telemetry;
using Client.Glossary;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Json;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;
using Microsoft.Extensions.Caching.Memory;

namespace Client.Core.Tests;

/// <summary>
/// Client.Core's own server calls, through its remote channel, against the server stand-in.
/// </summary>
[Collection(nameof(LocalServer))]
public sealed class ServerCallTests
{
    /// <summary>
    /// Collection fixture shared by every test in the LocalServer collection; kept so each test can
    /// open its own signed-in session.
    /// </summary>
    private readonly LocalServer server;

    public ServerCallTests(LocalServer server)
    {
        this.server = server;
        // xUnit creates a new instance of the class for each test, so the client is pointed at the
        // fixture again before every test runs.
        server.PointClientHere();
    }

    /// <summary>
    /// The two connector ids the fixture answers for: Customers serves the customer, total and blob
    /// calls, and Warehouse serves the stock call.
    /// </summary>
    private static readonly ConnectorId Customers = new(Guid.Parse("70000000-0000-4000-8000-000000000001"));
    private static readonly ConnectorId Warehouse = new(Guid.Parse("70000000-0000-4000-8000-000000000002"));

    [Fact]
    public async Task Bootstrap_lists_the_signed_in_users_environments_and_refuses_a_token_not_signed_by_the_service()
    {
        var session = await server.SignIn();
        var service = new CustomerEnvironmentService(LocalServer.Channel(session), new CloudRequests());

        // The second call reuses the same service but passes a JWT built locally with a random
        // flowaccountid claim, so only the token's origin differs from the accepted call.
        var environments = await service.GetEnvironments(Installation.Live, session.TokenState.AccessToken, CancellationToken.None);
        var refused = await Assert.ThrowsAsync<OperationFailedException>(async () =>
            await service.GetEnvironments(Installation.Live, new AccessToken(TestSessions.Jwt(new() { ["flowaccountid"] = Guid.NewGuid() })), CancellationToken.None));

        // Sorting by Order makes the check independent of the order the response lists
        // environments in.
        Assert.Equal(["Dev", "Test", "Prod"], environments.OrderBy(environment => environment.Order).Select(environment => environment.EnvironmentName));
        Assert.All(environments, environment => Assert.Equal(LocalServer.Northwind, environment.Organization));
        Assert.Contains("Unauthorized", refused.Message);
    }

    [Fact]
    public async Task Listed_apps_download_and_unpack_as_engine_workflows_or_nav_apps()
    {
        var channel = LocalServer.Channel(await server.SignIn());
        // A raw Get on the channel is used here, and the response is disposed by the using
        // declaration once the body has been read.
        using var response = await channel.Get(new CloudRequests().ListAppPackages("en"), CancellationToken.None);
        Assert.True(response.Content.TryGetValue(out var body));
        // Single() also asserts that exactly one package is listed for the session.
        var package = (await JsonSerializer.DeserializeAsync(body, ClientCoreJsonContext.Default.ResponseContainerDtoAppPackageDto))!.Data.Single().ToApplication();
        var downloads = new LibraryItemDownloadService(Fake.Of<ILibraryItemStorage>(), channel, new CloudRequests(), new AsyncResourceManager<LibraryDownloadCompositeKey>());

        foreach (var app in package.AppVersions)
        {
            // The app title is the assertion message, so a failing download names the app it
            // belongs to.
            Assert.True((await downloads.FetchLibraryItemTransient(package.Id, app.AppId.To<LibraryItemId>(), app.VersionId.To<LibraryItemVersion>(), CancellationToken.None))
                .TryGetValue(out var content), app.Title);
            // The architecture picks the reader: navigational apps must unpack to a workflow with
            // steps, and the rest must unpack to a workflow with the same AppId and at least one
            // entry point.
            if (app.Architecture == AppArchitectureType.Navigational)
                Assert.NotEmpty((await new NavAppWorkflowStreamReader().Read(content, CancellationToken.None)).Steps);
            else
                Assert.True((await new SequentialAppStreamReader(new JsonPackingKit()).Read(app.AppId, app.VersionId, content))
                    .TryGetValue(out var workflow) && workflow.AppId == app.AppId && workflow.EntryPoints.Count > 0, app.Title);
        }
        // The count is checked after the loop, so a broken download is reported by title before a
        // count mismatch.
        Assert.Equal(7, package.AppVersions.Count);
        Assert.Contains(package.AppVersions, app => app.IsInbox);
        Assert.Contains(package.AppVersions, app => app.HasPreload && app.ComponentVersions.Count == 1);
    }

    [Fact]
    public async Task Execution_token_is_issued_for_a_package_of_the_sessions_organisation_only()
    {
        var session = await server.SignIn();
        var fetcher = new ExecutionTokenFetcher(LocalServer.Channel(session), new CloudRequests());
        // The manager caches in a fresh MemoryCache and uses the system clock, so no earlier
        // test's token can be reused here.
        var manager = new ExecutionTokenManager(fetcher, new MemoryCache(new MemoryCacheOptions()), TimeProvider.System);

        Assert.True((await manager.GetToken(session, LocalServer.FieldService, CancellationToken.None)).TryGetSuccessOrFailure(out _, out _));
        // A random package id cannot belong to the session's organisation, and the test expects
        // EnvironmentUnsupported rather than a generic failure.
        Assert.False((await manager.GetToken(session, new ApplicationPackageId(Guid.NewGuid()), CancellationToken.None)).TryGetSuccessOrFailure(out _, out var error));
        Assert.Equal(ExecutionTokenAcquisitionError.EnvironmentUnsupported, error);
    }

    [Fact]
    public async Task Machine_steps_are_answered_at_once_after_polling_and_after_renegotiating_the_flowdata_version()
    {
        // Fake.Of takes member-name and return-value pairs: the token resolver yields None and the
        // foreground waiter returns true at once.
        var executor = new ConnectorTaskExecutorService(LocalServer.Channel(await server.SignIn()), new EnvironmentRequests(), new DefaultMachineStepsConnectorRetryOptions(),
            Fake.Of<IExecutionStorageManager>(), Fake.Of<ITreasureUploaderService>(),
            Fake.Of<IAuthenticationTokenStateResolver>(("GetAuthTokenState", new ValueTask<IMaybe<AuthenticationTokenState>>(new None<AuthenticationTokenState>()))),
            new ConnectorErrorHandlerFactory(Fake.Of<IInteractiveAuthenticationService>()),
            Fake.Of<Network.Resilience.IForegroundWaiter>(("WaitForForeground", new ValueTask<bool>(true))), new MemoryCache(new MemoryCacheOptions()));
        // The context supplies the package the execution token is issued for, plus a fake
        // treasurer.
        var context = Fake.Of<IExecutionContext>(("PackageId", LocalServer.FieldService), ("Treasurer", Fake.Of<ITreasurer>()));
        var values = ValueFactory.Instance;
        // The helper fixes the app id and version and passes an empty list and false, so each call
        // differs only in connector, task id and arguments.
        Task<IReadOnlyDictionary<string, Value>> Run(ConnectorId connector, string task, Dictionary<string, Value> arguments) => executor.ExecuteAsync(context,
            new AppId(Guid.Parse("50000000-0000-4000-8000-000000000002")), new AppVersion(Guid.Parse("60000000-0000-4000-8000-000000000002")),
            new Some<ConnectorId>(connector), [], new ConnectorTaskId(Guid.Parse(task)), false, arguments, CancellationToken.None);
        // One order line, a record with a product and quantity, is the argument of the total task
        // below.
        var lines = values.Sequence([values.Record(new Dictionary<string, Value> { ["product"] = values.Text("Butter 10 kg"), ["quantity"] = values.Number(2) })]);

        var customer = await Run(Customers, "71000000-0000-4000-8000-000000000001", new() { ["number"] = values.Number(1002) });
        var total = await Run(Customers, "71000000-0000-4000-8000-000000000003", new() { ["lines"] = lines });
        var stock = await Run(Warehouse, "72000000-0000-4000-8000-000000000001", new() { ["product"] = values.Text("Flour 25 kg") });
        // The task is asked about a product the connector does not know, so the call must throw
        // RemoteCallFailedException.
        var failure = await Assert.ThrowsAsync<RemoteCallFailedException>(() => Run(Customers, "71000000-0000-4000-8000-000000000002", new() { ["product"] = values.Text("Salt"), ["quantity"] = values.Number(1) }));

        Assert.True(customer["found"].IsBoolean(out var found) && found);
        Assert.True(customer["customer"].IsRecord(out var record) && record["name"].IsText(out var name) && name == "Elbe Deli");
        Assert.True(total["total"].IsNumber(out var sum) && sum == 128);
        Assert.True(stock["stock"].IsNumber(out var level) && level == 40);
        // The failure reason must be the connector's own report, and its error messages must carry
        // the connector's text.
        Assert.Contains("There is no product 'Salt'.", Assert.IsType<FailureReason.ConnectorReported>(failure.Reason).Errors.Select(error => error.Message));
    }

    /// <summary>
    /// Serves the same bytes for any treasure; each open wraps them in a new MemoryStream, so every
    /// read starts at position zero.
    /// </summary>
    private sealed class Bytes(byte[] content) : IReadonlyTreasurer
    {
        public Task<Stream> OpenTreasure(Treasure treasure) => Task.FromResult<Stream>(new MemoryStream(content));
        public ValueTask<bool> ContainsTreasure(Treasure treasure) => new(true);
    }

    [Fact]
    public async Task Uploaded_blob_downloads_with_the_same_bytes()
    {
        var channel = LocalServer.Channel(await server.SignIn());
        // A unique temp folder keeps runs apart, and the finally block removes it even when an
        // assertion fails.
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        var treasure = new TreasureId(Guid.NewGuid());
        var content = "signature strokes"u8.ToArray();
        try
        {
            var vault = await TreasureVault.CreateVault(IOFilePersistentStorage.Create(folder));
            await new TreasureUploaderService(channel, new EnvironmentRequests(), TimeProvider.System).UploadTreasure(Customers, treasure, new Bytes(content), vault, CancellationToken.None);
            // Removing the local copy after the upload means the bytes read below can only have
            // come through the download.
            await vault.RemoveTreasure(treasure);
            var downloads = new TreasureDownloadService(channel, new EnvironmentRequests());
            await downloads.DownloadTreasure(Customers, treasure, vault, CancellationToken.None);

            using var downloaded = new MemoryStream();
            await (await vault.OpenTreasure(treasure)).CopyToAsync(downloaded);
            Assert.Equal(content, downloaded.ToArray());
            // The download must also record a remote cache expiration later than now.
            Assert.True(vault.GetRemoteCacheExpiration(Customers, treasure).TryGetValue(out var expires) && expires > DateTimeOffset.Now);
            var unknown = new TreasureId(Guid.NewGuid());
            // Downloading an id that was never uploaded must throw and leave nothing in the vault.
            await Assert.ThrowsAsync<OperationFailedException>(() => downloads.DownloadTreasure(Customers, unknown, vault, CancellationToken.None));
            Assert.False(await vault.VaultContains(unknown));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public async Task Connector_sign_in_code_is_exchanged_once_for_tokens_that_refresh()
    {
        var exchange = new TokenExchangeService(LocalServer.Channel(await server.SignIn()), new EnvironmentRequests());
        var configuration = new AuthenticationConfigurationId(Guid.NewGuid());
        // The verifier string given to Authorize must accompany the code in the exchange, so the
        // same literal is used in both places.
        var code = await server.Authorize(LocalServer.Ann, "connector-verifier-0123456789-0123456789");
        var result = new InteractiveOAuthResult(code, "connector-verifier-0123456789-0123456789", LocalServer.RedirectUri);

        Assert.True((await exchange.ExchangeTokenAsync(configuration, result, CancellationToken.None)).TryGetSuccessOrFailure(out var tokens, out _));
        // Exchanging the same code a second time must fail, so a code is good for one exchange
        // only.
        Assert.False((await exchange.ExchangeTokenAsync(configuration, result, CancellationToken.None)).TryGetSuccessOrFailure(out _, out _));
        Assert.True((await exchange.RefreshTokenAsync(configuration, new RefreshToken(tokens.RefreshToken), CancellationToken.None)).TryGetSuccessOrFailure(out var refreshed, out _));
        // The used refresh token is refused afterwards, and the next assertion checks that the
        // refresh returned a different one.
        Assert.False((await exchange.RefreshTokenAsync(configuration, new RefreshToken(tokens.RefreshToken), CancellationToken.None)).TryGetSuccessOrFailure(out _, out _));
        Assert.NotEqual(tokens.RefreshToken, refreshed.RefreshToken);
        Assert.True(refreshed.AccessTokenExpiresAt > DateTimeOffset.UtcNow);
    }

    [Fact]
    public async Task Traces_are_uploaded_with_the_token_the_session_holds_at_the_upload_once_it_is_renewed()
    {
        var renewed = await server.SignIn();
        // Same session as renewed, but holding an access token the server never issued, as a
        // session would before its token was renewed.
        var started = renewed with { TokenState = renewed.TokenState with { AccessToken = new AccessToken("token-before-renewal") } };
        ISessionStateStorage Holding(IMaybe<SessionState> session) => Fake.Of<ISessionStateStorage>(("Read", new ValueTask<IMaybe<SessionState>>(session)));

        // With no stored session the sender has only the stale token, so the upload is refused for
        // good. When storage returns the renewed session, the same upload is delivered.
        Assert.Equal(TraceDeliveryResult.RejectedPermanently, await new SessionTraceSender(started, Holding(new None<SessionState>()))
            .Upload("{}"u8.ToArray(), "application/json", CancellationToken.None));
        Assert.Equal(TraceDeliveryResult.Delivered, await new SessionTraceSender(started, Holding(new Some<SessionState>(renewed)))
            .Upload("{}"u8.ToArray(), "application/json", CancellationToken.None));
    }
}
