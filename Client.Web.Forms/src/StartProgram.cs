/*
 * The entry point. It sets up WinForms and then hands the arguments to FormsController, whose Run
 * enforces a single instance.
 */
using System;
using System.IO;
using System.Linq;
using Client.Web.Forms;
using Microsoft.VisualBasic.ApplicationServices;

internal static class StartProgram
{
    [STAThread]
    static void Main(string[] args)
    {
        ApplicationConfiguration.Initialize();

        // Makes relative paths resolve against the executable's folder rather than the folder the
        // app was launched from.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

        var controller = new FormsController(args.FirstOrDefault());

        controller.Run(args);
    }
}
