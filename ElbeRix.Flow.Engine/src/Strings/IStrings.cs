namespace ElbeRix.Flow.Strings;

/// <summary>
/// A set of translated texts; an implementation is made with the translations it reads from.
/// </summary>
public interface IStrings
{
    static T Create<T>(Type implementation, Translations translations) where T : IStrings =>
        (T)Activator.CreateInstance(implementation, translations)!;
}
