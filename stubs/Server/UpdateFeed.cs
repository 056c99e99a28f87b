// Stands in for the client's package feed, which the update check asks: a NuGet v3 feed of the packages in a folder.
using System.IO.Compression;

namespace Server;

/// <summary>
/// The feed under the paths of the client's development and live feeds (003's UpdateService keeps each feed's path on
/// this server): the packages of the folder that the setting <c>feed</c> names (beside the program when relative), a
/// folder per package id holding a folder per version with the package's files, each served packed with its manifest.
/// Without the setting the feed has no packages.
/// </summary>
public static class UpdateFeed
{
    private static readonly string[] Paths = ["/connect.nuget/v3", "/_packaging/client-live/nuget/v3"];

    public static void Map(WebApplication app, string? folder)
    {
        foreach (var path in Paths)
        {
            var feed = app.MapGroup(path);
            feed.MapGet("/index.json", (HttpRequest request) => Results.Json(new
            {
                version = "3.0.0",
                resources = new[]
                {
                    new Dictionary<string, string> { ["@id"] = Address(request, path, "flat/"), ["@type"] = "PackageBaseAddress/3.0.0" },
                    new Dictionary<string, string> { ["@id"] = Address(request, path, "registration/"), ["@type"] = "RegistrationsBaseUrl/3.6.0" },
                },
            }));
            feed.MapGet("/flat/{id}/index.json", (string id) => Versions(folder, id) is { Length: > 0 } versions
                ? Results.Json(new { versions = versions.Select(version => version.ToLowerInvariant()) })
                : Results.NotFound());
            feed.MapGet("/flat/{id}/{version}/{file}", (string id, string version) =>
                Versions(folder, id).FirstOrDefault(known => known.Equals(version, StringComparison.OrdinalIgnoreCase)) is { } found
                    ? Results.File(Pack(Path.Combine(Folder(folder, id)!, found)), "application/octet-stream")
                    : Results.NotFound());
            feed.MapGet("/registration/{id}/index.json", (HttpRequest request, string id) =>
            {
                var versions = Versions(folder, id);
                if (versions.Length == 0)
                    return Results.NotFound();
                var name = Path.GetFileName(Folder(folder, id))!;
                var page = Address(request, path, $"registration/{id}/index.json");
                return Results.Json(new
                {
                    count = 1,
                    items = new[]
                    {
                        new Dictionary<string, object>
                        {
                            ["@id"] = page, ["count"] = versions.Length, ["lower"] = versions[0], ["upper"] = versions[^1],
                            ["items"] = versions.Select(version => new Dictionary<string, object>
                            {
                                ["@id"] = $"{page}#{version}",
                                ["catalogEntry"] = new Dictionary<string, object> { ["@id"] = $"{page}#{version}", ["id"] = name, ["version"] = version, ["listed"] = true },
                                ["packageContent"] = Address(request, path, $"flat/{id}/{version}/{id}.{version}.nupkg".ToLowerInvariant()),
                            }),
                        },
                    },
                });
            });
        }
    }

    private static string Address(HttpRequest request, string path, string relative) =>
        $"{request.Scheme}://{request.Host}{path}/{relative}";

    /// <summary>
    /// The folder of a package id, in any case, or null.
    /// </summary>
    private static string? Folder(string? folder, string id) => folder is null || !Directory.Exists(folder) ? null
        : Directory.EnumerateDirectories(folder).FirstOrDefault(package => Path.GetFileName(package).Equals(id, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// A package's versions, lowest first.
    /// </summary>
    private static string[] Versions(string? folder, string id) => Folder(folder, id) is not { } package ? []
        : [.. Directory.EnumerateDirectories(package).Select(Path.GetFileName).OfType<string>().OrderBy(version => Version.Parse(version))];

    /// <summary>
    /// The .nupkg of a version's folder: its manifest and its files.
    /// </summary>
    private static byte[] Pack(string version)
    {
        var id = Path.GetFileName(Path.GetDirectoryName(version))!;
        using var package = new MemoryStream();
        using (var archive = new ZipArchive(package, ZipArchiveMode.Create, leaveOpen: true))
        {
            using (var manifest = new StreamWriter(archive.CreateEntry(id + ".nuspec").Open()))
                manifest.Write($"""
                    <?xml version="1.0" encoding="utf-8"?>
                    <package xmlns="http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd">
                      <metadata><id>{id}</id><version>{Path.GetFileName(version)}</version><authors>{id}</authors><description>{id}</description></metadata>
                    </package>
                    """);
            foreach (var file in Directory.EnumerateFiles(version, "*", SearchOption.AllDirectories))
                archive.CreateEntryFromFile(file, Path.GetRelativePath(version, file).Replace('\\', '/'));
        }
        return package.ToArray();
    }
}
