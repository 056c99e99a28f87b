using Client.Core.Login;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

/// <summary>
/// The tokens of the stored session. Tokens that have expired, or will within a minute, are renewed
/// through the sign-in's refresh (one renewal at a time, in the background) and the session keeps the
/// new ones; until then, and when the refresh is refused, the tokens stand as they are.
/// </summary>
public class TokenStateProvider(IApplicationStateReader applicationStateReader, ILoginService loginService, TimeProvider timeProvider) : ITokenStateProvider
{
    private static readonly TimeSpan Margin = TimeSpan.FromMinutes(1);
    private readonly Lock _lock = new();
    private Task _refreshing = Task.CompletedTask;

    public IMaybe<TokenState> GetTokenState()
    {
        var tokenState = applicationStateReader.GetSessionStateReader().Bind(reader => reader.GetState()).Select(session => session.TokenState);
        tokenState.IfSome(tokens =>
        {
            if (tokens.ExpirationDate - Margin > timeProvider.GetUtcNow())
                return;
            lock (_lock)
                if (_refreshing.IsCompleted)
                    _refreshing = Task.Run(() => Refresh(tokens));
        });
        return tokenState;
    }

    private async Task Refresh(TokenState tokens)
    {
        if ((await loginService.Refresh(tokens)).TryGetValue(out var renewed) && applicationStateReader.GetSessionStateWriter().TryGetValue(out var writer))
            await writer.PutTokenState(renewed);
    }
}
