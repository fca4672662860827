using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Metadata;
using System.Text;
using System.Xml.Linq;
using Npgsql;
using Xunit;

// Test support: the server started as the README starts it, a SOAP client that calls a manager
// the way the remoting clients do, and a look at the database.
public sealed class Servidor : IDisposable
{
    public static readonly string Raiz = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Servidor).Assembly.Location));
    // The port of remoting.config and the database of conf.xml.
    public static readonly int Puerto = int.Parse(XDocument.Load(Path.Combine(Raiz, "Ejecutable", "remoting.config")).Descendants("channel").First().Attribute("port").Value);
    public static readonly string BaseDatos = XDocument.Load(Path.Combine(Raiz, "Ejecutable", "conf.xml")).Descendants("nombre").First().Value;
    bool iniciado;

    // Started and stopped by the README's scripts, so that bin/Servidor.pid names it (the tray's service stand-in reads it).
    public Servidor()
    {
        // Mono's binary remoting client sink leaves each reply open, so the client-activated calls
        // would wait forever for one of the 2 connections a ServicePoint has by default: the limit
        // is raised for the server's ServicePoint, whether or not an earlier class (TrayTests) made it.
        System.Net.ServicePointManager.DefaultConnectionLimit = 1000;
        System.Net.ServicePointManager.FindServicePoint(new Uri("http://127.0.0.1:" + Puerto)).ConnectionLimit = 1000;
        if (Escucha()) return;
        iniciado = Script("start-server.sh") == 0;
        Assert.True(Escucha(), "the server did not start");
    }

    static int Script(string nombre)
    {
        var p = Process.Start(new ProcessStartInfo("bash", Path.Combine(Raiz, "scripts", nombre)) { UseShellExecute = false });
        p.WaitForExit();
        return p.ExitCode;
    }

    static bool Escucha()
    {
        try { using (var c = new TcpClient()) { c.Connect("127.0.0.1", Puerto); return true; } }
        catch (SocketException) { return false; }
    }

    public void Dispose()
    {
        if (iniciado) Script("stop-server.sh");
    }
}

[CollectionDefinition("servidor")]
public class ServidorCollection : ICollectionFixture<Servidor> { }

// A .NET remoting client for the client-activated managers (A) and the objects the well-known ones
// give back (W): their calls don't pass the server's SOAP argument sink, and Mono's SOAP formatter
// can't give their Nullable<T> parameters or values, so they go through the binary formatter the
// server's channel also takes. Priority 2 puts its channel ahead of AdminTests' SOAP client one.
public static class Remoto
{
    static readonly string Url = "http://127.0.0.1:" + Servidor.Puerto;

    static Remoto()
    {
        ChannelServices.RegisterChannel(new HttpClientChannel(new Hashtable { { "name", "binario" }, { "priority", "2" } }, new BinaryClientFormatterSinkProvider()), false);
    }

    public static T W<T>() { return (T)Activator.GetObject(typeof(T), Url + "/" + typeof(T).Name + ".soap"); }
    public static object A(Type t) { return Activator.CreateInstance(t, null, new object[] { new UrlAttribute(Url + "/QUAVALIO") }); }
    public static T A<T>() { return (T)A(typeof(T)); }
}

public static class Soap
{
    static readonly Assembly Quavalio = Assembly.LoadFrom(Path.Combine(Servidor.Raiz, "bin", "QUAVALIO.dll"));

    // Calls manager.method with the arguments in order, as a SOAP remoting client does, and
    // returns the reply's Body.
    public static XElement Call(string manager, string method, params object[] args)
    {
        MethodInfo m = Quavalio.GetType("QUAVALIO." + manager).GetMethods().First(x => x.Name == method && x.GetParameters().Length == args.Length);
        // The action a .NET client sends: the SoapMethod attribute's, or the default one of a method without it.
        string action = System.Runtime.Remoting.SoapServices.GetSoapActionFromMethodBase(m);
        var body = new StringBuilder();
        ParameterInfo[] ps = m.GetParameters();
        for (int i = 0; i < args.Length; i++)
            body.Append(Elemento(ps[i].Name, args[i]));
        string sobre = "<SOAP-ENV:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><SOAP-ENV:Body>"
            + "<i2:" + method + " xmlns:i2=\"http://schemas.microsoft.com/clr/nsassem/QUAVALIO." + manager + "/QUAVALIO\">" + body + "</i2:" + method + "></SOAP-ENV:Body></SOAP-ENV:Envelope>";
        var web = new WebClient { Encoding = Encoding.UTF8 };
        web.Headers["SOAPAction"] = "\"" + action + "\"";
        web.Headers["Content-Type"] = "text/xml; charset=utf-8";
        string respuesta;
        try { respuesta = web.UploadString("http://127.0.0.1:" + Servidor.Puerto + "/" + manager + ".soap", sobre); }
        catch (WebException e) when (e.Response != null) { using (e.Response) respuesta = new StreamReader(e.Response.GetResponseStream()).ReadToEnd(); }
        return XDocument.Parse(respuesta).Descendants().First(e => e.Name.LocalName == "Body");
    }

    static string Elemento(string nombre, object valor)
    {
        if (valor == null) return "<" + nombre + " xsi:null=\"1\"/>";
        string texto = valor is DateTime ? ((DateTime)valor).ToString("yyyy-MM-ddTHH:mm:ss")
            : valor is bool ? ((bool)valor ? "true" : "false")
            : Convert.ToString(valor, System.Globalization.CultureInfo.InvariantCulture);
        // A double goes typed as a .NET client sends it; untyped, the server would read it with its es-ES culture.
        string tipo = valor is double ? " xsi:type=\"xsd:double\"" : "";
        return "<" + nombre + tipo + ">" + System.Security.SecurityElement.Escape(texto) + "</" + nombre + ">";
    }

    // The texts of every element with that name anywhere in the reply.
    public static string[] Valores(this XElement cuerpo, string nombre)
    {
        return cuerpo.Descendants().Where(e => e.Name.LocalName == nombre).Select(e => e.Value).ToArray();
    }

    public static string Valor(this XElement cuerpo, string nombre)
    {
        return cuerpo.Valores(nombre).FirstOrDefault();
    }
}

public static class Db
{
    public static object Scalar(string sql, params object[] valores)
    {
        using (var c = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=" + Servidor.BaseDatos))
        {
            c.Open();
            var cmd = new NpgsqlCommand(sql, c);
            for (int i = 0; i < valores.Length; i++) cmd.Parameters.AddWithValue("p" + i, valores[i]);
            return cmd.ExecuteScalar();
        }
    }

    // Hydrant-parcel link ids moved past every hydrant id: uso.id_punto_hidrante holds either, so
    // a query that takes one for the other then finds nothing instead of a use by chance.
    public static void EnlacesAparte()
    {
        Scalar("select setval(pg_get_serial_sequence('rel_hidrante_parcela', 'idhidranteparcela'), greatest(1000000, (select max(idhidranteparcela) from rel_hidrante_parcela)))");
    }
}

// What the reports leave and the lists answer: a generated file's place in Ejecutable/Tmp (the name
// as the server returns it, with or without its folder), a PDF's text laid out by pdftotext, and the
// rows of a reply that holds Hashtables (keys and values referenced by id).
public static class Salidas
{
    public static string Tmp(string nombre)
    {
        return Path.Combine(Servidor.Raiz, "Ejecutable", "Tmp", Path.GetFileName(nombre.Replace('\\', '/')));
    }

    public static string TextoPdf(string nombre)
    {
        var p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + Tmp(nombre) + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
        string texto = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return texto;
    }

    public static List<Dictionary<string, string>> Filas(XElement cuerpo)
    {
        var porId = cuerpo.Descendants().Where(e => e.Attribute("id") != null).ToDictionary(e => e.Attribute("id").Value);
        Func<XElement, XElement> r = e => e.Attribute("href") == null ? e : porId[e.Attribute("href").Value.Substring(1)];
        return cuerpo.Descendants().Where(e => e.Name.LocalName == "Hashtable").Select(h =>
            r(h.Element("Keys")).Elements().Select(k => r(k).Value)
                .Zip(r(h.Element("Values")).Elements().Select(v => r(v).Value), (k, v) => new { k, v })
                .ToDictionary(x => x.k, x => x.v)).ToList();
    }
}
