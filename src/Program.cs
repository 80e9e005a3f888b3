/*
 * Starts the desktop app by running Scythe.ps1, found next to the executable, inside an in-process
 * PowerShell runspace on the main thread. It sets an explicit taskbar identity, checks that the
 * script exists, makes the app folder the working directory, passes that folder to the script as
 * $ScytheAppRoot, and invokes it. A missing script, a thrown exception or any error record ends in
 * an error dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading;
using System.Windows.Forms;

internal static class Program
{
    [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int SetCurrentProcessExplicitAppUserModelID(string appID);

    [STAThread]
    private static void Main()
    {
        // Set before any window is created so the app's windows share this identity.
        SetCurrentProcessExplicitAppUserModelID("Scythe.ModManager.Desktop");
        string appRoot = AppDomain.CurrentDomain.BaseDirectory;
        string script = Path.Combine(appRoot, "Scythe.ps1");

        if (!File.Exists(script))
        {
            MessageBox.Show(
                "Scythe.ps1 is missing. Reinstall the application.",
                "Scythe",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            return;
        }

        try
        {
            Environment.CurrentDirectory = appRoot;
            string source = File.ReadAllText(script);
            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            using (PowerShell pipeline = PowerShell.Create())
            {
                // Must be set before Open, so the script runs on this STA thread as Windows Forms
                // requires.
                runspace.ApartmentState = ApartmentState.STA;
                runspace.ThreadOptions = PSThreadOptions.UseCurrentThread;
                runspace.Open();
                pipeline.Runspace = runspace;
                // BaseDirectory ends with a separator, and trimming it lets the script append its
                // own.
                runspace.SessionStateProxy.SetVariable("ScytheAppRoot", appRoot.TrimEnd(Path.DirectorySeparatorChar));
                pipeline.AddScript(source);
                pipeline.Invoke();
                // Non-terminating errors do not make Invoke throw, so they are collected here, one
                // per line.
                if (pipeline.HadErrors)
                {
                    string errors = string.Join(Environment.NewLine, pipeline.Streams.Error.Select(error => error.ToString()));
                    throw new InvalidOperationException(errors);
                }
            }
        }
        catch (Exception exception)
        {
            MessageBox.Show(
                "The app could not start.\n\n" + exception.Message,
                "Scythe",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }
}
