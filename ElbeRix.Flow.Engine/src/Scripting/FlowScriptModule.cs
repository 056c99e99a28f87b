using Client.Glossary;

namespace ElbeRix.Flow.Engine.Scripting;

/// <summary>
/// A script module as supplied, before compiling; scripts reach it by <see cref="Name"/>.
/// </summary>
public sealed record FlowScriptModule(ModuleId Id, string Name, string Script);
