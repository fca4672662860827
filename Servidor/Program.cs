using System;
using System.Globalization;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;
using QUAVALIO;

namespace Servidor
{
    /// <summary>
    /// Start of the QUAVALIO server: reads Ejecutable/conf.xml, configures log4net, registers every
    /// manager from the remoting file that conf.xml names, and waits for the clients' calls.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            // The code was written for a Spanish server (dates as dd/MM/yyyy, decimal commas).
            CultureInfo espanol = new CultureInfo("es-ES");
            CultureInfo.DefaultThreadCurrentCulture = espanol;
            CultureInfo.DefaultThreadCurrentUICulture = espanol;
            Thread.CurrentThread.CurrentCulture = espanol;
            Thread.CurrentThread.CurrentUICulture = espanol;

            string raiz = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Configuracion).Assembly.Location));
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(raiz, "Ejecutable", "log4net.config")));

            Configuracion conf = Configuracion.Instance;
            if (conf.GetError().GetLista().Count > 0)
            {
                Console.Error.WriteLine("No configuration in " + Path.Combine(raiz, "Ejecutable", "conf.xml"));
                Environment.Exit(1);
            }
            RemotingConfiguration.Configure(conf.GetArchivoRemoting(), false);
            Console.WriteLine("QUAVALIO server listening (" + conf.GetArchivoRemoting() + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
