namespace Client.Shared.FlexboxEngine;

/// <summary>
/// Stretch is value 0, so a style built without an initializer gets Stretch here; AlignSelf
/// defaults to Auto only through FlexStyleDefaults.
/// </summary>
public enum FlexAlign
{
    Stretch,
    FlexStart,
    Center,
    FlexEnd,
    Baseline,
    Auto,
    /// <summary>Only meaningful for AlignContent (spacing between wrapped lines).</summary>
    SpaceBetween,
    /// <summary>Only meaningful for AlignContent (spacing around wrapped lines).</summary>
    SpaceAround
}
