using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.MyData;

namespace ElbeRix.Flow.Client.Presenter;

/// <summary>
/// One resource preloaded for offline use, with its download state.
/// </summary>
public record LocalDataResource(PreloadReference PreloadReference, string Title, DownloadStatus Status, DateTimeOffset? ExpiresAt);
