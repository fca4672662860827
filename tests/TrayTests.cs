using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using NotifyIcon2CS;
using Xunit;

// Job S2: the tray program (NotifyIcon2CS). Each test gives it its own install folder: bin/ as working folder,
// Ejecutable/conf_default.xml at version 2.0.0 pointing at the update stand-in (a static HTTP server over www/, started
// here on a free port). The server it starts and stops is the real one (bin/Servidor.exe, through the service stand-in).
public class TrayTests : IDisposable
{
    readonly string raiz = Path.Combine(Path.GetTempPath(), "tray_" + Guid.NewGuid().ToString("N"));
    readonly string cwd = Environment.CurrentDirectory;
    readonly int puerto;
    readonly Process web;
    readonly List<string> avisos = new List<string>();   // the texts of the message boxes the program showed
    readonly System.Windows.Forms.Timer cerrador = new System.Windows.Forms.Timer { Interval = 100 };

    public TrayTests()
    {
        // First what needs the display, so that a failure here leaves nothing behind.
        cerrador.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                avisos.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                f.Close();
            }
        };
        cerrador.Start();
        var l = new TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start(); puerto = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; l.Stop();
        foreach (string d in new[] { "bin", "Ejecutable", "www", "parche/Ejecutable" }) Directory.CreateDirectory(Path.Combine(raiz, d));
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NotifyIcon2CS.exe"), Path.Combine(raiz, "bin", "NotifyIcon2CS.exe"));
        File.WriteAllText(Path.Combine(raiz, "Ejecutable", "conf_default.xml"), Conf("2.0.0"));
        web = Process.Start(new ProcessStartInfo("python3", "-m http.server " + puerto + " --bind 127.0.0.1 --directory " + Path.Combine(raiz, "www"))
            { UseShellExecute = false, RedirectStandardError = true });
        web.BeginErrorReadLine();
        for (int i = 0; i < 50 && !Escucha(puerto); i++) Thread.Sleep(100);
        Environment.CurrentDirectory = Path.Combine(raiz, "bin");
    }

    string Conf(string version)
    {
        return "<configuracion><version>" + version + "</version><servidorActualizaciones>http://127.0.0.1:" + puerto + "/</servidorActualizaciones></configuracion>";
    }

    // The update server offers `version`: a patch holding Ejecutable/conf_default.xml at that version, with its MD5 or a wrong one.
    void Ofrece(string version, bool md5Bueno)
    {
        File.WriteAllText(Path.Combine(raiz, "parche", "Ejecutable", "conf_default.xml"), Conf(version));
        string zip = Path.Combine(raiz, "www", "adorServer-" + version + ".zip");
        new FastZip().CreateZip(zip, Path.Combine(raiz, "parche"), true, null);
        string md5 = md5Bueno ? string.Concat(MD5.Create().ComputeHash(File.ReadAllBytes(zip)).Select(b => b.ToString("x2"))) : new string('0', 32);
        File.WriteAllText(Path.Combine(raiz, "www", "update.xml"), "<updates><update version=\"" + version + "\"><patch URL=\"http://127.0.0.1:" + puerto
            + "/adorServer-" + version + ".zip\" hashValue=\"" + md5 + "\" /></update></updates>");
        File.WriteAllText(Path.Combine(raiz, "www", "update-sql.pl"), "-- nothing to change");
    }

    string Version() { return XDocument.Load(Path.Combine(raiz, "Ejecutable", "conf_default.xml")).Descendants("version").Single().Value; }

    static T Campo<T>(Form1 form, string nombre) { return (T)typeof(Form1).GetField(nombre, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form); }

    static bool Escucha(int p)
    {
        try { using (var c = new TcpClient()) { c.Connect("127.0.0.1", p); return true; } }
        catch (SocketException) { return false; }
    }

    // The program started, then its window brought back with the tray menu's "Restaurar".
    static Form1 Abre()
    {
        var form = new Form1();
        form.Show();
        Application.DoEvents();
        MenuItem restaurar = Campo<ContextMenu>(form, "ContextMenu1").MenuItems[0];
        Assert.Equal("&Restaurar", restaurar.Text);
        restaurar.PerformClick();
        Application.DoEvents();
        return form;
    }

    [Fact]
    public void S2_UpdateButton_UpToDate()
    {
        Ofrece("2.0.0", true);
        Campo<Button>(Abre(), "btnUpdate").PerformClick();
        Assert.Equal(new[] { "El servidor está actualizado." }, avisos);
        Assert.Equal("2.0.0", Version());
    }

    [Fact]
    public void S2_NewerVersion_Md5Matches_PatchExtractedAndServerRunning()
    {
        Ofrece("2.0.1", true);
        new Form1();   // the program checks for updates as it starts
        Assert.StartsWith("El servidor se ha actualizado.", avisos.Single());
        Assert.Equal("2.0.1", Version());
        Assert.False(File.Exists(Path.Combine(raiz, "adorServer-2.0.1.zip")));
        Assert.True(File.Exists("update.sql"));
        Assert.True(Escucha(Servidor.Puerto));
    }

    [Fact]
    public void S2_NewerVersion_Md5Mismatch_NothingExtracted()
    {
        Ofrece("2.0.1", false);
        new Form1();
        Assert.Equal("2.0.0", Version());
        Assert.Empty(avisos);
    }

    [Fact]
    public void S2_StartStopButton_TogglesServerAndLabels()
    {
        Form1 form = Abre();
        Button boton = Campo<Button>(form, "btnSalir");
        Label estado = Campo<Label>(form, "label2");
        Assert.Equal("Versión del notificador 2.0.0", Campo<Label>(form, "label1").Text);
        bool vivo = Escucha(Servidor.Puerto);
        Assert.Equal(vivo ? "Estado del servidor: iniciado" : "Estado del servidor: parado", estado.Text);
        for (int i = 0; i < 2; i++)
        {
            boton.PerformClick();
            vivo = !vivo;
            Assert.Equal(vivo, Escucha(Servidor.Puerto));
            Assert.Equal(vivo ? "Estado del servidor: iniciado" : "Estado del servidor: parado", estado.Text);
            Assert.Equal(vivo ? "Parar" : "Iniciar", boton.Text);
        }
    }

    // S4 after the program's start-up clean-up in the install's bin/ (it deletes SQLite.Interop.dll there) and a server
    // restart: the water-needs library still loads its native SQLite library and lists its stations.
    [Fact]
    public void S2_S4_StartCleanUp_WaterNeedsLibraryStillLoads()
    {
        string bin = Path.Combine(Servidor.Raiz, "bin"), interop = Path.Combine(bin, "SQLite.Interop.dll");
        byte[] antes = File.Exists(interop) ? File.ReadAllBytes(interop) : null;
        try
        {
            Environment.CurrentDirectory = bin;
            typeof(Form1).GetMethod("removeTempFiles", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Environment.CurrentDirectory = Path.Combine(raiz, "bin");
            Button boton = Campo<Button>(Abre(), "btnSalir");
            if (Escucha(Servidor.Puerto)) boton.PerformClick();
            boton.PerformClick();
            Assert.Contains(Salidas.Filas(Soap.Call("NecesidadesHidricasManager", "GetListaEstaciones")), f => f["nombre"] == "Ejea de los Caballeros");
        }
        finally { if (antes != null && !File.Exists(interop)) File.WriteAllBytes(interop, antes); }
    }

    public void Dispose()
    {
        cerrador.Dispose();
        foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
        Environment.CurrentDirectory = cwd;
        web.Kill();
        Directory.Delete(raiz, true);
    }
}
