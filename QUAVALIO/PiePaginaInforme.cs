/*
 * Draws a footer on each PDF page: a text cell, a "Página N de" label and a small placeholder
 * template that receives the total page count only after that count is known. iText calls
 * OnOpenDocument first, which creates the template and keeps the writer, then OnEndPage after each
 * page, then OnCloseDocument. In range mode, numPagUser counts the pages of one section.
 * setIdentifier ends a section by writing its count into the current template and swapping in a
 * fresh one. OnCloseDocument fills whichever template is still open.
 */
using System;
//itextsharp
using iTextSharp.text;
using iTextSharp.text.pdf;


namespace QUAVALIO
{
   public class PiePaginaInforme: PdfPageEventHelper
        {
        private string footer;
        /// <summary>
        /// Placeholder whose content is drawn later; every page that shows it displays whatever is
        /// written into it before the document closes.
        /// </summary>
        private PdfTemplate total;
        /// <summary>
        /// Kept from OnOpenDocument so setIdentifier can create new templates outside a page event.
        /// </summary>
        private PdfWriter writerAsign;

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("PiePaginaInformePdfPageEventHelper");


          //Checks if a range of pages was set
        private bool pageNumberRange = false;
        /// <summary>
        /// Pages counted so far in the current section; each OnEndPage in range mode increments it
        /// before printing.
        /// </summary>
        private int numPagUser = 1;
        /// <summary>
        /// Identifier 0 means no section has started yet, so the first setIdentifier call has no
        /// earlier template to fill.
        /// </summary>
        private int Identifier = 0, IdentifierNow = 0;
        private int pageNumberActual = 0;
        public void setPageNumberRange(bool val)
        {
            this.pageNumberRange = val;
        }
        public int getPageNumberActual()
        {
            return this.pageNumberActual;
        }
        public void setIdentifier(int value)
        {

            IdentifierNow = value;

            // Repeating the same identifier only resets the counter; the template stays shared
            // with earlier pages of that section.
            if (this.Identifier != this.IdentifierNow)
            {
                if (this.Identifier != 0)
                {
                    iTextSharp.text.Font blackFont = FontFactory.GetFont(FontFactory.TIMES_ROMAN, 8, iTextSharp.text.Font.BOLD, BaseColor.Black);
                    Paragraph para = new Paragraph();
                    para.Add(new Chunk(String.Format(numPagUser.ToString(), ""), blackFont));
                    // Writes the finished section's page count into the template already placed on
                    // its pages, at offset (6,6) inside the 30x16 box.
                    ColumnText.ShowTextAligned(this.total, Element.ALIGN_LEFT, para, 6, 6, 0);
                    // The old template now holds its count, so later sections get their own one
                    // instead of overwriting it.
                    this.total = writerAsign.DirectContent.CreateTemplate(30, 16);
                }

                this.Identifier = this.IdentifierNow;
            } //if

            // Runs on every call, so the next page printed becomes page 1 of the section.
            numPagUser = 0;
        } //function

        /* Inserts the document footer */
        public void setFooter(string footer)
        {
            this.footer = footer;
        } //function


        /* Initializes the template object
         * */
        public override void OnOpenDocument(PdfWriter writer, Document document)
        {


            // Must exist before the first OnEndPage, which places it as an image on every page.
            total = writer.DirectContent.CreateTemplate(30, 16);
            writerAsign = writer;

        } //function

        /* This event is but after the page is finished. */
        public override void OnEndPage(PdfWriter writer, Document document)
        {
            _logger.Info("PdfPageEventHelper footer con el número de pagina PAGINA REAL" + writer.PageNumber);

            //Fonts
            iTextSharp.text.Font blackFont = FontFactory.GetFont(FontFactory.TIMES_ROMAN, 8, iTextSharp.text.Font.BOLD, BaseColor.Black);


            //Pagesize
            Rectangle page = document.PageSize;

            if (this.pageNumberRange == true)
            {
                // The page number shown in range mode is counted per section rather than taken
                // from the writer.
                numPagUser = numPagUser + 1;

                //Create a table
                PdfPTable table = new PdfPTable(3);
                try
                {
                    table.WidthPercentage = 100;
                    table.TotalWidth = 527;
                    // Relative widths over 527 points: about 395 for the footer text, 121 for the
                    // label and 10.5 for the total template.
                    table.SetWidths(new int[] { 75, 23, 2 });

                    //Dibujando el footer
                    Paragraph p1 = new Paragraph();
                    p1.Add(new Chunk(footer, blackFont));
                    PdfPCell c1 = new PdfPCell(p1);
                    c1.Border = 0;
                    table.AddCell(c1);

                    //Numeracion
                    p1 = new Paragraph();
                    p1.Add(new Chunk(string.Format("Página {0} de ", numPagUser.ToString()), blackFont));
                    c1 = new PdfPCell(p1);
                    c1.HorizontalAlignment = Element.ALIGN_RIGHT;
                    c1.Border = 0;
                    table.AddCell(c1);

                    //Total de paginas
                    c1 = new PdfPCell(Image.GetInstance(total));
                    c1.HorizontalAlignment = Element.ALIGN_LEFT;
                    c1.Border = 0;
                    table.AddCell(c1);

                    // Draws all rows with the left edge at x=34 and the top 30 points above the
                    // page's bottom edge.
                    table.WriteSelectedRows(0, -1, 34, page.GetBottom(30), writer.DirectContent);

                    // Records the writer's absolute page number, which getPageNumberActual
                    // returns, even in range mode.
                    this.pageNumberActual = writer.PageNumber;
                } //try
                catch (DocumentException de)
                {
                    throw de;
                } // fin try
            } //if pageNumberRange
            else
            {
                //Create a table
                PdfPTable table = new PdfPTable(3);
                try
                {
                    table.WidthPercentage = 100;
                    table.TotalWidth = 527;
                    table.SetWidths(new int[] { 75, 23, 2 });

                    //Dibujando el footer
                    Paragraph p1 = new Paragraph();
                    p1.Add(new Chunk(footer, blackFont));
                    PdfPCell c1 = new PdfPCell(p1);
                    c1.Border = 0;
                    table.AddCell(c1);

                    //Numeracion
                    p1 = new Paragraph();
                    // Uses the writer's absolute page number, so numbering runs across the whole
                    // document.
                    p1.Add(new Chunk(string.Format("Página {0} de ", writer.PageNumber), blackFont));
                    c1 = new PdfPCell(p1);
                    c1.HorizontalAlignment = Element.ALIGN_RIGHT;
                    c1.Border = 0;
                    table.AddCell(c1);



                    //Total de paginas
                    c1 = new PdfPCell(Image.GetInstance(total));
                    c1.HorizontalAlignment = Element.ALIGN_LEFT;
                    c1.Border = 0;
                    table.AddCell(c1);

                    table.WriteSelectedRows(0, -1, 34, page.GetBottom(30), writer.DirectContent);

                    this.pageNumberActual = writer.PageNumber;
                } //try
                catch (DocumentException de)
                {
                    throw de;
                } // fin try



            }

        } //function

        /* On document close triggers the total number of pages on the template */
        public override void OnCloseDocument(PdfWriter writer, Document document)
        {

            iTextSharp.text.Font blackFont = FontFactory.GetFont(FontFactory.TIMES_ROMAN, 8, iTextSharp.text.Font.BOLD, BaseColor.Black);
            if (this.pageNumberRange == true)
            {
                Paragraph p = new Paragraph();
                // Fills the last open section's template with its count; earlier sections were
                // filled by setIdentifier.
                p.Add(new Chunk((numPagUser).ToString(), blackFont));
                ColumnText.ShowTextAligned(total, Element.ALIGN_LEFT, p, 6, 6, 0);
            }
            else
            {
                Paragraph p = new Paragraph();
                // Subtracts one, treating the writer's page number at close as one past the last
                // page written.
                p.Add(new Chunk((writer.PageNumber - 1).ToString(), blackFont));
                ColumnText.ShowTextAligned(total, Element.ALIGN_LEFT, p, 6, 6, 0);
            }
        } //fin function
    } //class
} //namespace
