/*
 * Repeats header tables at the top of pages: tables registered through setCabeceraTabla are kept
 * in a list, and the iTextSharp page-start event adds each of them, in registration order, to
 * every page started after registration.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections;

namespace QUAVALIO
{
    public class DiaVolumenHeaderFooter : PdfPageEventHelper
    {
        //ArrayList es como un array, tiene como ventaja que puede crecer dinámicamente
        private System.Collections.ArrayList header = new System.Collections.ArrayList();
        //objeto Logger para depuracion
        private static readonly log4net.ILog _logger
           = log4net.LogManager.GetLogger("PdfPageEventHelper");
    
        public void setCabeceraTabla(PdfPTable table)
        {
            _logger.Info("Asignada Tabla de cabecera tiene  Columnas");
            // Nothing checks for duplicates, so registering the same table twice prints it twice
            // on each page.
            header.Add(table);        
        }

        public override void OnStartPage(PdfWriter writer, Document document)
        {
            _logger.Info("PdfPageEventHelper añadir la cabecera qut tiene una tabla "); 
            foreach (PdfPTable tabla in header)
                document.Add(tabla);
        }
    }
}
