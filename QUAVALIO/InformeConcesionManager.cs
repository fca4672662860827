/*
 * Exposes report requests to remote SOAP clients and hands each one straight to a report
 * generator. Every method builds a new InformeCuposUsuarios or InformeConcesion instance, forwards
 * its arguments unchanged and returns that generator's string as is. No state is shared between
 * calls, and the calls need no particular order. The two cupo methods go to InformeCuposUsuarios,
 * and the four extracto methods go to InformeConcesion.
 */
using System;



namespace QUAVALIO
{
    /// <summary>
    /// The SoapType namespace and each method's SoapAction set the identifiers that SOAP clients
    /// use in their messages, so changing them changes what callers must send.
    /// </summary>
    [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:InformeConcesionManager")]
    public class InformeConcesionManager : System.MarshalByRefObject
    {
        /// <summary>
        /// The class keeps no fields, so this constructor has nothing to set up.
        /// </summary>
        public InformeConcesionManager()
        {
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:InformeConcesionManager/InformeCupos")]
        public string InformeCupos(string tipo_usuario, string fechaInicio, string fechaFin, int cupoVal, int porcentaje, string orden, string whereUsuarios)
        {
            // Each request gets a fresh generator, so nothing from one call's work carries into
            // the next.
            InformeCuposUsuarios cupos_usuarios = new InformeCuposUsuarios();
            return cupos_usuarios.GenerarInformeCuposPDF(tipo_usuario, fechaInicio, fechaFin, cupoVal, porcentaje, orden, whereUsuarios);
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:InformeConcesionManager/InformeCuposXLS")]
        public string InformeCuposXLS(bool OpExcel,string tipo_usuario, string fechaInicio, string fechaFin, int cupoVal, int porcentaje, string orden, string whereUsuarios)
        {
            InformeCuposUsuarios cupos_usuarios = new InformeCuposUsuarios();
            // OpExcel comes first in the remote signature but is passed last to the generator, so
            // keep both argument orders in step when editing either one.
            return cupos_usuarios.GenerarInformeCuposXLS(tipo_usuario, fechaInicio, fechaFin, cupoVal, porcentaje, orden, whereUsuarios, OpExcel);
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:InformeConcesionManager/ExtractoRiegoParcelaConcesiones")]
        public string ExtractoRiegoParcelaConcesiones(string tipo_usuario, string fechaInicio, string fechaFin, string infoAdicional, int cupoVal, bool incSinConsumo, string verCaudal, string whereUsuarios)
        {
            InformeConcesion extracto_riego = new InformeConcesion();
            // The Concesiones variants pass verCaudal, while the Totalizado variants below take no
            // such argument.
            return extracto_riego.GenerarExtractoRiegoParcelaConcesionesPDF(tipo_usuario, fechaInicio, fechaFin, infoAdicional, cupoVal, incSinConsumo, verCaudal, whereUsuarios);
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:InformeConcesionManager/ExtractoRiegoParcelaTotalizado")]
        public string ExtractoRiegoParcelaTotalizado(string tipo_usuario, string fechaInicio, string fechaFin, string infoAdicional, int cupoVal, bool incSinConsumo, string whereUsuarios)
        {
            InformeConcesion extracto_riego = new InformeConcesion();
            return extracto_riego.GenerarExtractoRiegoParcelaTotalizadoPDF(tipo_usuario, fechaInicio, fechaFin, infoAdicional, cupoVal, incSinConsumo, whereUsuarios);
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:InformeConcesionManager/ExtractoRiegoLineaConcesiones")]
        public string ExtractoRiegoLineaConcesiones(string tipo_usuario, string fechaInicio, string fechaFin, string infoAdicional, int cupoVal, bool incSinConsumo, string verCaudal, string whereUsuarios)
        {
            InformeConcesion extracto_riego = new InformeConcesion();
            // The Linea pair mirrors the Parcela pair above in its arguments and differs only in
            // which generator method it calls.
            return extracto_riego.GenerarExtractoRiegoLineaConcesionesPDF(tipo_usuario, fechaInicio, fechaFin, infoAdicional, cupoVal, incSinConsumo, verCaudal, whereUsuarios);
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:InformeConcesionManager/ExtractoRiegoLineaTotalizado")]
        public string ExtractoRiegoLineaTotalizado(string tipo_usuario, string fechaInicio, string fechaFin, string infoAdicional, int cupoVal, bool incSinConsumo, string whereUsuarios)
        {
            InformeConcesion extracto_riego = new InformeConcesion();
            return extracto_riego.GenerarExtractoRiegoLineaTotalizadoPDF(tipo_usuario, fechaInicio, fechaFin, infoAdicional, cupoVal, incSinConsumo, whereUsuarios);
        }
     }
}
