using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Metadata;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

// The schema has every table and column the managers' lists read. Each list call of a
// manager that needs no argument (public Get* without parameters) is made as a client makes it;
// neither its reply nor what the server logged for it may say a relation or column does not
// exist (most lists log a failed select and answer an empty list).
[Collection("servidor")]
public class SchemaTests
{
    [Fact]
    public void ListasSinArgumentosEncuentranSusTablasYColumnas()
    {
        Assembly quavalio = Assembly.LoadFrom(Path.Combine(Servidor.Raiz, "bin", "QUAVALIO.dll"));
        var publicados = XDocument.Load(Path.Combine(Servidor.Raiz, "Ejecutable", "remoting.config")).Descendants("wellknown")
            .Select(w => w.Attribute("objectUri").Value.Replace(".soap", "")).ToList();
        string log = Path.Combine(Servidor.Raiz, "Ejecutable", "Tmp", "servidor.log");
        var falta = new Regex("(relation|column) \\S+ does not exist");
        var fallos = new List<string>();
        int llamadas = 0;
        foreach (Type t in quavalio.GetTypes().Where(t => t.Name.EndsWith("Manager") && publicados.Contains(t.Name)))
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => m.Name.StartsWith("Get") && m.GetParameters().Length == 0 && m.IsDefined(typeof(SoapMethodAttribute), true)))
            {
                long antes = Longitud(log);
                string respuesta;
                try { respuesta = Soap.Call(t.Name, m.Name).ToString(); }
                catch (Exception e) { respuesta = e.Message; }
                Match error = falta.Match(respuesta + Leer(log, antes));
                if (error.Success) fallos.Add(t.Name + "." + m.Name + ": " + error.Value);
                llamadas++;
            }
        Assert.NotEqual(0, llamadas);
        Assert.Empty(fallos);
    }

    static long Longitud(string fichero) { return File.Exists(fichero) ? new FileInfo(fichero).Length : 0; }

    // What the server wrote to its log from position desde on (all of it if the log was rolled).
    static string Leer(string fichero, long desde)
    {
        if (!File.Exists(fichero)) return "";
        using (var f = new FileStream(fichero, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            f.Position = desde <= f.Length ? desde : 0;
            return new StreamReader(f).ReadToEnd();
        }
    }
}
