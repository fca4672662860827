/*
 * Builds an .xlsx workbook with one "Usuarios" sheet listing users with their address, contact
 * details and bank account, and returns the bare file name. The constructor loads the fourteen
 * column headers from ExcelUsuarios.xml under node "es". GenerarXls then runs a fixed sequence.
 * GenerarNombreExcel names and creates the document, recuperarDatos builds and runs the SQL into
 * rsQuery, RellenarXls writes the header and one row per record, and the document is saved. These
 * steps share state through instance fields, so their order matters: the sheet needs the document
 * and the rows need rsQuery.
 */
namespace QUAVALIO
{
    using System;
    using System.Collections;
    using System.Globalization;
    using log4net;

    /// <summary>
    /// Clase encargada de montar el excel con los campos pedido por el usuario con todos los usuarios disponibles que cumplan las condiciones
    /// </summary>

    public class ExcelUsuarios : CapaNegocioBase
    {

        private IFormatProvider cultura;
        /// <summary>
        /// Rows of the last query, each a Hashtable keyed by the column aliases of the SELECT;
        /// filled by recuperarDatos and read only by RellenarXls, so it stays null until a query
        /// has run.
        /// </summary>
        private ArrayList rsQuery;


        /// <summary>
        /// Header captions for the sheet columns, each read once in the constructor; CabIdUsuario
        /// and CabCCC head columns 0 and 13.
        /// </summary>
        private string CabApellidos;
        private string CabNombre;
        private string CabDomicilio;
        private string CabNif;

        private string CabMunicipio;
        private string CabProvincia;
        private string CabCodigoPostal;

        private string CabTelefono;
        private string CabSegTelefono;
        private string CabEmail;
        private string CabIdContable;
        private string CabIdUsuario;
        private string CabCCC;
        private string CabCodigoUsuario;
        private static readonly ILog _logger = LogManager.GetLogger("ExcelUsuarios");

        #region Propiedades


        /// <summary>
        /// Created anew by each GenerarNombreExcel call, so every GenerarXls call writes a fresh
        /// workbook rather than appending to the previous one.
        /// </summary>
        private UtilidadesExcel xls_document;

        //micelaneas de ficheros hoja de excel
        private string nameFileXls;
        /// <summary>
        /// Full path in the temp folder where the workbook is saved, while nameFileXls holds only
        /// the file name that GenerarXls returns to the caller.
        /// </summary>
        private string file_xls;

        #endregion



        /// <summary>
        /// Constructor de la Clase ExcelUsuarios
        /// </summary>
        public ExcelUsuarios()
        {
            this.cultura = new CultureInfo("es-ES", true);
            // Every header uses the same file and the same "es" node, so all captions come from
            // one language section.
            string strFileXml = "ExcelUsuarios.xml";
            string nodo = "es";
            // Recogemos el valor de las cabeceras de las columnas
            this.CabNombre = Utilidades.GetCadenaXml(strFileXml, nodo, "CabNombre");
            this.CabApellidos = Utilidades.GetCadenaXml(strFileXml, nodo, "CabApellidos");
            this.CabDomicilio = Utilidades.GetCadenaXml(strFileXml, nodo, "CabDomicilio");
            this.CabNif = Utilidades.GetCadenaXml(strFileXml, nodo, "CabNif");

            this.CabMunicipio = Utilidades.GetCadenaXml(strFileXml, nodo, "CabMunicipio");
            this.CabProvincia = Utilidades.GetCadenaXml(strFileXml, nodo, "CabProvincia");
            this.CabCodigoPostal = Utilidades.GetCadenaXml(strFileXml, nodo, "CabCodigoPostal");

            this.CabTelefono = Utilidades.GetCadenaXml(strFileXml, nodo, "CabTelefono");
            this.CabSegTelefono = Utilidades.GetCadenaXml(strFileXml, nodo, "CabSegTelefono");
            this.CabEmail = Utilidades.GetCadenaXml(strFileXml, nodo, "CabEmail");
            this.CabIdContable = Utilidades.GetCadenaXml(strFileXml, nodo, "CabIdContable");
            this.CabIdUsuario = Utilidades.GetCadenaXml(strFileXml, nodo, "CabIdUsuario");
            this.CabCCC = Utilidades.GetCadenaXml(strFileXml, nodo, "CabCCC");
            this.CabCodigoUsuario = Utilidades.GetCadenaXml(strFileXml, nodo, "CabCodigoUsuario");
        }

        #region Métodos


        /// <summary>
        /// Metodo para generar el nombre del excel en el arhivo de texto
        /// </summary>
        /// <param name="informe"></param>
        private void GenerarNombreExcel(string informe)
        {
            // The timestamp is day, month, four-digit year, an underscore, then 24-hour hours,
            // minutes and seconds, so the name changes only once per second.
            this.nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            // The name is appended straight to GetPathTmp's result, so that path must already end
            // with a separator.
            this.file_xls = Utilidades.GetPathTmp() + this.nameFileXls;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + this.file_xls);
            this.xls_document = new UtilidadesExcel();
            this.xls_document.SetNameFileXls(this.file_xls);
            _logger.Info("inicializado documento excel");
        }

        /// <summary>
        /// Runs the whole export. The where text is added verbatim to the SQL as an extra
        /// condition, and tipoUsuario picks which role of user is listed. The return value is the
        /// file name without the temp folder.
        /// </summary>
        public string GenerarXls(string where, string tipoUsuario)
        {
            _logger.Debug("GenerarXls ExcelUsuarios");
            this.GenerarNombreExcel("ExcelUsuarios");
            // The sheet can only be added once GenerarNombreExcel has created the document, and it
            // must exist before any cell is written.
            this.xls_document.AddSheet("Usuarios");

            _logger.Debug("Recuperar Datos");
            this.recuperarDatos(where, tipoUsuario);

            _logger.Debug("Rellenar Xls");
            this.RellenarXls();

            _logger.Debug("Cerrar Xls");
            // Saving comes last, after RellenarXls has written every row, so the file on disk
            // holds the complete sheet.
            this.xls_document.SaveExcelFile();
            _logger.Debug("Devolver nombre de fichero");
            return this.nameFileXls;
        }

        /// <summary>
        /// Rellenamos el xls y ponemos la cabecera con los datos obtenidos.<br/>
        /// IdUsuario|CodigoUsuario|Propietario|Nif|Direccion|Codigo Postal
        ///Municipio|Provincia|Telefono|Segundo Telefono|Email|IdContable |IBAN
        /// </summary>
        private void RellenarXls()
        {
            // The header is written at row 1 and the first record at row 2, so record i of rsQuery
            // lands on row i + 2.
            int j = 1; // Índice de inserción. Primera fila a 1 por la cabecera

            _logger.Debug("Cabeceras");
            //Metemos la cabecera
            this.xls_document.AddCellData(0, j, this.CabIdUsuario, true);
            this.xls_document.AddCellData(1, j, this.CabCodigoUsuario, true);
            this.xls_document.AddCellData(2, j, this.CabApellidos, true);
            this.xls_document.AddCellData(3, j, this.CabNombre, true);
            this.xls_document.AddCellData(4, j, this.CabNif, true);

            this.xls_document.AddCellData(5, j, this.CabDomicilio, true);
            this.xls_document.AddCellData(6, j, this.CabCodigoPostal, true);
            this.xls_document.AddCellData(7, j, this.CabMunicipio, true);
            this.xls_document.AddCellData(8, j, this.CabProvincia, true);

            this.xls_document.AddCellData(9, j, this.CabTelefono, true);
            this.xls_document.AddCellData(10, j, this.CabSegTelefono, true);
            this.xls_document.AddCellData(11, j, this.CabEmail, true);
            this.xls_document.AddCellData(12, j, this.CabIdContable, true);
            this.xls_document.AddCellData(13, j, this.CabCCC, true);

            j++;

            _logger.Debug("Antes bucle");

            //Recorremos el arraylist para obtener los datos
            for (int i = 0; i < this.rsQuery.Count; i++)
            {


                Hashtable data = (Hashtable)this.rsQuery[i];
                // Each key must exist in the Hashtable, because ToString on a missing entry
                // throws, and id must parse as an int.
                int idUsuario = int.Parse(data["id"].ToString());

                string provincia = data["provincia"].ToString();
                string municipio = data["municipio"].ToString();
                string direccion = data["calle_numero"].ToString();
                string codPostal = data["codigo_postal"].ToString();

                string nif = data["nif"].ToString();
                // Both surnames are joined with one space, so a user whose apellido2 is "" gets
                // "Garcia " with a trailing space.
                string propietario = data["apellido1"].ToString() + " " + data["apellido2"].ToString();
                string nombre = data["nombre"].ToString();

                string telefono = data["telefono"].ToString();
                string segTelefono = data["segundo_telefono"].ToString();
                string email = data["email"].ToString();

                string idContable = data["id_contable"].ToString();


                // Five bank fields are joined with hyphens, e.g. "ES12", "1234", "5678", "90",
                // "0123456789" give "ES12-1234-5678-90-0123456789".
                string ibancc = data["iban"].ToString() + "-" + data["id_banco"].ToString() + "-" + data["sucursal"].ToString() + "-" + data["digito_control"].ToString() + "-" + data["cuenta_corriente"].ToString();

                //este campo cambia segun el num usuario
                string codigoUsuario = data["codigo_usuario"].ToString();


                // The id is written as a number with format "#,0", which shows thousands grouping
                // and no decimals.
                this.xls_document.AddCellData(0, j, idUsuario, false, "#,0");
                // An empty codigo_usuario leaves column 1 blank for that row; any other value must
                // parse as an int or int.Parse throws.
                if (codigoUsuario.Length > 0)
                {
                    int codUsuario = int.Parse(codigoUsuario);
                    this.xls_document.AddCellData(1, j, codUsuario, false, "#,0");
                }
                this.xls_document.AddCellData(2, j, propietario, false);
                this.xls_document.AddCellData(3, j, nombre, false);
                this.xls_document.AddCellData(4, j, nif, false);

                this.xls_document.AddCellData(5, j, direccion, false);
                this.xls_document.AddCellData(6, j, codPostal, false);
                this.xls_document.AddCellData(7, j, municipio, false);
                this.xls_document.AddCellData(8, j, provincia, false);

                this.xls_document.AddCellData(9, j, telefono, false);
                this.xls_document.AddCellData(10, j, segTelefono, false);
                this.xls_document.AddCellData(11, j, email, false);
                this.xls_document.AddCellData(12, j, idContable, false);
                this.xls_document.AddCellData(13, j, ibancc, false);
                j++;
            }
        }


        /// <summary>
        /// Metodo encargado de obtener los datos del Excel
        /// </summary>
        /// <param name="where"></param>
        /// <param name="tipoUsuario"></param>
        private void recuperarDatos(string where, string tipoUsuario)
        {
            // camposFrom has no parcela or uso join, so the query built from it lists every user
            // that has a municipality and province, whatever their role.
            string @select, camposFrom = "municipio, provincia, usuario left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario) on usuario.id=banco_usuario.id_usuario";
            string @campos;
            string consulta;
            // from1 to from4 reach usuario through a different role: owner of a parcela, or
            // arrendatario, agua or gastos user of a uso. The last three keep only uses present in
            // uso_activo, and all four left join the active bank account.
            string from1 = " FROM municipio, provincia, usuario inner join parcela on usuario.id = parcela.id_usuario_propietario left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario) on usuario.id=banco_usuario.id_usuario";
            string from2 = " FROM municipio, provincia, usuario inner join (uso inner join parcela on uso.id_parcela = parcela.id inner join uso_activo on uso.id = uso_activo.id_uso) on uso.id_usuario_arrendatario = usuario.id left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario) on usuario.id=banco_usuario.id_usuario";
            string from3 = " FROM municipio, provincia, usuario inner join (uso inner join parcela on uso.id_parcela = parcela.id inner join uso_activo on uso.id = uso_activo.id_uso) on uso.id_usuario_agua = usuario.id left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario) on usuario.id=banco_usuario.id_usuario";
            string from4 = " FROM municipio, provincia, usuario inner join (uso inner join parcela on uso.id_parcela = parcela.id inner join uso_activo on uso.id = uso_activo.id_uso) on uso.id_usuario_gastos = usuario.id left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario) on usuario.id=banco_usuario.id_usuario";
            // The aliases here, such as municipio and provincia, are the Hashtable keys that
            // RellenarXls reads. Renaming one breaks that lookup.
            string campos_de_usuario = "DISTINCT municipio.nombre as municipio, usuario.codigo_usuario,usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.telefono, usuario.segundo_telefono, provincia.nombre as provincia, usuario.email,";
            campos_de_usuario += "usuario.id_contable, usuario.id, usuario.codigo_postal, usuario.calle_numero, usuario.nif, banco_usuario.iban, banco_usuario.id_banco, banco_usuario.sucursal, banco_usuario.digito_control, banco_usuario.cuenta_corriente";

            //where
            string where_municipio_provincia = "municipio.id = usuario.id_municipio AND municipio.id_provincia = provincia.id";
            // Sorted by first surname, second surname, then name, both in single queries and
            // across the whole UNION.
            string orden = "apellido1,apellido2, nombre";

            //cuando es una union de todas no puede ir duplicado el propietario
            if (where.Length > 0)
            {
                select = "SELECT " + campos_de_usuario;
                where_municipio_provincia = " WHERE " + where_municipio_provincia + " AND " + where;
                // Lists the result columns by their unqualified names, in SELECT order, and is
                // passed with the query text to EjecutaSelect.
                campos = "municipio,codigo_usuario,apellido1, apellido2, nombre, telefono, segundo_telefono, provincia, email,id_contable, id, codigo_postal, calle_numero, nif, iban, id_banco, sucursal, digito_control, cuenta_corriente";

                // The default is the UNION of all four roles. UNION drops identical rows, so a
                // user with several roles and the same bank data appears once.
                consulta = select + from1 + where_municipio_provincia + " UNION " + select + from2 + where_municipio_provincia + " UNION " + select + from3 + where_municipio_provincia + " UNION " + select + from4 + where_municipio_provincia + " ORDER BY " + orden;
                switch (tipoUsuario)
                {
                    case "propietario": consulta = select + from1 + where_municipio_provincia + " ORDER BY " + orden; break;
                    case "arrendatario": consulta = select + from2 + where_municipio_provincia + " ORDER BY " + orden; break;
                    case "agua": consulta = select + from3 + where_municipio_provincia + " ORDER BY " + orden; break;
                    case "gastos": consulta = select + from4 + where_municipio_provincia + " ORDER BY " + orden; break;
                }
                this.rsQuery = database.EjecutaSelect(consulta, @campos);// rsQuery es el objeto que ira recogiendo los datos
            }
            else
            {
                if (tipoUsuario.Equals("todos"))//no tienen que estar repetidos los propietarios en el union
                {
                    database.SetSelect(@campos_de_usuario);
                    database.SetFrom(camposFrom, "", "");
                    database.SetWhere(where_municipio_provincia);
                    database.SetOrderBy(orden);
                    this.rsQuery = database.EjecutaSelect();
                }
                else
                {
                    // The same query texts as the filtered branch, but the WHERE holds only the
                    // join condition between municipio, usuario and provincia.
                    select = "SELECT " + campos_de_usuario;
                    campos = "municipio,codigo_usuario,apellido1, apellido2, nombre, telefono, segundo_telefono, provincia, email,id_contable, id, codigo_postal, calle_numero, nif, iban, id_banco, sucursal, digito_control, cuenta_corriente";
                    where_municipio_provincia = " WHERE " + where_municipio_provincia;
                    consulta = select + from1 + where_municipio_provincia + " UNION " + select + from2 + where_municipio_provincia + " UNION " + select + from3 + where_municipio_provincia + " UNION " + select + from4 + where_municipio_provincia + " ORDER BY " + orden;
                    switch (tipoUsuario)
                    {
                        case "propietario": consulta = select + from1 + where_municipio_provincia + " ORDER BY " + orden; break;
                        case "arrendatario": consulta = select + from2 + where_municipio_provincia + " ORDER BY " + orden; break;
                        case "agua": consulta = select + from3 + where_municipio_provincia + " ORDER BY " + orden; break;
                        case "gastos": consulta = select + from4 + where_municipio_provincia + " ORDER BY " + orden; break;
                    }
                    this.rsQuery = database.EjecutaSelect(consulta, @campos);
                }
            }
        }
        #endregion
    }
}
