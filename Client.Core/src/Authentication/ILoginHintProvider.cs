/*
 * Gives a login hint string, which may be absent.
 */
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication;

public interface ILoginHintProvider
{
    IMaybe<string> GetLoginHint();
}
