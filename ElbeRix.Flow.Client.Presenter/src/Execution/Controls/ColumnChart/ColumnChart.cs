/*
 * Column chart control. The view is initialised once with an optional prompt, title and axis
 * labels, switches for labels, tooltip and legend, the data series and a chart size. The view
 * declares no other method.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ColumnChart;

public interface IColumnChartPresenter : IControlPresenter, IViewPresenter<IColumnChartView>
{
    PresenterAction OnInitialize { get; }
}

public interface IColumnChartView
{
    void Initialize(IMaybe<string> prompt, bool showLabels, bool showTooltip, List<SerieDataCollection> series, bool showLegends, IMaybe<string> title, IMaybe<string> xAxisLabel, IMaybe<string> yAxisLabel, ChartSize size);
}
