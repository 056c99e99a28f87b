using ElbeRix.Flow.Engine.Runtime.UI;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Logic;

/// <summary>
/// Tells whether a control of a user step takes the focus when the step is shown (the host decides,
/// e.g. 008's <c>WebAutoFocusControlHandler</c>).
/// </summary>
public interface IAutoFocusControlHandler
{
    bool ShouldFocusControl(IEnumerable<InteractionItem> controls, InteractionItem control, bool hasActiveScannerEvent);
}
