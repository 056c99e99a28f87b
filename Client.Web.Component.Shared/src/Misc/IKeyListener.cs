/*
 * Handles key-down events for an optional id that defaults to -1, returning a bool asynchronously.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Web;

namespace Client.Web.Component.Shared.Misc;

public interface IKeyListener
{
    ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1);
}
