using Client.Glossary;

namespace ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;

/// <summary>
/// The contextual menu opened for one local data resource.
/// </summary>
public record LocalDataResourceContextualMenu(PreloadReference PreloadReference, ILocalDataResourceContextualMenuPresenter Presenter);

public record LocalDataResourceContextualMenuItem(string Text);
