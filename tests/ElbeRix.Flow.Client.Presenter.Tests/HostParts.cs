/*
 * Implements, for tests, the host interfaces the presenter layer calls. Dialogs record their
 * messages and answer from preset replies, and the UI thread runs work inline under a lock.
 * Sign-in posts the login form over HTTP, session state lives in a JSON file and settings in
 * memory. There is also an installation choice with a change handler, and a log-out that shows the
 * login view and then ends the session. Replies are set before the code under test asks; the
 * dialog state sits behind one lock because actions call in from several threads.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Client.Core;
using Client.Core.Session;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

/// <summary>
/// Keeps the messages shown; a message's continuation starts as the user closes it, and a question is
/// answered as <see cref="AnswerQuestions"/> last said (until then it stays open).
/// </summary>
public sealed class TestDialogViewer : IDialogViewer
{
    /// <summary>
    /// Null means no answer has been set; it is guarded by the Messages lock.
    /// </summary>
    private bool? _answer;

    public List<string> Messages { get; } = [];

    public void AnswerQuestions(bool positive)
    {
        // The Messages list also serves as the lock for every reply field, so a reply set on the
        // test thread is seen by actions on pool threads.
        lock (Messages)
            _answer = positive;
    }

    // Actions show their messages from the thread pool, some at the same time.
    private void Keep(string message)
    {
        lock (Messages)
            Messages.Add(message);
    }

    public void ShowMessageDialog(string message, IMaybe<string> detailText, IMaybe<IStartableCommand> continuation)
    {
        Keep(message);
        // The continuation starts at once, as if the user closed the dialog straight away.
        continuation.IfSome(command => command.Start());
    }

    /// <summary>
    /// The title is dropped; only the message is recorded.
    /// </summary>
    public void ShowInformationDialog(string title, string message, IMaybe<string> detailText, IMaybe<IStartableCommand> continuation) =>
        ShowMessageDialog(message, detailText, continuation);

    public void ShowQuestionDialog(string title, string message, bool cancelable, string positiveText, string negativeText, Action onPositiveAction, Action onNegativeAction, bool setCancelAction = true)
    {
        Keep(message);
        bool? answer;
        // The answer is read under the lock and acted on outside it, so an action that opens
        // another dialog from another thread is not held up.
        lock (Messages)
            answer = _answer;
        if (answer is { } positive)
            (positive ? onPositiveAction : onNegativeAction)();
    }

    /// <summary>
    /// Only the title is recorded, and the item callback is never invoked.
    /// </summary>
    public void ShowItemQuestionDialog(string title, bool cancelable, string[] items, Action<int> onItemSelectedAction) => Keep(title);

    private (string User, string Password)? _signIn;

    /// <summary>
    /// The user name and password a sign-in dialog is answered with; until then it is cancelled.
    /// </summary>
    public void AnswerSignIns(string user, string password)
    {
        lock (Messages)
            _signIn = (user, password);
    }

    public void ShowBasicAuthenticationDialog(BasicAuthDialogParameters parameters, Action<string, string> onSubmit, Action onCancel)
    {
        // Records the dialog title, then submits the preset credentials, or cancels when none have
        // been set.
        Keep(parameters.Title);
        (string User, string Password)? signIn;
        lock (Messages)
            signIn = _signIn;
        if (signIn is (var user, var password))
            onSubmit(user, password);
        else
            onCancel();
    }
}

/// <summary>
/// The UI thread: work runs at once, one piece at a time.
/// </summary>
public sealed class InlineUiThreadRunner : IUIThreadRunner
{
    /// <summary>
    /// Work arriving from several threads is serialised on this object, as a single UI thread would
    /// serialise it.
    /// </summary>
    private readonly object _thread = new();

    public Task InvokeAsync(Action action)
    {
        // Runs the action on the calling thread before returning an already completed task, so a
        // caller that awaits it sees the effects at once.
        Run(action);
        return Task.CompletedTask;
    }

    public void Run(Action action)
    {
        lock (_thread) action();
    }
}

/// <summary>
/// A browser that fills the sign-in form over HTTP and hands back the address the form redirects to,
/// or the form's error as a cancellation.
/// </summary>
public sealed class FormBrowserOpener : IAuthBrowserOpener
{
    /// <summary>
    /// Redirects are not followed, so the redirect after a good sign-in can be read and its
    /// Location handed back as the callback address.
    /// </summary>
    private readonly HttpClient _http = new(new SocketsHttpHandler { AllowAutoRedirect = false });
    private (string User, string Password) _credentials;

    public void SignInAs(string user, string password) => _credentials = (user, password);

    public async ValueTask OpenBrowser(string url, bool privateSession, IAuthenticationCallbackHandler handler)
    {
        var page = await _http.GetStringAsync(url);
        // Every hidden input of the form is copied into the post after HTML-decoding, and then the
        // user name and password are added. The form action is resolved against the page URL, so a
        // relative action also works.
        var fields = Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" value=\"([^\"]*)\">")
            .ToDictionary(match => match.Groups[1].Value, match => WebUtility.HtmlDecode(match.Groups[2].Value));
        fields["username"] = _credentials.User;
        fields["password"] = _credentials.Password;
        var action = new Uri(new Uri(url), Regex.Match(page, "<form method=\"post\" action=\"([^\"]+)\"").Groups[1].Value);
        using var response = await _http.PostAsync(action, new FormUrlEncodedContent(fields));
        // Any status other than a redirect counts as a failed sign-in, and the text of the page's
        // alert paragraph becomes the cancel reason.
        if (response.StatusCode == HttpStatusCode.Redirect)
            handler.HandleAuthenticationResult(response.Headers.Location!.ToString());
        else
            handler.Cancel(WebUtility.HtmlDecode(Regex.Match(await response.Content.ReadAsStringAsync(), "<p role=\"alert\">([^<]*)</p>").Groups[1].Value).ToSome());
    }
}

/// <summary>
/// The session as JSON in a file.
/// </summary>
public sealed class FileSessionStorage(string path) : ISessionStateStorage
{
    /// <summary>
    /// A missing file reads as no session; otherwise the file is parsed with the source-generated
    /// JSON context.
    /// </summary>
    public ValueTask<IMaybe<SessionState>> Read() => ValueTask.FromResult(File.Exists(path)
        ? JsonSerializer.Deserialize(File.ReadAllText(path), ClientCoreJsonContext.Default.SessionState).ToMaybe()
        : Actually.No<SessionState>());

    public ValueTask Write(SessionState sessionState)
    {
        File.WriteAllText(path, JsonSerializer.Serialize(sessionState, ClientCoreJsonContext.Default.SessionState));
        return ValueTask.CompletedTask;
    }

    public ValueTask Clear()
    {
        // File.Delete does not throw when the file is already gone, so clearing twice is harmless.
        File.Delete(path);
        return ValueTask.CompletedTask;
    }
}

public sealed class MemorySettingsStore : ISettingsStore
{
    /// <summary>
    /// Values of every kind share one dictionary keyed by name, so a key read with the wrong type
    /// reads as missing.
    /// </summary>
    private readonly Dictionary<string, object> _values = [];

    public IMaybe<bool> GetBool(string key) => Get<bool>(key);
    public IMaybe<int> GetInt(string key) => Get<int>(key);
    public IMaybe<string> GetString(string key) => Get<string>(key);
    public IMaybe<IEnumerable<string>> GetStrings(string key) => Get<IEnumerable<string>>(key);
    public void PutBool(string key, bool value) => _values[key] = value;
    public void PutInt(string key, int value) => _values[key] = value;
    public void PutString(string key, string value) => _values[key] = value;
    /// <summary>
    /// The strings are copied into a list, so later changes to the caller's sequence don't show
    /// through.
    /// </summary>
    public void PutStrings(string key, IEnumerable<string> strings) => _values[key] = strings.ToList();

    private IMaybe<T> Get<T>(string key) => _values.TryGetValue(key, out var value) && value is T typed ? typed.ToSome() : Actually.No<T>();
}

public sealed class TestInstallationSelection : IInstallationSelection
{
    private LoginInstallation _installation = LoginInstallation.Live;
    private Action<LoginInstallation> _changed = _ => { };

    public LoginInstallation GetInstallation() => _installation;

    public void SetInstallation(LoginInstallation installation)
    {
        _installation = installation;
        // The handler runs on every set, even when the installation is unchanged, and only the
        // most recently set handler is kept.
        _changed(installation);
    }

    public void SetOnNewInstallationHandler(Action<LoginInstallation> onInstallationChanged) => _changed = onInstallationChanged;
}

/// <summary>
/// Logs out as the host does: shows the login view, then lets the presenter layer end the session.
/// </summary>
public sealed class TestLogOutInvoker(IAppSource appSource) : ILogOutInvoker, IStartableCommand
{
    public bool LoginViewShown { get; private set; }

    public IStartableCommand OnLogOut => this;

    /// <summary>
    /// Completed until Start runs; after that it holds the log-out task, which tests await to know
    /// the session has ended.
    /// </summary>
    public Task LoggedOut { get; private set; } = Task.CompletedTask;

    public void Start()
    {
        // The flag is set first, and then the log-out is started and kept without being awaited
        // here.
        LoginViewShown = true;
        LoggedOut = appSource.Logout();
    }
}
