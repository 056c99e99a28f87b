/*
 * Holds the display settings and series of a column chart, which the presenter fills once through
 * Initialize after the constructor enrols the view and starts OnInitialize. No presenter reference
 * is kept, so apart from the base focus handling nothing flows back from this view model to the
 * presenter.
 */
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ColumnChart;

namespace Client.ViewModels.Controls
{
    public class ColumnChartViewModel : ControlViewModel, IColumnChartView
    {
        public ColumnChartViewModel(
            IColumnChartPresenter presenter,
            Action<IControlPresenter> presenterGotFocus)
            : base(presenter, presenterGotFocus)
        {
            presenter.Enrol(this);
            presenter.OnInitialize.Start();
        }

        /// <summary>
        /// The maybe-typed properties get defaults, so they hold a value before Initialize runs.
        /// </summary>
        public IMaybe<string> Prompt { get; private set; } = Actually.No<string>();

        public IMaybe<string>
            Title { get; private set; } = Actually.No<string>();

        public IMaybe<string> XAxisLabel { get; private set; } = Actually.No<string>();

        public IMaybe<string> YAxisLabel { get; private set; } = Actually.No<string>();

        /// <summary>
        /// The three flags stay false until Initialize assigns them.
        /// </summary>
        public bool ShowLegends { get; private set; }

        public bool ShowLabels { get; private set; }

        public bool ShowTooltip { get; private set; }

        public ChartSize Size { get; private set; }

        /// <summary>
        /// Starts as an empty list; Initialize replaces the reference rather than adding to it.
        /// </summary>
        public List<SerieDataCollection> Series { get; private set; } = new List<SerieDataCollection>();

        /// <summary>
        /// Picks the visitor's ColumnChartViewModel overload, because this is typed as the concrete
        /// class.
        /// </summary>
        public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);

        /// <summary>
        /// The series argument is stored as given. No change notifications are raised, so values
        /// are expected to be read after initialization.
        /// </summary>
        void IColumnChartView.Initialize(
            IMaybe<string> prompt,
            bool showLabels,
            bool showTooltip,
            List<SerieDataCollection> series,
            bool showLegends,
            IMaybe<string> title,
            IMaybe<string> xAxisLabel,
            IMaybe<string> yAxisLabel,
            ChartSize size)
        {
            Prompt = prompt;
            Title = title;
            XAxisLabel = xAxisLabel;
            YAxisLabel = yAxisLabel;
            ShowLabels = showLabels;
            ShowTooltip = showTooltip;
            ShowLegends = showLegends;
            Series = series;
            Size = size;
        }
    }
}
