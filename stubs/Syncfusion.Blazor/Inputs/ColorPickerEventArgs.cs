// Stands in for Syncfusion.Blazor.Inputs' colour picker mode, event arguments and colour value.
namespace Syncfusion.Blazor.Inputs;

public enum ColorPickerMode { Picker, Palette }

public class ColorPickerValue
{
    public string? Hex { get; set; }
    public string? Rgba { get; set; }
}

public class ColorPickerEventArgs
{
    public ColorPickerValue CurrentValue { get; set; } = new();
}

public class ModeSwitchEventArgs
{
}

public class BeforeOpenCloseEventArgs
{
}
