/*
 * Builds a PDF of payment receipts, one page per invoice of a billing run, and returns the
 * generated file name. GenerarPdf stores the first receipt number, the dates and the concept
 * option in fields, then loads the community and creates and opens the file. It then calls
 * recuperarDatosListado to fill rsQuery, calls RellenarPdf to write the pages, and finally closes
 * the file. RellenarPdf depends on rsQuery, obj_comunidad and numreciboactual having been set
 * earlier in that sequence, so it cannot run on its own. For each invoice it calls
 * recuperarDetalleConcepto, which queries the database for the concept lines.
 */
using System;
using System.Collections;

using log4net;

using iTextSharp.text;
using iTextSharp.text.pdf;

using QUAVALIO;

namespace QUAVALIO
{
	/// <summary>
    /// Clase que hereda de CapaNegocioBase con los métodos sobre Recibo.
	/// </summary>
	public class Recibo : CapaNegocioBase
	{
		/// <summary>
		/// Logger named "Recibo"; the Debug calls trace each step of building a receipt page.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("Recibo");

		/// <summary>
		/// Spanish culture used to format amounts, so the format "#,0.00" turns 1234.5 into
		/// "1.234,50".
		/// </summary>
		private IFormatProvider cultura;
        /// <summary>
        /// Rows loaded by recuperarDatosListado, each a Hashtable keyed by the column names and
        /// aliases listed in its campos string (for example "muni_user", "idfactura").
        /// </summary>
        private ArrayList rsQuery;

		/// <summary>
		/// Wrapper that owns the document; the physical file is only created later, in
		/// GenerarNombrePdf.
		/// </summary>
		private Pdf pdf_documento;
        /// <summary>
        /// Full path (temporary folder plus name) where the PDF is written.
        /// </summary>
        private string file_pdf;
        /// <summary>
        /// Bare file name that GenerarPdf returns, without the folder.
        /// </summary>
        private string nameFilePDF;
		/// <summary>
		/// First receipt number, as passed to GenerarPdf.
		/// </summary>
		private int numprimerrecibo;
		/// <summary>
		/// Running receipt number; RellenarPdf prints it and then increments it once per page.
		/// </summary>
		private int numreciboactual;
        /// <summary>
        /// Expedition and due dates are printed exactly as received, with no parsing or formatting.
        /// </summary>
        private string fechaExpedicion;
        private string fechaVencimiento;
        /// <summary>
        /// The value "referencia" prints the invoice number as the concept; any other value
        /// triggers the concept query.
        /// </summary>
        private string opConcepto;

        /// <summary>
        /// Community loaded on every GenerarPdf call; its municipality name is printed as the place
        /// of issue.
        /// </summary>
        private Comunidad obj_comunidad;
		
		public Recibo()
		{
			// The second argument makes the culture pick up user overrides of the regional
			// settings.
			cultura = new System.Globalization.CultureInfo("es-ES", true);
			
			// The document object is created here, but GenerarNombrePdf must run before AbrirPdf
			// has a file to open.
			this.pdf_documento = new Pdf();
		}
	

	/// <summary>
	/// Método que genera el nombre del pdf
	/// </summary>
		private void GenerarNombrePdf(string informe){
			// guardar nombre del fichero pdf a generar
			this.nameFilePDF = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
			
			// Obtener ruta completa del fichero pdf a generar
            this.file_pdf = Utilidades.GetPathTmp() + this.nameFilePDF;

            // The name is the prefix plus a "ddMMyyyy_HHmmss" timestamp, so two calls within the
            // same second with the same prefix produce the same path. The file is then created
            // with fixed width and height values.
            _logger.Info("Ya genero el nombre y antes de generar documento pdf " + this.file_pdf);

			// obtner referencia al documento pdf utilizando el POO
			this.pdf_documento.CrearPdf(this.file_pdf, 594.9009f, 280.45328f);

            _logger.Info("Documento pdf creado en pdf_documento");

		}
		
		
		/// <summary>
		/// Método que recupera los datos necesarios para el listado en pdf de los recibos de las facturas generadas para una facturación dada.
		/// Luego los muestra en un documento pdf utilizando la clase Pdf (otro proyecto de la solución).
        /// <returns>nombre del fichero pdf generado</returns>
		/// </summary>
		public string GenerarPdf(string tipo, string idFacturacion, string where, int numprimerrecibo, string fechaExpedicion, string fechaVencimiento, string opConcepto)
		{			
			// Both counters start equal; numreciboactual then advances per receipt, so a first
			// number of 100 with three invoices prints 100, 101 and 102.
			this.numprimerrecibo = numprimerrecibo;
			this.numreciboactual = numprimerrecibo;
            this.fechaExpedicion = fechaExpedicion;
            this.fechaVencimiento = fechaVencimiento;
            this.opConcepto = opConcepto;

            // The community must be loaded before RellenarPdf, which reads its municipality on
            // every page.
            this.obj_comunidad = new Comunidad();
            this.obj_comunidad.LoadComunidad();

			_logger.Debug("GenerarPdf Recibo de Usuario");

			// Sets file_pdf and creates the document, which AbrirPdf needs.
			this.GenerarNombrePdf("Recibos");

			// Abrir pdf 
			_logger.Debug("Abrir pdf");
			// The document has to be open before any table is added.
			this.pdf_documento.AbrirPdf();

			// recuepero de datos
			_logger.Debug("Recuperar Datos");
			// Fills rsQuery; an empty result produces a document with no receipt pages.
			this.recuperarDatosListado(where,idFacturacion);
			
			// Creamos el contenido del pdf
			_logger.Debug("Rellenar Pdf");
			// Writes one page per row of rsQuery, in the surname order set by the query.
			this.RellenarPdf(tipo);

			// Cerrar el documento pdf			
			_logger.Debug("Cerrar Pdf");
			// Closing after all pages are written finishes the file at file_pdf.
			this.pdf_documento.CerrarPdf();

			_logger.Debug("Devolver nombre de fichero");

			// Only the name is returned; the caller has to know the temporary folder.
			return this.nameFilePDF;
		}
	
		/// <summary>
        /// Método que genera el código en pdf con los datos de las facturas generadas para una facturación dada.
		/// </summary>
		private void RellenarPdf(string tipo)
		{
			// Outer two-column table of each receipt: the logo in the first cell and the detail
			// table in the second.
			int idTabla0=0;
			
			// Relative column widths, 20 and 80, for the outer table.
			float[] widths0 = new float[2];
			
			ArrayList arrayListCeldas0=new ArrayList();
			
			// Proceso diferenciado si se trata de preimpreso o no preimpreso
			ArrayList arrayListAlign=new ArrayList();
			// Alignment list passed to SetAlignTabla; it is declared outside the loop, so the
			// entries added later carry over to the next receipts.
			arrayListAlign.Add("izquierda");
			arrayListAlign.Add("izquierda");

			//	Recorremos el rsQuery para ir creando las páginas
			int j=0;
            // Each iteration builds one complete receipt and ends with NuevaPagina, giving one
            // page per invoice.
            for(int i=0; i < rsQuery.Count; i++)
            {
                Hashtable recordGlobal = (Hashtable)rsQuery[i];
				_logger.Debug("Valor index " + i.ToString() + " Valor elemento " + j.ToString());
				
				// Both branches create the same table with the same widths; the only difference is
				// the extra alignment entry added for any tipo other than "nopreimpreso".
				if (tipo.Equals("nopreimpreso"))
				{
					idTabla0 = pdf_documento.CrearTabla(2);
					widths0 = new float[] { 20f, 80f};
					pdf_documento.setAnchoDeColumnasTabla(idTabla0, widths0);
				}
				else
				{
					idTabla0 = pdf_documento.CrearTabla(2);
					
					widths0 = new float[] { 20f, 80f};
					pdf_documento.setAnchoDeColumnasTabla(idTabla0, widths0);
					
					arrayListAlign.Add("izquierda");
				}
					pdf_documento.SetTamanyoFuenteMedia();
					// Applies whatever the shared alignment list holds at this point of the loop.
					pdf_documento.SetAlignTabla(idTabla0, arrayListAlign);
					
					// Imagen con el logo del recibo
				    _logger.Debug("Direccion de la imagen recibo " + Utilidades.GetPathServer() + "\\upload\\logorecibo.bmp");

					arrayListCeldas0=new ArrayList();
					// The logo is loaded again for every receipt from the upload folder of the
					// server path and then drawn at half size.
					iTextSharp.text.Image logo = iTextSharp.text.Image.GetInstance(Utilidades.GetPathServer() + "\\upload\\logorecibo.bmp");
					
					_logger.Debug("Cargada imagen");
					logo.ScalePercent(50f);
					
					arrayListCeldas0.Add(pdf_documento.CrearDatosCelda(logo));
					
					_logger.Debug("Añadida a la celda");
					
						// Datos para el recibo de la entidad a devolver
						int idTabla=pdf_documento.CrearTabla(1);
					    // Cells of the single-column detail table (idTabla). Four sub-tables are
					    // stacked in it: number, locality and amount; dates; concept; issuer.
					    ArrayList arrayListCeldas=new ArrayList();

						
						// Tabla para los datos de nº de recibo, localidad y cantidad en euros
						int idTabla01=pdf_documento.CrearTabla(3);
						// Three equal relative widths for receipt number, place of issue and
						// amount.
						float[] widths01 = new float[] { 33f, 33f, 33f};
						
						
						pdf_documento.setAnchoDeColumnasTabla(idTabla01,widths01);
						
						arrayListAlign.Add("izquierda");						
						
						ArrayList arrayListCeldas01=new ArrayList();

                        // Parsed without a format provider, so it uses the thread's current
                        // culture, while it is printed below with cultura.
                        double di = double.Parse(recordGlobal["total_factura"].ToString());
                        arrayListCeldas01.Add(pdf_documento.CrearDatosCelda("Recibo Nº\n \n", this.numreciboactual.ToString()));
                        arrayListCeldas01.Add(pdf_documento.CrearDatosCelda("Localidad Expedición\n \n", this.obj_comunidad.GetMunicipio().GetNombre()));
                        arrayListCeldas01.Add(pdf_documento.CrearDatosCelda("Euros\n \n", di.ToString("#,0.00", cultura)));
						// Incremented after printing, so the next page gets the next number.
						this.numreciboactual = this.numreciboactual + 1;

						pdf_documento.UnicasCeldas(idTabla01,arrayListCeldas01);
						
						_logger.Debug("creados datos de la tabla 01");

						// The finished sub-table becomes a single cell of the detail table, which
						// gives the nesting.
						arrayListCeldas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(idTabla01)));

						_logger.Debug("Meto en el array list la tabla 01");

						
						
						pdf_documento.CrearCeldasSinBorde(idTabla,arrayListCeldas);
						
						_logger.Debug("Creo celda con los datos de la tabla 01");


						
						//tabla con las fechas de expedicion y vencimiento
						int idTabla01b=pdf_documento.CrearTabla(2);
						float[] widths01b = new float[] { 50f, 50f };
						
						
						pdf_documento.setAnchoDeColumnasTabla(idTabla01b,widths01b);
						
						arrayListAlign.Add("izquierda");						
						
						ArrayList arrayListCeldas01b=new ArrayList();

						arrayListCeldas01b.Add(pdf_documento.CrearDatosCelda("Fecha de Expedición\n \n", this.fechaExpedicion));
                        arrayListCeldas01b.Add(pdf_documento.CrearDatosCelda("Fecha de Vencimiento\n \n", this.fechaVencimiento));

						pdf_documento.UnicasCeldas(idTabla01b,arrayListCeldas01b);
						
						// A new list is created instead of reusing the old one, so the previous
						// sub-table is not added twice.
						arrayListCeldas = new ArrayList();
						arrayListCeldas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(idTabla01b)));
						
						_logger.Debug("Meto en el array list la tabla 01");

						
						
						pdf_documento.CrearCeldasSinBorde(idTabla, arrayListCeldas);
						
						//Tabla con el concepto de la derrama.
                        string concepto = "";

						// The fixed text is padded with blank lines so the block keeps a height
						// similar to the query-built concept.
						if (this.opConcepto.Equals("referencia"))
						{
                            concepto = "\nRecibo de pago de la Factura Número " + recordGlobal["numero"].ToString() + "\n \n \n \n \n \n \n \n";
						}
						else
						{
                            // Returns an empty string when the invoice has no expenses of either
                            // kind, which leaves the concept cell blank.
                            concepto = recuperarDetalleConcepto(recordGlobal["idfactura"].ToString());
						}

                        int idTablaConcepto = pdf_documento.CrearTabla(1);
						float[] widthsConcepto = new float[] { 100f };
						
						
						pdf_documento.setAnchoDeColumnasTabla(idTablaConcepto,widthsConcepto);
						
						arrayListAlign.Add("izquierda");
						
						
						ArrayList arrayListCeldasConcepto=new ArrayList();
                        arrayListCeldasConcepto.Add(pdf_documento.CrearDatosCelda(concepto));
						
						pdf_documento.CrearCeldasSinBorde(idTablaConcepto,arrayListCeldasConcepto);
						
						arrayListCeldas = new ArrayList();
						arrayListCeldas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(idTablaConcepto)));
						
						_logger.Debug("Meto en el array list la tabla 01");

						
						
						pdf_documento.CrearCeldasSinBorde(idTabla, arrayListCeldas);
						
						// Datos del usuario
						int idTabla1=pdf_documento.CrearTabla(2);
						float[] widths1b = new float[] { 50f,50f };
						
						
						pdf_documento.setAnchoDeColumnasTabla(idTabla1,widths1b);
						
						// Fresh alignment list for the issuer table: left for the address block
						// and centre for the "Emisor" label.
						arrayListAlign=new ArrayList();
						arrayListAlign.Add("izquierda");
						arrayListAlign.Add("centro");
					
						pdf_documento.SetAlignTabla(idTabla1,arrayListAlign);
						
						int idTabla1c=pdf_documento.CrearTabla(1);
						float[] widths1c = new float[] { 100f };
						
						
						pdf_documento.setAnchoDeColumnasTabla(idTabla1c,widths1c);
						
						arrayListAlign.Add("izquierda");
						
						
						ArrayList arrayListCeldas1c=new ArrayList();
						
						String direccionEmisor = "";

                        // The issuer block reads surnames, name, NIF, street, postal code,
                        // municipality and province, each followed by a blank line. The keys match
                        // the aliases in recuperarDatosListado.
                        direccionEmisor = recordGlobal["apellido1"].ToString() + " " +
                                            recordGlobal["apellido2"].ToString() + " " +
                                            recordGlobal["nombre"].ToString() + "\n \n";

                        direccionEmisor = direccionEmisor + "NIF/CIF: " + recordGlobal["nif"].ToString() + "\n \n";

                        direccionEmisor = direccionEmisor + recordGlobal["calle_numero"].ToString() + "\n \n";

                        direccionEmisor = direccionEmisor + recordGlobal["codigo_postal"].ToString() + " " +
                                            recordGlobal["muni_user"].ToString() + " (" +
                                            recordGlobal["prov_user"].ToString() + ")\n \n";

						
						arrayListCeldas1c.Add(pdf_documento.CrearDatosCelda(direccionEmisor));
						
						pdf_documento.UnicasCeldas(idTabla1c,arrayListCeldas1c);
						
						ArrayList arrayListCeldas1b=new ArrayList();
						
						arrayListCeldas1b.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(idTabla1c)));
						
						arrayListCeldas1b.Add(pdf_documento.CrearDatosCelda("Emisor"));
						
						
						// The address sub-table sits beside the "Emisor" label in the two-column
						// issuer table.
						pdf_documento.CrearCeldasSinBorde(idTabla1,arrayListCeldas1b);
						
						arrayListCeldas = new ArrayList();
						
						arrayListCeldas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(idTabla1)));
						
						_logger.Debug("Meto en el array list la tabla 01");

						
						
						pdf_documento.CrearCeldasSinBorde(idTabla, arrayListCeldas);
						
						// Fin de la tabla de detalle
						arrayListCeldas0.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(idTabla)));
						
						_logger.Debug("Creo celdas0 con la tabla de datos");

					    pdf_documento.CrearCeldasSinBorde(idTabla0, arrayListCeldas0);

						_logger.Debug("Cierro tabla de datos");
						
						_logger.Debug("Creo las celdas de la tabla del recibo completo");
						
						// The outer table is written to the document here; NuevaPagina then starts
						// a new page for the next receipt.
						pdf_documento.CerrarTablaSinEspacio(idTabla0);

						_logger.Debug("Cierro la tabla");
						
						pdf_documento.NuevaPagina();

					}
		}
	
		/// <summary>
		/// Builds the concept text for one invoice. It first sums area per special expense and use
		/// type across the agricultural, livestock, urban, industrial and precarious uses. Only if
		/// that returns nothing does it read the user-level expenses. If neither query finds rows,
		/// it returns an empty string.
		/// </summary>
		private string recuperarDetalleConcepto(string idFactura)
		{
            Hashtable record;

            string concepto = "";

            #region llamada factura_uso
            // Column names under which EjecutaSelect stores each value in the row Hashtable.
            string campos = "nombre, aplicacion_derrama, precio_hectarea, tipo, superficie";
            string sql = "SELECT gasto_especial.nombre, gasto_especial.aplicacion_derrama, gasto_especial.precio_hectarea, uso.tipo, sum(uso_agricola.superficie) as superficie";
            sql = sql + " FROM factura, gasto_especial, gasto_aplicacion, uso, uso_agricola";
            sql = sql + " WHERE factura.id = gasto_aplicacion.id_factura AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND gasto_aplicacion.id_uso = uso.id AND";
            sql = sql + " uso.id = uso_agricola.id_uso AND factura.id = " + idFactura.ToString();
            sql = sql + " GROUP BY gasto_especial.nombre,gasto_especial.aplicacion_derrama, uso.tipo,gasto_especial.precio_hectarea";
            sql = sql + " UNION";
            sql = sql + " SELECT gasto_especial.nombre, gasto_especial.aplicacion_derrama, gasto_especial.precio_hectarea, uso.tipo, sum(uso_ganadero.hect_equiparadas) as superficie";
            sql = sql + " FROM factura, gasto_especial, gasto_aplicacion, uso, uso_ganadero";
            sql = sql + " WHERE factura.id = gasto_aplicacion.id_factura AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND gasto_aplicacion.id_uso = uso.id AND ";
            sql = sql + " uso.id = uso_ganadero.id_uso AND factura.id = " + idFactura.ToString();
            sql = sql + " GROUP BY gasto_especial.nombre,gasto_especial.aplicacion_derrama, uso.tipo,gasto_especial.precio_hectarea";
            sql = sql + " UNION";
            sql = sql + " SELECT gasto_especial.nombre,gasto_especial.aplicacion_derrama, gasto_especial.precio_hectarea, uso.tipo, sum(uso_urbano.hect_equiparadas) as superficie";
            sql = sql + " FROM factura, gasto_especial, gasto_aplicacion, uso, uso_urbano";
            sql = sql + " WHERE factura.id = gasto_aplicacion.id_factura AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND gasto_aplicacion.id_uso = uso.id AND";
            sql = sql + " uso.id = uso_urbano.id_uso AND factura.id = " + idFactura.ToString();
            sql = sql + " GROUP BY gasto_especial.nombre,gasto_especial.aplicacion_derrama, uso.tipo,gasto_especial.precio_hectarea";
            sql = sql + " UNION ";
            sql = sql + " SELECT gasto_especial.nombre, gasto_especial.aplicacion_derrama, gasto_especial.precio_hectarea, uso.tipo, sum(uso_industrial.hect_equiparadas) as superficie";
            sql = sql + " FROM factura, gasto_especial, gasto_aplicacion, uso, uso_industrial";
            sql = sql + " WHERE factura.id = gasto_aplicacion.id_factura AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND gasto_aplicacion.id_uso = uso.id AND";
            sql = sql + " uso.id = uso_industrial.id_uso AND factura.id = " + idFactura.ToString();
            sql = sql + " GROUP BY gasto_especial.nombre, gasto_especial.aplicacion_derrama, uso.tipo,gasto_especial.precio_hectarea";
            sql = sql + " UNION";
            sql = sql + " SELECT gasto_especial.nombre, gasto_especial.aplicacion_derrama, gasto_especial.precio_hectarea, uso.tipo, sum(uso_precario.superficie) as superficie";
            sql = sql + " FROM factura, gasto_especial, gasto_aplicacion, uso, uso_precario";
            sql = sql + " WHERE factura.id = gasto_aplicacion.id_factura AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND gasto_aplicacion.id_uso = uso.id AND";
            sql = sql + " uso.id = uso_precario.id_uso AND factura.id = " + idFactura.ToString();
            sql = sql + " GROUP BY gasto_especial.nombre, gasto_especial.aplicacion_derrama, uso.tipo,gasto_especial.precio_hectarea";
            // The ORDER BY applies to the whole union, sorting by expense name and then by use
            // type.
            sql = sql + " ORDER BY nombre, tipo";

            // This overload takes the complete SQL text, unlike the later query, which is built
            // with the SetSelect, SetFrom and SetWhere calls.
            ArrayList rsAuxiliar = this.database.EjecutaSelect(sql, campos);

            if (rsAuxiliar.Count > 0)
            {
                // cont counts the lines of the concept and starts at 1 because of the leading
                // blank line.
                int cont = 0;
                concepto = " \n";
                cont++;

                for (int i = 0; i < rsAuxiliar.Count; i++)
                {
                    record = (Hashtable)rsAuxiliar[i];

                    double ha = double.Parse(record["superficie"].ToString());
                    double he = double.Parse(record["precio_hectarea"].ToString());
                    string haUds = " Has";

                    // Expenses applied per unit show "Uds"; every other value of
                    // aplicacion_derrama shows hectares ("Has").
                    if (record["aplicacion_derrama"].ToString().Equals("unidad"))
                    {
                        haUds = " Uds";
                    }

                    // With an area of 2.5 and a price of 12, the line reads "<name> 2,5000 Has a
                    // 12,0000 €".
                    concepto = concepto + record["nombre"].ToString() + " " + ha.ToString("#,0.0000", this.cultura) + haUds + " a " + he.ToString("#,0.0000", this.cultura) + " €\n";
                    cont++;
                }

                // Pads the concept to nine lines: two rows give cont 3, so six blank lines are
                // added. With eight or more rows, no padding is added.
                for (int i = cont; i < 9; i++)
                {
                    concepto = concepto + " \n";
                    cont++;
                }

                return concepto;
            }
            #endregion

            #region llamada gastos usuario
            // Read only when the special-expense query returned no rows.
            campos = "gasto_aplicacion_usuario.concepto, gasto_aplicacion_usuario.precio, gasto_aplicacion_usuario.cantidad, gasto_aplicacion_usuario.total";

            string from = " factura, gasto_aplicacion_usuario";

            string where = " factura.id = gasto_aplicacion_usuario.id_factura AND";
            where = where + " factura.id = " + idFactura;

            this.database.SetSelect(campos);
			this.database.SetFrom(from, "", "");
			this.database.SetWhere(where);

            // The parameterless overload runs the select that was built by the three Set calls
            // above.
            rsAuxiliar = this.database.EjecutaSelect();

            if (rsAuxiliar.Count > 0)
            {
                int cont = 0;
                concepto = " \n";
                cont++;

                for (int i = 0; i < rsAuxiliar.Count; i++)
                {
                    record = (Hashtable)rsAuxiliar[i];

                    double cantidad = double.Parse(record["cantidad"].ToString());
                    double precio = double.Parse(record["precio"].ToString());

                    // The quantity is shown with four decimals and the price with five, for
                    // example "<concept> Cantidad 3,0000  a 0,12500 €".
                    concepto = concepto + record["concepto"].ToString() + " Cantidad " + cantidad.ToString("#,0.0000", this.cultura) + "  a " + precio.ToString("#,0.00000", this.cultura) + " €\n";
                    cont++;
                }

                // Same nine-line padding as the first branch.
                for (int i = cont; i < 9; i++)
                {
                    concepto = concepto + " \n";
                    cont++;
                }

                return concepto;
            }
            #endregion

            else
            {
                // Reached only when both queries are empty; concepto is still "".
                return concepto;
            }
		}
	/// <summary>
	/// Método para recuperar los datos a mostrar por el recibo.
	/// </summary>
	
	private void recuperarDatosListado(string where,string idFacturacion)
	{	
		// Parámetros
        string campos = "distinct usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre,usuario.calle_numero,";
        // The aliases idusuario, muni_user, prov_user and idfactura are the keys RellenarPdf reads
        // from each row. DISTINCT removes repeated rows.
        campos = campos + " usuario.codigo_postal, municipio.nombre as muni_user, provincia.nombre as prov_user, usuario.nif, factura.total_factura, factura.numero, factura.id as idfactura";

		string from = "usuario,factura,municipio,provincia";

        long idFacturacionNum;
        // If idFacturacion is not a number, TryParse leaves 0, so the filter asks for billing id
        // 0.
        long.TryParse(idFacturacion, out idFacturacionNum);

        string wh = "factura.id_usuario = usuario.id AND ";
        wh = wh + "usuario.id_municipio = municipio.id AND ";
        wh = wh + "municipio.id_provincia = provincia.id AND ";
        wh = wh + "factura.id_facturacion =" + idFacturacionNum.ToString() + " AND ";

        // **********************************Proceso para la selección Seleccionados o no Seleccionados***********
        if (where.Length == 0)
        {
            // With no condition from the caller, the query keeps only users who are not in the
            // subquery, that is, users with no bank record linked to banco_usuario_activo.
            wh = wh + "usuario.id not in(";

            string subConsulta = "SELECT usuario.id FROM banco_usuario,banco_usuario_activo,usuario WHERE banco_usuario.id_usuario = usuario.id AND banco_usuario.id = banco_usuario_activo.id_banco_usuario";

            wh = wh + subConsulta + ")";
        }
        else
        {
            // A condition from the caller is wrapped in parentheses, so any OR inside it stays
            // within this clause.
            wh = wh + "(" + where + ")";
        }
        // ********************************************************************************************************

        string orderBy = "usuario.apellido1, usuario.apellido2, usuario.nombre";

        // The select, from, where and order clauses are set on the shared database object and then
        // executed together by EjecutaSelect.
        this.database.SetSelect(campos);
		this.database.SetFrom(from, "", "");
        this.database.SetWhere(wh);
		this.database.SetOrderBy(orderBy);

		// Replaces any earlier result; the order by surnames also sets the order in which receipt
		// numbers are given.
		rsQuery = this.database.EjecutaSelect();
	}
	}
	
}
