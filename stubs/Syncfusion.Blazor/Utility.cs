// Stands in for Syncfusion.Blazor's serialisation setting and enum conversion helpers.
namespace Syncfusion.Blazor;

public static class Utility
{
    public static bool isWriteIndented { get; set; }
}

public static class EnumConversion
{
    /// <summary>Converts an enum value (or its name) to the enum of the same name in another type.</summary>
    public static T ConvertEnum<T>(object value) where T : struct, Enum
    {
        return Enum.Parse<T>(value.ToString()!, true);
    }
}
