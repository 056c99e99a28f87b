using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution;

/// <summary>
/// Holds one text set and resolves it again after each language switch, then tells its own
/// listeners. Subscribed weakly unless asked to hold on strongly.
/// </summary>
public class SingleTranslationResolver<T> where T : IStrings
{
    private readonly ITranslatedStringsResolver _resolver;

    public SingleTranslationResolver(ITranslatedStringsResolver resolver, bool strong)
    {
        _resolver = resolver;
        Strings = resolver.Resolve<T>();
        ISubscriber receiver = strong ? resolver.GetStrongReceiver() : resolver.GetWeakReceiver();
        receiver.Subscribe(TranslationChanged);
    }

    public T Strings { get; private set; }

    public event EventHandler? OnTranslationChange;

    private void TranslationChanged()
    {
        Strings = _resolver.Resolve<T>();
        OnTranslationChange?.Invoke(this, EventArgs.Empty);
    }
}
