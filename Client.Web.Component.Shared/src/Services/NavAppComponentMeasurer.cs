/*
 * Returns the fixed size of a nav-app component by type. Only the toggle has a size; any other
 * type throws ArgumentOutOfRangeException.
 */
using System.Drawing;
using ElbeRix.Flow.Client.Presenter.Impl.NavApp;

namespace Client.Web.Component.Shared.Services;

internal sealed class NavAppComponentMeasurer : INavAppComponentMeasurer
{
    public SizeF Measure(NavAppComponentType type)
    {
        return type switch
        {
            NavAppComponentType.NavAppToggle => NavAppToggleMetrics.Size,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, "Unmeasurable component.")
        };
    }
}
