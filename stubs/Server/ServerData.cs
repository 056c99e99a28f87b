// Stands in for the workflow server and the sign-in service: the data they answer from, read from data/*.json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

public sealed record User(Guid AccountId, string Name, string Email, string Password, IReadOnlyList<Guid> Organizations);

public sealed record Language(string Code, string Name);

public sealed record EnvironmentEntry(Guid Id, string Name, int Type, int Order);

public sealed record Variable(Guid Id, string Name, string Value, long Timestamp);

public sealed record Organization(Guid Id, string Name, string Logo, IReadOnlyList<Language> Languages,
    IReadOnlyList<EnvironmentEntry> Environments, IReadOnlyList<Variable> Variables);

public sealed record ConnectorTask(Guid TaskId, string Name, string Operation, bool Later = false);

/// <summary>
/// A connector reads the flowdata versions it lists; one with <see cref="SignIn"/> "basic" wants the
/// user's credentials with each call, one with "oauth" a connector token.
/// </summary>
public sealed record Connector(Guid ConnectorId, string Name, IReadOnlyList<int> FlowdataVersions, string? SignIn, long Timestamp,
    IReadOnlyList<ConnectorTask> Tasks);

public sealed record DiagnosticSession(Guid Id, Guid OrganizationId, JsonObject Session);

/// <summary>
/// Everything under the data folder. Packages are kept as JSON: they are served as they are, less the
/// fields only the server reads (<c>organizationId</c>, and each app version's <c>content</c> file).
/// </summary>
public sealed class ServerData
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web);

    public required string Folder { get; init; }
    public required IReadOnlyList<User> Users { get; init; }
    public required IReadOnlyList<Organization> Organizations { get; init; }
    public required JsonArray Packages { get; init; }
    public required IReadOnlyList<Connector> Connectors { get; init; }
    public required IReadOnlyList<DiagnosticSession> Diagnostics { get; init; }
    public required JsonArray Customers { get; init; }
    public required JsonArray Products { get; init; }

    public static ServerData Load(string folder) => new()
    {
        Folder = folder,
        Users = Read<List<User>>(folder, "users.json"),
        Organizations = Read<List<Organization>>(folder, "organizations.json"),
        Packages = Read<JsonArray>(folder, "packages.json"),
        Connectors = Read<List<Connector>>(folder, "connectors.json"),
        Diagnostics = Read<List<DiagnosticSession>>(folder, "diagnostics.json"),
        Customers = Read<JsonArray>(folder, "customers.json"),
        Products = Read<JsonArray>(folder, "products.json"),
    };

    private static T Read<T>(string folder, string file) =>
        JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(folder, file)), Options)
        ?? throw new InvalidDataException($"{file} is empty.");

    public User? FindUser(string userName, string password) => Users.FirstOrDefault(user =>
        (user.Email.Equals(userName, StringComparison.OrdinalIgnoreCase) || user.Name.Equals(userName, StringComparison.OrdinalIgnoreCase))
        && user.Password == password);

    public User? FindUser(Guid accountId) => Users.FirstOrDefault(user => user.AccountId == accountId);

    public IEnumerable<JsonObject> PackagesOf(Guid organizationId) => Packages.OfType<JsonObject>()
        .Where(package => (Guid?)package["organizationId"] == organizationId);

    /// <summary>
    /// The content file of an app version in a package, or null.
    /// </summary>
    public string? ContentFile(Guid organizationId, Guid packageId, Guid appId, Guid versionId) => PackagesOf(organizationId)
        .Where(package => (Guid?)package["appPackageId"] == packageId)
        .SelectMany(package => package["appVersions"]!.AsArray().OfType<JsonObject>())
        .Where(app => (Guid?)app["appId"] == appId && (Guid?)app["versionId"] == versionId)
        .Select(app => Path.Combine(Folder, "apps", (string)app["content"]!))
        .FirstOrDefault();

    public (Connector Connector, ConnectorTask Task)? FindTask(Guid taskId) => Connectors
        .SelectMany(connector => connector.Tasks.Select(task => (connector, task)))
        .Where(pair => pair.task.TaskId == taskId)
        .Select(pair => ((Connector, ConnectorTask)?)pair)
        .FirstOrDefault();
}
