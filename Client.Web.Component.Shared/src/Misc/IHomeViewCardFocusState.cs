/*
 * Shared home view state: the focused card id, a stored click action, and whether the contextual
 * menu is open.
 */
using System;

namespace Client.Web.Component.Shared.Misc;

public interface IHomeViewCardFocusState
{
    void ChangeCardFocus(int id);
    int GetFocusedCardId();
    void ChangeOnClick(Action onClick);
    void ContextualMenuOpen(bool isOpen);
    bool IsContextualMenuOpen();
    Action GetOnClick();
}
