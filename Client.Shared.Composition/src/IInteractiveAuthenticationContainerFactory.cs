/*
 * Declares a factory that builds an interactive authentication container from an application state
 * container.
 */
using ElbeRix.Flow.Client.Presenter.Impl;

namespace Client.Shared.Composition;

public interface IInteractiveAuthenticationContainerFactory
{
    Client.Core.Authentication.IInteractiveAuthenticationContainer Create(ApplicationStateContainer applicationStateContainer);
}
