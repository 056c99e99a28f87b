/*
 * Walks an inspection execution through a list selection step and the list presentation step after
 * it. On the step, it fills the text input, filters the short list and selects one row. It opens
 * the full screen list through the disclosure button, opens a category and picks three rows. It
 * deletes the third chosen item, moves on, and checks that only the two remaining choices are
 * presented. Going back then shows both the short list selection and the chosen items as they were
 * left.
 */
using Client.Core.Tests;
using Client.ViewModels.Controls;
using Client.ViewModels.Controls.ListSelectionFullscreen;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class ListControlTests
{
    public ListControlTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task AShortListChoosesOneOnTheStepALongOneSeveralFullScreenAndTheChoicesReachTheListPresentationOfTheNextStepAndComeBack()
    {
        var (composition, screen) = await ExecutionTests.Open(ExecutionTests.Inspection);
        screen.Control<TextInputViewModel>().Value = "Ann";
        var area = screen.Control<ListSelectionListViewModel>();
        Assert.Equal(["Kitchen", "Storage", "Shop"], Rows(area).Select(row => row.LargeText));
        // The upper-case filter leaves only the one row containing those letters, so matching
        // ignores case; the item count updates asynchronously and is polled.
        area.ChangeFilter("STO");
        await screen.Until(() => area.Items.Count == 1);
        // Selection is applied asynchronously, so the test waits until the row reports itself
        // selected before checking that TotalAmount counts one.
        Rows(area)[0].IsSelected = true;
        await screen.Until(() => Rows(area)[0].IsSelected);
        Assert.Equal(1, area.TotalAmount);

        Assert.Equal("Defects", screen.Control<ListSelectionPromptViewModel>().Text);
        var button = screen.Control<ListSelectionDisclosureButtonViewModel>();
        Assert.Equal("Choose", button.Text);
        ListSelectionInstanceId? opened = null;
        screen.View.TransitionedToListSelectionView += (_, shown) => opened = shown.InstanceId;
        button.Click();
        await screen.Until(() => opened != null);
        // The full screen list is built on the presenter that the composition registered under the
        // instance id from the transition event; the callback does nothing and the last argument
        // is null.
        var defects = new ListSelectionListViewModel(composition.ListPresenters[opened!.Value], _ => { }, null);
        Assert.Equal((9, true), (defects.Items.Count, defects.AllowMulti));
        ((ListSelectionFullscreenCategoryViewModel)defects.Items[0]).OnClick();
        await screen.Until(() => defects.Items.Count == 6);
        foreach (var text in (string[])["Fridge too warm", "Freezer iced up", "Blocked exit"])
        {
            Rows(defects).Single(row => row.LargeText == text).IsSelected = true;
            await screen.Until(() => Rows(defects).Single(row => row.LargeText == text).IsSelected);
        }
        await screen.Until(() => screen.Controls.OfType<ListSelectionChosenItemViewModel>().Count() == 3);
        // Index 2 is the third chosen item, the last one picked, which is why only the first two
        // reach the next step and come back.
        screen.Control<ListSelectionChosenItemViewModel>(2).Delete();
        await screen.Until(() => screen.Controls.OfType<ListSelectionChosenItemViewModel>().Count() == 2);
        await screen.Next();

        Assert.Equal("Defects found", screen.Control<ListPresentationPromptViewModel>().Prompt);
        Assert.Equal("Cooling", screen.Control<ListPresentationCategoryViewModel>().Text);
        // A chosen item without small text presents an empty string, not null.
        Assert.Equal([("Fridge too warm", "above 7 °C"), ("Freezer iced up", "")],
            screen.Controls.OfType<ListPresentationItemViewModel>().Select(item => (item.LargeText, item.SmallText)));

        await screen.Back();
        Assert.Equal(["Storage"], Rows(screen.Control<ListSelectionListViewModel>()).Where(row => row.IsSelected).Select(row => row.LargeText));
        Assert.Equal(["Fridge too warm", "Freezer iced up"], screen.Controls.OfType<ListSelectionChosenItemViewModel>().Select(item => item.Text));
    }

    /// <summary>
    /// Categories are skipped and the rows are copied into a list, so indexing works on a snapshot
    /// while the view keeps updating.
    /// </summary>
    private static List<ListSelectionFullscreenRowViewModel> Rows(ListSelectionListViewModel list) => [.. list.Items.OfType<ListSelectionFullscreenRowViewModel>()];
}
