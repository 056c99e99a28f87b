/*
 * Implements IExternalHandlingService for the web client. Every member throws
 * NotSupportedException, so deep-link results, launching external apps and saving JSON all fail
 * where they are called.
 */
using System;
using System.Collections.Generic;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

internal class ExternalHandlingService : IExternalHandlingService
{
    public void DeepLinkResult(bool result, Dictionary<string, string> @params, IMaybe<IUserStepPresenter> presenter)
    {
        throw new NotSupportedException();
    }

    public void LaunchExternalApp(Guid controlId, ExecutionId executionId, Func<ExternalClient, string> resolveUri)
    {
        throw new NotSupportedException();
    }

    public void SaveJson(string json)
    {
        throw new NotSupportedException();
    }
}
