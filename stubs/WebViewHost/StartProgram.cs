// Stands in for 003's StartProgram and FormsController (a Windows Forms single-instance application, Windows only): the
// start takes the same argument; a second start while one runs hands its argument to the running one through the running
// window's own loopback address (WebViewForm.NextInstancePath) and opens nothing.
using Client.Web.Forms;

internal static class StartProgram
{
    static async Task Main(string[] args)
    {
        // Relative paths then resolve against the program's folder, wherever it was started from.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

        var argument = args.FirstOrDefault();
        if (await WebViewForm.HandToRunning(argument))
            return;

        await using var form = new WebViewForm(argument);
        await form.RunAsync();
    }
}
