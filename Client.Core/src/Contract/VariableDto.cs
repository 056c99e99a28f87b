namespace Client.Core.Contract;

/// <summary>
/// A named variable with its value.
/// </summary>
/// <param name="id">The Unique identifier of the variable.</param>
/// <param name="name">The variable Name</param>
/// <param name="value">The variable value</param>
/// <param name="timestamp">The variable timestamp</param>
public record VariableDto(
    Guid id,
    string name,
    string value,
    long timestamp
    );
