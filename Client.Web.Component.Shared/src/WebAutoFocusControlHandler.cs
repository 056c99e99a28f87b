/*
 * Decides whether the web client should give focus to a control. Only text, numeric,
 * list-selection and menu-selection items can get focus, and only when they are the first
 * interactable item in the list. Input fields also need the AutoFocusInputField setting.
 */
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Logic;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Engine.Runtime.UI;

namespace Client.Web.Component.Shared;

public class WebAutoFocusControlHandler(ISettings settings) : IAutoFocusControlHandler
{
    private readonly ISettings _settings = settings;

    public bool ShouldFocusControl(IEnumerable<InteractionItem> controls, InteractionItem control, bool hasActiveScannerEvent)
    {
        // An active scanner event turns off auto-focus for every control, whatever the control's
        // type.
        var done = !hasActiveScannerEvent;

        // Any control of another type never gets focus.
        done &= control switch
        {
            TextInputItem or NumericInputItem => InputFieldLogic(controls, control),
            ListSelectionItem or MenuSelectionItem => SelectionLogic(controls, control),
            _ => false
        };

        return done;
    }

    private static bool SelectionLogic(IEnumerable<InteractionItem> controls, InteractionItem control)
    {
        return ControlIsFirstInteractableItem(controls, control);
    }

    private bool InputFieldLogic(IEnumerable<InteractionItem> controls, InteractionItem control)
    {
        return _settings.AutoFocusInputField && ControlIsFirstInteractableItem(controls, control);
    }

    private static bool ControlIsFirstInteractableItem(IEnumerable<InteractionItem> controls, InteractionItem control)
    {
        // The first InputInteractionItem or ListPresentationItem wins. For example, with
        // [StaticText, TextInput A, TextInput B], only A gets focus. An empty list gives null, and
        // so false.
        var firstInputItem = controls.FirstOrDefault(x => x is InputInteractionItem or ListPresentationItem);
        return firstInputItem != null && firstInputItem.Equals(control);
    }
}
