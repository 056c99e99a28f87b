namespace ElbeRix.Framework;

/// <summary>
/// Thrown where the code reaches a state that a correct program never reaches.
/// </summary>
public class ProgrammerSanityException(string message) : Exception(message);
