// Stand-in for the Windows service manager as NotifyIcon2CS reaches it through System.ServiceProcess.ServiceController
// (Mono's ServiceController throws NotImplementedException on Linux). NotifyIcon2CS compiles this file instead of
// referencing the framework's System.ServiceProcess. Only the members Form1.cs calls.
// The one service it knows is "ador2-server", the QUAVALIO server bin/Servidor.exe, started and stopped the way
// the project does it by hand: scripts/start-server.sh (starts `mono Servidor.exe` in bin/, writes its process id
// to bin/Servidor.pid, returns once it listens) and scripts/stop-server.sh. Installed = bin/Servidor.exe exists;
// Running = bin/Servidor.pid names a live process whose command line holds Servidor.exe.
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, Running = 4 }

    public class ServiceController
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        public ServiceController(string name) { ServiceName = name; }

        public string ServiceName { get; private set; }

        public static ServiceController[] GetServices()
        {
            return File.Exists(Path.Combine(Bin, "Servidor.exe"))
                ? new[] { new ServiceController("ador2-server") } : new ServiceController[0];
        }

        public ServiceControllerStatus Status
        {
            get { return IsServer(Pid()) ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public void Start()
        {
            if (Script("start-server.sh") != 0)
                throw new InvalidOperationException("Cannot start service ador2-server on computer '.'.");
        }

        public void Stop()
        {
            int pid = Pid();
            Script("stop-server.sh");
            while (IsServer(pid)) Thread.Sleep(200);   // gone, so its port is free again
        }

        public void WaitForStatus(ServiceControllerStatus desired)
        {
            while (Status != desired) Thread.Sleep(200);
        }

        public void Close() { }

        static int Script(string name)
        {
            var p = Process.Start(new ProcessStartInfo("bash", Path.Combine(Bin, "..", "scripts", name)) { UseShellExecute = false });
            p.WaitForExit();
            return p.ExitCode;
        }

        static int Pid()
        {
            int pid;
            try { return int.TryParse(File.ReadAllText(Path.Combine(Bin, "Servidor.pid")).Trim(), out pid) ? pid : 0; }
            catch (IOException) { return 0; }
        }

        // A dead or reaped process has no command line.
        static bool IsServer(int pid)
        {
            try { return pid != 0 && File.ReadAllText("/proc/" + pid + "/cmdline").Contains("Servidor.exe"); }
            catch (IOException) { return false; }
        }
    }
}
