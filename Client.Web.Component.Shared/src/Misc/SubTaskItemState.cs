/*
 * Tracks a visibility flag and a scrolled row count for each sub-task id. Only Add creates
 * entries; the setters change existing entries and ignore unknown ids, while the getters return
 * false and 0 for unknown ids.
 */
namespace Client.Web.Component.Shared.Misc;

public class SubTaskItemState : ISubTaskItemState
{
    private readonly Dictionary<Guid, (bool visible, int numberOfRows)> _subTasks = new Dictionary<Guid, (bool visible, int numberOfRows)>();
    
    public void Add(Guid subTaskId, bool isVisible, int numberOfRows)
    {
        // The first Add wins: Add(id, true, 3) followed by Add(id, false, 9) keeps (true, 3).
        if (!Contains(subTaskId))
        {
            _subTasks.Add(subTaskId, (isVisible, numberOfRows));
        }
    }

    public bool Contains(Guid subTaskId)
    {
        return _subTasks.ContainsKey(subTaskId);
    }

    public bool IsVisible(Guid subTaskId) => Contains(subTaskId) && _subTasks[subTaskId].visible;
    

    public void SetVisibility(Guid subTaskId, bool visible)
    {
        if (Contains(subTaskId))
        {
            // The whole tuple is replaced because the indexer returns a copy of the value tuple,
            // so one field cannot be set in place.
            _subTasks[subTaskId] = (visible, _subTasks[subTaskId].numberOfRows);
        }
    }

    public void SetNumberOfScrolledRows(Guid subTaskId, int numberOfRows)
    {
        if (Contains(subTaskId))
        {
            _subTasks[subTaskId] = (_subTasks[subTaskId].visible, numberOfRows);
        }
    }
    
    public int GetNumberOfScrolledRows(Guid subTaskId) => !Contains(subTaskId) ? 0 : _subTasks[subTaskId].numberOfRows;

    public void Remove(Guid subTaskId)
    {
        if (Contains(subTaskId))
        {
            _subTasks.Remove(subTaskId);
        }
    }

    public void Clear()
    {
        _subTasks.Clear();
    }
}
