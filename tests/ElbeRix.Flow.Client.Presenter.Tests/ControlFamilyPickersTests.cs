/*
 * Drives the inspection app through its read-only and picker controls and checks that they keep
 * their values across Back. It opens the link and finds it recorded in composition.Links, then
 * waits for the faked GPS fix. It moves the calendar to June 2025 and selects a blocked day and a
 * free one, toggles image choices, and shows that an invalid date holds the page. It then fills in
 * date and time, chooses a menu entry on the next page, and walks Back twice to compare everything
 * restored.
 */
using Client.Core.Tests;
using Client.ViewModels.Controls;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class ControlFamilyPickersTests
{
    public ControlFamilyPickersTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task DatesTimesTheCalendarTheLocationAndTheChosenImageComeBackAfterBackAnUnreadableDateIsRefusedTheLinkOpensAndTheMenuChoiceMovesOn()
    {
        var (composition, screen) = await ExecutionTests.Open(ExecutionTests.Inspection);
        var link = screen.Control<LinkViewModel>();
        Assert.Equal(("Hygiene rules", "https://example.org/hygiene", LinkType.Https), (link.Large, link.Small, link.LinkType));
        link.OpenLink();
        // Opening goes through the composition's OpenedLinks recorder, so the test polls its count
        // instead of checking at once.
        await screen.Until(() => composition.Links.Opened.Count == 1);
        Assert.Equal(("https://example.org/hygiene", LinkType.Https), composition.Links.Opened[0]);
        var (image, chart, externalApp) = (screen.Control<ImageViewerViewModel>(), screen.Control<ColumnChartViewModel>(), screen.Control<ExternalAppViewModel>());
        Assert.Equal(("https://example.org/kitchen.png", true), (image.ImageUri.Otherwise(""), image.ValidUri));
        Assert.Equal(("Fridge readings", "Last week", "°C", false), (chart.Prompt.Otherwise(""), chart.Title.Otherwise(""), chart.YAxisLabel.Otherwise(""), chart.ShowLegends));
        Assert.Equal(("thermo://read", false), (externalApp.LargeText, externalApp.CanRun));
        var gps = screen.Control<GpsViewModel>();
        // The location arrives asynchronously from the composition's faked GPS service, so the
        // text is read only after a fix is present.
        await screen.Until(() => gps.Location.IsSome());
        Assert.Equal("Accurate to 12 m", gps.Text);

        var (calendar, blurbs, adder) = (screen.Control<CalendarDatePickerViewModel>(), screen.Control<CalendarBlurbsViewModel>(), screen.Control<CalendarAdderViewModel>());
        Assert.Equal(["Bakery fair", "Delivery"], screen.Controls.OfType<CalendarRowViewModel>().Select(row => row.LargeText));
        calendar.ChangeMonth(new YearMonth(2025, 6));
        await screen.Until(() => calendar.Month is { Year: 2025, Month: 6 });
        // Day 3 is blocked and underlined in the expected colour, with White only as the fallback
        // for no underline; day 10 is not blocked.
        Assert.Equal((true, new ColorCode(198, 40, 40), false), (calendar.Month.StyleForDay(3).IsDayBlocked,
            calendar.Month.StyleForDay(3).UnderlineColor.Otherwise(ColorCode.White), calendar.Month.StyleForDay(10).IsDayBlocked));
        calendar.ChangeDate(new Day(2025, 6, 3));
        // A blocked day shows its single blurb and leaves the adder disabled, while the free day
        // enables it.
        await screen.Until(() => blurbs.Blurbs.Count == 1);
        Assert.Equal((new CalendarBlurb("Bakery fair", "Shop closed"), false), (blurbs.Blurbs[0], adder.Enabled));
        calendar.ChangeDate(new Day(2025, 6, 10));
        await screen.Until(() => adder.Enabled);
        Assert.Equal([new CalendarBlurb("Delivery", "Flour")], blurbs.Blurbs);

        var rows = screen.Controls.OfType<ImageSelectionRowViewModel>().ToList();
        // Only the first row has a right item; the second row's RightItem is empty.
        Assert.Equal(("Wood", false), (rows[0].RightItem.Otherwise(() => throw new InvalidOperationException()).Title(), rows[1].RightItem.IsSome()));
        rows[0].LeftItem.SetSelected(true);
        await screen.Until(() => rows[0].LeftItem.IsSelected());
        rows[1].LeftItem.SetSelected(true);
        // Selecting the second row's left item clears the first, so only one image is selected at
        // a time.
        await screen.Until(() => rows[1].LeftItem.IsSelected() && !rows[0].LeftItem.IsSelected());

        var visit = screen.Step;
        screen.Step.OnScanned(new ScannedValue("Ann"));
        // A scan goes to the step and the date picker is marked unreadable before the step button
        // is clicked.
        screen.Control<DatePickerViewModel>().SetInvalid();
        screen.Control<UserStepButtonViewModel>().Click();
        // A fixed pause gives any move time to happen; the step must still be the same object
        // afterwards.
        await Task.Delay(300);
        Assert.Same(visit, screen.Step);
        screen.Control<DatePickerViewModel>().Value = new DateTime(2025, 6, 2);
        // Only the time of day of this value matters, because the later check compares TimeOfDay
        // alone.
        screen.Control<TimePickerViewModel>().Value = new DateTime(1, 1, 1, 8, 30, 0);
        await screen.Next();

        var menu = screen.Control<MenuSelectionViewModel>();
        Assert.Equal(["Finish", "Report a problem"], menu.Values!.Select(value => value.Text));
        // Moving wraps the selection and Complete so the test waits for the step change they
        // trigger.
        await screen.Moving(() =>
        {
            menu.SelectedIndex = 1;
            menu.Complete();
        });
        Assert.StartsWith("Next: Report a problem;", screen.Texts[2]);
        await screen.Back();
        // Back restores the menu index chosen before the move.
        Assert.Equal(1, screen.Control<MenuSelectionViewModel>().SelectedIndex);

        await screen.Back();
        var back = screen.Control<CalendarDatePickerViewModel>();
        // The calendar restores its selected day asynchronously, so the test waits for day 10
        // before comparing.
        await screen.Until(() => back.SelectedDayOfMonth == 10);
        Assert.Equal((new DateTime(2025, 6, 2), new TimeSpan(8, 30, 0), 2025, 6, true), (screen.Control<DatePickerViewModel>().Value,
            screen.Control<TimePickerViewModel>().Value!.Value.TimeOfDay, back.Month.Year, back.Month.Month, screen.Control<CalendarAdderViewModel>().Enabled));
        // 9.99 is the longitude given to the faked GPS location, and the second image row is still
        // selected after both Backs.
        Assert.Equal((9.99, true), (screen.Control<GpsViewModel>().Location.Select(location => location.Longitude).Otherwise(0),
            screen.Controls.OfType<ImageSelectionRowViewModel>().ElementAt(1).LeftItem.IsSelected()));
    }
}
