/*
 * Builds an Excel workbook listing every land-use record that has no matching row in uso_activo,
 * with one sheet row per record. The constructor loads the column titles from
 * ExcelUsosInactivos.xml. GenerarXls then drives the export: it names and creates the workbook,
 * runs the query into rsQuery, writes the header and data rows, saves the file and returns its
 * name. rsQuery and xls_document are each filled by one step and read by the next, so the steps
 * have to run in that order.
 */
#region Importaciones

using System;
using System.Collections;
using log4net;
using System.Globalization;
using System.Data.OleDb;

#endregion

namespace QUAVALIO {
    public class ExcelUsosInactivos : CapaNegocioBase {

        #region Propedades

        private IFormatProvider cultura;

        /// <summary>
        /// Holds the query result. Each element is cast to a Hashtable and read by the column
        /// aliases listed in campos.
        /// </summary>
        private ArrayList rsQuery;

        /// <summary>
        /// Column titles read in the constructor. Only the ones passed to AddCellData in
        /// RellenarXls appear in the sheet.
        /// </summary>
        private string CabIdCatastro;
        private string CabSupCatastral;
        private string CabSuperficie;
        private string CabPrecario;
        private string CabNombreMunicipio;
        private string CabParaje;
        private string CabCodigoMunicipio;
        private string CabPoligono;
        private string CabParcela;
        private string CabSubParcela;
        private string CabPagadorAgua;
        private string CabPagadorGastos;
        private string CabArrendatario;
        private string CabTipoUso;
        private string CabFechaBaja;

        /* Variables para exportar EXCEL */
        private UtilidadesExcel xls_document;
        /// <summary>
        /// Holds the bare file name, which GenerarXls returns. file_xls holds the same name
        /// prefixed with the temporary folder path.
        /// </summary>
        private string nameFileXls;
        private string file_xls;

        private static readonly ILog _logger = LogManager.GetLogger("ExcelUsosInactivos");
        #endregion

        #region Constructores

        /// <summary>
        /// Every title is looked up under language "es" in the same XML file, so the headers come
        /// out in Spanish whatever the caller's culture.
        /// </summary>
        public ExcelUsosInactivos() {
            string fichero = "ExcelUsosInactivos.xml";
            cultura = new CultureInfo("es-ES", true);

            string leng = "es";

            CabPagadorAgua = Utilidades.GetCadenaXml(fichero, leng, "CabPagadorAgua");
            CabPagadorGastos = Utilidades.GetCadenaXml(fichero, leng, "CabPagadorGastos");
            CabArrendatario = Utilidades.GetCadenaXml(fichero, leng, "CabArrendatario");
            CabSupCatastral = Utilidades.GetCadenaXml(fichero, leng, "CabSupCatastral");
            CabSuperficie = Utilidades.GetCadenaXml(fichero, leng, "CabSuperficie");
            CabNombreMunicipio = Utilidades.GetCadenaXml(fichero, leng, "CabNombreMunicipio");
            CabParaje = Utilidades.GetCadenaXml(fichero, leng, "CabParaje");
            CabCodigoMunicipio = Utilidades.GetCadenaXml(fichero, leng, "CabCodigoMunicipio");
            CabPoligono = Utilidades.GetCadenaXml(fichero, leng, "CabPoligono");
            CabParcela = Utilidades.GetCadenaXml(fichero, leng, "CabParcela");
            CabSubParcela = Utilidades.GetCadenaXml(fichero, leng, "CabSubParcela");
            CabPrecario = Utilidades.GetCadenaXml(fichero, leng, "CabPrecario");
            CabTipoUso = Utilidades.GetCadenaXml(fichero, leng, "CabTipoUso");
            CabFechaBaja = Utilidades.GetCadenaXml(fichero, leng, "CabFechaBaja");
            CabIdCatastro = Utilidades.GetCadenaXml(fichero, leng, "CabIdCatastro");
        }

        #endregion

        #region Métodos XLS

        /// <summary>
        /// Appends a timestamp in ddMMyyyy_HHmmss form plus ".xlsx" to the report name, so exports
        /// made in different seconds do not overwrite one another in the temporary folder, while
        /// two made in the same second get the same name. This must run before any sheet or cell is
        /// added, because it creates xls_document.
        /// </summary>
        private void GenerarNombreExcel(String informe) {
            nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss")+ ".xlsx";
            file_xls = Utilidades.GetPathTmp() + nameFileXls;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
            xls_document = new UtilidadesExcel();
            xls_document.SetNameFileXls(file_xls);
            _logger.Info("inicializado documento excel");
        }

        public string GenerarXls() {
            _logger.Debug("GenerarXls ExcelUsosInactivos");
            this.GenerarNombreExcel("ExcelUsosInactivos");
            xls_document.AddSheet("Usos Inactivos");
            _logger.Debug("Recuperar Datos");
		    // Runs before RellenarXls because that method loops over rsQuery.
		    this.recuperarDatos();
            _logger.Debug("Rellenar Xls");
            this.RellenarXls();
            _logger.Debug("Cerrar Xls");
		    this.xls_document.SaveExcelFile();
            _logger.Debug("Devolver nombre de fichero");
		    // Only the bare name is returned, not file_xls with its folder.
		    return this.nameFileXls;
        }

        private void RellenarXls() {
            // Headers go on row index 1 and data starts at index 2, in the eleven columns 0 to 10.
            int row = 1;
            //escribe cabecera
            _logger.Debug("Cabeceras");
            xls_document.AddCellData(0, row, CabNombreMunicipio, true);
            xls_document.AddCellData(1, row, CabPoligono, true);
            xls_document.AddCellData(2, row, CabParcela, true);
            xls_document.AddCellData(3, row, CabSubParcela, true);
            xls_document.AddCellData(4, row, CabSupCatastral, true);
            xls_document.AddCellData(5, row, CabTipoUso, true);
            xls_document.AddCellData(6, row, CabFechaBaja, true);
            xls_document.AddCellData(7, row, CabSuperficie, true);
            xls_document.AddCellData(8, row, CabPagadorAgua, true);
            xls_document.AddCellData(9, row, CabPagadorGastos, true);
            xls_document.AddCellData(10, row, CabArrendatario, true);

            row += 1;
            _logger.Debug("Antes bucle");
            Hashtable h;

            // When the query returns no rows, only the header row is written.
            for (int i = 0; i < rsQuery.Count; i++) {
                h = (Hashtable)rsQuery[i];

                String as_Municipio = h["municipio"].ToString(); //nombre
                String as_Poligono = h["poligono"].ToString();
                String as_Parcela = h["parcela"].ToString();
                String as_Subparcela = h["subparcela"].ToString();
                String as_Tipo = h["tipo"].ToString();

                // The date is parsed from its text form using the current culture. A value that
                // does not parse as a date throws and stops the export before the file is saved.
                DateTime ad_fecha = DateTime.Parse(h["fecha_baja"].ToString());

                // Each person is shown as first surname, second surname and name, joined by single
                // spaces.
                String as_Agua = h["aguaap1"].ToString() + " " + h["aguaap2"].ToString() + " " + h["aguanom"].ToString();
                String as_Arr = h["arrap1"].ToString() + " " + h["arrap2"].ToString() + " " + h["arrnom"].ToString();
                String as_Gastos = h["gasap1"].ToString() + " " + h["gasap2"].ToString() + " " + h["gasnom"].ToString();


                // The surface shown depends on the use type, whose text must exactly match one of
                // the five names; any other type leaves 0. For example, a "Ganadero" record shows
                // supgan, the hect_equiparadas value, while an "Agrícola" record shows supagr. The
                // other surface columns are not exported.
                double ad_Superficie = 0;

                if (as_Tipo.Equals("Agrícola")){
                    ad_Superficie = double.Parse(h["supagr"].ToString());
                } else if (as_Tipo.Equals("Precario")){
                    ad_Superficie = double.Parse(h["suppre"].ToString());
                } else if (as_Tipo.Equals("Ganadero")){
                    ad_Superficie = double.Parse(h["supgan"].ToString());
                } else if (as_Tipo.Equals("Industrial")){
                    ad_Superficie = double.Parse(h["supind"].ToString());
                } else if (as_Tipo.Equals("Urbano")){
                    ad_Superficie = double.Parse(h["supurb"].ToString());
                }

                double ad_Sup_catastral = 0;
                    // sup_catastral has no coalesce in the query, so it is parsed exactly as the
                    // query returns it.
                    ad_Sup_catastral = double.Parse(h["sup_catastral"].ToString());

                xls_document.AddCellData(0, row, as_Municipio, false);
                xls_document.AddCellData(1, row, as_Poligono, false);
                xls_document.AddCellData(2, row, as_Parcela, false);
                xls_document.AddCellData(3, row, as_Subparcela, false);
                // Numeric cells get four decimals and a group separator, so 1234.5 is written as
                // 1,234.5000 where the comma is the group separator.
                xls_document.AddCellData(4, row, ad_Sup_catastral, false, "#,0.0000");
                xls_document.AddCellData(5, row, as_Tipo, false);
                // ToShortDateString uses the thread's current culture, not the cultura field.
                xls_document.AddCellData(6, row, ad_fecha.ToShortDateString(), false);
                xls_document.AddCellData(7, row, ad_Superficie, false, "#,0.0000");
                xls_document.AddCellData(8, row, as_Agua, false);
                xls_document.AddCellData(9, row, as_Gastos, false);
                xls_document.AddCellData(10, row, as_Arr, false);

                row += 1;
            }

        }

		/// <summary>
		/// Recupera de la base de datos los usos inactivos de cada parcela
		/// </summary>
		private void recuperarDatos() {
            // Each alias here must match a key read in RellenarXls and a name listed in campos.
            string ls_SQL = "SELECT parcela.id_catastro, municipio.nombre as municipio, parcela.poligono, parcela.parcela, parcela.subparcela, parcela.sup_catastral, agua.apellido1 as aguaap1, agua.apellido2 aguaap2, agua.nombre as aguanom,";
			ls_SQL += " arrendatario.apellido1 as arrap1, arrendatario.apellido2 as arrap2, arrendatario.nombre as arrnom, gastos.apellido1 as gasap1, gastos.apellido2 as gasap2, gastos.nombre as gasnom,";
            // coalesce turns a missing subtype row into 0, so every surface column has a value for
            // double.Parse. Agricultural and precarious uses supply superficie, while the other
            // three supply hect_equiparadas.
            ls_SQL += " uso.tipo, uso.fecha_baja, coalesce(uso_agricola.superficie,0) as supagr, coalesce(uso_precario.superficie,0) as suppre, coalesce(uso_ganadero.hect_equiparadas,0) as supgan,";
            ls_SQL += " coalesce(uso_industrial.hect_equiparadas,0) as supind, coalesce(uso_urbano.hect_equiparadas,0) as supurb";
			// The subtype tables are left-joined, so a use with no row in one of them is still
			// returned, with that table's columns null before coalesce.
			ls_SQL += " FROM parcela INNER JOIN ( uso LEFT JOIN uso_agricola ON uso.id= uso_agricola.id_uso LEFT JOIN uso_precario ON uso.id = uso_precario.id_uso ";
			ls_SQL += " LEFT JOIN uso_ganadero ON uso.id = uso_ganadero.id_uso LEFT JOIN uso_industrial ON uso.id = uso_industrial.id_uso LEFT JOIN uso_urbano ON uso.id = uso_urbano.id_uso LEFT JOIN uso_activo ON uso.id = uso_activo.id_uso";
			ls_SQL += " INNER JOIN usuario as agua ON uso.id_usuario_agua = agua.id ) INNER JOIN usuario as arrendatario ON uso.id_usuario_arrendatario = arrendatario.id inner join usuario as gastos ON uso.id_usuario_gastos = gastos.id";
            ls_SQL += " ON parcela.id = uso.id_parcela INNER JOIN municipio ON parcela.id_municipio = municipio.id";
            // Keeping only rows where the left join to uso_activo found nothing selects the
            // inactive uses. The ORDER BY fixes the order of the sheet's rows.
            ls_SQL += " WHERE uso_activo.id_uso is null ORDER BY municipio.nombre, parcela.poligono, parcela.parcela, parcela.subparcela";

            // Field names handed to EjecutaSelect alongside the SQL. They repeat the query's
            // aliases in the same order.
            String campos = "id_catastro, municipio, poligono, parcela, subparcela, sup_catastral, aguaap1, aguaap2, aguanom, arrap1, arrap2, arrnom, gasap1, gasap2, gasnom, tipo, fecha_baja, supagr, suppre, supgan, supind, supurb";

            this.rsQuery = this.database.EjecutaSelect(ls_SQL, campos);
		}

        #endregion
    }
}
