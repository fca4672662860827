/*
 * Writes a multi-invoice PDF in one pass over billing rows. Each row adds a parcel line to the
 * open detail table and feeds running totals, and a change of id_usuario closes the previous
 * member's invoice before a new invoice header is written. Closing an invoice adds total rows,
 * extra-expense rows from a query keyed on the previous invoice id, a summary from
 * GenerarResumenGastosUsos, an irrigation total and a bank and due-date block, and then resets the
 * totals. Per-invoice values such as total, banco and vencimiento are read only from a member's
 * first row and kept in locals until that invoice closes. The loop closes an invoice only when the
 * next member appears, so the code after the loop repeats the closing steps for the last one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QUAVALIO
{   			       
    public partial class InformeFacturacion : CapaNegocioBase
    {
		/// <summary>
		/// Builds one PDF with an invoice per member from the rows of recuperarDatosListadoRaldemex
		/// and returns the file name, not the full path. Rows are handled as a control break on
		/// id_usuario, so they must arrive grouped by member; a member whose rows are split apart
		/// gets more than one invoice.
		/// </summary>
		public String GenerarPdfFacturasRaldemex(string facturacion, string fechaInicio, string fechaFin, string fechaEmision, int idFacturacion, bool logotipo, bool impreso, bool grafico, bool sinSaltoDetalles, bool peticionesParcela, bool peticionesHidrante, bool contadores, bool gastosUsos, bool gastosUsuarios, bool gastosConsumo, int orden)
		{
            System.Random myrandom = new System.Random();
			int numrandom = myrandom.Next();
			// The name has one-second resolution, so two calls in the same second build the same
			// name. The method returns only this bare name, while filePdf holds the full path
			// under the temp folder.
			nameFilePdf = "Facturas" + System.DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
			filePdf = Utilidades.GetPathTmp() + nameFilePdf;                       
            // CrearPdf has to run before AbrirPdf below. Both work on the shared pdf_documento
            // field, and CerrarPdf at the end of the method finishes the file at filePdf.
            pdf_documento.CrearPdf(filePdf);
			Comunidad comunidad = new Comunidad();         
			// The loaded community data is passed to cabeceraComunidadFactura for every invoice
			// header written in the loop.
			comunidad.LoadComunidad();
			FacturacionManager facturacionManager = new FacturacionManager();
			FacturacionGastoUsoManager gastoUsoManager = new FacturacionGastoUsoManager();
			// This is kept in a field of the class rather than a local. It is loaded once for the
			// billing run idFacturacion with an empty filter string.
			listaGastosEspecialesUsosFacturacion = gastoUsoManager.GetGastosEspecialesFacturacionBySel(idFacturacion, "");

		    // Each element is a Hashtable for one parcel line. The row order decides how invoices
		    // are split, because the loop compares each row's id_usuario only with the row before
		    // it.
		    ArrayList lista = recuperarDatosListadoRaldemex();						
			IEnumerator myEnumerator = lista.GetEnumerator();
			Hashtable h;	
			// i counts the rows read, so the loop stops after lista.Count calls to MoveNext.
			int i=1;
			// The ...Ant values hold the member and invoice of the invoice that is still open.
			// tablaDetalle is the handle of that invoice's nine-column detail table, and it is 0
			// when no table is open.
			int idUsuario = 0, idUsuarioAnt = 0, idFactura = 0, idFacturaAnt = 0, tablaDetalle=0, tablaValGral=0;
			// When parte1 is false, the next row must first write an invoice header and open a new
			// detail table.
			Boolean parte1 = false;
			// total, precio_val, total_val and canon_val come from the first row of each member.
			// They are printed only when that invoice is closed.
			double total = 0, precio_val = 0, total_val=0;
			string canon_val="";
            List<Hashtable> li = new List<Hashtable>();
			// These are running sums for the open invoice. superficieTotal adds surface,
			// gastoTotal adds total_gasto, and variableTotal adds costeriegos from each row. All
			// of them are reset when the invoice closes.
			double superficieTotal=0;
            double gastoTotal=0;
            double  variableTotal=0;
			int totriegos=0;
			double totalriego = 0;
			string banco="";
			// This is replaced from fecha_vencimiento on each header row, before that invoice's
			// closing block prints it.
			DateTime vencimiento=DateTime.Parse("23/10/2020");;

			pdf_documento.AbrirPdf();

			// The enumerator and the counter i advance together. When the list is empty the body
			// never runs, and the code after the loop still writes its closing rows with
			// tablaDetalle at 0 and every total at 0.
			while (i<= lista.Count)
			{
				myEnumerator.MoveNext();

                h= (Hashtable)myEnumerator.Current;
                idUsuario = Convert.ToInt32(h["id_usuario"].ToString());
                // A member change closes the previous invoice. idUsuarioAnt is 0 only before the
                // first row, so the first row goes straight to the header. A member whose own id
                // is 0 leaves idUsuarioAnt at 0, so the row after that member starts no break.
                if (idUsuarioAnt != 0 && idUsuario != idUsuarioAnt)
                {

                    // Every row written to tablaDetalle has nine cells, matching the nine column
                    // widths set when the table was opened. This first closing row shows the
                    // invoice's summed surface, parcel amount and irrigation cost.
                    ArrayList datosCA27 = new ArrayList();
                    // sumatorios
                    datosCA27.Add(pdf_documento.CrearDatosCelda("Total Parcelas ", ""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(superficieTotal.ToString("#,0.0000", cultura), ""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(gastoTotal.ToString("#,0.00", cultura), ""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda("Total Riegos 2019 ", ""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(variableTotal.ToString("#,0.00", cultura), ""));
                    pdf_documento.UnicasCeldasBordesArriba(tablaDetalle, datosCA27);
                    // The second summary row shows the canon label, the total surface, and the
                    // price and amount read from the member's first row. Price and amount are 0
                    // and the label is blank when that row had an empty precioval.
                    datosCA27 = new ArrayList();
                    datosCA27.Add(pdf_documento.CrearDatosCelda(canon_val, ""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(superficieTotal.ToString("#,0.0000", cultura), ""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(precio_val.ToString("#,0.00", cultura), ""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(total_val.ToString("#,0.00", cultura), ""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    pdf_documento.UnicasCeldasBordesArribaAbajo(tablaDetalle, datosCA27);

					// 2023 mostrar los gastos especiales
					_logger.Debug("Antes de comprobar gastosextra " + idFacturaAnt.ToString());
					// The query sums total_gasto and superficie over the uses that carry the one
					// named special expense on invoice idFacturaAnt. That variable still holds the
					// invoice being closed, because it is reassigned only after this block.
					// Grouping by invoice, name and price returns one row per distinct price, or
					// no rows at all.
					string strsql = "select gasto_especial.nombre as gastoextra, gasto_especial.precio_hectarea as precioextra, gasto_aplicacion.id_factura as idfactura, sum(gasto_aplicacion.total_gasto) as totalextra, sum(uso_agricola.superficie) as supextra" ;
					strsql = strsql + " FROM gasto_especial inner join (gasto_aplicacion inner join uso_agricola on gasto_aplicacion.id_uso = uso_agricola.id_uso) on gasto_especial.id = gasto_aplicacion.id_gasto_especial " ;
					strsql = strsql + " WHERE gasto_especial.nombre = 'GASTO EXTRAORDINARIO Y URGENTE ROTURA TUBO QUEILES' AND" ;
					strsql = strsql + " gasto_aplicacion.id_factura = " + idFacturaAnt.ToString() + " group by gasto_aplicacion.id_factura, gasto_especial.nombre, gasto_especial.precio_hectarea" ;
					string strcampos = "gastoextra, precioextra, idfactura, totalextra, supextra" ;
					// As used below, each result row is a Hashtable keyed by the names listed in
					// strcampos.
					ArrayList gastosextra = database.EjecutaSelect(strsql, strcampos);
					_logger.Debug("Select ejecutado gastosextra " );
					// comprobar si hay datos y mostrar el dato si lo hubiera.
					for (int j = 0; j < gastosextra.Count; j++)
					{

						_logger.Debug("Existen gastosextra " );
						Hashtable gastos = (Hashtable)gastosextra[j];
						// variables
						double supgasto = double.Parse(gastos["supextra"].ToString());
						double precngasto = double.Parse(gastos["precioextra"].ToString());
						double ttgasto = double.Parse(gastos["totalextra"].ToString());

						datosCA27 = new ArrayList();
						// celdas resumen
						datosCA27.Add(pdf_documento.CrearDatosCelda(gastos["gastoextra"].ToString()));
						datosCA27.Add(pdf_documento.CrearDatosCelda(""));
						datosCA27.Add(pdf_documento.CrearDatosCelda(""));
						datosCA27.Add(pdf_documento.CrearDatosCelda(supgasto.ToString("#,0.0000", cultura)));
						datosCA27.Add(pdf_documento.CrearDatosCelda(precngasto.ToString("#,0.00", cultura)));
						datosCA27.Add(pdf_documento.CrearDatosCelda(ttgasto.ToString("#,0.00", cultura)));
						datosCA27.Add(pdf_documento.CrearDatosCelda(""));
						datosCA27.Add(pdf_documento.CrearDatosCelda(""));
						datosCA27.Add(pdf_documento.CrearDatosCelda(""));
						pdf_documento.UnicasCeldasBordesArriba(tablaDetalle, datosCA27);
					}
					_logger.Debug("Existen gastosextra " );

					datosCA27 = new ArrayList();
                    // Total
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda(""));
                    datosCA27.Add(pdf_documento.CrearDatosCelda("Total Factura: ", ""));
                    // total is the total_factura of the member's first row, not a sum of the lines
                    // above. If a member's rows carry different values, only the first one is
                    // printed.
                    datosCA27.Add(pdf_documento.CrearDatosCelda(total.ToString("#,0.00", cultura), ""));
                    pdf_documento.CrearCeldasSinBorde(tablaDetalle, datosCA27);
                    // This closes the detail table. tablaDetalle itself is set to 0 further down,
                    // after the remaining blocks of this invoice are written.
                    pdf_documento.CerrarTabla(tablaDetalle,1);

					// SEGUNDA TABLA COINCIDE CON LA PLANTILLA OFICIAL.
					// abrimos tabla con formatos y resumen
					tablaValGral = pdf_documento.CrearTabla(1);
                    ArrayList datoscabecera = new ArrayList();
                    datoscabecera.Add(pdf_documento.CrearDatosCelda("Resumen", ""));
                    pdf_documento.SetColorCelda("gris");
                    pdf_documento.CrearCeldasSinBorde(tablaValGral, datoscabecera);
                    pdf_documento.CerrarTabla(tablaValGral);
					// idUsuarioAnt is passed because idUsuario already belongs to the new member
					// at this point.
					double importeGastos = GenerarResumenGastosUsos(gastoUsoManager, idFacturacion, idUsuarioAnt);
					int tablaRiego = pdf_documento.CrearTabla(3);
					// The widths 60/20/20 are for the label, an empty middle cell and the amount.
					// The amount repeats variableTotal from the detail table.
					float[] anchoColumns = new float[3] {60, 20, 20};
					pdf_documento.setAnchoDeColumnasTabla(tablaRiego, anchoColumns);
					ArrayList alignarCeldas = new ArrayList();
					alignarCeldas.Add("izquierda");
					alignarCeldas.Add("izquierda");
					alignarCeldas.Add("derecha");
					pdf_documento.SetAlignTabla(tablaRiego, alignarCeldas);
					ArrayList unaFila = new ArrayList();
					unaFila.Add(pdf_documento.CrearDatosCelda("TOTAL RIEGOS 2019 ", ""));
					unaFila.Add(pdf_documento.CrearDatosCelda(""));
					unaFila.Add(pdf_documento.CrearDatosCelda(variableTotal.ToString("#,0.00", cultura)));
					pdf_documento.CrearCeldasSinBorde(tablaRiego, unaFila);
					pdf_documento.CerrarTabla(tablaRiego);

					// integrar nuevos datos que salgan en el 2020
					tablaValGral = pdf_documento.CrearTabla(1);
					ArrayList alineas = new ArrayList();
					alineas.Add("izquierda");
					pdf_documento.SetAlignTabla(tablaValGral, alineas);
					datoscabecera = new ArrayList();
					// banco and vencimiento are still the values read from the first row of the
					// member being closed, since the new member's row has not reached its header
					// yet.
					datoscabecera.Add(pdf_documento.CrearDatosCelda("Se cargará en su cuenta de la Entidad Bancaria", ""));
					pdf_documento.SetColorCelda("blanco");
					pdf_documento.CrearCeldasSinBorde(tablaValGral, datoscabecera);
					datoscabecera = new ArrayList();
					datoscabecera.Add(pdf_documento.CrearDatosCelda("Entidad ", banco));
					pdf_documento.SetColorCelda("blanco");
					pdf_documento.CrearCeldasSinBorde(tablaValGral, datoscabecera);
					datoscabecera = new ArrayList();
					datoscabecera.Add(pdf_documento.CrearDatosCelda("Vencimiento ",vencimiento.ToShortDateString()));
					pdf_documento.SetColorCelda("blanco");
					pdf_documento.CrearCeldasSinBorde(tablaValGral, datoscabecera);
					pdf_documento.CerrarTabla(tablaValGral);

					// Both closing paths, this one and the one after the loop, end each invoice
					// with this same call after the bank block.
					escribirTxtLibre();

					// This resets state for the next member. With tablaDetalle at 0 and parte1
					// false, the same row h then writes the new header. idUsuarioAnt may change
					// only here, after every call above that needed the old member.
					tablaDetalle = 0;
						parte1 = false;
                        idUsuarioAnt = idUsuario;
						// This is taken from the new member's row, and the header block below
						// assigns it again from the same field.
						idFacturaAnt = int.Parse(h["idfactura"].ToString());
                        gastoTotal=0;
                        variableTotal=0;
                        superficieTotal=0;
						totalriego=0;
						totriegos=0;

                        // Each member's invoice begins on a fresh page. The last invoice has no
                        // page break after it.
                        pdf_documento.NuevaPagina();
                }

				// PRIMERA VEZ, CABECERA DE FACTURA, CABECERA DE LISTADO.
				if (!parte1)
				{

					_logger.Debug("recuperar Identificador de la factura");
					idFactura = int.Parse(h["idfactura"].ToString());
					_logger.Debug("IdFactura " + idFactura.ToString());
					// Per-invoice values are read only from this first row and kept until the
					// invoice closes.
					total = double.Parse(h["total_factura"].ToString());
					idFacturaAnt = idFactura;
					_logger.Debug("total " + total.ToString());

					// 27/07/2020
					// incorporar nuevos campos de la facturación relacionados con los pagos
					if (h["precioval"].ToString().Length>0)
					{
						precio_val = double.Parse(h["precioval"].ToString());
						_logger.Debug("Precio val " + precio_val.ToString());
						total_val = double.Parse(h["totalval"].ToString());
						_logger.Debug("Total val " + total_val.ToString());
						canon_val = h["canonval"].ToString();
					}
					else
					{
						precio_val = 0;
						total_val = 0;
						canon_val = "";
					}
					banco = h["banco"].ToString();
					// DateTime.Parse reads the text using the current culture.
					vencimiento = DateTime.Parse(h["fecha_vencimiento"].ToString());
					// fin 16/07/2020

					_logger.Debug("2.- continuo");
                    // The large font size is requested before the community and invoice headers.
                    // The small size is requested before the note and the detail rows.
                    pdf_documento.SetTamanyoFuenteGrande();
					cabeceraComunidadFactura(comunidad);
					// h ahora se usa tanto en h como en rw
					rellenardatosFacturaRaldemex(h, h);
					_logger.Debug("3.- continuo");
					pdf_documento.SetColorCelda("blanco");
                    // This opens the invoice's detail table. The handle is kept in tablaDetalle so
                    // that, many rows later, the closing block can add its total rows to it.
                    tablaDetalle = pdf_documento.CrearTabla(9);
                    // The widths follow the column order: paraje, polygon, parcel, surface, price
                    // per ha, amount, irrigation count, irrigation rate and irrigation amount.
                    // They sum to 100.
                    float[] columnWidths = new float[9] { 23, 5, 6, 10, 10, 10, 10, 14, 12 };
                    pdf_documento.setAnchoDeColumnasTabla(tablaDetalle, columnWidths);
					ArrayList alignarCeldas = new ArrayList();
					alignarCeldas.Add("izquierda");
					alignarCeldas.Add("izquierda");
					alignarCeldas.Add("izquierda");
					alignarCeldas.Add("derecha");
					alignarCeldas.Add("derecha");
					alignarCeldas.Add("derecha");
					alignarCeldas.Add("derecha");
					alignarCeldas.Add("derecha");
					alignarCeldas.Add("derecha");
					pdf_documento.SetAlignTabla(tablaDetalle, alignarCeldas);
					// A separate one-column table holds the fixed note. It is opened after
					// tablaDetalle and closed before the column headings are added to
					// tablaDetalle.
					int tablaTitulo = pdf_documento.CrearTabla(1);
                    pdf_documento.SetTamanyoFuentePeque();
					_logger.Debug("4.- continuo");

					// 2023 ajustar el en tamaño de fuente y en la posibilidad de que el texto sea mas corto
					alignarCeldas = new ArrayList();
					alignarCeldas.Add("izquierda");
					pdf_documento.SetAlignTabla(tablaTitulo, alignarCeldas);
                    ArrayList datosCeldaParajes = new ArrayList();
					// This fixed paragraph, naming the payment places and the due-date rule, is
					// printed once per invoice.
					string temp=@"Detallamos la liquidación de los derechos de cahizamiento y otros conceptos del presente ejercicio, que podrán liquidar en la " + "Caja Rural de Aragón (Bantierra) o Ibercaja, en periodo voluntario hasta el día del Vencimiento indicado en este documento SI NO ESTA DOMICILIADO";
 					datosCeldaParajes.Add(pdf_documento.CrearDatosCelda(temp));
					pdf_documento.SetColorCelda("blanco");
					pdf_documento.CrearCeldasSinBorde(tablaTitulo,datosCeldaParajes);
					pdf_documento.CerrarTabla(tablaTitulo);
					pdf_documento.SetTamanyoFuentePeque();
					_logger.Debug("5.- continuo");
					ArrayList datosCeldaDetalle = new ArrayList();
					datosCeldaDetalle.Add(pdf_documento.CrearDatosCelda("Paraje", ""));
					datosCeldaDetalle.Add(pdf_documento.CrearDatosCelda("Pol", ""));
					datosCeldaDetalle.Add(pdf_documento.CrearDatosCelda("Parc", ""));
					datosCeldaDetalle.Add(pdf_documento.CrearDatosCelda("Superficie", ""));
					datosCeldaDetalle.Add(pdf_documento.CrearDatosCelda("Precio €/ha", ""));
					datosCeldaDetalle.Add(pdf_documento.CrearDatosCelda("Importe €", ""));
					datosCeldaDetalle.Add(pdf_documento.CrearDatosCelda("Núm Riegos", ""));
					datosCeldaDetalle.Add(pdf_documento.CrearDatosCelda("Precio €/ha-riego", ""));
					datosCeldaDetalle.Add(pdf_documento.CrearDatosCelda("Imp. Riegos €", ""));
					// This is the heading row for the nine columns, and the line rows below follow
					// the same order.
					pdf_documento.CrearCeldasBordesAbajo(tablaDetalle, datosCeldaDetalle);
					// parte1 is set only after the header and headings are written, so later rows
					// of the same member go straight to their line.
					parte1 = true;
				}
				_logger.Debug("6.- continuo");
				// parte 1 finalizada, cabecera de facturacion y listado se han escrito.
				double superficie = Double.Parse(h["superficie"].ToString());
					superficieTotal = superficieTotal + superficie;
				double precio = Double.Parse(h["precio_hectarea"].ToString());
				double importe = Double.Parse(h["total_gasto"].ToString());
					gastoTotal = gastoTotal + importe;
				// numriegos and importeriegos stay 0 when the row has no irrigation count. The
				// starting text of preciofinal is replaced whenever a count is present.
				int numriegos = 0;
				double importeriegos= 0;
				string preciofinal ="3";
				string paraje = h["paraje"].ToString();
				_logger.Debug("7.- continuo");
				// An empty numriegos means no irrigation for this parcel, so totriegos, totalriego
				// and the tariff text are left untouched.
				if (h["numriegos"].ToString().Length > 0)
				{
					_logger.Debug("8.- continuo");
					// The count arrives as decimal text. Convert.ToInt32 on a double rounds to the
					// nearest integer and sends halves to the even one, so 2.5 becomes 2 and 3.5
					// becomes 4.
					numriegos = System.Convert.ToInt32(double.Parse(h["numriegos"].ToString()));
					// The irrigation amount is taken from costeriegos as stored. The tariff text
					// built below only describes it and does not feed any sum.
					importeriegos = double.Parse(h["costeriegos"].ToString());
					totriegos=totriegos+numriegos;
					totalriego=totalriego+superficie;
					// 2021 añado cálculo de nuevas tarifas para mostrar.
					int nausar=0;
					_logger.Debug("9.- continuo");
					// The switch matches paraje exactly, including case. For GINETE, EN MEDIO and
					// OMBO the first 3 irrigations show at 3 €/ha; for SELCOS, NUEVA and NAVALLO
					// the first 5 do; any further irrigations show at 5 €/ha. For example, 7 in
					// OMBO gives nausar 4 and the text "3 a 3€/ha 4 a 5€/ha", while 4 in SELCOS
					// gives nausar -1 and "4 a 3€/ha". Any other paraje shows just "3€/ha".
					switch (paraje)
					{
					case "GINETE": nausar=numriegos-3; if (nausar<=0) {preciofinal=numriegos.ToString()+" a 3€/ha";} else {preciofinal="3" + " a 3€/ha " + nausar+" a 5€/ha";} break;
					case "EN MEDIO": nausar=numriegos-3; if (nausar>0) {preciofinal="3" + " a 3€/ha " + nausar+" a 5€/ha";} else {preciofinal=numriegos.ToString()+" a 3€/ha";} break;
					case "OMBO": nausar=numriegos-3; if (nausar>0) {preciofinal="3" + " a 3€/ha " + nausar+" a 5€/ha";} else {preciofinal=numriegos.ToString()+" a 3€/ha";} break;
					case "SELCOS": nausar=numriegos-5; if (nausar>0) {preciofinal="5" + " a 3€/ha " + nausar+" a 5€/ha";} else {preciofinal=numriegos.ToString()+" a 3€/ha";} break;
					case "NUEVA": nausar=numriegos-5; if (nausar>0) {preciofinal="5" + " a 3€/ha " + nausar+" a 5€/ha";} else {preciofinal=numriegos.ToString()+" a 3€/ha";} break;
					case "NAVALLO": nausar=numriegos-5; if (nausar>0) {preciofinal="5" + " a 3€/ha " + nausar+" a 5€/ha";} else {preciofinal=numriegos.ToString()+" a 3€/ha";} break;
					default: preciofinal="3€/ha"; break;
					}
					_logger.Debug("10.- continuo");
				}
				// Rows without irrigation add 0, so variableTotal ends up as the sum of
				// costeriegos over the member's rows.
				variableTotal = variableTotal + importeriegos;
				
				_logger.Debug("11.- continuo");
                ArrayList datosCeldaDetalle2 = new ArrayList();
                datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(h["paraje"].ToString()));
                datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(h["poligono"].ToString()));
                datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(h["parcela"].ToString()));
                datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
                datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(precio.ToString("#,0.00", cultura)));
                datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(importe.ToString("#,0.00", cultura)));
				_logger.Debug("12.- continuo");
				// 07/04/2021
				if (numriegos>0)
				{
					datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(numriegos.ToString()));
					datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(preciofinal));
					datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(importeriegos.ToString("#,0.00", cultura)));
					_logger.Debug("13.- continuo");
				}
				else
				{
					datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(""));
					datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(""));
					datosCeldaDetalle2.Add(pdf_documento.CrearDatosCelda(""));
					_logger.Debug("14.- continuo");
				}

				// Line cells have no border. Only the closing summary rows use top or
				// top-and-bottom borders.
				pdf_documento.CrearCeldasSinBorde(tablaDetalle, datosCeldaDetalle2);
				// This is kept current on every row so that the next row's comparison can detect a
				// member change.
				idUsuarioAnt = idUsuario;
				i++;
			 
			}



			// The loop closes an invoice only when the next member's row appears. The last
			// member's invoice is therefore closed here, with the same sequence of rows and tables
			// as the break inside the loop.
			ArrayList Resultadofinal = new ArrayList();
			//1
			Resultadofinal.Add(pdf_documento.CrearDatosCelda("Total Parcelas ", ""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(superficieTotal.ToString("#,0.0000", cultura), ""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(gastoTotal.ToString("#,0.00", cultura), ""));
            Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
            Resultadofinal.Add(pdf_documento.CrearDatosCelda("Total Riegos 2019", ""));
            Resultadofinal.Add(pdf_documento.CrearDatosCelda(variableTotal.ToString("#,0.00", cultura), ""));
            pdf_documento.UnicasCeldasBordesArriba(tablaDetalle, Resultadofinal);
			//2
			_logger.Debug("15.- continuo");
            Resultadofinal = new ArrayList();
            Resultadofinal.Add(pdf_documento.CrearDatosCelda(canon_val, ""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(superficieTotal.ToString("#,0.0000", cultura), ""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(precio_val.ToString("#,0.00", cultura), ""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(total_val.ToString("#,0.00", cultura), ""));
            Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
            pdf_documento.UnicasCeldasBordesArribaAbajo(tablaDetalle, Resultadofinal);

			// 2023 mostrar los gastos especiales
			string strsql2 = "select gasto_especial.nombre as gastoextra, gasto_especial.precio_hectarea as precioextra, gasto_aplicacion.id_factura as idfactura, sum(gasto_aplicacion.total_gasto) as totalextra, sum(uso_agricola.superficie) as supextra" ;
			strsql2 = strsql2 + " FROM gasto_especial inner join (gasto_aplicacion inner join uso_agricola on gasto_aplicacion.id_uso = uso_agricola.id_uso) on gasto_especial.id = gasto_aplicacion.id_gasto_especial " ;
			strsql2 = strsql2 + " WHERE gasto_especial.nombre = 'GASTO EXTRAORDINARIO Y URGENTE ROTURA TUBO QUEILES' AND" ;
			strsql2 = strsql2 + " gasto_aplicacion.id_factura = " + idFacturaAnt.ToString() + " group by gasto_aplicacion.id_factura, gasto_especial.nombre, gasto_especial.precio_hectarea" ;
			string strcampos2 = "gastoextra, precioextra, idfactura, totalextra, supextra" ;
			ArrayList gastosextra2 = database.EjecutaSelect(strsql2, strcampos2);
			// comprobar si hay datos y mostrar el dato si lo hubiera.
			for (int i1 = 0; i1 < gastosextra2.Count; i1++)
			{
				_logger.Debug("15. Extra.- continuo");
				Hashtable gasto2 = (Hashtable)gastosextra2[i1];
				// variables
				double supgasto = double.Parse(gasto2["supextra"].ToString());
				double precngasto = double.Parse(gasto2["precioextra"].ToString());
				double ttgasto = double.Parse(gasto2["totalextra"].ToString());

				Resultadofinal = new ArrayList();
				// celdas resumen
				Resultadofinal.Add(pdf_documento.CrearDatosCelda(gasto2["gastoextra"].ToString()));
				Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
				Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
				Resultadofinal.Add(pdf_documento.CrearDatosCelda(supgasto.ToString("#,0.0000", cultura)));
				Resultadofinal.Add(pdf_documento.CrearDatosCelda(precngasto.ToString("#,0.00", cultura)));
				Resultadofinal.Add(pdf_documento.CrearDatosCelda(ttgasto.ToString("#,0.00", cultura)));
				Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
				Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
				Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
				pdf_documento.UnicasCeldasBordesArriba(tablaDetalle, Resultadofinal);
			}
			_logger.Debug("16.- continuo");

			// The invoice total row again uses the first row's total_factura.
			Resultadofinal = new ArrayList();
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda("Total Factura: ", ""));
			Resultadofinal.Add(pdf_documento.CrearDatosCelda(total.ToString("#,0.00", cultura), ""));
			pdf_documento.CrearCeldasSinBorde(tablaDetalle, Resultadofinal);
			_logger.Debug("17.- continuo");
			pdf_documento.CerrarTabla(tablaDetalle,1);
			tablaValGral = pdf_documento.CrearTabla(1);
			ArrayList datoscabecera2 = new ArrayList();
			_logger.Debug("18.- continuo");
			datoscabecera2.Add(pdf_documento.CrearDatosCelda("Resumen", ""));
			pdf_documento.SetColorCelda("gris");
			pdf_documento.CrearCeldasSinBorde(tablaValGral, datoscabecera2);
			pdf_documento.CerrarTabla(tablaValGral);
			// idUsuarioAnt holds the last member's id here, as the final loop pass set it.
			double importeGastos2 = GenerarResumenGastosUsos(gastoUsoManager, idFacturacion, idUsuarioAnt);
			int tablaRiego2 = pdf_documento.CrearTabla(3);
			float[] anchoColumns2 = new float[3] {60, 20, 20};
			pdf_documento.setAnchoDeColumnasTabla(tablaRiego2, anchoColumns2);
			ArrayList alignarCeldas2 = new ArrayList();
			alignarCeldas2.Add("izquierda");
			alignarCeldas2.Add("izquierda");
			alignarCeldas2.Add("derecha");
			pdf_documento.SetAlignTabla(tablaRiego2, alignarCeldas2);
			_logger.Debug("19.- continuo");
			ArrayList unaFila2 = new ArrayList();
			unaFila2.Add(pdf_documento.CrearDatosCelda("TOTAL RIEGOS 2019", ""));
			unaFila2.Add(pdf_documento.CrearDatosCelda(""));
			unaFila2.Add(pdf_documento.CrearDatosCelda(variableTotal.ToString("#,0.00", cultura)));
			pdf_documento.CrearCeldasSinBorde(tablaRiego2, unaFila2);
			pdf_documento.CerrarTabla(tablaRiego2);

			// integrar nuevos datos que salgan en el 2020

			tablaValGral = pdf_documento.CrearTabla(1);
			ArrayList alineas2 = new ArrayList();
			alineas2.Add("izquierda");
			pdf_documento.SetAlignTabla(tablaValGral, alineas2);
			datoscabecera2 = new ArrayList();
			datoscabecera2.Add(pdf_documento.CrearDatosCelda("Se cargará en su cuenta de la Entidad Bancaria", ""));
			pdf_documento.SetColorCelda("blanco");
			pdf_documento.CrearCeldasSinBorde(tablaValGral, datoscabecera2);
			_logger.Debug("20.- continuo");
			datoscabecera2 = new ArrayList();
			datoscabecera2.Add(pdf_documento.CrearDatosCelda("Entidad ", banco));
			pdf_documento.SetColorCelda("blanco");
			pdf_documento.CrearCeldasSinBorde(tablaValGral, datoscabecera2);
			datoscabecera2 = new ArrayList();
			datoscabecera2.Add(pdf_documento.CrearDatosCelda("Vencimiento ",vencimiento.ToShortDateString()));
			pdf_documento.SetColorCelda("blanco");
			pdf_documento.CrearCeldasSinBorde(tablaValGral, datoscabecera2);
			pdf_documento.CerrarTabla(tablaValGral);

			escribirTxtLibre();

			_logger.Debug("21.- continuo");
			/*			
			 * set en cada nueva factura
			 */
			tablaDetalle = 0;
			parte1 = false;
			idUsuarioAnt = idUsuario;
            superficieTotal=0;
            gastoTotal=0;
            variableTotal=0;
			totriegos=0;
			totalriego=0;
			// añadido para pdf final
			pdf_documento.CerrarPdf();
			return nameFilePdf;
		}


		//fin impresion Listado RALDEMEX
} // end of InformeFacturacion
} // end of QUAVALIO
