/*
 * Runs the WinForms app on the Visual Basic application framework as a single instance. The first
 * launch opens WebViewForm with its first command-line argument. Later launches pass their first
 * argument to the running form instead of opening another window.
 */
using System.Linq;
using Microsoft.VisualBasic.ApplicationServices;

namespace Client.Web.Forms;

public class FormsController : WindowsFormsApplicationBase
{
    private string? _argument;
    private WebViewForm? _webViewForm;

    public FormsController(string? argument)
    {
        _argument = argument;

        IsSingleInstance = true;
    }

    protected override void OnCreateMainForm()
    {
        _webViewForm = new WebViewForm(_argument);
        MainForm = _webViewForm;
        MainForm.Activate();
    }

    protected override bool OnStartup(StartupEventArgs eventArgs)
    {
        // OnStartup runs before OnCreateMainForm, so this value replaces the argument passed to
        // the constructor.
        _argument = eventArgs.CommandLine.FirstOrDefault();

        return true;
    }

    protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
    {
        StartSession(eventArgs.CommandLine.FirstOrDefault());
    }

    private void StartSession(string? arguments)
    {
        _argument = arguments;

        // A later launch with no arguments only records the null and leaves the open form
        // untouched.
        if (arguments is not null)
            _webViewForm?.OnNewArguments(arguments);
    }
}
