/*
 * Tracks a visibility flag and a scrolled row count for each sub-task Guid. Add seeds both values,
 * and Remove or Clear drops entries.
 */
using System;

namespace Client.Web.Component.Shared.Misc;

public interface ISubTaskItemState
{
    void Add(Guid subTaskId, bool isVisible, int numberOfRows);
    bool Contains(Guid subTaskId);

    bool IsVisible(Guid subTaskId);
    void SetVisibility(Guid subTaskId, bool visible);
    void SetNumberOfScrolledRows(Guid subTaskId, int numberOfRows);
    int GetNumberOfScrolledRows(Guid subTaskId);
    
    void Remove(Guid subTaskId);
    void Clear();
}
