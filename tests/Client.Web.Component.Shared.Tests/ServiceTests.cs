/*
 * Exercises shared web services one at a time against bunit's navigation manager and JS interop:
 * app navigation history, message dialogs, key listener dispatch, focus module loading, the wedge
 * scanner, scroll locking and time formatting. Each test builds its service under test directly.
 * Only the dialog test also renders a provider component.
 */
using Bunit;
using Client.Web.Component.Shared.Helpers.TimeFormat;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Dialogs;
using Client.Web.Component.Shared.Services;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Tests;
using ElbeRix.Flow.Strings;
using ElbeRix.Framework.Util;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;

namespace Client.Web.Component.Shared.Tests;

public class ServiceTests : ComponentTest
{
    /// <summary>
    /// Records "name key" and returns its flag. A listener returning true stops dispatch, and one
    /// returning false lets the key go on.
    /// </summary>
    private sealed class Listener(List<string> heard, string name, bool handles) : IKeyListener
    {
        public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
        {
            heard.Add($"{name} {args.Key}");
            return ValueTask.FromResult(handles);
        }
    }

    [Fact]
    public void NavigationGoesBackThroughTheAppsOwnHistoryAndThenToTheBase()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        var manager = new ClientNavigationManager(navigation, JSInterop.JSRuntime);

        manager.NavigateToLogin();
        manager.NavigateToOrganizations();
        manager.NavigateToWaiting();
        // Going back from the waiting page lands on organizations and removes waiting from the
        // history.
        manager.Backwards();

        Assert.Equal(navigation.BaseUri + "client/organizations", navigation.Uri);
        Assert.Equal([navigation.BaseUri + "client/login", navigation.BaseUri + "client/organizations"], manager.GetHistory());
        Assert.False(manager.SkipNextTransitionCheck());

        // With the history cleared, going back falls through to the base URI.
        manager.ResetHistory();
        manager.Backwards();

        Assert.Equal(navigation.BaseUri, navigation.Uri);
    }

    [Fact]
    public void MessageDialogLeavesOutADetailThatRepeatsTheMessage()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddMudServices();
        Services.AddSingleton(new KeyEventService(JSInterop.JSRuntime));
        Services.AddSingleton<IDialogStrings>(new DialogStrings(new Translations()));
        var provider = Render<MudDialogProvider>();
        var viewer = new DialogViewer(Services.GetRequiredService<IDialogService>());

        // The detail equals the message, so this dialog is expected to have no detail. The next
        // one differs and keeps it.
        provider.InvokeAsync(() => viewer.ShowMessageDialog("Offline", "Offline".ToSome(), Actually.No<IStartableCommand>()));
        provider.InvokeAsync(() => viewer.ShowMessageDialog("Offline", "No network".ToSome(), Actually.No<IStartableCommand>()));

        var details = provider.FindComponents<MessageDialog>().Select(d => d.Instance.DetailText.IsSome());
        Assert.Equal([false, true], details);
    }

    [Fact]
    public async Task KeysGoToTheHeaviestListenerFirstUntilOneHandlesThem()
    {
        var heard = new List<string>();
        var keys = new KeyEventService(JSInterop.JSRuntime);
        keys.Connect(new Listener(heard, "page", true));
        var dialog = keys.Connect(new Listener(heard, "dialog", true), (int)KeyEventService.Priority.Dialog);
        // Priority 1 puts the field ahead of the page listener, which was connected without a
        // priority.
        keys.Connect(new Listener(heard, "field", false), 1);

        // The dialog has the highest priority and handles Escape, so neither the field nor the
        // page hears it.
        await keys.OnKeyEventDown(new KeyboardEventArgs { Key = "Escape" });
        keys.Disconnect(dialog);
        // The field hears Enter first but does not handle it, so it passes on to the page.
        await keys.OnKeyEventDown(new KeyboardEventArgs { Key = "Enter" });
        // An empty key reaches no listener, as the expected list has no third entry.
        await keys.OnKeyEventDown(new KeyboardEventArgs { Key = "" });

        Assert.Equal(["dialog Escape", "field Enter", "page Enter"], heard);
    }

    [Fact]
    public async Task FocusReachesThePageOnlyOnceItsModuleIsSetUp()
    {
        var module = JSInterop.SetupModule("./_content/Client.Web.Component.Shared/FocusManager.js");
        module.SetupVoid("focusElement", "name").SetVoidResult();
        var focus = new FocusManager(JSInterop.JSRuntime);

        // Before Setup the manager does not call the module.
        await focus.FocusElement("name");
        Assert.Empty(module.Invocations);

        await focus.Setup();
        await focus.FocusElement("name");
        module.VerifyInvoke("focusElement");
    }

    [Fact]
    public void TheWedgeScannerTakesAScanAsTheModeSetAtEachKeySays()
    {
        var store = new MemorySettingsStore();
        // Only the suffix and wedge-mode key names are set, as the test reads and writes just
        // those.
        var keys = new SettingsKeyCollection("", "", "", "", "", "", "", "", "", "", "", "", "", "", "SuffixKey", "ScannerWedgeMode", "", "");
        // The function returns "##", which the PreSuffix case uses as the marker before and after
        // each scan.
        var scanner = new SettingsAwareWedgeScannerListener(new SettingsFromStoreWithDefaults("", store, keys, new DefaultSettings("en")), () => "##");
        // Feeds each character as a key event and joins the non-empty scans with "|".
        string Type(string typed) => string.Join("|", typed.Select(key => scanner.ReceiveKeyEvent(key).Match(scan => scan.Value, () => "")).Where(scan => scan != ""));

        // With no mode stored yet, "12\n" yields no scan.
        Assert.Equal("", Type("12\n"));
        store.PutInt("ScannerWedgeMode", (int)ScannerWedgeListenerMode.PreSuffix);
        // Text outside the markers (x and y) is dropped, leaving the scans 4711 and 08.
        Assert.Equal("4711|08", Type("x##4711##y##08##"));
        store.PutInt("ScannerWedgeMode", (int)ScannerWedgeListenerMode.Enter);
        // The second newline, with nothing typed before it, yields no scan.
        Assert.Equal("4711", Type("4711\n\n"));
    }

    [Fact]
    public async Task ADialogHidesTheScrollbarsOfThePageAndOfItsBodyAlike()
    {
        var module = JSInterop.SetupModule("./_content/Client.Web.Component.Shared/ShowBodyScroll.js");
        module.SetupVoid("SetBodyCss", _ => true).SetVoidResult();
        var scrollLock = new ScrollLockService(JSInterop.JSRuntime);

        await scrollLock.SetScrollbarVisibility(false, ScrollLockElement.Html);
        await scrollLock.SetScrollbarVisibility(false, ScrollLockElement.Body);

        // Each call is expected to pass the element name and "hide" to SetBodyCss.
        Assert.Equal([$"{ScrollLockService.HtmlElementName} hide", $"{ScrollLockService.BodyElementName} hide"], module.Invocations.Select(call => string.Join(' ', call.Arguments)));
    }

    [Fact]
    public void ATimeTypedWithoutItsLeadingZeroIsPaddedNotDropped()
    {
        // "7:30" under the "H:mm" pattern is padded to "07:30".
        Assert.Equal("07:30", new DoubleDigitTimeFormatter("H:mm", "AM", "PM").FixToFormat("7:30"));
    }
}
