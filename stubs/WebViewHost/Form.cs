// Stands in for Windows Forms' Form, which Startup.ConfigureServices takes as the main window (WinForms runs on Windows
// only): the window here is WebViewForm, a page in the user's browser.
namespace System.Windows.Forms;

public class Form;
