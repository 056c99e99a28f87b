namespace ElbeRix.Framework.Serialization;

/// <summary>
/// Reads packed objects, such as workflows, from text.
/// </summary>
public interface IPackingKit
{
    Task<T?> ReadAndUnpack<T>(TextReader reader);

    /// <summary>
    /// Lets the caller first push values that the unpacking of this text may need.
    /// </summary>
    Task<T?> ReadAndUnpack<T>(TextReader reader, Action<IPackingKit> prepare);

    IPackingKit Push<T>(T value);
}
