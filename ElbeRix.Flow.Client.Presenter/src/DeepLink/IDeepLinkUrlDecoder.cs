namespace ElbeRix.Flow.Client.Presenter.DeepLink;

/// <summary>
/// Reads the parameters of a deep link's query.
/// </summary>
public interface IDeepLinkUrlDecoder
{
    Dictionary<string, string> DecodeUriQuery(Uri? uri);
}
