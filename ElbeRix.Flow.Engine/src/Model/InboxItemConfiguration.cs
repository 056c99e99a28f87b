using System.Text.Json.Serialization;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// How an inbox workflow's result rows become tasks: the key is read from the row, the rest are
/// templates over the row's members.
/// </summary>
public sealed class InboxItemConfiguration
{
    [JsonPropertyName("itemKey")]
    public string Key { get; init; } = "";

    public string Title { get; init; } = "";
    public string Description { get; init; } = "";
    public string IsPriority { get; init; } = "";
    public string Timestamp { get; init; } = "";

    [JsonIgnore]
    public ValuePath ItemKey => new(Key);

    [JsonIgnore]
    public StringTemplate TitleTemplate => new(Title);

    [JsonIgnore]
    public StringTemplate DescriptionTemplate => new(Description);

    [JsonIgnore]
    public StringTemplate IsPriorityTemplate => new(IsPriority);

    [JsonIgnore]
    public StringTemplate TimestampTemplate => new(Timestamp);
}
