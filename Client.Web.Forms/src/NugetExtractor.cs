/*
 * Unpacks a NuGet package, which is a zip archive, into a target directory. Each entry is copied
 * to the same relative path, except for package metadata: the _rels and package folders, the
 * manifest and [Content_Types].xml. AddFile refuses any entry whose path resolves outside the
 * target directory.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Client.Web.Forms;

public static class NugetExtractor
{
    private const string ManifestExtension = ".nuspec";
    private const string ContentTypesFile = "[Content_Types].xml";

    private static readonly string[] ExcludePaths = ["_rels", "package"];

    public static void ExtractContents(string target, Stream fileStream, string? packageId)
    {
        using var packageArchive = new ZipArchive(fileStream);

        var paths = packageArchive.Entries.Select(e => e.FullName);

        foreach (var relativePath in paths.Where(p => IsPackageFile(p, packageId)))
        {
            var absoluteTargetPath = Path.Combine(target, relativePath);

            // GetEntry looks the entry up again by its full name, and the open stream is copied
            // straight into the new file.
            using var partStream = packageArchive.GetEntry(relativePath)!.Open();
            AddFile(target, absoluteTargetPath, targetStream =>
            {
                partStream.CopyTo(targetStream);
            });
        }
    }

    private static void AddFile(string root, string target, Action<Stream> writeToStream)
    {
        var fullPath = GetFullPath(root, target);
        // The check runs before any folder or file is created, so a rejected entry leaves nothing
        // behind, and the exception stops the whole extraction.
        if (!IsInsideRoot(root, fullPath))
            throw new InvalidDataException("Package entry resolves outside the target directory.");

        // The folder is created first because File.Create does not create missing folders;
        // File.Create also overwrites a file that is already there.
        EnsureDirectory(root, Path.GetDirectoryName(target));

        using var targetStream = File.Create(fullPath);
        writeToStream(targetStream);
    }

    private static bool IsInsideRoot(string root, string path)
    {
        // The separator is appended so that root C:\out gives prefix C:\out\, and then
        // C:\outside\x does not match. The comparison ignores case, and an empty root means the
        // current directory.
        var rootFull = Path.TrimEndingDirectorySeparator(
            Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root)) + Path.DirectorySeparatorChar;

        return Path.GetFullPath(path).StartsWith(rootFull, StringComparison.OrdinalIgnoreCase);
    }

    private static void EnsureDirectory(string root, string path)
    {
        path = GetFullPath(root, path);
        Directory.CreateDirectory(path);
    }

    private static string GetFullPath(string root, string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            // If path is already rooted, Path.Combine returns it unchanged and root is ignored.
            return Path.Combine(root, path);
        }

        return root;
    }

    private static bool IsPackageFile(string path, string? packageId)
    {
        string? directory = Path.GetDirectoryName(path);

        // This is a prefix match on the entry's folder, so _rels/.rels and any folder whose name
        // begins with package are skipped. Root-level entries have an empty folder and pass this
        // test.
        return
            !ExcludePaths.Any(p => directory!.StartsWith(p, StringComparison.OrdinalIgnoreCase))
            &&
            !IsPackageManifest(path, packageId)
            &&
            !IsContentPackageFile(path);
    }

    private static bool IsPackageManifest(string path, string? packageId)
    {
        string fileName = Path.GetFileName(path);
        // With no package id, any .nuspec in any folder counts as the manifest. With id Foo, only
        // files named Foo.nuspec count, ignoring case and folder.
        if (packageId == null)
        {
            return fileName != null && fileName.EndsWith(ManifestExtension, StringComparison.OrdinalIgnoreCase);
        }

        string strB = packageId + ManifestExtension;
        return fileName != null && string.Equals(fileName, strB, StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsContentPackageFile(string path)
    {
        // The whole entry path is compared, so only a root-level [Content_Types].xml is skipped.
        return string.Equals(path, ContentTypesFile, StringComparison.OrdinalIgnoreCase);
    }
}
