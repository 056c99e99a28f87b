using Client.Core.Login;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

/// <summary>
/// The tokens of the stored session.
/// </summary>
public class TokenStateProvider(IApplicationStateReader applicationStateReader) : ITokenStateProvider
{
    public IMaybe<TokenState> GetTokenState() =>
        applicationStateReader.GetSessionStateReader().Bind(reader => reader.GetState()).Select(session => session.TokenState);
}
