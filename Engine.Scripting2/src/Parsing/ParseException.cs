namespace Engine.Scripting2.Parsing;

/// <summary>
/// A FlowScript source that does not follow the grammar.
/// </summary>
public class ParseException(string message) : Exception(message);
