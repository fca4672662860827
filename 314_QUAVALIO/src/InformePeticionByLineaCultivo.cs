using System;
using System.Collections;

namespace QUAVALIO
{
    public class InformePeticionByLineaCultivo : CapaNegocioBase
    {
        private string CabPeticionByLineaCultivo, CabComunidad, CabUsuario, CabFechaPeticion, CabFechaInicio, CabHoraInicio, CabFechaFin, CabHoraFin, CabCaudal, CabCaudal2, CabCultivo, CabLinea, CabHoras, CabCaudalMax, CabSuperficie;
        
        private Pdf pdf_documento;

        /// <summary>
        /// Every heading is read from the Spanish entries of InformeVale.xml once, when the object
        /// is built, so a change of language needs a new instance.
        /// </summary>
        public InformePeticionByLineaCultivo()
        {
            string nombreXML = "InformeVale.xml";
            string lang = "es";
            CabPeticionByLineaCultivo = Utilidades.GetCadenaXml(nombreXML, lang, "CabPeticionByLineaCultivo");
            CabComunidad = Utilidades.GetCadenaXml(nombreXML, lang, "CabComunidad");
            CabUsuario = Utilidades.GetCadenaXml(nombreXML, lang, "CabUsuario");
            CabFechaPeticion = Utilidades.GetCadenaXml(nombreXML, lang, "CabFechaPeticion");
            CabFechaInicio = Utilidades.GetCadenaXml(nombreXML, lang, "CabFechaInicio");
            CabHoraInicio = Utilidades.GetCadenaXml(nombreXML, lang, "CabHoraInicio");
            CabFechaFin = Utilidades.GetCadenaXml(nombreXML, lang, "CabFechaFin");
            CabHoraFin = Utilidades.GetCadenaXml(nombreXML, lang, "CabHoraFin");
            CabCaudal = Utilidades.GetCadenaXml(nombreXML, lang, "CabCaudal");
            CabCaudal2 = Utilidades.GetCadenaXml(nombreXML, lang, "CabCaudal2");
            CabCultivo = Utilidades.GetCadenaXml(nombreXML, lang, "CabCultivo");
            CabLinea = Utilidades.GetCadenaXml(nombreXML, lang, "CabLinea");
            CabHoras = Utilidades.GetCadenaXml(nombreXML, lang, "CabHoras");
            CabCaudalMax = Utilidades.GetCadenaXml(nombreXML, lang, "CabCaudalMax");
            CabSuperficie = Utilidades.GetCadenaXml(nombreXML, lang, "CabSuperficie");
            pdf_documento = new Pdf();
        }

        /// <summary>
        /// Returns the full path of the finished file; the caller owns it and decides when to
        /// delete it.
        /// </summary>
        public string GenerarPdfHorizontal(string lineaHidraulica, string cultivo)
        {
            // A random number in the file name lets several reports sit in the temporary folder at
            // once; a repeated number would reuse the same path.
            System.Random rnd = new Random();
            int num = rnd.Next();
            string pdf = Utilidades.GetPathTmp() + "TmpInformePeticionByLineaCultivo" + num + ".pdf";
            pdf_documento.CrearPdfHorizontal(pdf);
            pdf_documento.AbrirPdf();

            int tablaCabecera = pdf_documento.CrearTabla(1);
            ArrayList tituloCabecera = new ArrayList();
            tituloCabecera.Add(pdf_documento.CrearDatosCelda(CabPeticionByLineaCultivo, "", 2));
            pdf_documento.UltimasCeldasBordeAbajo(tablaCabecera, tituloCabecera);

            Comunidad comunidad = new Comunidad();
            comunidad.LoadComunidad();
            int tablaDatosPeticion = pdf_documento.CrearTabla(3);
            ArrayList cabecera = new ArrayList();
            // The community name is loaded from the data layer at each call and printed in upper
            // case; the line and crop go out exactly as passed.
            cabecera.Add(pdf_documento.CrearDatosCelda(CabComunidad, comunidad.GetNombre().ToUpper()));
            cabecera.Add(pdf_documento.CrearDatosCelda(CabLinea, lineaHidraulica));
            cabecera.Add(pdf_documento.CrearDatosCelda(CabCultivo, cultivo));
            pdf_documento.CrearCeldasSinBorde(tablaDatosPeticion, cabecera);

            // Both header tables are closed only here, after the three-column data table was
            // filled, so the title row and the community, line and crop row are emitted together
            // ahead of the request table.
            pdf_documento.CerrarTabla(tablaCabecera);
            pdf_documento.CerrarTabla(tablaDatosPeticion);

            // The table has 11 columns, one per header cell added below, so adding or removing a
            // heading means changing this count too.
            int tablaCabeceraPeticion = pdf_documento.CrearTabla(11);
            ArrayList cabeceraPeticion = new ArrayList();
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabUsuario, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabFechaPeticion, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabCaudal, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabCaudal2, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabFechaInicio, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabFechaFin, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabHoraInicio, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabHoraFin, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabHoras, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabCaudalMax, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
            pdf_documento.UltimasCeldasBordeAbajo(tablaCabeceraPeticion, cabeceraPeticion);
            pdf_documento.CerrarTabla(tablaCabeceraPeticion);

            pdf_documento.CerrarPdf();
            return pdf;
        }
    }
}
