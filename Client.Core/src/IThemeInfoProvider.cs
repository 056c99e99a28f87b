/*
 * Supplies the client theme asynchronously.
 */
using ElbeRix.Flow.Engine;

namespace Client.Core;

public interface IThemeInfoProvider
{
    ValueTask<ClientTheme> GetTheme();
}
