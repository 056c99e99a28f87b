/*
 * Declares an empty abstract subtype of MudComponentBase that adds no members.
 */
using MudBlazor;

namespace Client.Web.Component.Shared.Components;

public abstract class CustomMudComponentBase : MudComponentBase;
