/*
 * Implements the OIDC client's IBrowser by running sign-in inside a WebView2 window that belongs
 * to the parent form. InvokeAsync moves the work onto the parent's UI thread and then builds a
 * fresh form with a WebView2 in it. It navigates to the start URL and waits on a semaphore, which
 * is released when the user closes the form or when navigation reaches the end URL. A redirect
 * gives Success with the full redirect URL as the response. Closing the form yourself leaves
 * UnknownError, and any exception, cancellation included, gives HttpError carrying the message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IdentityModel.OidcClient.Browser;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace Client.Web.Forms;

public class AuthenticationWebView : IBrowser
{
    private readonly Func<Form> _formFactory;
    private readonly Form _parent;

    private BrowserOptions _options;
    private bool _exceptionClosed;

    /// <summary>
    /// Takes a factory instead of a form because InvokeInternalAsync disposes the form it gets, so
    /// every sign-in needs a new one.
    /// </summary>
    private AuthenticationWebView(Func<Form> formFactory, Form parent)
    {
        _formFactory = formFactory;
        _parent = parent;
    }

    /// <summary>
    /// Title, width and height are captured by the lambda, so every form the factory builds uses
    /// these values.
    /// </summary>
    public AuthenticationWebView(
        Form parent,
        string title = "Authenticating ...",
        int width = 1024,
        int height = 768) : this(() => new Form
        {
            Name = "Authentication",
            Text = title,
            Width = width,
            Height = height
        }, parent)
    {
    }

    public Task<BrowserResult> InvokeAsync(
        BrowserOptions options,
        CancellationToken cancellationToken = default)
    {
        return STAThreadHelper.RunOnParentThreadAsync(
            _parent,
            async () =>
            {
                return await InvokeInternalAsync(options, cancellationToken);
            });
    }

    private async Task<BrowserResult> InvokeInternalAsync(
        BrowserOptions options,
        CancellationToken token = default)
    {
        // The options go into a field so that IsBrowserNavigatingToRedirectUri can read EndUrl
        // from inside the NavigationStarting handler. The exception flag is reset because the same
        // instance can be invoked again.
        _options = options;
        _exceptionClosed = false;

        using var form = _formFactory.Invoke();
        using var webView = new WebView2() { Dock = DockStyle.Fill };

        SemaphoreSlim signal = null!;
        var listeningToSignal = false;
        BrowserResult browserResult = null!;

        try
        {
            signal = new SemaphoreSlim(0, 1);

            // The result stays UnknownError if the user closes the window before any redirect
            // happens.
            browserResult = new BrowserResult { ResultType = BrowserResultType.UnknownError };

            // Closing the window by hand also releases the semaphore, so the awaited WaitAsync
            // ends and the method returns.
            form.FormClosed += (_, __) =>
            {
                signal.Release();
            };

            form.Closing += (_, __) =>
            {
                form.Owner.Enabled = true;
            };

            // Disabling the owner makes the window act like a modal dialog, and the Closing
            // handler enables it again. Centering example: owner at X=100 with width 1200 and form
            // width 1024 gives 100+600-512=188.
            form.Load += (_, __) =>
            {
                form.Owner.Enabled = false;
                form.Location =
                    new System.Drawing.Point(
                        form.Owner.Location.X + form.Owner.Width / 2 - form.Width / 2,
                        form.Owner.Location.Y + form.Owner.Height / 2 - form.Height / 2);
            };

            webView.NavigationStarting += (s, e) =>
            {
                // Only navigations whose URL starts with EndUrl are handled here; every other
                // navigation loads as usual.
                if (!IsBrowserNavigatingToRedirectUri(new Uri(e.Uri)))
                    return;

                // Cancelling stops the browser from loading the redirect target itself, and the
                // URL with its query is passed back to the caller instead.
                e.Cancel = true;

                browserResult = new BrowserResult
                {
                    ResultType = BrowserResultType.Success,
                    Response = new Uri(e.Uri).AbsoluteUri
                };

                signal.Release();
                form.Close();
            };

            form.Controls.Add(webView);
            webView.Show();
            form.Show(_parent);

            var environmentOptions = new CoreWebView2EnvironmentOptions
            {
                AllowSingleSignOnUsingOSPrimaryAccount = true
            };

            // The user data folder is a fixed folder in the temp path, so cookies and sign-in
            // state carry over between calls and between runs.
            var environment = await CoreWebView2Environment.CreateAsync(
                null,
                System.IO.Path.Combine(
                    System.IO.Path.GetTempPath(),
                    "Flow Web App"),
                environmentOptions);

            await webView.EnsureCoreWebView2Async(environment);

            webView.CoreWebView2.Navigate(_options.StartUrl);

            // Cancelling the token makes WaitAsync throw, and the catch below turns that into an
            // HttpError result.
            await signal.WaitAsync(token);

            listeningToSignal = true;
        }
        catch (Exception e)
        {
            browserResult = new BrowserResult
            {
                ResultType = BrowserResultType.HttpError,
                Response = "Exception: " + e.Message
            };

            if (listeningToSignal)
                signal.Release();

            form.Close();
            _exceptionClosed = true;
        }
        finally
        {
            // Hides the window on a normal finish; the using declarations then dispose the form
            // and the WebView2 when the method returns.
            if (!_exceptionClosed)
            {
                form.Hide();
                webView.Hide();
            }
        }

        return browserResult;
    }

    /// <summary>
    /// If EndUrl or the options are null, the prefix is an empty string, so every navigation counts
    /// as the redirect.
    /// </summary>
    private bool IsBrowserNavigatingToRedirectUri(Uri uri) =>
        uri.AbsoluteUri.StartsWith(_options?.EndUrl ?? string.Empty);
}
