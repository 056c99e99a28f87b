using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;

namespace Client.ViewModels.Misc;

public enum TextMeasurerContext
{
    GridHeader,
    GridBody
}

public interface ITextMeasurerProvider
{
    /// <summary>
    /// Grids are complex constructs. To more quickly instantiate one, a pre-instantiated TextMeasurer is offered.
    /// <br/><br/>
    /// Because of limitations, it cannot adjust mid-grid-calculation: So if a row is trying to adjust, it gets
    /// the default row height.
    /// </summary>
    ITextMeasurer GetTextMeasurer(TextMeasurerContext context, GridRowHeight rowHeightMode);

    /// <summary>
    /// This has to complete before measurers are requested.
    /// </summary>
    Task Setup();
}
