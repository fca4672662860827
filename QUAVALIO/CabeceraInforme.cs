/*
 * Builds a two-column report header table and writes it at the top of every page of a PDF. Each
 * Generate method fills a fresh Pdf helper's table, used only as a table builder, and keeps the
 * result in tablaCabecera. setCabeceraTabla then appends that table to the header list, which
 * OnStartPage adds to the document at the start of each page. So a Generate method must run before
 * setCabeceraTabla, or a null entry is appended.
 */
using System;
using System.Collections;
using iTextSharp.text.pdf;
using log4net;
using iTextSharp.text;

namespace QUAVALIO
{
    /// <summary>
    /// Clase CabeceraInforme que representa una clase que es un PdfPageEventHelper para controlar
    /// y es la forma en la que implementamos la cabecera pegada y una única linea de código para 
    /// añadirla
    /// </summary>
    public class CabeceraInforme : PdfPageEventHelper
    {
        /// <summary>
        /// Every table stored here is printed on each page, so calling setCabeceraTabla twice
        /// prints the header twice.
        /// </summary>
        private ArrayList header = new ArrayList();

        /// <summary>
        /// Stays null until one of the Generate methods runs.
        /// </summary>
        private PdfPTable tablaCabecera = null;
        public void GenerateCabecera(string nombreInforme, string nombreComunidad, IFormatProvider cultura)
        {
            Pdf pdf = new Pdf();
            int idTable = pdf.CrearTabla(2);
            pdf.SetTamanyoFuenteMedia();
            // Relative widths: the left column gets 65% of the full-width table.
            float[] widths = new float[] { 65f, 35f };
            pdf.setAnchoDeColumnasTabla(idTable, widths);

            //Le asigno alineamiento a cada celda
            ArrayList align1 = new ArrayList();
            _logger.Info("Asignar alineacion");
            align1.Add("izquierda");
            align1.Add("derecha");

            // Alignment is looked up by cell position within each row, so cell 1 is left-aligned
            // and cell 2 right-aligned.
            pdf.SetAlignTabla(idTable, align1);


            ArrayList dc1 = new ArrayList();


            _logger.Info("Celda de la izquierda");
            // A two-item cell renders its first item in bold and its second in normal weight, for
            // example "Informe X" followed by " Creado el" and the short date in the given
            // culture.
            dc1.Add(pdf.CrearDatosCelda((object)nombreInforme, (object)(" Creado el " + System.DateTime.Now.ToString("d", cultura))));
            _logger.Info("Celda derecha");
            dc1.Add(pdf.CrearDatosCelda((object)nombreComunidad));

            pdf.SetColorCelda("blanco");
            pdf.CeldasBordeAbajo(idTable, dc1);


            // A borderless row of empty cells leaves blank space under the bottom rule.
            dc1 = new ArrayList();
            dc1.Add(pdf.CrearDatosCelda(""));
            dc1.Add(pdf.CrearDatosCelda(" "));
            pdf.SetColorCelda("blanco");
            pdf.CrearCeldasSinBorde(idTable, dc1);
            
            tablaCabecera = pdf.GetTabla(idTable);
        }


        public void GenerateCabeceraSinFecha(string nombreInforme, string nombreComunidad, IFormatProvider cultura)
        {
            Pdf pdf = new Pdf();
            int idTable = pdf.CrearTabla(2);
            pdf.SetTamanyoFuenteMedia();
            float[] widths = new float[] { 70f, 30f };
            pdf.setAnchoDeColumnasTabla(idTable, widths);

            //Le asigno alineamiento a cada celda
            ArrayList align1 = new ArrayList();
            _logger.Info("Asignar alineacion");
            align1.Add("izquierda");
            align1.Add("derecha");

            pdf.SetAlignTabla(idTable, align1);


            ArrayList dc1 = new ArrayList();


            _logger.Info("Celda de la izquierda");
            dc1.Add(pdf.CrearDatosCelda((object)nombreInforme));
            _logger.Info("Celda derecha");
            dc1.Add(pdf.CrearDatosCelda((object)nombreComunidad));

            pdf.SetColorCelda("blanco");
            pdf.CeldasBordeAbajo(idTable, dc1);


            dc1 = new ArrayList();
            dc1.Add(pdf.CrearDatosCelda(""));
            dc1.Add(pdf.CrearDatosCelda(" "));
            pdf.SetColorCelda("blanco");
            pdf.CrearCeldasSinBorde(idTable, dc1);

            tablaCabecera = pdf.GetTabla(idTable);
        }

        /// <summary>
        /// Appends the most recently generated table.
        /// </summary>
        public void setCabeceraTabla()
        {
            _logger.Info("Asignada Tabla de cabecera tiene  Columnas");
            header.Add(tablaCabecera);

        }
        /// <summary>
        /// Runs at the start of each new page.
        /// </summary>
        public override void OnStartPage(PdfWriter writer, Document document)
        {
            _logger.Info("PdfPageEventHelper añadir la cabecera qut tiene una tabla ");
            foreach (PdfPTable table in header)
                document.Add(table);

        }

        private static readonly ILog _logger = LogManager.GetLogger("CabeceraInformePdfPageEventHelper");    
    }
}
