using Client.Glossary;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;

/// <summary>
/// Hands work to apps outside the client and takes their answers back.
/// </summary>
public interface IExternalHandlingService
{
}

/// <summary>
/// The kind of client an external app is started from; the app's address depends on it.
/// </summary>
public enum ExternalClient
{
    Web,
    Desktop
}
