using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared;

/// <summary>
/// Gives the text set of each strings contract in the current language and tells listeners
/// when the language changes.
/// </summary>
public interface ITranslatedStringsResolver
{
    T Resolve<T>() where T : IStrings;
    void SetNewTranslation(Translations translation);
    WeakReceiver GetWeakReceiver();
    Receiver GetStrongReceiver();
    string GetCurrentLanguageCode();
}
