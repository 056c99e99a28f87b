using Client.Glossary;

namespace Client.Core;

/// <summary>
/// Represents a blob with a TreasureId and an expiration date.
/// </summary>
public record struct Blob(TreasureId TreasureId, DateTimeOffset ExpirationDate);
