using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;

namespace Servidor
{
    /// <summary>
    /// Mono's SOAP server formatter hands every argument to the method through
    /// Convert.ChangeType(value, parameterType), which cannot make an int? or a double?: every
    /// manager method with such a parameter (LoadComunidadById(int?), SaveSuelo(..., double?)...)
    /// answered a fault. This sink stands before the soap formatter in the remoting file and reads
    /// the calls to those methods itself: Mono's own message building, with those arguments given
    /// as null to it and then set to their value (converted to the underlying type); the reply is
    /// written by Mono's own code too. Calls to other methods go on to the soap formatter as before.
    /// </summary>
    public class ArgumentosSoapProvider : IServerChannelSinkProvider
    {
        public ArgumentosSoapProvider(IDictionary propiedades, ICollection datos) { }
        public IServerChannelSinkProvider Next { get; set; }
        public void GetChannelData(IChannelDataStore datos) { }
        public IServerChannelSink CreateSink(IChannelReceiver canal)
        {
            return new ArgumentosSoap(Next.CreateSink(canal), canal);
        }
    }

    class ArgumentosSoap : IServerChannelSink
    {
        static readonly Type Formateador = typeof(SoapServerFormatterSink).Assembly.GetType("System.Runtime.Remoting.Channels.SoapMessageFormatter");
        readonly IServerChannelSink siguiente;
        readonly IChannelReceiver canal;

        public ArgumentosSoap(IServerChannelSink siguiente, IChannelReceiver canal)
        {
            this.siguiente = siguiente;
            this.canal = canal;
        }

        public IServerChannelSink NextChannelSink { get { return siguiente; } }
        public IDictionary Properties { get { return null; } }

        public ServerProcessing ProcessMessage(IServerChannelSinkStack pila, IMessage peticion, ITransportHeaders cabeceras, Stream flujo,
            out IMessage respuesta, out ITransportHeaders cabecerasRespuesta, out Stream flujoRespuesta)
        {
            string url = (string)cabeceras[CommonTransportKeys.RequestUri], uri;
            canal.Parse(url, out uri);
            Type tipo = peticion == null && cabeceras["SOAPAction"] != null ? RemotingServices.GetServerTypeForUri(uri ?? url) : null;
            MethodInfo m = null;
            if (tipo != null)
            {
                var copia = new MemoryStream();
                flujo.CopyTo(copia);
                copia.Position = 0;
                string metodo = Metodo(copia);
                m = tipo.GetMethods().FirstOrDefault(x => x.Name == metodo && x.GetParameters().Any(p => Nullable.GetUnderlyingType(p.ParameterType) != null));
                flujo = copia;
                flujo.Position = 0;
            }
            if (m == null)
                return siguiente.ProcessMessage(pila, peticion, cabeceras, flujo, out respuesta, out cabecerasRespuesta, out flujoRespuesta);

            object formateador = Activator.CreateInstance(Formateador, true);
            var mensaje = new SoapMessage();
            new SoapFormatter { TopObject = mensaje, FilterLevel = TypeFilterLevel.Full }.Deserialize(flujo);
            object[] valores = mensaje.ParamValues;
            ParameterInfo[] ps = m.GetParameters();
            mensaje.ParamValues = valores.Select((v, i) => Nullable.GetUnderlyingType(ps[i].ParameterType) != null ? null : v).ToArray();
            var llamada = (IMethodCallMessage)Formateador.GetMethod("BuildMethodCallFromSoapMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(formateador, new object[] { mensaje, uri ?? url });
            for (int i = 0; i < ps.Length; i++)
            {
                Type t = Nullable.GetUnderlyingType(ps[i].ParameterType);
                if (t != null && valores[i] != null)
                    llamada.Args[i] = Convert.ChangeType(valores[i], t, CultureInfo.InvariantCulture);
            }
            ServerProcessing fin;
            try { fin = siguiente.ProcessMessage(pila, llamada, cabeceras, null, out respuesta, out cabecerasRespuesta, out flujoRespuesta); }
            catch (Exception e) { respuesta = new ReturnMessage(e, llamada); fin = ServerProcessing.Complete; }
            var args = new object[] { respuesta, null };
            object sobre = Formateador.GetMethod("BuildSoapMessageFromMethodResponse", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(formateador, args);
            cabecerasRespuesta = (ITransportHeaders)args[1];
            flujoRespuesta = new MemoryStream();
            new SoapFormatter().Serialize(flujoRespuesta, sobre);
            flujoRespuesta.Position = 0;
            return fin;
        }

        // The name of the method called: the first element inside the SOAP Body.
        static string Metodo(Stream flujo)
        {
            var lector = System.Xml.XmlReader.Create(flujo, new System.Xml.XmlReaderSettings { CloseInput = false });
            if (!lector.ReadToFollowing("Body", "http://schemas.xmlsoap.org/soap/envelope/")) return null;
            while (lector.Read())
                if (lector.NodeType == System.Xml.XmlNodeType.Element) return lector.LocalName;
            return null;
        }

        public void AsyncProcessResponse(IServerResponseChannelSinkStack pila, object estado, IMessage mensaje, ITransportHeaders cabeceras, Stream flujo)
        {
            throw new NotSupportedException();
        }

        public Stream GetResponseStream(IServerResponseChannelSinkStack pila, object estado, IMessage mensaje, ITransportHeaders cabeceras)
        {
            return null;
        }
    }
}
