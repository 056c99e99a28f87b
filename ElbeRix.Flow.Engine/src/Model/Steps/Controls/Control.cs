using Client.Glossary;

namespace ElbeRix.Flow.Engine.Model.Steps.Controls;

/// <summary>
/// A control of a user step. <see cref="Label"/> is a template; <see cref="Value"/> and <see cref="Options"/>
/// (a sequence) are FlowScript. An input shows the current value of its <see cref="Variable"/> when it
/// has one, and sets it when the user moves on; a <see cref="Required"/> input must not be left empty.
/// A sub-task's errands each run the workflow of the app <see cref="Workflow"/> (an embedded one or another app's).
/// </summary>
public sealed record Control(ControlKind Kind, string Label = "", string? Variable = null, string? Value = null, string? Options = null, bool Required = false,
    AppId? Workflow = null);
