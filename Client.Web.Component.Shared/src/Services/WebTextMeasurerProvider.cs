/*
 * Loads the text-measuring JS module in Setup and hands it to each WebTextMeasurer it creates.
 * Each measurer captures the module state at creation, so measurers made before Setup finishes
 * stay without a module and report zero widths.
 */
using System.Threading.Tasks;
using Client.ViewModels.Misc;
using Client.Web.Component.Shared.Misc;
using Microsoft.JSInterop;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

public class WebTextMeasurerProvider : ITextMeasurerProvider
{
    private readonly IJSRuntime _jsRuntime;

    private IMaybe<IJSObjectReference> _measureTextModule = Actually.No<IJSObjectReference>();

    public WebTextMeasurerProvider(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public async Task Setup()
    {
        var module = await _jsRuntime.ImportModule("./_content/Client.Web.Component.Shared/MeasureText.js");
        _measureTextModule = module;
    }

    public ITextMeasurer GetTextMeasurer(TextMeasurerContext context, GridRowHeight rowHeightMode)
    {
        return new WebTextMeasurer(_measureTextModule, context, rowHeightMode);
    }
}
