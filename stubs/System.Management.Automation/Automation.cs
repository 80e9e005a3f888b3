// Stands in for Windows PowerShell's System.Management.Automation, which Mono lacks: the script is
// handed to the real PowerShell, the dotnet tool `pwsh`, which runs it in its own process.
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace System.Management.Automation.Runspaces
{
    public enum PSThreadOptions { UseCurrentThread }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace() => new Runspace();
    }

    public sealed class Runspace : IDisposable
    {
        public ApartmentState ApartmentState { get; set; }
        public PSThreadOptions ThreadOptions { get; set; }
        public SessionStateProxy SessionStateProxy { get; } = new SessionStateProxy();
        /// <summary>
        /// Does nothing here, unlike the real Open, which readies the runspace for commands.
        /// </summary>
        public void Open() { }
        public void Dispose() { }
    }

    public sealed class SessionStateProxy
    {
        internal string Variables = "";
        /// <summary>
        /// Unlike the real SessionStateProxy, which keeps the object itself, this stub stores the
        /// value's ToString() text as a quoted literal, so the script always sees a string.
        /// </summary>
        public void SetVariable(string name, object value) =>
            Variables += "$" + name + " = '" + value.ToString().Replace("'", "''") + "'\n";
    }
}

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        private string script;
        public Runspaces.Runspace Runspace { get; set; }
        public PSDataStreams Streams { get; } = new PSDataStreams();
        public bool HadErrors => Streams.Error.Count > 0;
        public static PowerShell Create() => new PowerShell();
        public PowerShell AddScript(string script) { this.script = script; return this; }

        public void Invoke()
        {
            var start = new ProcessStartInfo("pwsh", "-NoProfile -NonInteractive -Command \". ([scriptblock]::Create([Console]::In.ReadToEnd()))\"")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true };
            start.EnvironmentVariables["NO_COLOR"] = "1";
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(Runspace.SessionStateProxy.Variables + script);
                process.StandardInput.Close();
                string line;
                while ((line = process.StandardError.ReadLine()) != null) Streams.Error.Add(line);
                process.WaitForExit();
            }
        }

        public void Dispose() { }
    }

    public sealed class PSDataStreams
    {
        public List<string> Error { get; } = new List<string>();
    }
}
