using Client.Glossary;

namespace ElbeRix.Flow.Client.Presenter.DeepLink;

/// <summary>
/// A workflow start asked for by a link from outside.
/// </summary>
public record DeepLinkEvent(AppId AppId, IReadOnlyDictionary<string, string> Parameters);
