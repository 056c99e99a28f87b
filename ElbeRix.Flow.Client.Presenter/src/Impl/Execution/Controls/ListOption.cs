using ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// One option of a list selection or row of a list presentation, as the engine evaluated it: a
/// record shows its members <c>text</c>, <c>detail</c>, <c>category</c>, <c>color</c> ("#RRGGBB")
/// and <c>link</c>; any other value is its text. <see cref="Value"/> is what choosing it writes.
/// </summary>
public sealed record ListOption(Value Value, string Text, string Detail, string Category, IMaybe<ColorCode> Color, IMaybe<string> Link)
{
    /// <summary>
    /// At most this many options show on the step itself; a longer list shows behind a button
    /// (a selection) or as one scrolling list (a presentation).
    /// </summary>
    public const int InlineLimit = 5;

    public static ListOption Of(Value value)
    {
        if (!value.IsRecord(out _))
            return new(value, ValueTexts.Of(value), "", "", Actually.No<ColorCode>(), Actually.No<string>());
        string Member(string name) => ValueTexts.Of(value.Field(name));
        return new(value, Member("text"), Member("detail"), Member("category"), ColorCode.Parse(Member("color")), value.Field("link").Text());
    }

    /// <summary>
    /// The options in groups by category, in the order each category first appears.
    /// </summary>
    public static IEnumerable<IGrouping<string, (ListOption Option, int Index)>> Categories(IEnumerable<ListOption> options) =>
        options.Select((option, index) => (Option: option, Index: index)).GroupBy(entry => entry.Option.Category);

    /// <summary>
    /// Whether the option holds the text (in its text or its detail, any case).
    /// </summary>
    public bool Matches(string filter) =>
        Text.Contains(filter, StringComparison.OrdinalIgnoreCase) || Detail.Contains(filter, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The option's value as FlowScript: two options are the same when their values print alike.
    /// </summary>
    public static string Key(Value value) => value.ToPrintedExpression().Result.Otherwise("");

    public static LinkType LinkTypeOf(string link) =>
        link.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) ? LinkType.Mail
        : link.StartsWith("tel:", StringComparison.OrdinalIgnoreCase) ? LinkType.Phone
        : link.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? LinkType.Https
        : link.StartsWith("http:", StringComparison.OrdinalIgnoreCase) ? LinkType.Http
        : LinkType.Address;
}
