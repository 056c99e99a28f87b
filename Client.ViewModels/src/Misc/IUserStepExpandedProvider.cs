namespace Client.ViewModels.Misc;
 
/// <summary>
/// Stores an expanded or collapsed flag per Guid, and can clear them all.
/// </summary>
public interface IUserStepExpandedProvider
{
    bool IsExpanded(Guid id);
    void PutExpandState(Guid id, bool expandedState);
    void ClearExpandedStates();
}
