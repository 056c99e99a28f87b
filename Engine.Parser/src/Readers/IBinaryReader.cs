namespace Engine.Parser.Readers;

/// <summary>
/// Extractor of a binary data
/// </summary>
public interface IBinaryReader
{
    /// <summary>
    /// Reads binary data.
    /// </summary>
    /// <returns>A BinaryReference containing the name, the media type, the size of the binary data and a valid Stream object</returns>
    BinaryReference Read();
}
