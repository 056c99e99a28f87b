using ElbeRix.Flow.Client.Presenter.Link;

namespace ElbeRix.Flow.Client.Presenter.Impl.Links;

/// <summary>
/// The app link service 011 hands to the home, organisation and environment screens. Nothing asks it
/// anything yet, so it holds nothing.
/// </summary>
public sealed class ApplicationLinkService : IApplicationLinkService;
