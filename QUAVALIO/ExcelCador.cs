using System;
using log4net;

namespace QUAVALIO
{
    /// <summary>
    /// Spreadsheet of the intake requests to the basin authority (CADOR), the Excel twin of the
    /// request list CadorManager.GetListaPeticion gives the client, with its filters: the dates
    /// bound fecha_se_quiere when given, tipoUso and toma are where-fragments the client
    /// builds. Columns as in the requests report InformePeticionLANVELIN (its labels): date wanted,
    /// intake, denomination, use type, amount asked; then a total row. Returns the file name,
    /// written in Utilidades.GetPathTmp().
    /// </summary>
    public class ExcelCador
    {
        private static readonly ILog _logger = LogManager.GetLogger("ExcelCador");

        public string GenerarXls(string fecha, string fechaFin, string tipoUso, string toma)
        {
            string nombreXML = "InformePeticionLANVELIN.xml";
            string idioma = "es";
            IFormatProvider cultura = new System.Globalization.CultureInfo("es-ES", true);

            string nameFileXls = "ExcelCador" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            UtilidadesExcel xls_document = new UtilidadesExcel();
            xls_document.SetNameFileXls(Utilidades.GetPathTmp() + nameFileXls);
            xls_document.AddSheet("Peticiones CADOR");

            int row = 1;
            xls_document.AddCellData(0, row, Utilidades.GetCadenaXml(nombreXML, idioma, "CabFechaPeticion"), true);
            xls_document.AddCellData(1, row, Utilidades.GetCadenaXml(nombreXML, idioma, "CabToma"), true);
            xls_document.AddCellData(2, row, Utilidades.GetCadenaXml(nombreXML, idioma, "CabDenominacion"), true);
            xls_document.AddCellData(3, row, Utilidades.GetCadenaXml(nombreXML, idioma, "CabTipoUso"), true);
            xls_document.AddCellData(4, row, Utilidades.GetCadenaXml(nombreXML, idioma, "CabCantidad"), true);

            // An empty list comes back as null, a failed query as the Error: both leave the sheet
            // with its header and a zero total.
            Cador[] peticiones = new CadorManager().GetListaPeticion(fecha, fechaFin, tipoUso, toma) as Cador[];
            double total = 0;
            if (peticiones != null)
            {
                foreach (Cador peticion in peticiones)
                {
                    row++;
                    xls_document.AddCellData(0, row, peticion.GetFechaSeQuiere().ToString("d", cultura), false);
                    xls_document.AddCellData(1, row, peticion.GetToma(), false);
                    xls_document.AddCellData(2, row, peticion.GetDenominacion(), false);
                    xls_document.AddCellData(3, row, peticion.GetTipoUso(), false);
                    xls_document.AddCellData(4, row, peticion.GetCantidadPedida(), false, "#,0");
                    total += peticion.GetCantidadPedida();
                }
            }
            row++;
            xls_document.AddCellData(3, row, "Cantidad Total pedida a la CHE", true);
            xls_document.AddCellData(4, row, total, true, "#,0");

            _logger.Debug("Guardar " + nameFileXls);
            xls_document.SaveExcelFile();
            return nameFileXls;
        }
    }
}
