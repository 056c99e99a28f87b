using Client.Core;
using Client.Core.Execution;
using Client.Core.Session;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Services;

/// <summary>
/// The state the client holds while signed in: the session, the client's data and its jobs. Each
/// is None while no one is signed in.
/// </summary>
public interface IApplicationStateReader
{
    IMaybe<ISessionStateReader> GetSessionStateReader();
    IMaybe<ISessionStateWriter> GetSessionStateWriter();
    IMaybe<IClientStateContainer> GetClientContainer();
    IMaybe<IJobStateContainer> GetJobContainer();
    T MatchClientState<T>(Func<T> none, Func<IClientStateContainer, T> some);
}

/// <summary>
/// Switches the client from one session state to another (signing in, changing environment,
/// signing out).
/// </summary>
public interface ISessionStateSwitcher
{
    /// <summary>
    /// Ends the session and clears what is stored of it.
    /// </summary>
    Task SignOut();
}
