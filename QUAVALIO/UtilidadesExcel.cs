using System.IO;
using log4net;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace QUAVALIO
{
    /// <summary>
    /// Spreadsheet writer of the Excel reports (the sibling of Pdf), an .xlsx built with EPPlus.
    /// The caller names the file with its full path (usually Utilidades.GetPathTmp() + name),
    /// adds a sheet, writes cells into the sheet added last and saves. A cell is addressed as
    /// (column, row): the column counts from 0 (0 is column A), the row from 1 (row 1 is the
    /// first row). The bool sets bold; the format string is the Excel number format of the cell.
    /// </summary>
    public class UtilidadesExcel
    {
        private static readonly ILog _logger = LogManager.GetLogger("UtilidadesExcel");

        private readonly ExcelPackage paquete = new ExcelPackage();
        private ExcelWorksheet hoja;
        private string nameFileXls;
        private bool borde;

        public void SetNameFileXls(string nombre)
        {
            nameFileXls = nombre;
        }

        /// <summary>
        /// Adds a sheet; the cells written after it go into this sheet.
        /// </summary>
        public void AddSheet(string nombre)
        {
            hoja = paquete.Workbook.Worksheets.Add(nombre);
        }

        /// <summary>
        /// With true, every cell written afterwards gets a thin border on its four sides.
        /// </summary>
        public void SetBorder(bool conBorde)
        {
            borde = conBorde;
        }

        public void AddCellData(int columna, int fila, string valor, bool negrita)
        {
            Celda(columna, fila, valor, negrita, null);
        }

        public void AddCellData(int columna, int fila, string valor, bool negrita, string formato)
        {
            Celda(columna, fila, valor, negrita, formato);
        }

        public void AddCellData(int columna, int fila, double valor, bool negrita, string formato)
        {
            Celda(columna, fila, valor, negrita, formato);
        }

        public void AddCellData(int columna, int fila, int valor, bool negrita, string formato)
        {
            Celda(columna, fila, valor, negrita, formato);
        }

        private void Celda(int columna, int fila, object valor, bool negrita, string formato)
        {
            ExcelRange celda = hoja.Cells[fila, columna + 1];
            celda.Value = valor;
            if (negrita)
                celda.Style.Font.Bold = true;
            if (!string.IsNullOrEmpty(formato))
                celda.Style.Numberformat.Format = formato;
            if (borde)
                celda.Style.Border.BorderAround(ExcelBorderStyle.Thin);
        }

        /// <summary>
        /// Writes the file under the name set by SetNameFileXls, replacing one already there. A
        /// document to which no sheet was added gets one empty sheet, as a workbook needs one.
        /// </summary>
        public void SaveExcelFile()
        {
            if (paquete.Workbook.Worksheets.Count == 0)
                paquete.Workbook.Worksheets.Add("Hoja1");
            _logger.Debug("Guardar excel " + nameFileXls);
            paquete.SaveAs(new FileInfo(nameFileXls));
        }
    }
}
