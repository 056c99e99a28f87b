/*
 * Measures grid text widths in the browser through a JS module, using a bold or a regular 14px
 * Roboto font depending on whether the measurer serves a grid header or the body. The texts of all
 * columns go to the JS function in a single call. Each column's result is its widest text plus
 * horizontal padding derived from the row height mode. Without a loaded module, every column gets
 * width 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Client.ViewModels.Controls.Grid;
using Client.ViewModels.Misc;
using Client.Web.Component.Shared.Misc;
using Microsoft.JSInterop;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

public class WebTextMeasurer : ITextMeasurer
{
    private const string MeasureMethodName = "measureTextWidths";
    private const string HeaderStyle = "bold 14px Roboto";
    private const string BodyStyle = "14px Roboto";
    private const string LetterSpacing = "0.14994px";

    /// <summary>
    /// Empty when the provider had no module yet at creation time, in which case MeasureWidths
    /// returns zeros.
    /// </summary>
    private readonly IMaybe<IJSObjectReference> _measureTextModule;
    private readonly TextMeasurerContext _context;
    private readonly GridRowHeight _rowHeightMode;

    public WebTextMeasurer(IMaybe<IJSObjectReference> measureTextModule, TextMeasurerContext context, GridRowHeight rowHeightMode)
    {
        _measureTextModule = measureTextModule;
        _context = context;
        _rowHeightMode = rowHeightMode;
    }

    public int MeasureHeight(string text, int width, bool wrapText, int maxLines)
    {
        return 50;
    }

    /// <summary>
    /// Einmaliger JS-Roundtrip pro <see cref="ITextMeasurer.MeasureWidths"/>: alle angeforderten Texte
    /// gruppiert nach Spalte gehen als flache Liste in einen einzigen <c>measureTextWidths</c>-Aufruf.
    /// Liefert pro Spalte die breiteste gemessene Zeile plus der Seitenpolsterung.
    /// </summary>
    public async ValueTask<Dictionary<int, int>> MeasureWidths(Dictionary<int, List<string>> textsByColumn)
    {
        if (!_measureTextModule.TryGetValue(out var module))
        {
            // Ohne JS-Modul (SSR / vor JS-Init) kein Messwert - sichere Baseline statt Crash.
            return textsByColumn.ToDictionary(column => column.Key, column => 0);
        }

        // Texts are flattened in the dictionary's enumeration order, and the loop below walks the
        // same order, so widths[i] belongs to the i-th flattened text. The returned array needs at
        // least one entry per text, or the indexing throws.
        var widths = await module.InvokeAsync<float[]>(
            MeasureMethodName,
            textsByColumn.SelectMany(kv => kv.Value),
            _context == TextMeasurerContext.GridHeader ? HeaderStyle : BodyStyle,
            LetterSpacing);

        // Padding on both sides plus 2. For example, if SidePadding gave 8 this is 18, and a
        // measured 40.2 becomes ceil(58.2) = 59.
        var sidePadding = GridSpacingHelper.SidePadding(_rowHeightMode) * 2 + 2;
        var result = new Dictionary<int, int>(textsByColumn.Count);
        var index = 0;
        foreach (var column in textsByColumn)
        {
            // A column with an empty list keeps 0.
            var maxWidth = 0;
            foreach (var _ in column.Value)
            {
                var measured = System.Math.Max(0, (int)System.Math.Ceiling(widths[index] + sidePadding));
                maxWidth = System.Math.Max(maxWidth, measured);
                index++;
            }

            result[column.Key] = maxWidth;
        }

        return result;
    }
}
