namespace Engine.Scripting2.Runtime.Lib.LocalStorage;

/// <summary>
/// One stored text of a script, with the version of the entry's form.
/// </summary>
public sealed class Entry
{
    public string Version { get; set; } = "";
    public string Value { get; set; } = "";
}
