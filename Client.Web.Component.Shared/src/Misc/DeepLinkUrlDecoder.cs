/*
 * Turns a URI's query string into a dictionary of URL-decoded key/value pairs; a null URI gives an
 * empty dictionary.
 */
using System.Collections.Specialized;
using System.Web;
using ElbeRix.Flow.Client.Presenter.DeepLink;

namespace Client.Web.Component.Shared.Misc;

public class DeepLinkUrlDecoder : IDeepLinkUrlDecoder
{
    public Dictionary<string, string> DecodeUriQuery(Uri? uri)
    {
        if (uri == null)
        {
            return new Dictionary<string, string>();
        }

        NameValueCollection queryParameters = HttpUtility.ParseQueryString(uri.Query);
        Dictionary<string, string> urlParameters = new Dictionary<string, string>();

        foreach (var key in queryParameters.Keys.Cast<string>())
        {
            var value = queryParameters[key];

            // A query part without '=' is parsed under a null key and is dropped here; a repeated
            // key arrives once with its values comma-joined, e.g. a=1&a=2 gives "1,2".
            if (key != null && value != null)
            {
                urlParameters.Add(key, value);
            }
        }

        return urlParameters;
    }
}
