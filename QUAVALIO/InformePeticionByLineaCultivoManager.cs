/*
 * Exposes, through .NET Remoting with SOAP metadata, one call that hands lineaHidraulica and
 * cultivo to InformePeticionByLineaCultivo.GenerarPdfHorizontal and returns its string unchanged.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using QUAVALIO;

namespace QUAVALIO
{
	[SoapType(XmlNamespace="uri:InformePeticionByLineaCultivoManager")]
	public class InformePeticionByLineaCultivoManager : MarshalByRefObject
	{
        [SoapMethod(SoapAction = "uri:InformePeticionByLineaCultivoManager/GenerarPdfHorizontal")]
        public string GenerarPdfHorizontal(string lineaHidraulica, string cultivo)
        {
            // A new instance per call means this manager keeps no state between requests.
            InformePeticionByLineaCultivo informePeticionByLineaCultivo = new InformePeticionByLineaCultivo();
            return informePeticionByLineaCultivo.GenerarPdfHorizontal(lineaHidraulica, cultivo);
        }	
	}
}
