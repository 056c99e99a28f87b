/*
 * Renders one collapsible section of a diagnostic panel as a searchable, sortable tree grid of
 * variables, using hand-written render-tree code. A parent pushes data in through UpdateVariables,
 * which stores the root variables. Each render flattens them through GetVariablesWithLevel into
 * DiagnosticRenderVariable rows, following only the paths held in _variablesToExpand. While search
 * text is present, the rows are further filtered to the paths in _variablesToShow. Row actions
 * (copy, pin, expand, select) are bound into each row record as delegates, so grid events and
 * context-menu items can act on a row without looking up component state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Rendering;
using Client.ViewModels;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Utilities;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

namespace Client.Web.Component.Shared.Pages.Execution.Diagnostics;

#nullable enable

/// <summary>
/// Builds its markup in BuildRenderTree rather than in Razor markup, so every element and component
/// carries an explicit sequence number. A new element needs its own constant sequence number that
/// no other source location in the component uses, because Blazor diffs renders by these numbers.
/// </summary>
public class DiagnosticVariableSection : ComponentBase
{
    
    /// <summary>
    /// Supplies the icon name drawn in front of each variable name for its DiagnosticVariableType;
    /// null variables get no icon.
    /// </summary>
    [Inject] private IDiagnosticIconHelper DiagnosticIconHelper { get; set; } = null!;

    /// <summary>
    /// When true, the name cell also shows the variable's path as grey text: for non-null variables
    /// only on root rows (Level 0), for null-typed variables on every row.
    /// </summary>
    [Parameter] public bool ShowVariablePath { get; set; }

    /// <summary>
    /// When true, simple Text values are drawn through EscapedTextLine instead of plain MudText;
    /// UpdateEscapedText can also change it from outside.
    /// </summary>
    [Parameter] public bool ShowEscapedText { get; set; }

    /// <summary>
    /// Heading text shown in the expansion panel title.
    /// </summary>
    [Parameter] public string SectionHeader { get; set; } = string.Empty;

    /// <summary>
    /// Message shown when there are no rows and no search text; a search with no hits uses
    /// DiagnosticPanelStrings.NoVariablesFoundSearchCriteria instead.
    /// </summary>
    [Parameter] public string NoVariableMessage { get; set; } = string.Empty;

    /// <summary>
    /// When false, the search field and the export and expand/collapse buttons are not rendered,
    /// and the search text therefore stays empty.
    /// </summary>
    [Parameter] public bool AllowControl { get; set; } = true;

    /// <summary>
    /// Source of the localized grid titles, search placeholder, type names and no-hit message; it
    /// is also handed to the type comparer in OnInitialized, so it must be set before the first
    /// render.
    /// </summary>
    [Parameter] public IDiagnosticPanelStrings DiagnosticPanelStrings { get; set; } = null!;

    /// <summary>
    /// Target of the copy actions in each row record (CopyName, CopyValue, CopyFlowScript).
    /// </summary>
    [Parameter] public DiagnosticPanelViewModel ViewModel { get; set; } = null!;

    [Parameter] public EventCallback OnExportAll { get; set; }

    [Parameter] public EventCallback<DiagnosticVariable> OnExportName { get; set; }

    [Parameter] public EventCallback<SimpleVariable> OnExportValue { get; set; }

    [Parameter] public EventCallback<DiagnosticVariable> OnExportScript { get; set; }
    
    /// <summary>
    /// Raised by a row's Pin or Unpin with the variable and a flag that is true for unpin and false
    /// for pin; the component leaves PinnedVariables to the parent.
    /// </summary>
    [Parameter] public EventCallback<(DiagnosticVariable variable, bool unpin)> OnPinned { get; set; }

    /// <summary>
    /// Paths shown as pinned; it is only read here, for the pin cell icon and for the pin/unpin
    /// context-menu entry.
    /// </summary>
    [Parameter] public HashSet<VariablePath> PinnedVariables { get; set; } = new();

    /// <summary>
    /// Builds a new list on every read, and it is read twice per render (in RenderSectionContent
    /// and RenderGrid), so the flattening runs each time the section renders.
    /// </summary>
    private ICollection<DiagnosticRenderVariable> RootVariables
    {
        get
        {
            // With search text, the expanded flattening is narrowed to matched paths; a match
            // under a collapsed parent is therefore absent unless the search also expanded that
            // parent.
            if (!string.IsNullOrEmpty(_search))
            {
                // A null _variables (before the first UpdateVariables) is treated as an empty
                // sequence, which leads to the no-variables message.
                return GetFilteredExpandedValues(GetVariablesWithLevel(_variables ?? Enumerable.Empty<DiagnosticVariable>(), _variablesToExpand, ViewModel, OnPinned,
                    ExpandToggle, SetSelected)).ToList();
            }
            return GetVariablesWithLevel(_variables ?? Enumerable.Empty<DiagnosticVariable>(), _variablesToExpand, ViewModel, OnPinned,
                ExpandToggle, SetSelected).ToList();
        }
    }

    /// <summary>
    /// Gives each grid row the variableRow class plus isSelected for the row whose path equals
    /// _selectedRow; the row index argument is ignored.
    /// </summary>
    private Func<DiagnosticRenderVariable, int, string> RowClassFunc =>
        (x, i) => GetRowClass(x.Variable.VariablePath);
    
    /// <summary>
    /// Indents by nesting depth through the padding of an empty spacer div placed before the expand
    /// button; for example, Level 2 gives 64 px and a root row gives 0 px.
    /// </summary>
    private string GetRowStyling(DiagnosticRenderVariable data)
    {
        return $"padding-right: {data.Level * 32}px";
    }

    /// <summary>
    /// Selects which shared comparer UpdateComparer hands to a sortable column.
    /// </summary>
    private enum ColumnType
    {
        Name,
        Value,
        Type
    }
    
    /// <summary>
    /// Comparers are created once and reused across renders, because UpdateComparer only updates
    /// their descending flag.
    /// </summary>
    protected override void OnInitialized()
    {
        _nameComparer = new DiagnosticVariableNameComparer();
        _valueComparer = new DiagnosticVariableValueComparer();
        _typeComparer = new DiagnosticVariableTypeComparer(DiagnosticPanelStrings);
        base.OnInitialized();
    }

    /// <summary>
    /// Wraps the section in a single expansion panel that starts expanded, with SectionHeader as
    /// its title and RenderSectionContent as its body.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudExpansionPanels>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Outlined", false);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(panels =>
        {
            panels.OpenComponent<MudExpansionPanel>(4);
            panels.AddComponentParameter(5, "Expanded", true);
            panels.AddComponentParameter(6, "Class", "diagnosticPanelSection");
            panels.AddAttribute(7, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudText>(8);
                title.AddComponentParameter(9, "Class", "textOverflowStyling");
                title.AddComponentParameter(10, "Typo", Typo.h6);
                title.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, SectionHeader)));
                title.CloseComponent();
            }));
            panels.AddAttribute(13, "ChildContent", (RenderFragment)RenderSectionContent);
            panels.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Controls come first when allowed, then a nested container holding either the grid with its
    /// context menu or a message. The message depends on whether search text is present.
    /// </summary>
    private void RenderSectionContent(RenderTreeBuilder builder)
    {
        if (AllowControl)
        {
            RenderControls(builder);
        }

        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "benchContainer");
        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "diagnostic");
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "diagnosticGridContainer");
        // Any() enumerates the freshly built row list; an empty result with search text means the
        // search found nothing, not that no data exists.
        if (RootVariables.Any())
        {
            RenderGrid(builder);
            RenderContextMenu(builder);
        }
        else if (string.IsNullOrEmpty(_search))
        {
            RenderNoVariablesMessage(builder, NoVariableMessage);
        }
        else
        {
            RenderNoVariablesMessage(builder, DiagnosticPanelStrings.NoVariablesFoundSearchCriteria);
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Draws the search row: a text field, a clear button while text is present, then the
    /// export-all button and an expand-all or collapse-all toggle.
    /// </summary>
    private void RenderControls(RenderTreeBuilder builder)
    {
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "diagnosticPanelVariableSearchPanel");

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "style", "display: flex; width: 100%; position:relative");
        builder.OpenComponent<MudTextField<string>>(18);
        // The field is bound one way to _search, and changes come back through OnSearchChanged;
        // with Immediate and a 200 ms debounce, the search runs after typing pauses rather than on
        // blur.
        builder.AddComponentParameter(19, "Value", _search);
        builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSearchChanged));
        builder.AddComponentParameter(21, "Immediate", true);
        builder.AddComponentParameter(22, "Placeholder", DiagnosticPanelStrings.Search);
        builder.AddComponentParameter(23, "Variant", Variant.Outlined);
        builder.AddComponentParameter(24, "Lines", 1);
        builder.AddComponentParameter(25, "Underline", false);
        builder.AddComponentParameter(26, "InputType", InputType.Text);
        builder.AddComponentParameter(27, "Margin", Margin.Dense);
        builder.AddComponentParameter(28, "Class", "diagnosticSearchField");
        builder.AddComponentParameter(29, "DebounceInterval", 200d);
        builder.AddComponentParameter(30, "Adornment", Adornment.Start);
        builder.AddComponentParameter(31, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
        builder.AddComponentParameter(32, "AdornmentColor", Color.Inherit);
        // The captured reference lets ClearSearchText empty the field itself, since setting
        // _search alone does not change what the field shows.
        builder.AddComponentReferenceCapture(33, field => _diagnosticVariableSearchField = (MudTextField<string>)field);
        builder.CloseComponent();
        // The clear button exists only while _search holds text; it is positioned absolutely over
        // the right end of the field.
        if (!string.IsNullOrEmpty(_search))
        {
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "style", "position: absolute; right: 8px;");
            builder.OpenComponent<MudIconButton>(36);
            builder.AddComponentParameter(37, "Size", Size.Medium);
            builder.AddComponentParameter(38, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18.3 5.71c-.39-.39-1.02-.39-1.41 0L12 10.59 7.11 5.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41L10.59 12 5.7 16.89c-.39.39-.39 1.02 0 1.41.39.39 1.02.39 1.41 0L12 13.41l4.89 4.89c.39.39 1.02.39 1.41 0 .39-.39.39-1.02 0-1.41L13.41 12l4.89-4.89c.38-.38.38-1.02 0-1.4z\"/>");
            builder.AddComponentParameter(39, "Edge", Edge.Start);
            builder.AddComponentParameter(40, "Style", "top: 0; right: 0; position: relative");
            builder.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearSearchText));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "style", "margin-left: 4px; display: flex; align-items: center");
        builder.OpenComponent<MudButton>(45);
        builder.AddComponentParameter(46, "Class", "diagnosticIconButton");
        builder.AddComponentParameter(47, "title", "Export all");
        // Raises the parent's OnExportAll; the component does not build any export itself.
        builder.AddComponentParameter(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnExportAll));
        builder.AddAttribute(49, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudIcon>(50);
            content.AddComponentParameter(51, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm3 4H8c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h11c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2zm0 16H8V7h11v14z\"/>");
            content.AddComponentParameter(52, "Size", Size.Small);
            content.CloseComponent();
        }));
        builder.CloseComponent();
        // The button offers Expand all only while nothing is expanded, so a single manually
        // expanded row already switches it to Collapse all.
        if (_variablesToExpand.Count == 0)
        {
            builder.OpenComponent<MudButton>(53);
            builder.AddComponentParameter(54, "Class", "diagnosticIconButton");
            builder.AddComponentParameter(55, "title", "Expand all");
            builder.AddComponentParameter(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleShowHideAllNodes));
            builder.AddAttribute(57, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<IconComponent>(58);
                content.AddComponentParameter(59, "Icon", "arrows_vertical");
                content.AddComponentParameter(60, "Size", 18);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudButton>(61);
            builder.AddComponentParameter(62, "Class", "diagnosticIconButton");
            builder.AddComponentParameter(63, "title", "Collapse all");
            builder.AddComponentParameter(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleShowHideAllNodes));
            builder.AddAttribute(65, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<IconComponent>(66);
                content.AddComponentParameter(67, "Icon", "arrows_in_simple");
                content.AddComponentParameter(68, "Size", 18);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Grid rows are the flattened tree, so sorting reorders the flat list of visible rows rather
    /// than sorting siblings within each parent. Virtualization with an overscan of 10 keeps only
    /// the rows near the viewport in the DOM.
    /// </summary>
    private void RenderGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDataGrid<DiagnosticRenderVariable>>(75);
        builder.AddComponentParameter(76, "Items", RootVariables);
        builder.AddComponentParameter(77, "Hover", true);
        // Right-click opens the custom row menu through OnDiagnosticRowContextMenu, and left-click
        // selects or double-click toggles through OnDiagnosticRowLeftClick.
        builder.AddComponentParameter(78, "RowContextMenuClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<DiagnosticRenderVariable>>(this, OnDiagnosticRowContextMenu));
        builder.AddComponentParameter(79, "ColumnResizeMode", ResizeMode.Column);
        builder.AddComponentParameter(80, "Virtualize", true);
        builder.AddComponentParameter(81, "Striped", true);
        builder.AddComponentParameter(82, "SortMode", SortMode.Single);
        builder.AddComponentParameter(83, "FixedHeader", true);
        builder.AddComponentParameter(84, "Height", "100%");
        builder.AddComponentParameter(85, "OverscanCount", 10);
        builder.AddComponentParameter(86, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<DiagnosticRenderVariable>>(this, OnDiagnosticRowLeftClick));
        builder.AddComponentParameter(87, "RowClassFunc", RowClassFunc);
        builder.AddComponentParameter(88, "Class", "diagnosticVariableGrid");
        builder.AddAttribute(89, "ColGroup", (RenderFragment)(colGroup =>
            colGroup.AddMarkupContent(90, "<col style=\"width: 32px;\"><col><col><col>")));
        builder.AddAttribute(91, "Columns", (RenderFragment)RenderColumns);
        // The grid reference is read by UpdateComparer to learn the current sort direction; it
        // stays null until the grid has rendered once.
        builder.AddComponentReferenceCapture(197, grid => _dataGrid = (MudDataGrid<DiagnosticRenderVariable>)grid);
        builder.CloseComponent();
    }

    /// <summary>
    /// The pin column is neither sortable nor resizable. The three data columns share MapToVariable
    /// as their sort key, so each comparer receives DiagnosticVariable objects, and each gets its
    /// comparer from UpdateComparer at render time.
    /// </summary>
    private void RenderColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<DiagnosticRenderVariable>>(92);
        builder.AddComponentParameter(93, "Title", "");
        builder.AddComponentParameter(94, "Resizable", (bool?)false);
        builder.AddComponentParameter(95, "Sortable", (bool?)false);
        builder.AddComponentParameter(96, "HeaderClass", "diagnosticVariablePinned");
        builder.AddComponentParameter(97, "CellClass", "diagnosticVariablePinned");
        builder.AddAttribute(98, "CellTemplate", (RenderFragment<CellContext<DiagnosticRenderVariable>>)(rowItem => cell => RenderPinCell(cell, rowItem.Item)));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<DiagnosticRenderVariable>>(114);
        builder.AddComponentParameter(115, "Title", DiagnosticPanelStrings.Name);
        builder.AddComponentParameter(116, "Resizable", (bool?)true);
        builder.AddComponentParameter(117, "Sortable", (bool?)true);
        builder.AddComponentParameter(118, "HeaderClass", "diagnosticVariableHeader");
        // UpdateComparer runs on every render and writes the grid's current descending flag into
        // the shared comparer before handing it over.
        builder.AddComponentParameter(119, "Comparer", UpdateComparer(ColumnType.Name));
        builder.AddComponentParameter(120, "SortBy", (Func<DiagnosticRenderVariable, object>)MapToVariable);
        builder.AddAttribute(121, "CellTemplate", (RenderFragment<CellContext<DiagnosticRenderVariable>>)(rowItem => cell => RenderNameCell(cell, rowItem.Item)));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<DiagnosticRenderVariable>>(168);
        builder.AddComponentParameter(169, "Title", DiagnosticPanelStrings.Value);
        builder.AddComponentParameter(170, "Resizable", (bool?)true);
        builder.AddComponentParameter(171, "Sortable", (bool?)true);
        builder.AddComponentParameter(172, "Comparer", UpdateComparer(ColumnType.Value));
        builder.AddComponentParameter(173, "SortBy", (Func<DiagnosticRenderVariable, object>)MapToVariable);
        builder.AddAttribute(174, "CellTemplate", (RenderFragment<CellContext<DiagnosticRenderVariable>>)(rowItem => cell => RenderValueCell(cell, rowItem.Item)));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<DiagnosticRenderVariable>>(185);
        builder.AddComponentParameter(186, "Title", DiagnosticPanelStrings.Type);
        builder.AddComponentParameter(187, "Resizable", (bool?)true);
        builder.AddComponentParameter(188, "Sortable", (bool?)true);
        builder.AddComponentParameter(189, "Comparer", UpdateComparer(ColumnType.Type));
        builder.AddComponentParameter(190, "SortBy", (Func<DiagnosticRenderVariable, object>)MapToVariable);
        builder.AddAttribute(191, "CellTemplate", (RenderFragment<CellContext<DiagnosticRenderVariable>>)(rowItem => cell =>
        {
            cell.OpenComponent<MudText>(192);
            cell.AddComponentParameter(193, "Typo", Typo.body2);
            cell.AddComponentParameter(194, "Class", "textOverflowStyleOneRow");
            // Type cells show the localized type name, or "-" for a type GetTextForType does not
            // list.
            cell.AddAttribute(195, "ChildContent", (RenderFragment)(text => text.AddContent(196, GetTextForType(rowItem.Item.Variable.Type))));
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws a filled pin for pinned paths and an outline pin otherwise. The button raises Unpin or
    /// Pin on the row record, which forwards to OnPinned; the icon only changes once the parent
    /// updates PinnedVariables.
    /// </summary>
    private void RenderPinCell(RenderTreeBuilder builder, DiagnosticRenderVariable item)
    {
        if (PinnedVariables.Contains(item.Variable.VariablePath))
        {
            builder.OpenComponent<MudButton>(99);
            builder.AddComponentParameter(100, "Class", "pinCell isPinned");
            // The handler is wrapped by BlazorEventUtil.AsNonRenderingEventHandler before being
            // turned into an EventCallback.
            builder.AddComponentParameter(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BlazorEventUtil.AsNonRenderingEventHandler(item.Unpin)));
            builder.AddAttribute(102, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<IconComponent>(103);
                content.AddComponentParameter(104, "Icon", "diagnostic_pin_fill");
                content.AddComponentParameter(105, "Size", 12);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudButton>(106);
        builder.AddComponentParameter(107, "Class", "pinCell");
        builder.AddComponentParameter(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BlazorEventUtil.AsNonRenderingEventHandler(item.Pin)));
        builder.AddAttribute(109, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<IconComponent>(110);
            content.AddComponentParameter(111, "Icon", "diagnostic_pin");
            content.AddComponentParameter(112, "Size", 12);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The name cell is laid out as an indent spacer, an expand slot, then either the icon,
    /// optional path and name of a typed variable, or the greyed path and name of a null-typed
    /// variable.
    /// </summary>
    private void RenderNameCell(RenderTreeBuilder builder, DiagnosticRenderVariable item)
    {
        builder.OpenElement(122, "div");
        builder.AddAttribute(123, "class", "variableRowNameCell");

        builder.OpenElement(124, "div");
        builder.AddAttribute(125, "style", GetRowStyling(item));
        builder.CloseElement();

        // The expand slot is always emitted, even for rows without children, so names in the same
        // column line up whatever the row's depth.
        builder.OpenElement(127, "div");
        builder.AddAttribute(128, "class", "expandContainer");
        if (item.Variable.HasChildren)
        {
            builder.OpenElement(129, "div");
            builder.AddAttribute(130, "class", "expandContainer");
            builder.OpenComponent<MudToggleIconButton>(131);
            // The toggle state mirrors membership in _variablesToExpand, and a click flips that
            // membership through the row's ExpandToggle; because the callback targets this
            // component, it renders again afterwards and the row's children appear or disappear.
            builder.AddComponentParameter(132, "Toggled", _variablesToExpand.Contains(item.Variable.VariablePath));
            builder.AddComponentParameter(133, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, item.ExpandToggle));
            builder.AddComponentParameter(134, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16.59 8.59L12 13.17 7.41 8.59 6 10l6 6 6-6z\"/>");
            builder.AddComponentParameter(135, "ToggledIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 8l-6 6 1.41 1.41L12 10.83l4.59 4.58L18 14z\"/>");
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();

        // Null-typed variables take the else branch: no type icon and grey text.
        if (item.Variable.Type != DiagnosticVariableType.Null)
        {
            builder.OpenComponent<IconComponent>(136);
            builder.AddComponentParameter(137, "Icon", DiagnosticIconHelper.GenerateDiagnosticIcon(item.Variable.Type));
            builder.AddComponentParameter(138, "Size", 16);
            builder.AddComponentParameter(139, "Class", "diagnosticIcon");
            builder.CloseComponent();
            // Only root rows show the path here, so child rows are not cluttered with their full
            // path.
            if (ShowVariablePath && item.Level == 0)
            {
                builder.OpenElement(140, "span");
                builder.AddAttribute(141, "style", "color: grey");
                builder.AddAttribute(142, "class", "textOverflowStyleOneRow");
                builder.AddContent(143, item.Variable.VariablePath.GetPathAsString());
                builder.CloseElement();
            }

            // Collections show their child count after the name; for example, a collection named
            // items with 3 children reads items (3).
            if (item.Variable is CollectionComplexVariable col)
            {
                builder.OpenComponent<MudText>(144);
                builder.AddComponentParameter(145, "Typo", Typo.body2);
                // With paths shown, the name uses a different class from the single-row overflow
                // style used otherwise.
                builder.AddComponentParameter(146, "Class", GetVariableClass(ShowVariablePath));
                builder.AddAttribute(147, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(148, item.Variable.Name);
                    text.AddContent(149, " (");
                    text.AddContent(150, col.NbrOfChildren);
                    text.AddContent(151, ")");
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudText>(152);
                builder.AddComponentParameter(153, "Typo", Typo.body2);
                builder.AddComponentParameter(154, "Class", GetVariableClass(ShowVariablePath));
                builder.AddAttribute(155, "ChildContent", (RenderFragment)(text => text.AddContent(156, item.Variable.Name)));
                builder.CloseComponent();
            }
        }
        else
        {
            if (ShowVariablePath)
            {
                builder.OpenElement(157, "span");
                builder.AddAttribute(158, "style", "color: gray");
                builder.AddAttribute(159, "class", "textOverflowStyleOneRow");
                builder.AddContent(160, item.Variable.VariablePath.GetPathAsString());
                builder.CloseElement();
            }
            builder.OpenComponent<MudText>(161);
            builder.AddComponentParameter(162, "Typo", Typo.body2);
            builder.AddComponentParameter(163, "Class", GetVariableClass(ShowVariablePath));
            builder.AddComponentParameter(164, "Style", "color: grey");
            builder.AddAttribute(165, "ChildContent", (RenderFragment)(text => text.AddContent(166, item.Variable.Name)));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Only simple variables get a value; complex variables leave the cell as an empty div.
    /// </summary>
    private void RenderValueCell(RenderTreeBuilder builder, DiagnosticRenderVariable item)
    {
        builder.OpenElement(175, "div");
        builder.AddAttribute(176, "class", "variableRowValueCell textOverflowStyleOneRow");
        if (item.Variable is SimpleVariable simple)
        {
            // Escaped rendering applies only to Text values; other simple types always use plain
            // MudText even when ShowEscapedText is true.
            if (ShowEscapedText && simple.Type == DiagnosticVariableType.Text)
            {
                builder.OpenComponent<EscapedTextLine>(177);
                builder.AddComponentParameter(178, "Text", simple.Value);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudText>(179);
                builder.AddComponentParameter(180, "Typo", Typo.body2);
                // The title attribute gives the full value as a browser tooltip.
                builder.AddComponentParameter(181, "title", simple.Value);
                builder.AddAttribute(182, "ChildContent", (RenderFragment)(text => text.AddContent(183, simple.Value)));
                builder.CloseComponent();
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// The menu is set to activate on right-click but has no visible activator here;
    /// OnDiagnosticRowContextMenu opens it at the cursor through the captured reference after
    /// storing the clicked row.
    /// </summary>
    private void RenderContextMenu(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudMenu>(199);
        builder.AddComponentParameter(200, "PositionAtCursor", true);
        builder.AddComponentParameter(201, "ActivationEvent", MouseEvent.RightClick);
        builder.AddAttribute(202, "ChildContent", (RenderFragment)RenderContextMenuItems);
        builder.AddComponentReferenceCapture(223, menu => _rowContextMenu = (MudMenu)menu);
        builder.CloseComponent();
    }

    /// <summary>
    /// Items are built for _contextRow, which is set just before the menu opens; with no row
    /// stored, the menu renders empty.
    /// </summary>
    private void RenderContextMenuItems(RenderTreeBuilder builder)
    {
        if (_contextRow == null)
        {
            return;
        }

        // Copy name is offered for every row.
        builder.OpenComponent<MudMenuItem>(203);
        builder.AddComponentParameter(204, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BlazorEventUtil.AsNonRenderingEventHandler(_contextRow.CopyName)));
        builder.AddAttribute(205, "ChildContent", (RenderFragment)(text => text.AddContent(206, "Copy name")));
        builder.CloseComponent();

        // Copy value is offered only for simple variables, since complex variables have no single
        // value.
        if (_contextRow.Variable is SimpleVariable)
        {
            builder.OpenComponent<MudMenuItem>(207);
            builder.AddComponentParameter(208, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BlazorEventUtil.AsNonRenderingEventHandler(_contextRow.CopyValue)));
            builder.AddAttribute(209, "ChildContent", (RenderFragment)(text => text.AddContent(210, "Copy value")));
            builder.CloseComponent();
        }

        // Copy as FlowScript is offered for every row except simple Binary variables.
        if (_contextRow.Variable is not SimpleVariable simple || simple.Type != DiagnosticVariableType.Binary)
        {
            builder.OpenComponent<MudMenuItem>(211);
            builder.AddComponentParameter(212, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BlazorEventUtil.AsNonRenderingEventHandler(_contextRow.CopyScript)));
            builder.AddAttribute(213, "ChildContent", (RenderFragment)(text => text.AddContent(214, "Copy as FlowScript")));
            builder.CloseComponent();
        }

        // Exactly one of Unpin or Pin is offered, chosen by whether the parent lists the row's
        // path as pinned.
        if (PinnedVariables.Contains(_contextRow.Variable.VariablePath))
        {
            builder.OpenComponent<MudMenuItem>(215);
            builder.AddComponentParameter(216, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BlazorEventUtil.AsNonRenderingEventHandler(_contextRow.Unpin)));
            builder.AddAttribute(217, "ChildContent", (RenderFragment)(text => text.AddContent(218, "Unpin variable")));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudMenuItem>(219);
        builder.AddComponentParameter(220, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BlazorEventUtil.AsNonRenderingEventHandler(_contextRow.Pin)));
        builder.AddAttribute(221, "ChildContent", (RenderFragment)(text => text.AddContent(222, "Pin variable")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shared by the empty-data and no-search-hit cases; only the message text differs.
    /// </summary>
    private static void RenderNoVariablesMessage(RenderTreeBuilder builder, string message)
    {
        builder.OpenElement(224, "div");
        builder.AddAttribute(225, "class", "diagnosticNoVariables");
        builder.OpenComponent<MudText>(226);
        builder.AddComponentParameter(227, "Typo", Typo.body1);
        builder.AddAttribute(228, "ChildContent", (RenderFragment)(text => text.AddContent(229, message)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Update the section if the showEscapedText value is changed.
    /// </summary>
    /// <param name="showHidden"></param>
    public void UpdateEscapedText(bool showHidden)
    {
        // Writes the parameter property directly, and the value stands until the parent next
        // supplies ShowEscapedText.
        ShowEscapedText = showHidden;
        // Called by the parent and queued through InvokeAsync so the render runs on the
        // component's dispatcher whichever thread calls it.
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Update the section with the given root variables.
    /// </summary>
    /// <param name="rootVariables"></param>
    public void UpdateVariables(IEnumerable<DiagnosticVariable> rootVariables)
    {
        // The input is copied to a list so later renders and searches enumerate a stable snapshot.
        _variables = rootVariables.ToList();
        // An active search is rerun on the new data, so the filter and the expansions it added
        // follow the new variables instead of the old ones.
        if (!string.IsNullOrEmpty(_search))
        {
            var allVariablesToShow = DiagnosticVariableHelper.SearchForVariables(_variables, _search);
            _variablesToShow = allVariablesToShow.Select(x => x.VariablePath).ToHashSet();
            UpdateVariablesToExpand(allVariablesToShow);
        }

        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Keeps only rows whose path was matched by the last search, preserving the flattened order
    /// and levels.
    /// </summary>
    public IEnumerable<DiagnosticRenderVariable> GetFilteredExpandedValues(
        IEnumerable<DiagnosticRenderVariable> rows
    )
    {
        return rows.Where(x => _variablesToShow.Contains(x.Variable.VariablePath));
    }

    private void OnSearchChanged(string newString)
    {
        // Unchanged text is ignored, and so is any text typed before UpdateVariables has supplied
        // data; in that case _search is not updated either.
        if (newString == _search || _variables == null)
        {
            return;
        }
        _search = newString;
        // Clearing the text yields an empty match set, but RootVariables skips filtering when
        // _search is empty, so all rows return.
        var allVariablesToShow = string.IsNullOrEmpty(newString)
            ? new HashSet<DiagnosticVariable>()
            : DiagnosticVariableHelper.SearchForVariables(_variables, _search);
        _variablesToShow = allVariablesToShow.Select(x => x.VariablePath).ToHashSet();
        // Search only adds expansions; rows expanded by an earlier search stay expanded after the
        // text is changed or cleared.
        UpdateVariablesToExpand(allVariablesToShow);
    }

    private async Task OnDiagnosticRowContextMenu(DataGridRowClickEventArgs<DiagnosticRenderVariable> args)
    {
        // The row must be stored before the menu opens, because RenderContextMenuItems builds its
        // entries from _contextRow.
        _contextRow = args.Item;
        await _rowContextMenu.OpenMenuAsync(args.MouseEventArgs);
    }

    /// <summary>
    /// Static because all work goes through the row record's delegates, which reach back into this
    /// component.
    /// </summary>
    private static void OnDiagnosticRowLeftClick(DataGridRowClickEventArgs<DiagnosticRenderVariable> args)
    {
        // Check for double click
        if (args.MouseEventArgs.Detail == 2 && args.Item.Variable.HasChildren)
        {
            args.Item.ExpandToggle();
        }
        // Selection runs on every click, including both clicks of a double click, and it only sets
        // _selectedRow.
        args.Item.Select();
    }

    private void ClearSearchText()
    {
        // Null-conditional because the field exists only when AllowControl rendered the controls.
        _diagnosticVariableSearchField?.Clear();
        _search = string.Empty;
    }
    
    /// <summary>
    /// Expands each matched complex variable for which ContainsChildWithName or ContainsValue
    /// returns true for the search text, so that the matching descendants become part of the
    /// flattened rows and can pass the filter.
    /// </summary>
    private void UpdateVariablesToExpand(HashSet<DiagnosticVariable> variablesToShow)
    {
        foreach (var variablesToShow1 in variablesToShow.Where(x => x is ComplexVariable e && (e.ContainsChildWithName(_search) || e.ContainsValue(_search))))
        {
            _variablesToExpand.Add(variablesToShow1.VariablePath);
        }
    }

    /// <summary>
    /// Add or remove a variable from being expanded. 
    /// </summary>
    /// <param name="variable">The variable to add or remove.</param>
    public void ExpandToggle(DiagnosticVariable variable)
    {
        // Membership in the set is the whole expansion state, keyed by path, so it survives
        // UpdateVariables as long as paths stay the same.
        if (_variablesToExpand.Contains(variable.VariablePath))
        {
            _variablesToExpand.Remove(variable.VariablePath);
        }
        else
        {
            _variablesToExpand.Add(variable.VariablePath);
        }
    }

    /// <summary>
    /// Expand or collapse all variables.
    /// </summary>
    private void ToggleShowHideAllNodes()
    {
        // When nothing is expanded and data is present, every complex variable returned by
        // DiagnosticVariableHelper.GetBenchVariables is expanded. Otherwise, including when any
        // row at all is expanded, everything collapses to an empty set.
        if (_variablesToExpand.Count == 0 && _variables != null)
        {
            _variablesToExpand = DiagnosticVariableHelper.GetBenchVariables(_variables).OfType<ComplexVariable>()
                .Select(x => x.VariablePath).ToHashSet();
        }
        else
        {
            _variablesToExpand = new();
        }
    }

    /// <summary>
    /// Set a variable as selected.
    /// </summary>
    /// <param name="path">Path to the variable.</param>
    private void SetSelected(VariablePath path)
    {
        // Only stores the path; the highlight appears on the next render through RowClassFunc.
        _selectedRow = path;
    }

    /// <summary>
    /// Gets the class for a variable.
    /// </summary>
    /// <param name="path">Path to the variable.</param>
    private string GetRowClass(VariablePath path)
    {
        // For example, the row whose path equals the stored path gets "variableRow isSelected",
        // and every other row gets just "variableRow".
        return "variableRow" + (_selectedRow != null && _selectedRow.Equals(path) ? " isSelected" : string.Empty);
    }

    /// <summary>
    /// Gets the class for a variable.
    /// </summary>
    /// <param name="isVariablePath">Whether variablePath is used.</param>
    private static string GetVariableClass(bool isVariablePath)
    {
        // Decides the text class for the name; with paths shown the name uses the
        // diagnosticVariableOneRow class instead of the single-row overflow class.
        return isVariablePath ? "diagnosticVariableOneRow" : "textOverflowStyleOneRow";
    }

    /// <summary>
    /// Get the string representation of a variable type.
    /// </summary>
    /// <param name="type">The variable type.</param>
    public string GetTextForType(DiagnosticVariableType type)
    {
        // Null and any type not listed fall through to "-".
        return type switch
        {
            DiagnosticVariableType.Text => DiagnosticPanelStrings.Text,
            DiagnosticVariableType.Binary => DiagnosticPanelStrings.Binary,
            DiagnosticVariableType.Boolean => DiagnosticPanelStrings.Boolean,
            DiagnosticVariableType.Sequence => DiagnosticPanelStrings.Sequence,
            DiagnosticVariableType.Date => DiagnosticPanelStrings.Date,
            DiagnosticVariableType.Record => DiagnosticPanelStrings.Record,
            DiagnosticVariableType.Number => DiagnosticPanelStrings.Number,
            _ => "-"
        };
    }
    
    /// <summary>
    /// Gets all variables with their level. Recursively goes thought all children.
    /// </summary>
    /// <param name="rootVariables">Variable to start from.</param>
    /// <param name="expanded">The variables that are expanded.</param>
    /// <param name="viewModel">The current view model.</param>
    /// <param name="onPinned">Callback for when a variable is pinned or unpinned.</param>
    /// <param name="toggleExpand">Callback for when a variable is should be expanded or collapsed.</param>
    /// <param name="selectRow">Callback for when a variable is selected.</param>
    /// <param name="level">Stating level, default is 0.</param>
    /// <returns>A list of all variables with their level.</returns>
    public IEnumerable<DiagnosticRenderVariable> GetVariablesWithLevel(
        IEnumerable<DiagnosticVariable> rootVariables,
        HashSet<VariablePath> expanded,
        DiagnosticPanelViewModel viewModel,
        EventCallback<(DiagnosticVariable key, bool unpin)> onPinned,
        Action<DiagnosticVariable> toggleExpand,
        Action<VariablePath> selectRow,
        int level = 0
    )
    {
        // Produces rows lazily in depth-first pre-order. For example, root A (complex, expanded)
        // with children B and C, followed by root D, gives A at level 0, B and C at level 1, then
        // D at level 0. Children of a collapsed variable are skipped with their whole subtree,
        // even when deeper paths are in the expanded set.
        foreach (var variable in rootVariables)
        {
            // Every variable gets a new record bound to the same callbacks, so records from one
            // render are not reused by the next.
            yield return new DiagnosticRenderVariable(variable, level, viewModel, onPinned, toggleExpand, selectRow);
            if (variable is ComplexVariable complexVariable && expanded.Contains(complexVariable.VariablePath))
            {
                foreach (var c in GetVariablesWithLevel(complexVariable.Children, expanded, viewModel, onPinned,
                             toggleExpand, selectRow, level + 1))
                {
                    yield return c;
                }
            }
        }
    }

    /// <summary>
    /// Get the comparer for the given column, and updates it to the correct value.
    /// </summary>
    /// <param name="columnType">Type of column.</param>
    private IComparer<object?> UpdateComparer(ColumnType columnType)
    {
        // Reads the direction from the grid's first sort definition. It is false before the grid
        // exists or when no column is sorted.
        bool isSortingDescending = _dataGrid?.SortDefinitions.Values.FirstOrDefault()?.Descending ?? false;

        DiagnosticVariableComparer? comparer = columnType switch 
        {
            ColumnType.Name => _nameComparer,
            ColumnType.Value => _valueComparer,
            ColumnType.Type => _typeComparer,
            _ => _nameComparer
        };
        // A comparer is missing only if OnInitialized has not run; then a NaturalComparer is
        // returned without the descending flag.
        if (comparer != null)
        {
            comparer.IsSortingDescending = isSortingDescending;
            return comparer;
        }
        return new NaturalComparer();
    }

    /// <summary>
    /// Used as SortBy for every data column, so each column's comparer alone decides which field is
    /// compared.
    /// </summary>
    private static DiagnosticVariable MapToVariable(DiagnosticRenderVariable renderVariable)
    {
        return renderVariable.Variable;
    }
    
    /// <summary>
    /// Represents a variable with its level in the tree.
    /// </summary>
    /// <param name="Variable">The variable.</param>
    /// <param name="Level">The level of the variable in the tree.</param>
    /// <param name="ViewModel">The view model.</param>
    /// <param name="OnPinned">Callback for when the variable is pinned or unpinned.</param>
    /// <param name="ToggleExpand">Callback for when the variable should be expanded or collapsed.</param>
    /// <param name="SelectRow">Callback for when the variable is selected.</param>
    public record DiagnosticRenderVariable(
        DiagnosticVariable Variable,
        int Level,
        DiagnosticPanelViewModel ViewModel,
        EventCallback<(DiagnosticVariable key, bool unpin)> OnPinned,
        Action<DiagnosticVariable> ToggleExpand,
        Action<VariablePath> SelectRow)
    {
        // Callback functions for the context menu.
        public void CopyName() => ViewModel.CopyName(Variable);
        /// <summary>
        /// Copy actions delegate to the view model with the underlying variable.
        /// </summary>
        public void CopyValue() => ViewModel.CopyValue(Variable);
        public void CopyScript() => ViewModel.CopyFlowScript(Variable);
        /// <summary>
        /// Pin and Unpin differ only in the flag passed to OnPinned; the returned task is not
        /// awaited.
        /// </summary>
        public void Pin() => OnPinned.InvokeAsync((Variable, false));
        public void Unpin() => OnPinned.InvokeAsync((Variable, true));
        
        // Callback functions for the grid.
        public void ExpandToggle() => ToggleExpand(Variable);
        /// <summary>
        /// Selection is keyed by path, matching how GetRowClass compares rows.
        /// </summary>
        public void Select() => SelectRow(Variable.VariablePath);
    }

    /// <summary>
    /// Created in OnInitialized and shared by every render; UpdateComparer only changes their
    /// descending flag.
    /// </summary>
    private DiagnosticVariableNameComparer? _nameComparer;
    private DiagnosticVariableValueComparer? _valueComparer;
    private DiagnosticVariableTypeComparer? _typeComparer;

    /// <summary>
    /// Null until the first UpdateVariables; after that it holds the list snapshot taken there.
    /// </summary>
    private IEnumerable<DiagnosticVariable>? _variables;
    /// <summary>
    /// Path of the last clicked row, compared with Equals in GetRowClass; null means no row is
    /// highlighted.
    /// </summary>
    private VariablePath? _selectedRow;

    /// <summary>
    /// Set by reference capture when the controls render; ClearSearchText still checks it for null.
    /// </summary>
    private MudTextField<string> _diagnosticVariableSearchField = null!;
    /// <summary>
    /// Set when the context menu renders, which happens only together with the grid, so it is set
    /// whenever a row can be right-clicked.
    /// </summary>
    private MudMenu _rowContextMenu = null!;
    /// <summary>
    /// Row whose context menu is open or was last opened; it is kept until the next right-click.
    /// </summary>
    private DiagnosticRenderVariable? _contextRow;

    private MudDataGrid<DiagnosticRenderVariable>? _dataGrid;

    /// <summary>
    /// Paths matched by the current search; used only while _search is non-empty.
    /// </summary>
    private HashSet<VariablePath> _variablesToShow = new();
    /// <summary>
    /// Paths of variables whose children are shown; filled by the expand toggles, search and
    /// expand-all, and replaced with a new set on collapse-all.
    /// </summary>
    private HashSet<VariablePath> _variablesToExpand = new();

    /// <summary>
    /// Current search text; empty means no filtering, and it decides which no-variables message is
    /// shown.
    /// </summary>
    private string _search = string.Empty;

}
