using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace QUAVALIO
{
    /// <summary>
    /// SOAP client proxy of the weather-station service that DescargaDatosManager downloads from.
    /// Its address is the setting es/url of Ejecutable/HelloRegante_conf.xml. The call is a SOAP
    /// 1.1 document/literal request: SOAPAction "http://tempuri.org/hello", body
    /// &lt;hello xmlns="http://tempuri.org/"&gt; with &lt;idEstacion&gt;, &lt;fechaIni&gt; and
    /// &lt;fechaFin&gt; (dates yyyy-MM-dd); the answer &lt;helloResponse&gt; holds
    /// &lt;helloResult&gt;, the XML text of the station's daily records (Registro rows).
    /// </summary>
    [WebServiceBinding(Name = "HelloReganteSoap", Namespace = "http://tempuri.org/")]
    public class HelloRegante : SoapHttpClientProtocol
    {
        public HelloRegante()
        {
            Url = Utilidades.GetCadenaXml("HelloRegante_conf.xml", "es", "url");
        }

        [SoapDocumentMethod("http://tempuri.org/hello", RequestNamespace = "http://tempuri.org/",
            ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        public string hello(string idEstacion, string fechaIni, string fechaFin)
        {
            object[] resultado = Invoke("hello", new object[] { idEstacion, fechaIni, fechaFin });
            return (string)resultado[0];
        }
    }
}
