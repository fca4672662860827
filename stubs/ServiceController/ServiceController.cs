// Stand-in for the Windows service manager as NotifyIcon2CS reaches it through System.ServiceProcess.ServiceController
// (Mono's ServiceController throws NotImplementedException on Linux). NotifyIcon2CS compiles this file instead of
// referencing the framework's System.ServiceProcess. Only the members Form1.cs calls.
// The one service it knows is "ador2-server", the QUAVALIO server: `mono Servidor.exe` (MONO_IOMAP=all) run in the
// program's folder (bin/). Installed = bin/Servidor.exe exists. Start writes the process id to bin/Servidor.pid;
// Running = that id names a live process whose command line holds Servidor.exe. Stop sends it SIGTERM.
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, Running = 4 }

    public class ServiceController
    {
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string PidFile = Path.Combine(Dir, "Servidor.pid");

        public ServiceController(string name) { ServiceName = name; }

        public string ServiceName { get; private set; }

        public static ServiceController[] GetServices()
        {
            return File.Exists(Path.Combine(Dir, "Servidor.exe"))
                ? new[] { new ServiceController("ador2-server") } : new ServiceController[0];
        }

        public ServiceControllerStatus Status
        {
            get { return Pid() != 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public void Start()
        {
            var psi = new ProcessStartInfo("mono", "Servidor.exe") { WorkingDirectory = Dir, UseShellExecute = false };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            File.WriteAllText(PidFile, Process.Start(psi).Id.ToString());
        }

        public void Stop()
        {
            int pid = Pid();
            if (pid != 0) Process.Start("kill", pid.ToString()).WaitForExit();
        }

        public void WaitForStatus(ServiceControllerStatus desired)
        {
            while (Status != desired) Thread.Sleep(200);
        }

        public void Close() { }

        // The server's process id, or 0 when it is not running (a dead or reaped process has no command line).
        static int Pid()
        {
            int pid;
            if (!File.Exists(PidFile) || !int.TryParse(File.ReadAllText(PidFile).Trim(), out pid)) return 0;
            string cmdline = "/proc/" + pid + "/cmdline";
            return File.Exists(cmdline) && File.ReadAllText(cmdline).Contains("Servidor.exe") ? pid : 0;
        }
    }
}
