/*
 * Builds an Excel workbook that lists invoice data per user for one billing run, in one of two
 * layouts: users with no active bank account, or all users with their account text and summed
 * per-user expense amounts. GenerarXls is the public entry point. It names and creates the
 * workbook, fills rsQuery through recuperarDatosListado, writes a header row and one row per
 * record in RellenarXls, then saves the file and returns only its name. The tipo value "sinccc"
 * picks the first layout in each of those steps and any other value picks the second, so the SQL
 * aliases, the column-name lists, the keys read per row and the header columns must change
 * together. Header labels are loaded once in the constructor, and numbers are written as text
 * formatted with the es-ES culture.
 */
using System;
using System.Collections;

namespace QUAVALIO
{
    /// <summary>
    /// Queries run through the database member, which is not declared in this class and so comes
    /// from CapaNegocioBase. The workbook, file names and query result are kept in fields, and
    /// every GenerarXls call overwrites them.
    /// </summary>
    public class ExcelFacturacion : CapaNegocioBase
    {
        /// <summary>
        /// The es-ES culture is created in the constructor and passed to every numeric ToString in
        /// RellenarXls. Because of it, group separators are dots and the decimal separator is a
        /// comma whatever the server's own culture is.
        /// </summary>
        private System.IFormatProvider cultura;
        /// <summary>
        /// Holds the rows returned by the last query, each cast to a Hashtable and read by column
        /// name in RellenarXls. It is null until recuperarDatosListado has run, so RellenarXls
        /// relies on being called after it.
        /// </summary>
        private ArrayList rsQuery;

        /// <summary>
        /// Header labels for the sheet, each read from FacturacionExcel.xml for language "es" under
        /// a key spelled like the field. CabGastoUsuarioCantidad is used only by the full layout.
        /// </summary>
        private string CabIdUsuario;
        private string CabIdContable;
        private string CabUsuario;
        private string CabNIF;
        private string CabCalleyNumero;
        private string CabCodPostal;
        private string CabPoblacion;
        private string CabProvincia;
        private string CabTotalFactura;
        private string CabNumFactura;
        private string CabSuperficie;
        private string CabGastoUsuarioCantidad;
      
        /// <summary>
        /// The workbook under construction. GenerarNombreExcel replaces it with a new
        /// UtilidadesExcel, and that call must come before any AddSheet or AddCellData.
        /// </summary>
        UtilidadesExcel xls_document;
        /// <summary>
        /// Bare file name with no directory; this is what GenerarXls returns.
        /// </summary>
        string nameFileXls;
        /// <summary>
        /// Full target path: the directory from Utilidades.GetPathTmp followed by nameFileXls. This
        /// is the path handed to the workbook.
        /// </summary>
        string file_xls;

        /// <summary>
        /// Only sets the culture and the header labels. The workbook, file name and data are
        /// created for each export in GenerarXls, not here.
        /// </summary>
        public ExcelFacturacion()
        {
            string nombreFichero = "FacturacionExcel.xml";
            // The true argument asks .NET to honour user overrides from the machine's regional
            // settings when es-ES is the current user culture; otherwise the standard es-ES
            // separators apply.
            this.cultura = new System.Globalization.CultureInfo("es-ES", true);
            // Language code used for every label lookup below, so the labels always come from the
            // "es" entries.
            string idioma = "es";
            
            CabIdUsuario = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabIdUsuario");
            CabIdContable = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabIdContable");
            CabUsuario = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabUsuario");
            CabNIF = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabNIF");
            CabCalleyNumero = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabCalleyNumero");
            CabCodPostal = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabCodPostal");
            CabPoblacion = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabPoblacion");
            CabProvincia = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabProvincia");
            CabTotalFactura = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabTotalFactura");
            CabNumFactura = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabNumFactura");
            CabSuperficie = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabSuperficie");
            CabGastoUsuarioCantidad = Utilidades.GetCadenaXml(nombreFichero, idioma, "CabGastoUsuarioCantidad");

        }

        /// <summary>
        /// Prepares a new workbook for one export, using informe as the file name prefix. For
        /// example, "TotalesFacturacion" yields that prefix followed by day, month, four-digit
        /// year, an underscore, 24-hour hours, minutes, seconds and ".xlsx". The stamp only
        /// resolves to the second, so two exports of the same kind within the same second get the
        /// same name.
        /// </summary>
        private void GenerarNombreExcel(string informe)
        {
            // The stamp comes from DateTime.Now, so it is local server time.
            this.nameFileXls =  informe + DateTime.Now.ToString("ddMMyyyy_HHmmss")+".xlsx";
            this.file_xls = Utilidades.GetPathTmp() + this.nameFileXls;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + this.file_xls);
            // A new UtilidadesExcel object is created on every call, so each export starts from a
            // new workbook object rather than reusing the previous one.
            this.xls_document = new UtilidadesExcel();
            this.xls_document.SetNameFileXls(file_xls);
            _logger.Info("inicializado documento excel");
        }

        /// <summary>
        /// Public entry point. A tipo of "sinccc", compared case-sensitively with Equals, gives the
        /// list of users without an active bank account; any other value gives the full totals
        /// list, and a null tipo makes Equals throw. idFacturacion is the billing run id as text,
        /// and recuperarDatosListado turns non-numeric input into 0. The file itself is saved under
        /// the temporary directory.
        /// </summary>
        public string GenerarXls(string tipo, string idFacturacion)
        {
            _logger.Debug("GenerarXls Usuarios Sin CCC");
            // The sheet is added right after the workbook is created and before RellenarXls writes
            // any cells into it.
            if (tipo.Equals("sinccc"))
            {
                // The file prefix and the sheet name are separate literals, so changing one does
                // not change the other.
                GenerarNombreExcel("UsuariosnSinCCC");
                this.xls_document.AddSheet("UsuariosSinCCC");
            }
            else
            {
                GenerarNombreExcel("TotalesFacturacion");
                this.xls_document.AddSheet("TotalesFacturacion");
            }

            _logger.Debug("Recuperar Datos");
            // This call must run before RellenarXls, which iterates over the rsQuery filled here.
            recuperarDatosListado(tipo, idFacturacion);
            _logger.Debug("Rellenar Xls");
            RellenarXls(tipo);
            _logger.Debug("Cerrar Xls");
            // Saving is the last step, so the name below is returned only once SaveExcelFile has
            // returned.
            xls_document.SaveExcelFile();
            _logger.Debug("Devolver nombre de fichero");
            // nameFileXls was set by GenerarNombreExcel at the start of this same call.
            return nameFileXls;
        }

        /// <summary>
        /// Writes the header at row index 1 and one data row per record from index 2 on. It uses
        /// columns 0 to 11 for "sinccc" and 0 to 13 otherwise. The boolean passed to AddCellData is
        /// true only for header cells. Every value goes in as a string, with numbers already
        /// formatted using cultura. An empty rsQuery leaves a sheet with only the header row.
        /// </summary>
        private void RellenarXls(string tipo)
        {
            int idx_xls = 1;
            Hashtable ht = null;

            // The two headers differ in more than the extra columns. "sinccc" puts the invoice
            // total at column 9 and the invoice number at 10, the full layout swaps them, and the
            // data branches below follow the same orders.
            if (tipo.Equals("sinccc"))
            {
                //Cabecera
                this.xls_document.AddCellData(0, idx_xls, CabIdUsuario, true);
                this.xls_document.AddCellData(1, idx_xls, CabIdContable, true);
                this.xls_document.AddCellData(2, idx_xls, "Apellidos", true);
                this.xls_document.AddCellData(3, idx_xls, "Nombre", true);
                this.xls_document.AddCellData(4, idx_xls, CabNIF, true);
                this.xls_document.AddCellData(5, idx_xls, CabCalleyNumero, true);
                this.xls_document.AddCellData(6, idx_xls, CabCodPostal, true);
                this.xls_document.AddCellData(7, idx_xls, CabPoblacion, true);
                this.xls_document.AddCellData(8, idx_xls, CabProvincia, true);
                this.xls_document.AddCellData(9, idx_xls, CabTotalFactura, true);
                this.xls_document.AddCellData(10, idx_xls, CabNumFactura, true);
                this.xls_document.AddCellData(11, idx_xls, CabSuperficie, true);
            }
            else {
                // The full layout adds the per-user expense amount at column 12 and the bank
                // account text at 13. "Apellidos", "Nombre" and "CuentaBancaria" are literal
                // labels, not read from the XML file.
                this.xls_document.AddCellData(0, idx_xls, CabIdUsuario, true);
                this.xls_document.AddCellData(1, idx_xls, CabIdContable, true);
                this.xls_document.AddCellData(2, idx_xls, "Apellidos", true);
                this.xls_document.AddCellData(3, idx_xls, "Nombre", true);
                this.xls_document.AddCellData(4, idx_xls, CabNIF, true);
                this.xls_document.AddCellData(5, idx_xls, CabCalleyNumero, true);
                this.xls_document.AddCellData(6, idx_xls, CabCodPostal, true);
                this.xls_document.AddCellData(7, idx_xls, CabPoblacion, true);
                this.xls_document.AddCellData(8, idx_xls, CabProvincia, true);
                this.xls_document.AddCellData(9, idx_xls, CabNumFactura, true);
                this.xls_document.AddCellData(10, idx_xls, CabTotalFactura, true);
                this.xls_document.AddCellData(11, idx_xls, CabSuperficie, true);
                this.xls_document.AddCellData(12, idx_xls, CabGastoUsuarioCantidad, true);
                this.xls_document.AddCellData(13, idx_xls, "CuentaBancaria", true);
            }

            // Moves past the header so the first record lands on the row after it.
            idx_xls++;
            // Records are written in the order the query returned them, which is already sorted by
            // surnames, first name and municipality.
            for (int rec = 0; rec < rsQuery.Count; rec++)
            {
                // Reading a key that is missing from the Hashtable returns null, and the ToString
                // call that follows then throws. Every key read here must therefore be among the
                // selected columns.
                ht = (Hashtable)rsQuery[rec];

                string s_id = ht["id"].ToString();
                string s_id_contable = ht["id_contable"].ToString();
                // The two surnames are joined with one space, so an empty second surname leaves a
                // trailing space; for example "X" and "" give "X ".
                string apellidos = ht["apellido1"].ToString() + " " + ht["apellido2"].ToString();
                string nombre = ht["nombre"].ToString();
                string nif = ht["nif"].ToString();
                // double.Parse and int.Parse use the thread's current culture, as does the
                // ToString before them, so plain numeric values round-trip. A numero with a
                // fractional part or outside the int range makes int.Parse throw.
                double total_factura = double.Parse(ht["total_factura"].ToString());
                int numero = int.Parse(ht["numero"].ToString());
                string calle_numero = ht["calle_numero"].ToString();
                string codigo_postal = ht["codigo_postal"].ToString();
                string muni_nombre = ht["muni_nombre"].ToString();
                string prov_nombre = ht["prov_nombre"].ToString();

                // superficie is read inside each branch. The full layout also reads ccc and
                // gastousuariocantidad, which exist only in that layout's column list.
                if (tipo.Equals("sinccc"))
                {
                    double superfecie = double.Parse(ht["superficie"].ToString());
                    this.xls_document.AddCellData(0, idx_xls, s_id, false);
                    this.xls_document.AddCellData(1, idx_xls, s_id_contable, false);
                    this.xls_document.AddCellData(2, idx_xls, apellidos, false);
                    this.xls_document.AddCellData(3, idx_xls, nombre, false);
                    this.xls_document.AddCellData(4, idx_xls, nif, false);
                    this.xls_document.AddCellData(5, idx_xls, calle_numero, false);
                    this.xls_document.AddCellData(6, idx_xls, codigo_postal, false);
                    this.xls_document.AddCellData(7, idx_xls, muni_nombre, false);
                    this.xls_document.AddCellData(8, idx_xls, prov_nombre, false);
                    // With the es-ES culture, "#,0.00" writes 1234.5 as "1.234,50": digits grouped
                    // in threes with dots, and two rounded decimals after a comma.
                    this.xls_document.AddCellData(9, idx_xls, total_factura.ToString("#,0.00", this.cultura), false);
                    // "#,0" groups the invoice number as well, so 12345 is written as "12.345"
                    // rather than as plain digits.
                    this.xls_document.AddCellData(10, idx_xls, numero.ToString("#,0", this.cultura), false);
                    // The area is written with four decimals, so a combined value of 3.5 becomes
                    // "3,5000".
                    this.xls_document.AddCellData(11, idx_xls, superfecie.ToString("#,0.0000", this.cultura), false);
                }
                else
                {
                    double superfecie = double.Parse(ht["superficie"].ToString());
                    // ccc is the hyphen-joined account text built in the query, or '' when the
                    // user has no active account.
                    string ccc = ht["ccc"].ToString();
                    double gastoUsuarioCantidad = double.Parse(ht["gastousuariocantidad"].ToString());
                    this.xls_document.AddCellData(0, idx_xls, s_id, false);
                    this.xls_document.AddCellData(1, idx_xls, s_id_contable, false);
                    this.xls_document.AddCellData(2, idx_xls, apellidos, false);
                    this.xls_document.AddCellData(3, idx_xls, nombre, false);
                    this.xls_document.AddCellData(4, idx_xls, nif, false);
                    this.xls_document.AddCellData(5, idx_xls, calle_numero, false);
                    this.xls_document.AddCellData(6, idx_xls, codigo_postal, false);
                    this.xls_document.AddCellData(7, idx_xls, muni_nombre, false);
                    this.xls_document.AddCellData(8, idx_xls, prov_nombre, false);
                    this.xls_document.AddCellData(9, idx_xls, numero.ToString("#,0", this.cultura), false);
                    this.xls_document.AddCellData(10, idx_xls, total_factura.ToString("#,0.00", this.cultura), false);
                    this.xls_document.AddCellData(11, idx_xls, superfecie.ToString("#,0.0000", this.cultura), false);
                    // The expense amount also uses four decimals, so 20 becomes "20,0000".
                    this.xls_document.AddCellData(12, idx_xls, gastoUsuarioCantidad.ToString("#,0.0000", this.cultura), false);
                    this.xls_document.AddCellData(13, idx_xls, ccc, false);
                }
                // Each record gets its own row; nothing is merged on the C# side.
                idx_xls++;
            }
        }

        /// <summary>
        /// Builds the SQL for the chosen layout, runs it and stores the result in rsQuery. Both
        /// layouts combine several derived tables with FULL OUTER JOIN. There is one derived table
        /// for each of uso_agricola, uso_ganadero, uso_urbano, uso_industrial and uso_precario, one
        /// for per-user expenses and one for plain invoices, so a user present in any of them still
        /// yields a row.
        /// </summary>
        private void recuperarDatosListado(string tipo, string idFacturacion)
        {
            //exportamos los totales de una facurcion. esta se exportara totalmente o depuradas solo las de los usuarios sin CCC

            //selecionamos por usuario CCCx total/numero facturas/conceptos

            string dataColumns;
            string query;

            long idNumerico;
            // NumberStyles.Integer accepts only surrounding white space and a leading sign, so "
            // 42 " becomes 42. Input such as "42a", "4.2" or an empty string fails and falls back
            // to 0, which makes the query filter on facturacion.id = 0.
            if (!long.TryParse(idFacturacion, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out idNumerico))
            {
                idNumerico = 0;
            }
            // The id placed in the SQL text is rebuilt from the parsed long with the invariant
            // culture, so it holds only digits and an optional minus sign.
            idFacturacion = idNumerico.ToString(System.Globalization.CultureInfo.InvariantCulture);

            if (tipo.Equals("sinccc"))
            {
                // Column names in the order of the SELECT list, passed to EjecutaSelect with the
                // query. RellenarXls reads rows by these names, so renaming a column means
                // changing the alias, this list and the key together.
                dataColumns = "id,apellido1,apellido2,nombre,nif,prov_nombre,muni_nombre,calle_numero,codigo_postal,id_contable,email,total_factura,numero,superficie";
                // Each nested coalesce(x.col, x.col, coalesce(...)) yields the first non-null
                // value from a, b, c, d, e, f, g in that order. It falls back to '' or 0 when the
                // user is missing from all of them. Naming x.col twice gives the same result as
                // naming it once.
                query = "SELECT distinct coalesce(a.iduser,a.iduser,coalesce(b.iduser,b.iduser,coalesce(c.iduser,c.iduser,coalesce(d.iduser,d.iduser,coalesce(e.iduser,e.iduser,coalesce(f.iduser,f.iduser,coalesce(g.iduser,g.iduser,0))))))) as id,";
                query += " coalesce(a.apellido1,a.apellido1,coalesce(b.apellido1,b.apellido1,coalesce(c.apellido1,c.apellido1,coalesce(d.apellido1,d.apellido1,coalesce(e.apellido1,e.apellido1,coalesce(f.apellido1,f.apellido1,coalesce(g.apellido1,g.apellido1,''))))))) as apellido1,";
                query += " coalesce(a.apellido2,a.apellido2,coalesce(b.apellido2,b.apellido2,coalesce(c.apellido2,c.apellido2,coalesce(d.apellido2,d.apellido2,coalesce(e.apellido2,e.apellido2,coalesce(f.apellido2,f.apellido2,coalesce(g.apellido2,g.apellido2,''))))))) as apellido2,";
                query += " coalesce(a.nombreuser,a.nombreuser,coalesce(b.nombreuser,b.nombreuser,coalesce(c.nombreuser,c.nombreuser,coalesce(d.nombreuser,d.nombreuser,coalesce(e.nombreuser,e.nombreuser,coalesce(f.nombreuser,f.nombreuser,coalesce(g.nombreuser,g.nombreuser,''))))))) as nombre,";
                query += " coalesce(a.nif,a.nif,coalesce(b.nif,b.nif,coalesce(c.nif,c.nif,coalesce(d.nif,d.nif,coalesce(e.nif,e.nif,coalesce(f.nif,f.nif,coalesce(g.nif,g.nif,''))))))) as nif,";
                query += " coalesce(a.prov_nombre,a.prov_nombre,coalesce(b.prov_nombre,b.prov_nombre,coalesce(c.prov_nombre,c.prov_nombre,coalesce(d.prov_nombre,d.prov_nombre,coalesce(e.prov_nombre,e.prov_nombre,coalesce(f.prov_nombre,f.prov_nombre,coalesce(g.prov_nombre,g.prov_nombre,''))))))) as prov_nombre,";
                query += " coalesce(a.muni_nombre,a.muni_nombre,coalesce(b.muni_nombre,b.muni_nombre,coalesce(c.muni_nombre,c.muni_nombre,coalesce(d.muni_nombre,d.muni_nombre,coalesce(e.muni_nombre,e.muni_nombre,coalesce(f.muni_nombre,f.muni_nombre,coalesce(g.muni_nombre,g.muni_nombre,''))))))) as muni_nombre,";
                query += " coalesce(a.calle_numero,a.calle_numero,coalesce(b.calle_numero,b.calle_numero,coalesce(c.calle_numero,c.calle_numero,coalesce(d.calle_numero,d.calle_numero,coalesce(e.calle_numero,e.calle_numero,coalesce(f.calle_numero,f.calle_numero,coalesce(g.calle_numero,g.calle_numero,''))))))) as calle_numero,";
                query += " coalesce(a.codigo_postal,a.codigo_postal,coalesce(b.codigo_postal,b.codigo_postal,coalesce(c.codigo_postal,c.codigo_postal,coalesce(d.codigo_postal,d.codigo_postal,coalesce(e.codigo_postal,e.codigo_postal,coalesce(f.codigo_postal,f.codigo_postal,coalesce(g.codigo_postal,g.codigo_postal,''))))))) as codigo_postal,";
                query += " coalesce(a.id_contable,a.id_contable,coalesce(b.id_contable,b.id_contable,coalesce(c.id_contable,c.id_contable,coalesce(d.id_contable,d.id_contable,coalesce(e.id_contable,e.id_contable,coalesce(f.id_contable,f.id_contable,coalesce(g.id_contable,g.id_contable,''))))))) as id_contable,";
                query += " coalesce(a.email,a.email,coalesce(b.email,b.email,coalesce(c.email,c.email,coalesce(d.email,d.email,coalesce(e.email,e.email,coalesce(f.email,f.email,coalesce(g.email,g.email,''))))))) as email,";
                query += " coalesce(a.total_factura,a.total_factura,coalesce(b.total_factura,b.total_factura,coalesce(c.total_factura,c.total_factura,coalesce(d.total_factura,d.total_factura,coalesce(e.total_factura,e.total_factura,coalesce(f.total_factura,f.total_factura,coalesce(g.total_factura,g.total_factura,0))))))) as total_factura,";
                query += " coalesce(a.numero,a.numero,coalesce(b.numero,b.numero,coalesce(c.numero,c.numero,coalesce(d.numero,d.numero,coalesce(e.numero,e.numero,coalesce(f.numero,f.numero,coalesce(g.numero,g.numero,0))))))) as numero,";
                // Areas are added rather than picked, and each derived table counts as 0 when the
                // user is absent from it. For example, 2.5 from a plus 1.0 from b, nothing from c
                // to f, and 0 from g gives 3.5.
                query += " coalesce(a.superficie,a.superficie,0)+coalesce(b.superficie,b.superficie,0) + coalesce(c.superficie,c.superficie,0)+ coalesce(d.superficie,d.superficie,0) + coalesce(e.superficie,e.superficie,0) + coalesce(f.superficie,f.superficie,0) + coalesce(g.superficie,g.superficie,0) AS superficie";
                query += " FROM";
                // Derived table a gives, per user and expense name, the sum of
                // uso_agricola.superficie over the uses that this run's expense applications point
                // to. Tables b to e repeat the same join with uso_ganadero, uso_urbano and
                // uso_industrial using hect_equiparadas, and with uso_precario using superficie.
                query += " (SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre, municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero, gasto_especial.nombre,";
                query += " sum(uso_agricola.superficie) as superficie";
                query += " FROM facturacion, factura, gasto_especial, gasto_aplicacion, uso, uso_agricola, usuario, municipio, provincia";
                query += " WHERE facturacion.id = factura.id_facturacion AND factura.id = gasto_aplicacion.id_factura AND factura.id_usuario = usuario.id AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND";
                query += " gasto_aplicacion.id_uso = uso.id AND usuario.id_municipio = municipio.id AND municipio.id_provincia = provincia.id AND uso.id = uso_agricola.id_uso AND";
                // Every derived table in this layout repeats this NOT IN filter. It drops any user
                // with a banco_usuario row linked from banco_usuario_activo, so the list holds
                // only users without an active account.
                query += " facturacion.id = " + idFacturacion.ToString() + " AND usuario.id not in(SELECT usuario.id FROM banco_usuario,banco_usuario_activo,usuario WHERE banco_usuario.id_usuario = usuario.id AND banco_usuario.id = banco_usuario_activo.id_banco_usuario)";
                // The grouping includes gasto_especial.nombre, so a user with applications under
                // two expense names contributes two rows here. The outer joins then give a row for
                // each combination, and DISTINCT removes only rows that are equal in every column.
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, factura.total_factura,factura.numero, gasto_especial.nombre";
                query += " ) a";
                // Each later table joins on the coalesce of the ids already joined. A user missing
                // from a can therefore still meet their own row in b, c and onward on the same
                // line.
                query += " FULL OUTER JOIN";
                query += " (SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre,municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero, gasto_especial.nombre,";
                query += " sum(uso_ganadero.hect_equiparadas) as superficie";
                query += " FROM facturacion, factura, gasto_especial, gasto_aplicacion, uso, uso_ganadero, usuario, municipio, provincia";
                query += " WHERE facturacion.id = factura.id_facturacion AND factura.id = gasto_aplicacion.id_factura AND factura.id_usuario = usuario.id AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND";
                query += " gasto_aplicacion.id_uso = uso.id AND usuario.id_municipio = municipio.id AND municipio.id_provincia = provincia.id AND uso.id = uso_ganadero.id_uso";
                query += " AND facturacion.id = " + idFacturacion.ToString() + " AND usuario.id not in(SELECT usuario.id FROM banco_usuario,banco_usuario_activo,usuario WHERE banco_usuario.id_usuario = usuario.id AND banco_usuario.id = banco_usuario_activo.id_banco_usuario)";
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, factura.total_factura,factura.numero, gasto_especial.nombre";
                query += " ) b ON a.iduser = b.iduser";
                query += " FULL OUTER JOIN";
                query += " (SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre,municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero, gasto_especial.nombre,";
                query += " sum(uso_urbano.hect_equiparadas) as superficie";
                query += " FROM facturacion, factura, gasto_especial, gasto_aplicacion, uso, uso_urbano, usuario, municipio, provincia";
                query += " WHERE facturacion.id = factura.id_facturacion AND factura.id = gasto_aplicacion.id_factura AND factura.id_usuario = usuario.id AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND";
                query += " gasto_aplicacion.id_uso = uso.id AND usuario.id_municipio = municipio.id AND municipio.id_provincia = provincia.id AND uso.id = uso_urbano.id_uso";
                query += " AND facturacion.id = " + idFacturacion.ToString() + " AND usuario.id not in(SELECT usuario.id FROM banco_usuario,banco_usuario_activo,usuario WHERE banco_usuario.id_usuario = usuario.id AND banco_usuario.id = banco_usuario_activo.id_banco_usuario)";
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, factura.total_factura,factura.numero, gasto_especial.nombre";
                query += " ) c ON coalesce(a.iduser,b.iduser) = c.iduser";
                query += " FULL OUTER JOIN";
                query += " (SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre,municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero, gasto_especial.nombre,";
                query += " sum(uso_industrial.hect_equiparadas) as superficie";
                query += " FROM facturacion, factura, gasto_especial, gasto_aplicacion, uso, uso_industrial, usuario, municipio, provincia";
                query += " WHERE facturacion.id = factura.id_facturacion AND factura.id = gasto_aplicacion.id_factura AND factura.id_usuario = usuario.id AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND";
                query += " gasto_aplicacion.id_uso = uso.id AND usuario.id_municipio = municipio.id AND municipio.id_provincia = provincia.id AND uso.id = uso_industrial.id_uso";
                query += " AND facturacion.id = " + idFacturacion.ToString() + " AND usuario.id not in(SELECT usuario.id FROM banco_usuario,banco_usuario_activo,usuario WHERE banco_usuario.id_usuario = usuario.id AND banco_usuario.id = banco_usuario_activo.id_banco_usuario)";
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, factura.total_factura,factura.numero, gasto_especial.nombre";
                query += " ) d ON coalesce(a.iduser,b.iduser,c.iduser) = d.iduser";
                query += " FULL OUTER JOIN";
                query += " (SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre,municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero, gasto_especial.nombre,";
                query += " sum(uso_precario.superficie) as superficie";
                query += " FROM facturacion, factura, gasto_especial, gasto_aplicacion, uso, uso_precario, usuario, municipio, provincia";
                query += " WHERE facturacion.id = factura.id_facturacion AND factura.id = gasto_aplicacion.id_factura AND factura.id_usuario = usuario.id AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND";
                query += " gasto_aplicacion.id_uso = uso.id AND usuario.id_municipio = municipio.id AND municipio.id_provincia = provincia.id AND uso.id = uso_precario.id_uso";
                query += " AND facturacion.id = " + idFacturacion.ToString() + " AND usuario.id not in(SELECT usuario.id FROM banco_usuario,banco_usuario_activo,usuario WHERE banco_usuario.id_usuario = usuario.id AND banco_usuario.id = banco_usuario_activo.id_banco_usuario)";
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, factura.total_factura,factura.numero, gasto_especial.nombre";
                query += " ) e ON coalesce(a.iduser,b.iduser,c.iduser,d.iduser)=e.iduser";
                query += " FULL OUTER JOIN";
                // Table f covers per-user expenses through gasto_aplicacion_usuario and
                // gasto_especial_usuario, with superficie fixed at 0 and no GROUP BY. Each
                // matching gasto_aplicacion_usuario row yields one row.
                query += " (SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser, usuario.nif,provincia.nombre as prov_nombre,municipio.nombre as muni_nombre,";
                query += " usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero, gasto_especial_usuario.nombre,";
                query += " 0 as superficie FROM facturacion, factura, gasto_especial_usuario, gasto_aplicacion_usuario, usuario, municipio, provincia";
                query += " WHERE facturacion.id = factura.id_facturacion AND factura.id = gasto_aplicacion_usuario.id_factura AND factura.id_usuario = usuario.id AND";
                query += " gasto_aplicacion_usuario.id_gasto_especial_usuario = gasto_especial_usuario.id AND usuario.id_municipio = municipio.id AND municipio.id_provincia = provincia.id AND";
                query += " facturacion.id = " + idFacturacion.ToString() + " AND usuario.id not in(SELECT usuario.id FROM banco_usuario,banco_usuario_activo,usuario";
                query += " WHERE banco_usuario.id_usuario = usuario.id AND banco_usuario.id = banco_usuario_activo.id_banco_usuario)";
                query += " ) f ON coalesce(a.iduser,b.iduser,c.iduser,d.iduser,e.iduser)=f.iduser";
                query += " FULL OUTER JOIN";
                // Table g lists every invoice of the run for users without an active account, with
                // no use or expense join. A user with an invoice but no applications still appears
                // here, with superficie 0, and g's columns are used only when a to f lack that
                // user.
                query += " (SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser, usuario.nif,provincia.nombre as prov_nombre,municipio.nombre as muni_nombre, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,";
                query += " factura.total_factura,factura.numero, '' as nombre, 0 as superficie";
                query += " FROM facturacion, factura, usuario, municipio, provincia WHERE facturacion.id = factura.id_facturacion AND factura.id_usuario = usuario.id";
                query += " AND usuario.id_municipio = municipio.id AND municipio.id_provincia = provincia.id AND facturacion.id = " + idFacturacion.ToString() + " AND usuario.id not in(SELECT usuario.id FROM banco_usuario,banco_usuario_activo,usuario";
                query += " WHERE banco_usuario.id_usuario = usuario.id AND banco_usuario.id = banco_usuario_activo.id_banco_usuario) ) g ON coalesce(a.iduser,b.iduser,c.iduser,d.iduser,e.iduser,f.iduser) = g.iduser";
                // The ORDER BY names refer to the coalesced output aliases, so rows sort by first
                // surname, second surname, first name and then municipality.
                query += " ORDER BY apellido1,apellido2,nombre,muni_nombre";
                // The query and its column list are passed together, and the result replaces any
                // earlier rsQuery.
                this.rsQuery = this.database.EjecutaSelect(query, dataColumns);
            }
            else {
                // Same list as the "sinccc" layout plus ccc and gastousuariocantidad, which only
                // this layout reads.
                dataColumns = "id,apellido1,apellido2,nombre,nif,prov_nombre,muni_nombre,calle_numero,codigo_postal,id_contable,email,total_factura,numero,superficie,ccc,gastousuariocantidad";
                // The outer query groups the rows of derived table ta by every descriptive column,
                // including ccc, and sums superficie and gastousuariocantidad. Rows for one user
                // that the inner joins leave separate are merged this way when their descriptive
                // columns agree.
                query = " SELECT ta.id,ta.apellido1,ta.apellido2,ta.nombre,ta.nif,ta.prov_nombre,ta.muni_nombre,ta.calle_numero,ta.codigo_postal,";
                query += " ta.id_contable,ta.email,ta.total_factura,ta.numero,sum(ta.superficie) as superficie,ta.ccc,sum(ta.gastousuariocantidad) as gastousuariocantidad";
                query += " FROM (";
                query += " SELECT distinct coalesce(a.iduser,a.iduser,coalesce(b.iduser,b.iduser,coalesce(c.iduser,c.iduser,coalesce(d.iduser,d.iduser,coalesce(e.iduser,e.iduser,coalesce(f.iduser,f.iduser,coalesce(g.iduser,g.iduser,0))))))) as id,";
                query += " coalesce(a.apellido1,a.apellido1,coalesce(b.apellido1,b.apellido1,coalesce(c.apellido1,c.apellido1,coalesce(d.apellido1,d.apellido1,coalesce(e.apellido1,e.apellido1,coalesce(f.apellido1,f.apellido1,coalesce(g.apellido1,g.apellido1,''))))))) as apellido1,";
                query += " coalesce(a.apellido2,a.apellido2,coalesce(b.apellido2,b.apellido2,coalesce(c.apellido2,c.apellido2,coalesce(d.apellido2,d.apellido2,coalesce(e.apellido2,e.apellido2,coalesce(f.apellido2,f.apellido2,coalesce(g.apellido2,g.apellido2,''))))))) as apellido2,";
                query += " coalesce(a.nombreuser,a.nombreuser,coalesce(b.nombreuser,b.nombreuser,coalesce(c.nombreuser,c.nombreuser,coalesce(d.nombreuser,d.nombreuser,coalesce(e.nombreuser,e.nombreuser,coalesce(f.nombreuser,f.nombreuser,coalesce(g.nombreuser,g.nombreuser,''))))))) as nombre,";
                query += " coalesce(a.nif,a.nif,coalesce(b.nif,b.nif,coalesce(c.nif,c.nif,coalesce(d.nif,d.nif,coalesce(e.nif,e.nif,coalesce(f.nif,f.nif,coalesce(g.nif,g.nif,''))))))) as nif,";
                query += " coalesce(a.prov_nombre,a.prov_nombre,coalesce(b.prov_nombre,b.prov_nombre,coalesce(c.prov_nombre,c.prov_nombre,coalesce(d.prov_nombre,d.prov_nombre,coalesce(e.prov_nombre,e.prov_nombre,coalesce(f.prov_nombre,f.prov_nombre,coalesce(g.prov_nombre,g.prov_nombre,''))))))) as prov_nombre,";
                query += " coalesce(a.muni_nombre,a.muni_nombre,coalesce(b.muni_nombre,b.muni_nombre,coalesce(c.muni_nombre,c.muni_nombre,coalesce(d.muni_nombre,d.muni_nombre,coalesce(e.muni_nombre,e.muni_nombre,coalesce(f.muni_nombre,f.muni_nombre,coalesce(g.muni_nombre,g.muni_nombre,''))))))) as muni_nombre,";
                query += " coalesce(a.calle_numero,a.calle_numero,coalesce(b.calle_numero,b.calle_numero,coalesce(c.calle_numero,c.calle_numero,coalesce(d.calle_numero,d.calle_numero,coalesce(e.calle_numero,e.calle_numero,coalesce(f.calle_numero,f.calle_numero,coalesce(g.calle_numero,g.calle_numero,''))))))) as calle_numero,";
                query += " coalesce(a.codigo_postal,a.codigo_postal,coalesce(b.codigo_postal,b.codigo_postal,coalesce(c.codigo_postal,c.codigo_postal,coalesce(d.codigo_postal,d.codigo_postal,coalesce(e.codigo_postal,e.codigo_postal,coalesce(f.codigo_postal,f.codigo_postal,coalesce(g.codigo_postal,g.codigo_postal,''))))))) as codigo_postal,";
                query += " coalesce(a.id_contable,a.id_contable,coalesce(b.id_contable,b.id_contable,coalesce(c.id_contable,c.id_contable,coalesce(d.id_contable,d.id_contable,coalesce(e.id_contable,e.id_contable,coalesce(f.id_contable,f.id_contable,coalesce(g.id_contable,g.id_contable,''))))))) as id_contable,";
                query += " coalesce(a.email,a.email,coalesce(b.email,b.email,coalesce(c.email,c.email,coalesce(d.email,d.email,coalesce(e.email,e.email,coalesce(f.email,f.email,coalesce(g.email,g.email,''))))))) as email,";
                query += " coalesce(a.total_factura,a.total_factura,coalesce(b.total_factura,b.total_factura,coalesce(c.total_factura,c.total_factura,coalesce(d.total_factura,d.total_factura,coalesce(e.total_factura,e.total_factura,coalesce(f.total_factura,f.total_factura,coalesce(g.total_factura,g.total_factura,0))))))) as total_factura,";
                query += " coalesce(a.numero,a.numero,coalesce(b.numero,b.numero,coalesce(c.numero,c.numero,coalesce(d.numero,d.numero,coalesce(e.numero,e.numero,coalesce(f.numero,f.numero,coalesce(g.numero,g.numero,0))))))) as numero,";
                // Area is summed across all seven tables with absent tables counting 0, as in the
                // other layout; the outer query then sums these sums again per group.
                query += " coalesce(a.superficie,a.superficie,0)+coalesce(b.superficie,b.superficie,0) + coalesce(c.superficie,c.superficie,0)+ coalesce(d.superficie,d.superficie,0) + coalesce(e.superficie,e.superficie,0) + coalesce(f.superficie,f.superficie,0) + coalesce(g.superficie,g.superficie,0) AS superficie,";
                // ccc is the first non-null account text found across the tables in alias order,
                // or '' when there is none.
                query += " coalesce(a.ccc,a.ccc,coalesce(b.ccc,b.ccc,coalesce(c.ccc,c.ccc,coalesce(d.ccc,d.ccc,coalesce(e.ccc,e.ccc,coalesce(f.ccc,f.ccc,coalesce(g.ccc,g.ccc,''))))))) as ccc,";
                query += " coalesce(a.gastousuariocantidad,a.gastousuariocantidad,0)+coalesce(b.gastousuariocantidad,b.gastousuariocantidad,0) + coalesce(c.gastousuariocantidad,c.gastousuariocantidad,0)+";
                query += " coalesce(d.gastousuariocantidad,d.gastousuariocantidad,0) + coalesce(e.gastousuariocantidad,e.gastousuariocantidad,0) + coalesce(f.gastousuariocantidad,f.gastousuariocantidad,0) +";
                query += " coalesce(g.gastousuariocantidad,g.gastousuariocantidad,0) AS gastousuariocantidad";
                query += " FROM";
                query += " (SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre, municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero,";
                // banco_usuario is attached by LEFT JOIN restricted to active accounts, so users
                // without one stay in the result. ccc joins iban, id_banco, sucursal,
                // digito_control and cuenta_corriente with hyphens. Under standard SQL
                // concatenation a missing account makes the whole value null, which the coalesce
                // above turns into ''. The account columns are part of GROUP BY, so a user with
                // two active accounts gets one row per account.
                query += " sum(uso_agricola.superficie) as superficie, (banco_usuario.iban || '-' || banco_usuario.id_banco || '-' || banco_usuario.sucursal || '-' || banco_usuario.digito_control || '-' || banco_usuario.cuenta_corriente) as ccc, 0 as gastousuariocantidad";
                // Table a here groups by user, invoice and account but not by expense name, while
                // b to e also group by gasto_especial.nombre. The extra rows that allows for one
                // user are summed by the outer query.
                query += " FROM facturacion inner join (factura inner join (gasto_aplicacion inner join gasto_especial on gasto_aplicacion.id_gasto_especial = gasto_especial.id inner join (uso inner join uso_agricola on uso.id = uso_agricola.id_uso ) on gasto_aplicacion.id_uso = uso.id )";
                query += " on factura.id = gasto_aplicacion.id_factura inner join (usuario inner join (municipio inner join provincia on municipio.id_provincia = provincia.id ) on usuario.id_municipio = municipio.id ";
                query += " left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario  )on usuario.id = banco_usuario.id_usuario )on factura.id_usuario = usuario.id ) ";
                query += " on facturacion.id = factura.id_facturacion ";
                query += " WHERE ";
                query += " facturacion.id = " + idFacturacion.ToString();
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, ";
                query += " factura.total_factura,factura.numero,banco_usuario.iban,banco_usuario.id_banco, banco_usuario.sucursal, banco_usuario.digito_control, banco_usuario.cuenta_corriente";
                query += " )a";
                query += " FULL OUTER JOIN";
                query += " (";
                query += " SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre, municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero, gasto_especial.nombre,";
                query += " sum(uso_precario.superficie) as superficie, (banco_usuario.iban || '-' || banco_usuario.id_banco || '-' || banco_usuario.sucursal || '-' || banco_usuario.digito_control || '-' || banco_usuario.cuenta_corriente) as ccc, 0 as gastousuariocantidad";
                query += " FROM facturacion inner join (factura inner join (gasto_aplicacion inner join gasto_especial on gasto_aplicacion.id_gasto_especial = gasto_especial.id inner join (uso inner join uso_precario on uso.id = uso_precario.id_uso ) on gasto_aplicacion.id_uso = uso.id ) ";
                query += " on factura.id = gasto_aplicacion.id_factura inner join (usuario inner join (municipio inner join provincia on municipio.id_provincia = provincia.id )on usuario.id_municipio = municipio.id ";
                query += " left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario ) on usuario.id = banco_usuario.id_usuario )on factura.id_usuario = usuario.id ) ";
                query += " on facturacion.id = factura.id_facturacion ";
                query += " WHERE ";
                query += " facturacion.id = " + idFacturacion.ToString();
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, ";
                query += " factura.total_factura,factura.numero,gasto_especial.nombre,banco_usuario.iban,banco_usuario.id_banco, banco_usuario.sucursal, banco_usuario.digito_control, banco_usuario.cuenta_corriente";
                // Table b takes uso_precario.superficie. Tables c, d and e below take
                // hect_equiparadas from uso_ganadero, uso_industrial and uso_urbano.
                query += " )b ON a.iduser=b.iduser";
                query += " FULL OUTER JOIN";
                query += " (";
                query += " SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre, municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero, gasto_especial.nombre,";
                query += " sum(uso_ganadero.hect_equiparadas) as superficie, (banco_usuario.iban || '-' || banco_usuario.id_banco || '-' || banco_usuario.sucursal || '-' || banco_usuario.digito_control || '-' || banco_usuario.cuenta_corriente) as ccc, 0 as gastousuariocantidad";
                query += " FROM facturacion inner join (factura inner join (gasto_aplicacion inner join gasto_especial on gasto_aplicacion.id_gasto_especial = gasto_especial.id inner join (uso inner join uso_ganadero on uso.id = uso_ganadero.id_uso ) on gasto_aplicacion.id_uso = uso.id ) ";
                query += " on factura.id = gasto_aplicacion.id_factura inner join (usuario inner join (municipio inner join provincia on municipio.id_provincia = provincia.id )on usuario.id_municipio = municipio.id ";
                query += " left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario ) on usuario.id = banco_usuario.id_usuario )on factura.id_usuario = usuario.id ) ";
                query += " on facturacion.id = factura.id_facturacion ";
                query += " WHERE ";
                query += " facturacion.id = " + idFacturacion.ToString();
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, ";
                query += " factura.total_factura,factura.numero,gasto_especial.nombre,banco_usuario.iban,banco_usuario.id_banco, banco_usuario.sucursal, banco_usuario.digito_control, banco_usuario.cuenta_corriente";
                // Unlike the "sinccc" query, every join in this layout compares only with
                // a.iduser. When a user is absent from a, rows from the other tables do not meet
                // each other and each stays a separate row with nulls from a, which the outer
                // GROUP BY then adds up. Example: a user found only in c with 4.0 and in f with 0
                // gives two inner rows, 4.0 and 0, grouped into one row with 4.0.
                query += " )c ON a.iduser=c.iduser";
                query += " FULL OUTER JOIN";
                query += " (";
                query += " SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre, municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero, gasto_especial.nombre,";
                query += " sum(uso_industrial.hect_equiparadas) as superficie, (banco_usuario.iban || '-' || banco_usuario.id_banco || '-' || banco_usuario.sucursal || '-' || banco_usuario.digito_control || '-' || banco_usuario.cuenta_corriente) as ccc, 0 as gastousuariocantidad";
                query += " FROM facturacion inner join (factura inner join (gasto_aplicacion inner join gasto_especial on gasto_aplicacion.id_gasto_especial = gasto_especial.id inner join (uso inner join uso_industrial on uso.id = uso_industrial.id_uso ) on gasto_aplicacion.id_uso = uso.id )";
                query += " on factura.id = gasto_aplicacion.id_factura inner join (usuario inner join (municipio inner join provincia on municipio.id_provincia = provincia.id )on usuario.id_municipio = municipio.id ";
                query += " left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario ) on usuario.id = banco_usuario.id_usuario )on factura.id_usuario = usuario.id ) ";
                query += " on facturacion.id = factura.id_facturacion ";
                query += " WHERE ";
                query += " facturacion.id = " + idFacturacion.ToString();
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, ";
                query += " factura.total_factura,factura.numero,gasto_especial.nombre,banco_usuario.iban,banco_usuario.id_banco, banco_usuario.sucursal, banco_usuario.digito_control, banco_usuario.cuenta_corriente";
                query += " )d ON a.iduser=d.iduser";
                query += " FULL OUTER JOIN";
                query += " (SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre, municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero, gasto_especial.nombre,";
                query += " sum(uso_urbano.hect_equiparadas) as superficie, (banco_usuario.iban || '-' || banco_usuario.id_banco || '-' || banco_usuario.sucursal || '-' || banco_usuario.digito_control || '-' || banco_usuario.cuenta_corriente) as ccc, 0 as gastousuariocantidad";
                query += " FROM facturacion inner join (factura inner join (gasto_aplicacion inner join gasto_especial on gasto_aplicacion.id_gasto_especial = gasto_especial.id inner join (uso inner join uso_urbano on uso.id = uso_urbano.id_uso ) on gasto_aplicacion.id_uso = uso.id ) ";
                query += " on factura.id = gasto_aplicacion.id_factura inner join (usuario inner join (municipio inner join provincia on municipio.id_provincia = provincia.id )on usuario.id_municipio = municipio.id ";
                query += " left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario ) on usuario.id = banco_usuario.id_usuario )on factura.id_usuario = usuario.id ) ";
                query += " on facturacion.id = factura.id_facturacion ";
                query += " WHERE ";
                query += " facturacion.id = " + idFacturacion.ToString();
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, ";
                query += " factura.total_factura,factura.numero,gasto_especial.nombre,banco_usuario.iban,banco_usuario.id_banco, banco_usuario.sucursal, banco_usuario.digito_control, banco_usuario.cuenta_corriente";
                query += " )e ON a.iduser=e.iduser";
                query += " FULL OUTER JOIN";
                query += " (SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre, municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero,";
                // Table g sums gasto_aplicacion_usuario.cantidad per user, invoice and account. It
                // is the only table with a non-zero gastousuariocantidad; the others select 0.
                query += " 0 as superficie, (banco_usuario.iban || '-' || banco_usuario.id_banco || '-' || banco_usuario.sucursal || '-' || banco_usuario.digito_control || '-' || banco_usuario.cuenta_corriente) as ccc, sum(gasto_aplicacion_usuario.cantidad) as gastousuariocantidad";
                query += " FROM facturacion inner join (factura inner join (gasto_aplicacion_usuario inner join gasto_especial_usuario on gasto_aplicacion_usuario.id_gasto_especial_usuario = gasto_especial_usuario.id ) ";
                query += " on factura.id = gasto_aplicacion_usuario.id_factura inner join (usuario inner join (municipio inner join provincia on municipio.id_provincia = provincia.id )on usuario.id_municipio = municipio.id ";
                query += " left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario ) on usuario.id = banco_usuario.id_usuario )on factura.id_usuario = usuario.id ) ";
                query += " on facturacion.id = factura.id_facturacion ";
                query += " WHERE ";
                query += " facturacion.id = " + idFacturacion.ToString();
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, ";
                query += " factura.total_factura,factura.numero,banco_usuario.iban,banco_usuario.id_banco, banco_usuario.sucursal, banco_usuario.digito_control, banco_usuario.cuenta_corriente";
                // Table g is joined before f, but the coalesce in the select list still tries the
                // aliases in alphabetical order, a to g.
                query += " )g ON a.iduser=g.iduser";
                query += " FULL OUTER JOIN";
                query += " (SELECT usuario.id as iduser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
                query += " usuario.nif,provincia.nombre as prov_nombre, municipio.nombre as muni_nombre,usuario.calle_numero,";
                query += " usuario.codigo_postal,usuario.id_contable,usuario.email,factura.total_factura,factura.numero, ";
                query += " 0 as superficie, (banco_usuario.iban || '-' || banco_usuario.id_banco || '-' || banco_usuario.sucursal || '-' || banco_usuario.digito_control || '-' || banco_usuario.cuenta_corriente) as ccc, 0 as gastousuariocantidad";
                // Table f covers every invoice of the run, with or without applications, with area
                // and amount both 0. Every invoiced user therefore appears even with no use or
                // per-user expense.
                query += " FROM facturacion inner join (factura inner join (usuario inner join (municipio inner join provincia on municipio.id_provincia = provincia.id) on usuario.id_municipio = municipio.id ";
                query += " left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario ) on usuario.id = banco_usuario.id_usuario ) on factura.id_usuario = usuario.id) ";
                query += " on facturacion.id = factura.id_facturacion ";
                query += " WHERE ";
                query += " facturacion.id = " + idFacturacion.ToString();
                query += " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal,usuario.id_contable,usuario.email,provincia.nombre, municipio.nombre, ";
                query += " factura.total_factura,factura.numero,banco_usuario.iban,banco_usuario.id_banco, banco_usuario.sucursal, banco_usuario.digito_control, banco_usuario.cuenta_corriente";
                query += " )f ON a.iduser=f.iduser";
                // This ORDER BY sits inside derived table ta; the final row order comes from the
                // outer ORDER BY below.
                query += " ORDER BY apellido1,apellido2,nombre,muni_nombre";
                query += ") as ta";
                // Because ccc is part of the grouping, a user with two different account texts
                // stays on two separate rows.
                query += "\tGROUP BY ta.id,ta.apellido1,ta.apellido2,ta.nombre,ta.nif,ta.prov_nombre,ta.muni_nombre,ta.calle_numero,ta.codigo_postal,";
                query += " ta.id_contable,ta.email,ta.total_factura,ta.numero,ta.ccc";
                query += " ORDER BY ta.apellido1,ta.apellido2,ta.nombre,ta.muni_nombre";
                // rsQuery is replaced by the merged rows, sorted by first surname, second surname,
                // first name and municipality.
                this.rsQuery = this.database.EjecutaSelect(query, dataColumns);
            }
        }

        /// <summary>
        /// A single logger shared by all instances. GenerarNombreExcel writes to it at Info level
        /// and GenerarXls logs each step at Debug level.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("ExcelFacturacion");
    }
}
