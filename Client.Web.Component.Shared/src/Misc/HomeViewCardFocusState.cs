/*
 * Holds which home card has focus, that card's click action and whether the contextual menu is
 * open, as plain fields that callers set and read with no checks or change events.
 */
using Microsoft.AspNetCore.Components.Web;

namespace Client.Web.Component.Shared.Misc;

public class HomeViewCardFocusState : IHomeViewCardFocusState
{
    /// <summary>
    /// -1 means no card has focus until ChangeCardFocus is called.
    /// </summary>
    private int _focusedWorkflowCardId = -1;
    private Action? _focusedWorkflowOnClick;
    private bool _isContextualMenuOpen;

    public void ChangeCardFocus(int id)
    {
        _focusedWorkflowCardId = id;
    }

    public void ChangeOnClick(Action onClick)
    {
        _focusedWorkflowOnClick = onClick;
    }

    public void ContextualMenuOpen(bool isOpen)
    {
        _isContextualMenuOpen = isOpen;
    }

    public int GetFocusedCardId()
    {
        return _focusedWorkflowCardId;
    }

    public Action? GetOnClick()
    {
        return _focusedWorkflowOnClick;
    }

    public bool IsContextualMenuOpen()
    {
        return _isContextualMenuOpen;
    }
}
