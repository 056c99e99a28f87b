using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// How a column of a grid is edited: by the kind of its values, or from a list of choices.
/// </summary>
public enum GridCellKind
{
    Text,
    Numeric,
    CheckBox,
    ValueList,
    Static
}

/// <summary>
/// A column of a grid: the field of its records, how its cells are edited and, for a value list, the
/// texts it may take.
/// </summary>
public sealed record GridColumn(string Name, GridCellKind Kind, IReadOnlyList<string> Choices);

/// <summary>
/// The table a grid shows and edits: its variable's sequence of records. The columns are the fields
/// of the records (a field's first value that is not null tells its kind); the grid's options, records
/// of choices by field name, make a column a value list. Every change (a cell, an added or a deleted
/// row) writes the whole table through <c>write</c>, so the engine moves on with it. Selection is the
/// grid's own and is not written.
/// </summary>
public sealed class GridContent
{
    private readonly object _gate = new();
    private readonly List<Row> _rows;
    private readonly Action<Value> _write;

    public GridContent(Value value, IReadOnlyList<Value> options, Action<Value> write)
    {
        _write = write;
        var records = value.Items().Select(item => item.IsRecord(out var fields) ? fields : new Dictionary<string, Value>()).ToList();
        var choices = options.SelectMany(option => option.IsRecord(out var fields) ? fields : new Dictionary<string, Value>())
            .Where(field => field.Value.IsMaterializedSequence(out _))
            .ToDictionary(field => field.Key, field => Texts(field.Value));
        Columns = [.. records.SelectMany(record => record.Keys).Distinct()
            .Select(name => choices.TryGetValue(name, out var texts)
                ? new GridColumn(name, GridCellKind.ValueList, texts)
                : new GridColumn(name, KindOf(records.Select(record => record.GetValueOrDefault(name)).FirstOrDefault(field => field is { } v && !v.IsNull())), []))];
        _rows = [.. records.Select(record => new Row(new GridRowId(Guid.NewGuid()), Columns.ToDictionary(column => column.Name, column => record.GetValueOrDefault(column.Name) ?? Null)))];
    }

    public IReadOnlyList<GridColumn> Columns { get; }

    public IReadOnlyList<GridRowId> RowIds
    {
        get
        {
            lock (_gate)
                return [.. _rows.Select(row => row.Id)];
        }
    }

    public Value Cell(GridRowId rowId, GridColumn column)
    {
        lock (_gate)
            return _rows.FirstOrDefault(row => row.Id == rowId)?.Fields[column.Name] ?? Null;
    }

    public bool IsSelected(GridRowId rowId)
    {
        lock (_gate)
            return _rows.Any(row => row.Id == rowId && row.IsSelected);
    }

    public void SetCell(GridRowId rowId, GridColumn column, Value value) => Change(() =>
    {
        if (_rows.FirstOrDefault(row => row.Id == rowId) is { } row)
            row.Fields[column.Name] = value;
    });

    /// <summary>
    /// A new row at the end: its check boxes unchecked, its other cells empty.
    /// </summary>
    public GridRowId Add()
    {
        var row = new Row(new GridRowId(Guid.NewGuid()), Columns.ToDictionary(column => column.Name,
            column => column.Kind == GridCellKind.CheckBox ? ValueFactory.Instance.Boolean(false) : Null));
        Change(() => _rows.Add(row));
        return row.Id;
    }

    public void Delete(IReadOnlyCollection<GridRowId> rowIds) => Change(() => _rows.RemoveAll(row => rowIds.Contains(row.Id)));

    public void Select(IEnumerable<GridRowId> rowIds, bool selected)
    {
        lock (_gate)
            foreach (var row in _rows.Where(row => rowIds.Contains(row.Id)))
                row.IsSelected = selected;
    }

    private void Change(Action change)
    {
        lock (_gate)
        {
            change();
            _write(ValueFactory.Instance.Sequence([.. _rows.Select(row => ValueFactory.Instance.Record(new Dictionary<string, Value>(row.Fields)))]));
        }
    }

    private static Value Null => ValueFactory.Instance.Null();

    private static IReadOnlyList<string> Texts(Value sequence) => [.. sequence.Items().Select(ValueTexts.Of)];

    private static GridCellKind KindOf(Value? value) =>
        value is null || value.IsText(out _) ? GridCellKind.Text
        : value.IsNumber(out _) ? GridCellKind.Numeric
        : value.IsBoolean(out _) ? GridCellKind.CheckBox
        : GridCellKind.Static;

    private sealed class Row(GridRowId id, Dictionary<string, Value> fields)
    {
        public GridRowId Id => id;
        public Dictionary<string, Value> Fields => fields;
        public bool IsSelected { get; set; }
    }
}
