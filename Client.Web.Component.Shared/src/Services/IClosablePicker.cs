/*
 * Lets a picker be closed from outside through one asynchronous call.
 */
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Services;

public interface IClosablePicker
{
    ValueTask ClosePickerAsync();
}
