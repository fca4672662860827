/*
 * Repeats header tables at the top of each PDF page: tables passed to setCabeceraTabla are kept in
 * a list, and once this is the writer's page event, each new page gets them in the order they were
 * registered.
 */
using System.Collections;
using log4net;
using log4net.Config;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace QUAVALIO
{
    public class GanttVolumenHeaderFooter : PdfPageEventHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger("PdfPageEventHelper");

        private ArrayList header = new ArrayList();

        public GanttVolumenHeaderFooter()
        {
        }

        public void setCabeceraTabla(PdfPTable table)
        {
            _logger.Info("Asignada Tabla de cabecera tiene  Columnas");
            // Duplicates are kept, so registering the same table twice prints it twice per page.
            header.Add(table);
        }

        public override void OnStartPage(PdfWriter writer, Document document)
        {
            _logger.Info("PdfPageEventHelper añadir la cabecera qut tiene una tabla ");

            foreach (PdfPTable table in header)
                document.Add(table);
        }
    }
}
