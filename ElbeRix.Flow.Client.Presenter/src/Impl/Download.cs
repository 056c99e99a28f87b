namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// Where the client keeps what it downloads: under the user's local application data, the logos in
/// a folder of their own.
/// </summary>
public static class Download
{
    public static string Path { get; } = System.IO.Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElbeRix.Flow", "Downloads");

    public static string LogoStorage { get; } = System.IO.Path.Combine(Path, "Logos");
}
