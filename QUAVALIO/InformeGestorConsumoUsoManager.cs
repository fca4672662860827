/*
 * Exposes PDF generation over .NET Remoting, passing each call's two integers unchanged to a new
 * InformeGestorConsumosUso and returning its string.
 */
using System; 
using System.Xml.Serialization; 
using System.Runtime.Remoting; 
using System.Runtime.Remoting.Lifetime; 
using System.Runtime.Remoting.Messaging; 
using System.Runtime.Remoting.Metadata; 
using System.Runtime.Remoting.Metadata.W3cXsd2001; 
using System.Runtime.Remoting.Proxies; 
using System.Runtime.Remoting.Services; 
using System.Security.Policy; 
using System.Security.Principal; 
using System.ServiceProcess; 

namespace QUAVALIO
{
    /// <summary>
    /// Deriving from MarshalByRefObject means remote clients call through a proxy, so the work runs
    /// in the hosting process.
    /// </summary>
    [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:InformeGestorConsumoUsoManager")]
    public class InformeGestorConsumoUsoManager : System.MarshalByRefObject
    {
        [SoapMethod(SoapAction="uri:InformeGestorConsumoUsoManager/GenerarPdf")]
        public  string GenerarPdf(System.Int32 id,System.Int32 opcion)
        {
            // A new instance per call keeps calls from sharing state through this class.
            InformeGestorConsumosUso informe = new InformeGestorConsumosUso();

            return informe.GenerarPdf(id, opcion);
        }

    }
}
