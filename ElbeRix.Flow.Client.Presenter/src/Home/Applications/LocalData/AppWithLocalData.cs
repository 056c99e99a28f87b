using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.MyData;

namespace ElbeRix.Flow.Client.Presenter.Home.Applications.LocalData;

/// <summary>
/// An app with data preloaded for offline use.
/// </summary>
public record AppWithLocalData(AppId AppId, string? Title, string Icon, string? IconColor, DownloadStatus Status);
