namespace Client.Web.Component.Shared.Misc;

/// <summary>
/// Card ids for <see cref="IHomeViewCardFocusState.ChangeCardFocus"/> that name a place rather
/// than a card: the cards start at id 0.
/// </summary>
public static class HomeCardFocus
{
    public const int Cards = 0;
}
