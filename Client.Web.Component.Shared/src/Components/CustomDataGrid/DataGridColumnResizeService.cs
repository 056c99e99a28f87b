using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Client.Web.Component.Shared.Components.CustomDataGrid
{
    /// <summary>
    /// Resizes a grid column while the pointer that pressed its header's handle moves. In Column mode
    /// the next visible column gives up what the dragged one gains, so the table keeps its width; in
    /// Container mode only the dragged column changes and the table grows or shrinks. No column gets
    /// narrower than MinimumWidth.
    /// </summary>
    public class DataGridColumnResizeService<T>
    {
        private const double MinimumWidth = 50;

        private readonly MudDataGrid<T> _dataGrid;
        private readonly IEventListener _eventListener;

        private Column<T> _column;
        private Column<T> _nextColumn;
        private double _startX;
        private double _startWidth;
        private double _nextStartWidth;
        private Guid _moveSubscription;
        private Guid _upSubscription;

        public DataGridColumnResizeService(MudDataGrid<T> dataGrid, IEventListener eventListener)
        {
            _dataGrid = dataGrid;
            _eventListener = eventListener;
        }

        /// <summary>
        /// False when the grid's columns are not resizable or a resize is already under way.
        /// </summary>
        public async Task<bool> StartResizeColumn(HeaderCell<T> headerCell, double clientX, IList<Column<T>> columns, ResizeMode resizeMode)
        {
            if (resizeMode == ResizeMode.None || _column is not null)
            {
                return false;
            }

            _column = headerCell.Column;
            _nextColumn = resizeMode == ResizeMode.Column
                ? columns.SkipWhile(column => column != _column).Skip(1).FirstOrDefault(column => !column.Hidden && column.HeaderCell is not null)
                : null;
            _startX = clientX;
            _startWidth = await headerCell.GetCurrentWidthAsync();
            _nextStartWidth = _nextColumn is null ? 0 : await _nextColumn.HeaderCell.GetCurrentWidthAsync();

            _moveSubscription = await _eventListener.SubscribeGlobal<PointerEventArgs>("pointermove", 0, OnPointerMove);
            _upSubscription = await _eventListener.SubscribeGlobal<PointerEventArgs>("pointerup", 0, OnPointerUp);
            _dataGrid.IsResizing = true;
            await _dataGrid.ExternalStateHasChanged();
            return true;
        }

        private Task OnPointerMove(object args)
        {
            double delta = Math.Max(((PointerEventArgs)args).ClientX - _startX, MinimumWidth - _startWidth);
            if (_nextColumn is not null)
            {
                delta = Math.Min(delta, _nextStartWidth - MinimumWidth);
                _nextColumn.Width = _nextStartWidth - delta;
            }

            _column.Width = _startWidth + delta;
            return _dataGrid.ExternalStateHasChanged();
        }

        private async Task OnPointerUp(object args)
        {
            await _eventListener.Unsubscribe(_moveSubscription);
            await _eventListener.Unsubscribe(_upSubscription);
            _column = null;
            _nextColumn = null;
            _dataGrid.IsResizing = false;
            await _dataGrid.ExternalStateHasChanged();
        }
    }
}
