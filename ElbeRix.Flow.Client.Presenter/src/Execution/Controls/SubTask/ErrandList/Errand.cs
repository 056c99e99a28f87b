namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;

/// <summary>
/// One sub-task of an errand list, with the short texts shown as its chips (each a label and its value).
/// </summary>
public class Errand(int index, string title, bool isCompleted, bool isRemovable, IReadOnlyList<(string, string)> blurbs)
{
    public int Index() => index;
    public string Title() => title;
    public bool IsCompleted() => isCompleted;
    public bool IsRemovable() => isRemovable;
    public IReadOnlyList<(string, string)> Blurbs() => blurbs;
}
