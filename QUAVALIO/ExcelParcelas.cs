/*
 * Builds Excel workbooks of parcel data in the temporary folder and returns the generated file
 * name. GenerarXls runs in a fixed order. GenerarNombreExcel creates the workbook object, AddSheet
 * adds the sheet, recuperarDatos runs one query into rsQuery, RellenarXls writes a header row and
 * one row per record, and SaveExcelFile writes the file. GenerarXlsSIGNoAdor runs no query and
 * writes a single column of ids taken from a comma-separated string. Header texts are read once in
 * the constructor. The incTipoUsuario and incTipoRiego flags must be the same for the query and
 * the filling step, because the filling step reads columns that only the matching query returns.
 */
using log4net;
using System;
using System.Collections;
using System.Text;
using System.Globalization;

namespace QUAVALIO
{
    /// <summary>
    /// Excel con toda la información de parcelas
    /// </summary>
    public class ExcelParcelas : CapaNegocioBase
    {

        static readonly ILog _logger = LogManager.GetLogger("ExcelParcelas");

        private IFormatProvider cultura;

        /// <summary>
        /// Rows of the last query, each a Hashtable keyed by column name or alias. It is filled by
        /// recuperarDatos and read by RellenarXls, so it stays null until a query has run.
        /// </summary>
        ArrayList rsQuery;
        //Claves para sacar datos
        string CabIdCatastro;
        string CabApellidos;
        string CabNombre;
        string CabSupCatastral;
        string CabSupRiego;
        string CabSupPrecario;
        string CabSuperficie;
        string CabPrecario;

        string CabNombreMunicipio;
        string CabParaje;

        string CabCodigoMunicipio;
        string CabPoligono;
        string CabParcela;
        string CabSubParcela;

        //propietario de la parcela

        string CabIdPropietario;

        //usuarios uso
        string CabApellidosUsuarioAgua;
        string CabApellidosUsuarioGastos;
        string CabApellidosUsuarioArrendatario;

        string CabNombreUsuarioAgua;
        string CabNombreUsuarioGastos;
        string CabNombreUsuarioArrendatario;

        string CabTipoRiego;
        /// <summary>
        /// The workbook being built. GenerarNombreExcel replaces it on every report, so each public
        /// method starts a fresh workbook and an instance holds one report at a time.
        /// </summary>
        UtilidadesExcel xls_document;
        /// <summary>
        /// The bare file name returned to the caller; file_xls below is the same name under the
        /// temporary path where the workbook is saved.
        /// </summary>
        string nameFileXls;
        string file_xls;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public ExcelParcelas()
        {
            // Every header text is looked up by key in this XML file for the fixed language "es",
            // and each key is the same as the field it fills.
            string ficheroxml = "ExcelParcelas.xml";

            cultura = new CultureInfo("es-ES", true);

            string idioma = "es";

            CabNombre = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabNombre");
            CabApellidos = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabApellidos");
            CabSupCatastral = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabSupCatastral");
            CabSupRiego = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabSupRiego");
            CabSupPrecario = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabSupPrecario");
            CabSuperficie = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabSuperficie");
            CabNombreMunicipio = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabNombreMunicipio");
            CabParaje = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabParaje");
            CabCodigoMunicipio = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabCodigoMunicipio");
            CabPoligono = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabPoligono");
            CabParcela = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabParcela");
            CabSubParcela = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabSubParcela");
            CabPrecario = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabPrecario");
            CabIdPropietario = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabIdPropietario");

            CabApellidosUsuarioAgua = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabApellidosUsuarioAgua");
            CabApellidosUsuarioGastos = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabApellidosUsuarioGastos");
            CabApellidosUsuarioArrendatario = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabApellidosUsuarioArrendatario");

            CabNombreUsuarioAgua = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabNombreUsuarioAgua");
            CabNombreUsuarioGastos = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabNombreUsuarioGastos");
            CabNombreUsuarioArrendatario = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabNombreUsuarioArrendatario");

            CabIdCatastro = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabIdCatastro");
            CabTipoRiego = Utilidades.GetCadenaXml(ficheroxml, idioma, "CabTipoRiego");
        }

        /// <summary>
        /// Genero nombre de fichero
        /// </summary>
        private void GenerarNombreExcel(string informe)
        {
            // The name is the report prefix plus the current local time as day, month, year,
            // underscore, hours, minutes, seconds. Reports with the same prefix made in different
            // seconds therefore get different names.
            this.nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            this.file_xls = Utilidades.GetPathTmp() + this.nameFileXls;

            _logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
            // This must run before AddSheet or AddCellData, since both public report methods use
            // xls_document right after this call.
            this.xls_document = new UtilidadesExcel();
            this.xls_document.SetNameFileXls(this.file_xls);
            _logger.Info("inicializado documento excel");
        }//fin GenerarNombreExcel

        /// <summary>
        /// Informe no ador de proyectos SIG
        /// </summary>
        public String GenerarXlsSIGNoAdor(String listaParcelas)
        {
            _logger.Debug("GenerarXlsSIGNoAdor");
            this.GenerarNombreExcel("ParcelasNoAdor");

            this.xls_document.AddSheet("Parcelas No Ador");

            _logger.Debug("Rellenar Xls");
            // Only the id column is written, and no database query runs for this report.
            this.RellenarXlsNoAdor(listaParcelas);

            _logger.Debug("Cerrar Xls");
            // Saving happens only after all cells are added. The value returned below is the bare
            // name, not the full path.
            this.xls_document.SaveExcelFile();

            _logger.Debug("Devolver nombre de fichero");

            return this.nameFileXls;
        }//fin GenerarXlsSIGNoAdor


        /// <summary>
        /// Método para crear el fichero excel con todas las parcelas
        /// </summary>
        /// <returns>Nombre de fichero</returns>
        public String GenerarXls(string incTipoUsuario, bool incTipoRiego, string where)
        {
            _logger.Debug("GenerarXls ExcelParcelas");
            this.GenerarNombreExcel("ExcelParcelas");

            this.xls_document.AddSheet("Parcelas");

            _logger.Debug("Recuperar Datos");
            // This must come before RellenarXls, which iterates rsQuery and reads the columns this
            // query selected under the same two flags.
            recuperarDatos(incTipoUsuario, incTipoRiego, where);

            _logger.Debug("Rellenar Xls");
            this.RellenarXls(incTipoUsuario, incTipoRiego);

            _logger.Debug("Cerrar Xls");
            this.xls_document.SaveExcelFile();


            _logger.Debug("Devolver nombre de fichero");
            return nameFileXls;
        }//fin GenerarXls

        private void RellenarXlsNoAdor(string listaParcelas)
        {
            // The split does no trimming. "12,34" puts the ids in rows 2 and 3 of column 0 under
            // the header in row 1, "12, 34" keeps the leading space of " 34", and an empty string
            // still gives one empty cell.
            string[] ids = listaParcelas.Split(',');

            Int32 contador = 1;

            this.xls_document.AddCellData(0, contador, CabIdCatastro, true);
            contador++;

            for (int i = 0; i < ids.Length; i++)
            {
                string id = ids[i];
                this.xls_document.AddCellData(0, contador, id, false);

                contador++;
            } //fin for

        }//fin RellenarXlsNoAdor

        /// <summary>
        /// Reyenar Xls
        /// </summary>
        private void RellenarXls(string incTipoUsuario, bool incTipoRiego)
        {
            // La primera fila es la cabecera
            Int32 contador = 1;
            _logger.Debug("Cabeceras");

            // Header cells pass true as the last flag and data cells pass false. Columns 0 to 9
            // are fixed; from column 10 on, the layout depends on the flags.
            this.xls_document.AddCellData(0, contador, CabIdCatastro, true);

            this.xls_document.AddCellData(1, contador, CabNombreMunicipio, true);

            this.xls_document.AddCellData(2, contador, CabCodigoMunicipio, true);

            this.xls_document.AddCellData(3, contador, CabPoligono, true);

            this.xls_document.AddCellData(4, contador, CabParcela, true);

            this.xls_document.AddCellData(5, contador, CabSubParcela, true);

            this.xls_document.AddCellData(6, contador, CabSupCatastral, true);

            this.xls_document.AddCellData(7, contador, CabSupRiego, true);
            this.xls_document.AddCellData(8, contador, CabSupPrecario, true);
            this.xls_document.AddCellData(9, contador, CabParaje, true);
            Hashtable htData;

            // columnaActual advances through the optional header cells, while columnaComun keeps
            // the start so every data row restarts at column 10 and lines up with the headers.
            // With incTipoRiego and "usuario_gastos", for example, the columns are: 10 riego, 11
            // owner id, 12 surnames, 13 name, 14 Tipo Uso, 15 user surnames, 16 user name.
            Int32 columnaActual = 10;
            Int32 columnaComun = 10;


            if (incTipoRiego)
            {
                this.xls_document.AddCellData(columnaActual++, contador, CabTipoRiego, true);
            }

            //columna despues indicador riego
            this.xls_document.AddCellData(columnaActual++, contador, CabIdPropietario, true);
            this.xls_document.AddCellData(columnaActual++, contador, CabApellidos, true);
            this.xls_document.AddCellData(columnaActual++, contador, CabNombre, true);

            // "ninguno" is the only value that leaves out the usage columns, and the comparison is
            // case-sensitive.
            if (!incTipoUsuario.Equals("ninguno"))
            {
                this.xls_document.AddCellData(columnaActual++, contador, "Tipo Uso", true);

                switch (incTipoUsuario)
                {

                    case "usuario_agua": //usuario Agua
                        this.xls_document.AddCellData(columnaActual++, contador, CabApellidosUsuarioAgua, true);
                        this.xls_document.AddCellData(columnaActual++, contador, CabNombreUsuarioAgua, true);
                        break;
                    case "usuario_gastos": //usuario gastos
                        this.xls_document.AddCellData(columnaActual++, contador, CabApellidosUsuarioGastos, true);
                        this.xls_document.AddCellData(columnaActual++, contador, CabNombreUsuarioGastos, true);
                        break;

                    case "usuario_arrendatario": //usuario arrendatario

                        this.xls_document.AddCellData(columnaActual++, contador, CabApellidosUsuarioArrendatario, true);
                        this.xls_document.AddCellData(columnaActual++, contador, CabNombreUsuarioArrendatario, true);
                        break;

                    // Any other type gets the water-user header texts, while its data still comes
                    // from the uso column that recuperarDatos picks from incTipoUsuario.
                    default:
                        this.xls_document.AddCellData(columnaActual++, contador, CabApellidosUsuarioAgua, true);
                        this.xls_document.AddCellData(columnaActual++, contador, CabNombreUsuarioAgua, true);
                        break;
                }//fin switch
            }//fin if no es ninguno
            contador++;
            _logger.Debug("Antes bucle");


            // One sheet row is written per query row, starting at row 2 and in the query's
            // id_catastro order.
            for (int i = 0; i < rsQuery.Count; i++)
            {               

                // Values are read by column alias. A key missing from the Hashtable gives null and
                // ToString then throws, which is why the optional keys below are read only under
                // the same flags used to build the query.
                htData = (Hashtable)rsQuery[i];

                //Sacar datos  
                string id_catastro = htData["id_catastro"].ToString();
                string paraje = htData["paraje"].ToString();
                string municipio = htData["municipio"].ToString();
                string poligono = htData["poligono"].ToString();
                string parcela = htData["parcela"].ToString();
                string subparcela = htData["subparcela"].ToString();
                // Surnames are joined with one space, so an empty second surname leaves a trailing
                // space.
                string apellidos = htData["apellido1"].ToString() + " " + htData["apellido2"].ToString();
                string nombre = htData["nombre"].ToString();
                string codigoMunicipio = htData["codigo_catastral"].ToString();
                // Int32.Parse and double.Parse here use the thread's current culture rather than
                // the cultura field. An empty or non-numeric value throws FormatException and
                // stops the whole report.
                Int32 idpropietario = Int32.Parse(htData["id_usuario_propietario"].ToString());

                double supCatastral = 0;
                double supRiego = 0;
                double supPrecario = 0;


                supCatastral = double.Parse(htData["sup_catastral"].ToString());

                supRiego = double.Parse(htData["sup_riego"].ToString());

                supPrecario = double.Parse(htData["sup_precario"].ToString());

                string apellidosuso = "";
                string nombreuso = "";
                string tipouso = "";
                if (!incTipoUsuario.Equals("ninguno"))
                {
                    //sacar datos usuario
                    apellidosuso = htData["incapellido1"].ToString() + " " + htData["incapellido2"].ToString();
                    nombreuso = htData["incnombre"].ToString();
                    tipouso = htData["tipo"].ToString();
                }


                this.xls_document.AddCellData(0, contador, id_catastro, false);
                this.xls_document.AddCellData(1, contador, municipio, false);
                this.xls_document.AddCellData(2, contador, codigoMunicipio, false);
                this.xls_document.AddCellData(3, contador, poligono, false);
                this.xls_document.AddCellData(4, contador, parcela, false);
                this.xls_document.AddCellData(5, contador, subparcela, false);
                // Surfaces are written as numbers with the format #,0.0000, which groups thousands
                // and shows four decimals; the owner id below uses #,0.
                this.xls_document.AddCellData(6, contador, supCatastral, false, "#,0.0000");
                this.xls_document.AddCellData(7, contador, supRiego, false, "#,0.0000");
                this.xls_document.AddCellData(8, contador, supPrecario, false, "#,0.0000");
                this.xls_document.AddCellData(9, contador, paraje, false);

                int columnaActualBucle = columnaComun;


                //aqui metemos el riego si toca
                if (incTipoRiego)
                {
                    // This column exists in the row only when the query added it through the
                    // irrigation LEFT JOIN.
                    string riego = htData["riego"].ToString();
                    this.xls_document.AddCellData(columnaActualBucle++, contador, riego, false);
                }

                this.xls_document.AddCellData(columnaActualBucle++, contador, idpropietario, false, "#,0");
                this.xls_document.AddCellData(columnaActualBucle++, contador, apellidos, false);
                this.xls_document.AddCellData(columnaActualBucle++, contador, nombre, false);

                if (!incTipoUsuario.Equals("ninguno"))
                {
                    this.xls_document.AddCellData(columnaActualBucle++, contador, tipouso, false);
                    this.xls_document.AddCellData(columnaActualBucle++, contador, apellidosuso, false);
                    this.xls_document.AddCellData(columnaActualBucle++, contador, nombreuso, false);
                }//fin if incluir usos

                contador++;
            }//fin for				
        }//fin RellenarXls

        /// <summary>
        /// Builds the select list, table list and conditions as strings, hands them to the
        /// inherited database object, and stores the returned rows in rsQuery.
        /// </summary>
        private void recuperarDatos(string incTipoUsuario, bool incTipoRiego, string where)
        {
            //Query
            string campos = "DISTINCT parcela.id_catastro, municipio.nombre as municipio, municipio.codigo_catastral, parcela.poligono, parcela.parcela, parcela.subparcela, parcela.sup_catastral, parcela.sup_riego, parcela.sup_precario,";
            campos += " paraje.nombre as paraje, parcela.id_usuario_propietario, usuario.apellido1, usuario.apellido2, usuario.nombre";

            // parcela must stay last in this list, because the irrigation LEFT JOIN appended below
            // attaches to it and uses parcela.id in its ON clause.
            string tablas = " municipio, paraje, usuario, parcela";

            // These joins are written as conditions, so a parcel without a matching municipality,
            // paraje or owner row is left out.
            string condicion = "municipio.id = parcela.id_municipio AND parcela.id_usuario_propietario = usuario.id AND paraje.id = parcela.id_paraje";

            string campoorden = "parcela.id_catastro";


            if (incTipoRiego)
            {
                campos += " ,tipo_riego.riego";
                // The LEFT JOIN keeps parcels that have no irrigation type. A parcel with several
                // types gives one row per type, since DISTINCT removes only identical rows.
                tablas += " LEFT JOIN (rel_tipo_riego_parcela LEFT JOIN tipo_riego ON rel_tipo_riego_parcela.id_tipo_riego = tipo_riego.id) ON parcela.id = rel_tipo_riego_parcela.id_parcela";

            }

            if (!incTipoUsuario.Equals("ninguno"))
            {
                //solo caracteres validos en nombre de columna
                StringBuilder tipoUsuarioColumna = new StringBuilder();
                // Only ASCII letters, digits and underscores are kept to build the column name.
                // "usuario_agua" gives uso.id_usuario_agua, and "usuario-agua" gives
                // uso.id_usuarioagua.
                foreach (char caracter in incTipoUsuario)
                {
                    if ((caracter >= 'a' && caracter <= 'z') || (caracter >= 'A' && caracter <= 'Z') || (caracter >= '0' && caracter <= '9') || caracter == '_')
                    {
                        tipoUsuarioColumna.Append(caracter);
                    }
                }

                campos += " ,uso.tipo, usuario2.apellido1 as incapellido1, usuario2.apellido2 as incapellido2, usuario2.nombre as incnombre";
                // The alias usuario2 lets the user of the use be joined separately from the owner,
                // who is joined as usuario.
                tablas += " , uso, uso_activo, usuario as usuario2"; 

                // Only uses with a uso_activo row and a user in the chosen column are joined.
                // Parcels without such a use drop out of the report, and a parcel with several
                // active uses appears once per use.
                condicion += "  AND parcela.id = uso.id_parcela AND uso.id = uso_activo.id_uso AND uso.id_" + tipoUsuarioColumna.ToString() + " = usuario2.id";
            }

            // An empty where adds nothing, while a null where throws on Length. Any other text is
            // appended after AND as given.
            if (where.Length > 0)
            {
                condicion += " AND " + where;
            }

            this.database.SetSelect(campos);
            this.database.SetFrom(tablas, "", "");
            this.database.SetWhere(condicion);
            // Rows are ordered by id_catastro, and that is the order in which they appear in the
            // sheet.
            this.database.SetOrderBy(campoorden);
            rsQuery = this.database.EjecutaSelect();
        }//fin recuperar datos
    }
}
