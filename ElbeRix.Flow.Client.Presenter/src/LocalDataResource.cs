using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter;

/// <summary>
/// One resource preloaded for offline use, with its download state (and the failure's message when its
/// download failed).
/// </summary>
public record LocalDataResource(PreloadReference PreloadReference, string Title, DownloadStatus Status, DateTimeOffset? ExpiresAt,
    IMaybe<string> ErrorMessage);
