using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Values;

/// <summary>
/// Brings the content of a value's binaries into a treasurer, under the same ids.
/// </summary>
public static class ValueMaterializer
{
    /// <summary>
    /// Binaries kept in <paramref name="home"/> stay; the others are copied to <paramref name="target"/>
    /// unless it has them already.
    /// </summary>
    public static async ValueTask Materialize(Value value, IReadonlyStorage home, StorageToTreasureAdapter target)
    {
        foreach (var binary in BinaryFinder.FindAll(value).Where(b => b.Storage != home))
            await Copy(binary, target);
    }

    internal static async ValueTask Copy(Binary binary, StorageToTreasureAdapter target)
    {
        if (binary.Storage == target || await target.Contains(binary.Id))
            return;
        var source = binary.Storage as StorageToReadonlyTreasureAdapter
            ?? throw new InvalidOperationException($"The content of binary {binary.Id.Value} cannot be read");
        await using var content = await source.Open(binary.Id);
        await target.Save(binary.Id, async stream => await content.CopyToAsync(stream));
    }
}
