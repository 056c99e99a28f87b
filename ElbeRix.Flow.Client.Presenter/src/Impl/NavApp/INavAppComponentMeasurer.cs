using System.Drawing;

namespace ElbeRix.Flow.Client.Presenter.Impl.NavApp;

/// <summary>
/// The components of a nav app whose size the host's drawing of them decides.
/// </summary>
public enum NavAppComponentType
{
    NavAppToggle
}

/// <summary>
/// The size, in pixels, the host draws a component at; the layout gives the component that size.
/// </summary>
public interface INavAppComponentMeasurer
{
    SizeF Measure(NavAppComponentType type);
}
