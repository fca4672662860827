using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;

namespace Servidor
{
    /// <summary>
    /// Two differences of Mono's SOAP server formatter from the Windows server the code was written
    /// for: it converts each argument with Convert.ChangeType, which cannot give a Nullable&lt;T&gt;
    /// ("Invalid cast from 'System.Int32' to 'System.Nullable`1'"), so every manager method with an
    /// int?/double?/DateTime? parameter failed; and it writes the reply under the en-US culture, so
    /// the texts that the entities' GetObjectData format (dates as ToShortDateString) came out as
    /// 12/13/2026. This sink, placed before the SOAP formatter in remoting.config, takes the SOAP
    /// calls to the managers: it reads the arguments as their underlying types with the
    /// same SoapFormatter, dispatches the call, and writes the SOAP reply with each project object's
    /// GetObjectData run in the server's culture. Every other request goes on to the formatters.
    /// </summary>
    public class ArgumentosSoapProvider : IServerChannelSinkProvider
    {
        public ArgumentosSoapProvider(IDictionary properties, ICollection providerData) { }

        public IServerChannelSinkProvider Next { get; set; }

        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            return new ArgumentosSoapSink(Next.CreateSink(channel));
        }

        public void GetChannelData(IChannelDataStore channelData) { }
    }

    public class ArgumentosSoapSink : IServerChannelSink
    {
        readonly IServerChannelSink siguiente;

        public ArgumentosSoapSink(IServerChannelSink siguiente) { this.siguiente = siguiente; }

        public IServerChannelSink NextChannelSink { get { return siguiente; } }
        public IDictionary Properties { get { return null; } }

        public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg, ITransportHeaders requestHeaders,
            Stream requestStream, out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            string accion = requestHeaders["SOAPAction"] as string;
            string uri = requestHeaders[CommonTransportKeys.RequestUri] as string;
            MethodInfo metodo = null;
            // The framework's own calls (activation of a client-activated manager) are left alone.
            Type tipo = uri == null || accion == null || accion.Contains("/clr/ns/System.") ? null
                : RemotingServices.GetServerTypeForUri(uri.TrimStart('/')) ?? RemotingServices.GetServerTypeForUri(uri);
            if (requestMsg == null && accion != null && tipo != null && !tipo.Assembly.GlobalAssemblyCache)
            {
                var copia = new MemoryStream();
                requestStream.CopyTo(copia);
                copia.Position = 0;
                requestStream = copia;
                metodo = Metodo(tipo, accion.Trim('"'), NombreLlamado(copia));
                copia.Position = 0;
            }
            if (metodo == null)
                return siguiente.ProcessMessage(sinkStack, requestMsg, requestHeaders, requestStream, out responseMsg, out responseHeaders, out responseStream);

            try { return Procesar(metodo, uri, requestStream, out responseMsg, out responseHeaders, out responseStream); }
            catch (Exception e)
            {
                // A request whose arguments can't be read gets a SOAP fault, as from Mono's sink.
                responseMsg = null;
                responseStream = Escribir(metodo, new SoapFault("Server", " **** " + e.GetType() + " - " + e.Message, null, null));
                responseHeaders = new TransportHeaders();
                responseHeaders["Content-Type"] = "text/xml; charset=\"utf-8\"";
                responseHeaders["__HttpStatusCode"] = "500";
                return ServerProcessing.Complete;
            }
        }

        ServerProcessing Procesar(MethodInfo metodo, string uri, Stream requestStream, out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            ParameterInfo[] ps = metodo.GetParameters();
            var llamada = new SoapMessage
            {
                MethodName = metodo.Name,
                XmlNameSpace = SoapServices.GetXmlNamespaceForMethodCall(metodo),
                ParamNames = ps.Select(p => p.Name).ToArray(),
                // Dates are read as text (Mono's reader can't build a DateTime from an element)
                // and converted below, as Mono's own formatter sink does.
                ParamTypes = ps.Select(p => Subyacente(p) == typeof(DateTime) ? typeof(string) : Subyacente(p)).ToArray()
            };
            var formato = new SoapFormatter { TopObject = llamada, FilterLevel = TypeFilterLevel.Full };
            formato.Deserialize(requestStream);
            for (int i = 0; i < ps.Length; i++)
                if (llamada.ParamValues[i] != null && !Subyacente(ps[i]).IsInstanceOfType(llamada.ParamValues[i]))
                    llamada.ParamValues[i] = Convert.ChangeType(llamada.ParamValues[i], Subyacente(ps[i]));

            var cabeceras = new ArrayList
            {
                new Header("__Uri", uri), new Header("__MethodName", metodo.Name),
                new Header("__MethodSignature", ps.Select(p => p.ParameterType).ToArray()),
                new Header("__TypeName", metodo.DeclaringType.AssemblyQualifiedName),
                new Header("__Args", llamada.ParamValues)
            };
            if (llamada.Headers != null) cabeceras.AddRange(llamada.Headers);
            var respuesta = (IMethodReturnMessage)ChannelServices.SyncDispatchMessage(new MethodCall((Header[])cabeceras.ToArray(typeof(Header))));

            Exception fallo = respuesta.Exception;
            responseStream = null;
            if (fallo == null)
            {
                try
                {
                    responseStream = Escribir(metodo, new SoapMessage
                    {
                        MethodName = metodo.Name + "Response",
                        XmlNameSpace = SoapServices.GetXmlNamespaceForMethodResponse(metodo),
                        ParamNames = metodo.ReturnType == typeof(void) ? new string[0] : new[] { "return" },
                        ParamValues = metodo.ReturnType == typeof(void) ? new object[0] : new[] { respuesta.ReturnValue },
                        ParamTypes = metodo.ReturnType == typeof(void) ? new Type[0] : new[] { metodo.ReturnType },
                        Headers = new Header[0]
                    });
                }
                catch (Exception e) { fallo = e; }
            }
            if (fallo != null)
            {
                Console.Error.WriteLine(metodo.DeclaringType.Name + "." + metodo.Name + ": " + fallo);
                responseStream = Escribir(metodo, new SoapFault("Server", " **** " + fallo.GetType() + " - " + fallo.Message, null, null));
            }
            responseHeaders = new TransportHeaders();
            responseHeaders["Content-Type"] = "text/xml; charset=\"utf-8\"";
            if (fallo != null) responseHeaders["__HttpStatusCode"] = "500";
            responseMsg = respuesta;
            return ServerProcessing.Complete;
        }

        static Stream Escribir(MethodInfo metodo, object salida)
        {
            var flujo = new MemoryStream();
            new SoapFormatter { SurrogateSelector = new CulturaServidor(metodo.DeclaringType.Assembly, System.Threading.Thread.CurrentThread.CurrentCulture) }.Serialize(flujo, salida);
            flujo.Position = 0;
            return flujo;
        }

        static Type Subyacente(ParameterInfo p)
        {
            return Nullable.GetUnderlyingType(p.ParameterType) ?? p.ParameterType;
        }

        // The manager method a SOAP call names: the type of the object at the URI (a well-known
        // manager or a client-activated one; not the framework's own services), the method
        // named by the body's element (several methods share one SoapAction), the SOAPAction
        // choosing among overloads.
        static MethodInfo Metodo(Type tipo, string accion, string nombre)
        {
            var metodos = tipo.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == nombre).ToArray();
            return metodos.FirstOrDefault(m => SoapServices.GetSoapActionFromMethodBase(m) == accion) ?? metodos.FirstOrDefault();
        }

        static string NombreLlamado(Stream peticion)
        {
            try
            {
                using (var lector = System.Xml.XmlReader.Create(peticion, new System.Xml.XmlReaderSettings { CloseInput = false }))
                {
                    while (lector.Read())
                        if (lector.NodeType == System.Xml.XmlNodeType.Element && lector.LocalName == "Body")
                        {
                            while (lector.Read() && lector.NodeType != System.Xml.XmlNodeType.Element) { }
                            return lector.NodeType == System.Xml.XmlNodeType.Element ? lector.LocalName : null;
                        }
                }
            }
            catch (System.Xml.XmlException) { }
            return null;
        }

        public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, Stream stream)
        {
            throw new NotSupportedException();
        }

        public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
        {
            return null;
        }
    }

    // Runs the GetObjectData of the project's objects in the server's culture while the
    // SoapFormatter writes them.
    class CulturaServidor : ISurrogateSelector, ISerializationSurrogate
    {
        readonly Assembly proyecto;
        readonly System.Globalization.CultureInfo cultura;

        public CulturaServidor(Assembly proyecto, System.Globalization.CultureInfo cultura) { this.proyecto = proyecto; this.cultura = cultura; }

        public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
        {
            selector = this;
            return type.Assembly == proyecto && typeof(ISerializable).IsAssignableFrom(type) ? this : null;
        }

        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            var hilo = System.Threading.Thread.CurrentThread;
            var antes = hilo.CurrentCulture;
            hilo.CurrentCulture = cultura;
            try { ((ISerializable)obj).GetObjectData(info, context); }
            finally { hilo.CurrentCulture = antes; }
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) { throw new NotSupportedException(); }
        public void ChainSelector(ISurrogateSelector selector) { }
        public ISurrogateSelector GetNextSelector() { return null; }
    }
}
