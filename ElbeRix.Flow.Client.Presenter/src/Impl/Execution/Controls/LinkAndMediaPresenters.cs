using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ColumnChart;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageViewer;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A link: the label over the address its value holds, opened by the link handling service. The kind
/// comes from the address: <c>tel:</c> and <c>mailto:</c> (dropped from the address), <c>http://</c>,
/// <c>https://</c>, else a mail address, a phone number, a <c>www.</c> page or a postal address.
/// </summary>
public sealed class LinkPresenter : ControlPresenter<ILinkView>, ILinkPresenter
{
    public LinkPresenter(ControlContext context, ILinkHandlingService linkHandlingService) : base(context) =>
        OnRequestOpenLink = context.Actions.Create(() =>
        {
            var (address, type) = Address();
            linkHandlingService.HandleLink(address, type);
            return Task.CompletedTask;
        });

    public PresenterAction OnRequestOpenLink { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.Link(this);

    protected override void Initialize(ILinkView view)
    {
        var (address, type) = Address();
        if (Label.Length == 0)
            view.Initialize(address, "", type);
        else
            view.Initialize(Label, address, type);
    }

    private (string Address, LinkType Type) Address()
    {
        var text = ValueTexts.Of(Value).Trim();
        return text switch
        {
            _ when text.StartsWith("tel:", StringComparison.OrdinalIgnoreCase) => (text[4..], LinkType.Phone),
            _ when text.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) => (text[7..], LinkType.Mail),
            _ when text.StartsWith("https://", StringComparison.OrdinalIgnoreCase) => (text, LinkType.Https),
            _ when text.StartsWith("http://", StringComparison.OrdinalIgnoreCase) => (text, LinkType.Http),
            _ when text.Contains('@') && !text.Any(char.IsWhiteSpace) => (text, LinkType.Mail),
            _ when text.Any(char.IsDigit) && text.All(c => char.IsDigit(c) || " +-/()".Contains(c)) => (text, LinkType.Phone),
            _ when text.StartsWith("www.", StringComparison.OrdinalIgnoreCase) => (text, LinkType.Https),
            _ => (text, LinkType.Address),
        };
    }
}

/// <summary>
/// An image from the address its value holds; the view is told whether that is a well-formed
/// absolute address.
/// </summary>
public sealed class ImageViewerPresenter(ControlContext context, IImageViewerStrings strings) : ControlPresenter<IImageViewerView>(context), IImageViewerPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.ImageViewer(this);

    protected override void Initialize(IImageViewerView view)
    {
        var address = Value.Text();
        view.Initialize(address, Actually.No<Func<Task<Stream>>>(), address.SelectOrFalse(text => Uri.IsWellFormedUriString(text, UriKind.Absolute)), strings);
    }
}

/// <summary>
/// A column chart of the record its value holds: <c>{title, xAxis, yAxis, series: [{name, values:
/// [{label, value}]}]}</c>; the label is its prompt, and a legend shows when there are several series.
/// </summary>
public sealed class ColumnChartPresenter(ControlContext context) : ControlPresenter<IColumnChartView>(context), IColumnChartPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.ColumnChart(this);

    protected override void Initialize(IColumnChartView view)
    {
        List<SerieDataCollection> series = [.. Value.Field("series").Items().Select(serie => new SerieDataCollection(ValueTexts.Of(serie.Field("name")),
            [.. serie.Field("values").Items().Select(column => (ValueTexts.Of(column.Field("label")), column.Field("value").IsNumber(out var number) ? number : 0m))]))];
        view.Initialize(Label.ToMaybeIfNotEmpty(), showLabels: true, showTooltip: true, series, showLegends: series.Count > 1, Value.Field("title").Text(),
            Value.Field("xAxis").Text(), Value.Field("yAxis").Text(), ChartSize.Medium);
    }
}

/// <summary>
/// An app outside the client, named by the control's first option (its address); the variable is
/// what the app hands back, shown under it. The view cannot start it: its contract has no action for
/// that (and the web host's external handling service starts nothing), so it shows as not runnable.
/// </summary>
public sealed class ExternalAppPresenter(ControlContext context) : ControlPresenter<IExternalAppView>(context), IExternalAppPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.ExternalApp(this);

    protected override void Initialize(IExternalAppView view) =>
        view.Initialize(Label, Context.Item.Options.Count > 0 ? ValueTexts.Of(Context.Item.Options[0]) : "", ValueTexts.Of(Value), "export", canRun: false);
}
