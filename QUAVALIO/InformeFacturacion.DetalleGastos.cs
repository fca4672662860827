/*
 * Appends charge-detail tables for one user and one billing run to the shared pdf_documento, which
 * must already be open. The two parcel methods walk listaGastosEspecialesParcelaFacturacion and
 * query FacturacionGastoParcelaManager once per charge. The full variant writes one titled table
 * per charge, and the simple variant writes one table for all charges with the charge name in each
 * row. The irrigated-hectare method queries the applications and then each application's
 * concessions. The consumption summary prints rows handed to it and returns the sum of their
 * rounded totals. All four read SinSaltoDetalles, cultura and the Cab* label fields, and write
 * nothing when they find no rows.
 */
using System;
using System.Collections;

namespace QUAVALIO
{
	// Parcel, per-hectare and consumption charge detail of the invoice PDF, which GenerarPdfFacturas
	// and GenerarPdfFacturasIxranex call and which no part of InformeFacturacion held. Same bodies as
	// the yearly report InformeFacturacionAnual, which builds the same tables over the same fields.
	public partial class InformeFacturacion : CapaNegocioBase
	{
		/// <summary>
		/// Writes the heading and the optional page break once, before the first charge that has
		/// rows. Each such charge then gets a title row and its own six-column table, ending with a
		/// blank row and closed before the next charge. A charge that returns no rows adds nothing
		/// to the PDF.
		/// </summary>
		public void GenerarDetalleCompletoGastosParcelas(FacturacionGastoParcelaManager factGastoParcelaM, int idFacturacion, int idUsuario)
        {
			//En esta funcion generamos el dettale de gastos de parcelas agrupando por cada tipo de gasto especial configurado
			//Hay varios, ver Catalogo de Gastos Especiales
			//Para cada uno recuperamos el detalle y generamos las tablas correspondientes añadiendo al pdf
            _logger.Info("Entro en GenerarDetalleCompletoGastosParcelas");
			// index holds the handle CrearTabla returns for the current six-column table, and
			// primeraVez becomes true once the shared heading has been written.
			float[] columnas;
			int index = 0;
			bool primeraVez = false; 
			// An empty charge list skips every step, so the PDF is left unchanged.
			if (this.listaGastosEspecialesParcelaFacturacion.Count > 0)
            {
                 _logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales Parcela de la facturacion");
                for (int i = 0; i < this.listaGastosEspecialesParcelaFacturacion.Count; i++)
                {
					_logger.Debug("Recupero los datos del gasto especial de parcelas ");
					Hashtable datosTmpGastoEspecial = (Hashtable)this.listaGastosEspecialesParcelaFacturacion[i];
					// The id must parse as an int: int.Parse throws on non-numeric text, and a
					// missing key throws on ToString.
					int gastoEspecialId = int.Parse(datosTmpGastoEspecial["id"].ToString());

					_logger.Debug("Gasto especial "+gastoEspecialId.ToString());
					// One query per charge, returning this user's rows in this billing run as
					// Hashtables keyed by column name.
					ArrayList datosGastosEspecialesUsuario = factGastoParcelaM.GetDetalleGastoEspecialParcelaAplicadoUsuarioFacturacion(idFacturacion, gastoEspecialId, idUsuario);								
					_logger.Debug("Recuperado datos de detalle del gasto especial parcela");
					if (datosGastosEspecialesUsuario.Count > 0) {

						if (!primeraVez) {
							//Escribimos la cabecera de todos los gastos especiales del pdf
							if (!SinSaltoDetalles) {
								pdf_documento.NuevaPagina();
							}
							
							// The heading table has one column and one borderless cell, written in
							// the large font.
							this.pdf_documento.SetTamanyoFuenteGrande();
							int tableElement = this.pdf_documento.CrearTabla(1);
							ArrayList celdas = new ArrayList();
							celdas = new ArrayList();
							celdas.Add(this.pdf_documento.CrearDatosCelda("Detalle " + this.CabGastosParcela,""));
							this.pdf_documento.SetColorCelda("blanco");
							pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
							pdf_documento.CerrarTabla(tableElement);

							primeraVez = true;
						}

						// The per-charge title pairs the CabNombre label with the charge name from
						// the list entry, so it is repeated for every charge that has rows.
						this.pdf_documento.SetTamanyoFuenteGrande();
						int tableElement2 = this.pdf_documento.CrearTabla(1);
						ArrayList celdas2 = new ArrayList();
						celdas2.Add(this.pdf_documento.CrearDatosCelda(this.CabNombre + " ", datosTmpGastoEspecial["nombre"]));	
						pdf_documento.CrearCeldasSinBorde(tableElement2, celdas2);
						pdf_documento.CerrarTabla(tableElement2);

						// The rows use the small font; the next charge's title switches back to
						// the large font before its own table.
						pdf_documento.SetTamanyoFuentePeque();
					
						index = this.pdf_documento.CrearTabla(6);
						// There are six widths, one for each cell that every row of this table
						// adds.
						columnas = new float[] { 17, 20, 22, 13, 12, 13 };
						
						pdf_documento.setAnchoDeColumnasTabla(index, columnas);

						// Text columns are left-aligned and the three numeric columns
						// right-aligned, in the same order as the header cells below.
						ArrayList alineamientoCabeceraCeldas = new ArrayList();
						alineamientoCabeceraCeldas.Add("izquierda");	
						alineamientoCabeceraCeldas.Add("izquierda");	
						alineamientoCabeceraCeldas.Add("izquierda");	
						alineamientoCabeceraCeldas.Add("derecha");	
						alineamientoCabeceraCeldas.Add("derecha");	
						alineamientoCabeceraCeldas.Add("derecha");	
						pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

						ArrayList celdasUsosFactura = new ArrayList();
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Municipio", ""));
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Paraje", ""));
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Parcela", ""));
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabSuperficie, ""));
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabPrecio, ""));
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabTotal, ""));
						// The header row is drawn with only top and bottom borders, which sets it
						// off from the borderless data rows.
						pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasUsosFactura);

                        _logger.Debug("Hay datos de gasto especial entro para despues escribirlos en el pdf factura");
 
						ArrayList detalleParcela;
						ArrayList celdasDetalleGastoParcela = new ArrayList();
						Hashtable valoresDetalleParcela = new Hashtable(); 
							
						_logger.Debug("El numero de gastos especiales en el array list es "+datosGastosEspecialesUsuario.Count.ToString());
                        for (int cont0 = 0; cont0 < datosGastosEspecialesUsuario.Count; cont0++)
                        {
                            // Null entries are skipped, so they add no row and cause no cast
                            // error.
                            if (datosGastosEspecialesUsuario[cont0] != null)
                            {
                                _logger.Debug("Recorro los valores conviertiendo a hashtable antes");
                                valoresDetalleParcela = (Hashtable)datosGastosEspecialesUsuario[cont0];
                                string municipio = valoresDetalleParcela["municipio"].ToString();
                                string gastoEspecialNombre = valoresDetalleParcela["gasto_especial_aplicacion_derrama"].ToString();
                                // The parcel reference joins four fields with dashes, for example
                                // codigo_catastral 50, poligono 3, parcela 120 and subparcela a
                                // give 50-3-120-a.
                                string parcelaR = valoresDetalleParcela["codigo_catastral"].ToString() + "-" + valoresDetalleParcela["poligono"].ToString() + "-" + valoresDetalleParcela["parcela"].ToString() + "-" + valoresDetalleParcela["subparcela"].ToString();
                                string paraje = valoresDetalleParcela["paraje"].ToString();

                                _logger.Debug("Recuperados datos NO numericos");

                                double superfParcela = 0;
                                // double.Parse with no provider uses the current culture, the same
                                // culture that ToString on a stored number uses, so the text
                                // parses back. The area is rounded to four places, for example
                                // 1.23456 becomes 1.2346.
                                superfParcela = System.Math.Round(double.Parse(valoresDetalleParcela["superficie"].ToString()), 4);

                                // The price is rounded to two places but printed with four, for
                                // example 7.5 is shown as 7.5000.
                                double precioHectarea = System.Math.Round(double.Parse(valoresDetalleParcela["gasto_especial_precio_hectarea"].ToString()), 2);

                                // The total is rounded to two places, matching its two-decimal
                                // format.
                                double totalGasto = System.Math.Round(double.Parse(valoresDetalleParcela["total_gasto"].ToString()), 2);

                                _logger.Debug("Recuperados datos numericos");

                                detalleParcela = new ArrayList();
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(municipio));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(paraje));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(parcelaR));
                                // The #,0.0000 format adds group separators and pads to four
                                // decimals, using the separators of cultura.
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(superfParcela.ToString("#,0.0000", cultura)));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(precioHectarea.ToString("#,0.0000", cultura)));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
                                pdf_documento.CrearCeldasSinBorde(index, detalleParcela);
                                _logger.Debug("Celdas creadas en el pdf");

                            }
						}
						// A row of six single spaces leaves a gap after the last parcel before the
						// table is closed.
						detalleParcela = new ArrayList();
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						pdf_documento.CrearCeldasSinBorde(index, detalleParcela);


						pdf_documento.CerrarTabla(index,1);

					}

                }               
            }
			_logger.Debug("Fin");
		}


		/// <summary>
		/// Builds a single six-column table for all charges, so there are no per-charge titles. The
		/// first column holds each row's charge name in place of the municipality. The heading,
		/// page break and table header are written before the first charge that has rows, and the
		/// table is closed once after the loop.
		/// </summary>
		public void GenerarDetalleSimpleGastosParcelas(FacturacionGastoParcelaManager factGastoParcelaM, int idFacturacion, int idUsuario)
        {
			//En esta funcion generamos el dettale de gastos de parcelas agrupando por cada tipo de gasto especial configurado
			//Hay varios, ver Catalogo de Gastos Especiales
			//Para cada uno recuperamos el detalle y generamos las tablas correspondientes añadiendo al pdf
            _logger.Info("Entro en GenerarDetalleSimpleGastosParcelas");
			float[] columnas;
			// index stays 0 until the table is created; the close at the end is guarded by
			// primeraVez.
			int index = 0;
			bool primeraVez = false; 
			// An empty charge list leaves the PDF unchanged.
			if (this.listaGastosEspecialesParcelaFacturacion.Count > 0)
            {
                 _logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales Parcela de la facturacion");
                for (int i = 0; i < this.listaGastosEspecialesParcelaFacturacion.Count; i++)
                {
					_logger.Debug("Recupero los datos del gasto especial de usos ");
					Hashtable datosTmpGastoEspecial = (Hashtable)this.listaGastosEspecialesParcelaFacturacion[i];
					// The same parse rule applies as in the full variant: the id must be numeric
					// text.
					int gastoEspecialId = int.Parse(datosTmpGastoEspecial["id"].ToString());

					_logger.Debug("Gasto especial "+gastoEspecialId.ToString());
					ArrayList datosGastosEspecialesUsuario = factGastoParcelaM.GetDetalleGastoEspecialParcelaAplicadoUsuarioFacturacion(idFacturacion, gastoEspecialId, idUsuario);								
					_logger.Debug("Recuperado datos de detalle del gasto especial parcela");
					if (datosGastosEspecialesUsuario.Count > 0) {

						if (!primeraVez) {
							//Escribimos la cabecera de todos los gastos especiales del pdf
							if (!SinSaltoDetalles) {
								pdf_documento.NuevaPagina();
							}
							
							int tableElement = this.pdf_documento.CrearTabla(1);
							ArrayList celdas = new ArrayList();
							celdas = new ArrayList();
							celdas.Add(this.pdf_documento.CrearDatosCelda("Detalle " + this.CabGastosParcela,""));
							this.pdf_documento.SetColorCelda("blanco");
							pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
							pdf_documento.CerrarTabla(tableElement);


							// The table is created only once, so rows from later charges go into
							// this same table.
							index = this.pdf_documento.CrearTabla(6);
							// Six widths for six cells, with the name column widest.
							columnas = new float[] { 37, 14, 19,  10, 9,10 };
							pdf_documento.setAnchoDeColumnasTabla(index, columnas);

							ArrayList alineamientoCabeceraCeldas = new ArrayList();
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("derecha");	
							alineamientoCabeceraCeldas.Add("derecha");	
							alineamientoCabeceraCeldas.Add("derecha");	

							pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

							ArrayList celdasUsosFactura = new ArrayList();
							// The first header is the CabNombre label, since each row shows the
							// charge name there.
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabNombre,""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Paraje", ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Parcela", ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabSuperficie, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabPrecio, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabTotal, ""));
							pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasUsosFactura);

							primeraVez = true;
						}

                        _logger.Debug("Hay datos de gasto especial entro para despues escribirlos en el pdf factura");
 
						ArrayList celdasDetalleGastoParcela = new ArrayList();
						Hashtable valoresDetalleParcela = new Hashtable(); 
							
						_logger.Debug("El numero de gastos especiales en el array list es "+datosGastosEspecialesUsuario.Count.ToString());
                        for (int cont0 = 0; cont0 < datosGastosEspecialesUsuario.Count; cont0++)
                        {
                            if (datosGastosEspecialesUsuario[cont0] != null)
                            {
                                _logger.Debug("Recorro los valores conviertiendo a hashtable antes");
                                valoresDetalleParcela = (Hashtable)datosGastosEspecialesUsuario[cont0];
                                // Each row carries its own charge name, which stands in for the
                                // per-charge title of the full variant.
                                string gastoEspecialNombre = valoresDetalleParcela["gasto_especial_nombre"].ToString();
                                string gastoEspecialNombreDerrama = valoresDetalleParcela["gasto_especial_aplicacion_derrama"].ToString();
                                string parcelaR = valoresDetalleParcela["codigo_catastral"].ToString() + "-" + valoresDetalleParcela["poligono"].ToString() + "-" + valoresDetalleParcela["parcela"].ToString() + "-" + valoresDetalleParcela["subparcela"].ToString();
                                string paraje = valoresDetalleParcela["paraje"].ToString();

                                _logger.Debug("Recuperados datos NO numericos");

                                double superfParcela = 0;
                                superfParcela = System.Math.Round(double.Parse(valoresDetalleParcela["superficie"].ToString()), 4);

                                // The price is rounded to four places here, the same precision as
                                // its format, so 0.12345 is shown as 0.1235.
                                double precioHectarea = System.Math.Round(double.Parse(valoresDetalleParcela["gasto_especial_precio_hectarea"].ToString()), 4);

                                double totalGasto = System.Math.Round(double.Parse(valoresDetalleParcela["total_gasto"].ToString()), 2);

                                _logger.Debug("Recuperados datos numericos");

                                ArrayList detalleParcela = new ArrayList();
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(gastoEspecialNombre));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(paraje));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(parcelaR));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(superfParcela.ToString("#,0.0000", cultura)));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(precioHectarea.ToString("#,0.0000", cultura)));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
                                // Every row goes into the one table opened for the first charge
                                // with rows.
                                pdf_documento.CrearCeldasSinBorde(index, detalleParcela);
                                _logger.Debug("Celdas creadas en el pdf");

                            }
						}
					}

                }														
				// When no charge had rows no table was opened and index is still 0, so nothing is
				// closed.
				if(primeraVez) {
					pdf_documento.CerrarTabla(index,1);
				}
            }
			_logger.Debug("Fin");
		}

		/// <summary>
		/// Makes one query for this user's irrigated-hectare applications in the billing run. If
		/// there are any, it writes the heading and one six-column table: concept, start date, end
		/// date, hydraulic line, hydrant and area. It then queries each application's concessions
		/// and adds one row per concession, and closes the table after all applications. No price
		/// or total is printed here.
		/// </summary>
		public void GenerarDetalleSimpleGastosHaRiego(FacturacionGastoHaRiegoManager factGastoHaRiegoM, int idFacturacion, int idUsuario)
        {
            _logger.Info("Entro en GenerarDetalleSimpleGastosHaRiego");
			float[] columnas;
			int index = 0;
			// This list decides whether anything is written at all; an empty list adds no page,
			// heading or table.
			ArrayList datosGasAplicacionHaRiego = factGastoHaRiegoM.GetGastosAplicacionPorGastoHaRiego(idFacturacion, idUsuario);

			if (datosGasAplicacionHaRiego.Count > 0)
			{

				if (!SinSaltoDetalles) {
					pdf_documento.NuevaPagina();
				}
				//Escribimos la cabecera de todos los gastos especiales del pdf
							
				int tableElement = this.pdf_documento.CrearTabla(1);
				ArrayList celdas = new ArrayList();
				celdas = new ArrayList();
				celdas.Add(this.pdf_documento.CrearDatosCelda("Detalle " + this.CabGastosHaRiego,""));
				this.pdf_documento.SetColorCelda("blanco");
				pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
				pdf_documento.CerrarTabla(tableElement);

								
				index = this.pdf_documento.CrearTabla(6);
				// Six widths, one for each header and data cell below.
				columnas = new float[] { 30, 13, 13, 18, 16, 10 };
				pdf_documento.setAnchoDeColumnasTabla(index, columnas);

				// Only the last column, the area, is right-aligned; both dates are left-aligned.
				ArrayList alineamientoCabeceraCeldas = new ArrayList();
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("derecha");	

				pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

				ArrayList celdasUsosFactura = new ArrayList();
				
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabConcepto,""));
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabFechaInicio, ""));
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabFechaFin, ""));
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabLinea, ""));
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabHidrante, ""));
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabSuperficie, ""));

				pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasUsosFactura);

				_logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales de la facturacion");
				for (int i = 0; i < datosGasAplicacionHaRiego.Count; i++)
				{
					_logger.Debug("Recupero los datos del gasto especial de usos ");
					Hashtable datosTmpGastoAplicacionHaRiego = (Hashtable)datosGasAplicacionHaRiego[i];
					// The application id must parse as an int, and it drives the concession query
					// below.
					int gasto_aplicacion_ha_riego_id = int.Parse(datosTmpGastoAplicacionHaRiego["gasto_aplicacion_ha_riego_id"].ToString());


					_logger.Debug("Gasto Aplicacion Ha Riego "+gasto_aplicacion_ha_riego_id.ToString());
					// The concessions are looked up by application id alone; the user and billing
					// filters were applied in the first query.
					ArrayList datosDetalleGastoHaRiego = factGastoHaRiegoM.GetDetalleGastoHaRiegoUsuarioFacturacion(gasto_aplicacion_ha_riego_id);								
					_logger.Debug("Recuperado datos de detalle del gasto ha riego");

						// An application with no concession rows adds no row to the table.
						if (datosDetalleGastoHaRiego.Count > 0)
						{

							_logger.Debug("Hay datos de concesiones del gasto ha/riego escribirlos en el pdf factura");
 
							Hashtable datosDetalleGastoAplicacion = new Hashtable();
							
							_logger.Debug("El numero de gastos especiales en el array list es "+datosDetalleGastoHaRiego.Count.ToString());
							for (int j = 0; j < datosDetalleGastoHaRiego.Count; j++) {
								if (datosDetalleGastoHaRiego[j] != null) {
									_logger.Debug("Hay datos distinto de null");
							
									datosDetalleGastoAplicacion = (Hashtable)datosDetalleGastoHaRiego[j];
									_logger.Debug("Convertido a HashTable los datos de las concesiones");


									// The concept comes from the outer application entry, so every
									// concession row of the same application repeats the same
									// name.
									string gastoAppdtonombre = datosTmpGastoAplicacionHaRiego["gasto_especial_ha_riego_nombre"].ToString();

									// Both dates are parsed in the current culture, and
									// ToShortDateString prints them without the time of day.
									DateTime gastoAppdtoFechaInicio = DateTime.Parse(datosDetalleGastoAplicacion["fecha_inicio_uso"].ToString());
									DateTime gastoAppdtoFechaFin    = DateTime.Parse(datosDetalleGastoAplicacion["fecha_fin_uso"].ToString());
									string gastoAppdtoLinea = datosDetalleGastoAplicacion["linea_hidraulica_nombre"].ToString(); 
									string gastoAppdtoHidrante = datosDetalleGastoAplicacion["hidrante"].ToString();
									// The area is not rounded first; the four-decimal format
									// rounds only the printed text.
									double gastoAppdtoSup = double.Parse(datosDetalleGastoAplicacion["superficie"].ToString()); 
									_logger.Debug("Recuperados datos concesiones");
						
									ArrayList celdasGastoAppdto = new ArrayList();
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtonombre));
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtoFechaInicio.ToShortDateString()));
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtoFechaFin.ToShortDateString()));
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtoLinea));
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtoHidrante));
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtoSup.ToString("#,0.0000", cultura)));
									pdf_documento.CrearCeldasSinBorde(index, celdasGastoAppdto);
									_logger.Debug("Celdas creadas en el pdf");
								}
							}
						}

					
				}
				pdf_documento.CerrarTabla(index,1);
			}
			_logger.Debug("Fin");
		}

        /// <summary>
        /// Writes a title table and an eight-column table with one row per entry of lista_query,
        /// and returns the sum of the rounded totals of the printed rows. An empty list writes
        /// nothing and returns 0. The entries are Hashtables whose tipo_gasto selects which
        /// optional columns get filled.
        /// </summary>
        public double GenerarResumenGastosDerramaConsumo(System.Collections.ArrayList lista_query, int idFacturacion, int idUsuario)
        {
            double total = 0;
            if (lista_query.Count > 0)
            {
                _logger.Debug("Asigno la variable de incluir detalle de contadores debe dar algo error usuario " + idUsuario);

                float[] columnas;
                int tableElement = this.pdf_documento.CrearTabla(1);
                ArrayList celdas = new ArrayList();
                celdas.Add(this.pdf_documento.CrearDatosCelda(this.CabGastosEspecialesDerrama, ""));
                this.pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
                pdf_documento.CerrarTabla(tableElement);
                int index = 0;
                _logger.Debug("Hago la cabecera de Gastos de usos");
                index = this.pdf_documento.CrearTabla(8);
                // The eight widths add up to 100, with the name column taking 40.
                columnas = new float[] { 40, 6, 7, 10, 7, 10, 10, 10 };
                pdf_documento.setAnchoDeColumnasTabla(index, columnas);

                ArrayList alineamientoCabeceraCeldas = new ArrayList();
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("derecha");
                alineamientoCabeceraCeldas.Add("derecha");
                pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

                // The limit, price-type and area columns have empty headers; only name,
                // consumption, price and total are labelled.
                ArrayList celdasGastosUsuario = new ArrayList();
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabNombre, ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda("", ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda("", ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabConsumo, ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabPrecio, ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda("", ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda("", ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabTotal, ""));
                pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasGastosUsuario);

                Hashtable hashDerrama;

                // These three values carry over from row to row: numTramo numbers consecutive
                // tramos rows, and memoriaMtsHa is the suffix added to the consumption text.
                string nameTramo = "TRAMO ";
                int numTramo = 1;
                string memoriaMtsHa = "";


                for (int i = 0; i < lista_query.Count; i++)
                {
                    hashDerrama = (Hashtable)lista_query[i];

                    // Consumption is rounded to whole units, price to four places and total to
                    // two, for example 1234.6 becomes 1235.
                    double consumo = Math.Round(double.Parse(hashDerrama["consumo"].ToString()),0);
                    double precio  = Math.Round(double.Parse(hashDerrama["precio"].ToString()), 4);
                    double totalGasto = Math.Round(double.Parse(hashDerrama["total"].ToString()), 2);

                    string limiteInf = "";
                    string limiteSup = "";
                    string supTotal = "";
                    string nombre = "";

                    // A tramos row shows its two limits and its hectares and is named after the
                    // charge plus TRAMO and a number. The number counts consecutive tramos rows,
                    // so three in a row are numbered TRAMO 1, TRAMO 2 and TRAMO 3.
                    if (hashDerrama["tipo_gasto"].ToString().Equals("tramos"))
                    {
                        limiteInf = hashDerrama["limite_inferior"].ToString();
                        limiteSup = hashDerrama["limite_superior"].ToString();

                        // Hectares get four decimals and an ha suffix, for example 12.5 becomes
                        // 12.5000 ha in cultura's separators.
                        supTotal = double.Parse(hashDerrama["hectareas"].ToString()).ToString("#,0.0000", cultura) + " ha";

                        nombre = hashDerrama["nombre"].ToString() + " " + nameTramo + numTramo.ToString();
                        numTramo++;

                    }
                    else
                    {
                        nombre = hashDerrama["nombre"].ToString();
                        // Any row that is not tramos resets the count, so the next run of tramos
                        // rows starts again at TRAMO 1.
                        numTramo = 1;
                        // For aPartirDe the hectares are shown, and memoriaMtsHa is set to /ha. It
                        // is not cleared afterwards, so the suffix is added to the consumption of
                        // this row and of every later row in the list.
                        if (hashDerrama["tipo_gasto"].ToString().Equals("aPartirDe"))
                        {
                            supTotal = double.Parse(hashDerrama["hectareas"].ToString()).ToString("#,0.0000", cultura) + " ha";
                            memoriaMtsHa = "/ha";
                        }
                    }

                    celdas = new ArrayList();
                    celdas.Add(pdf_documento.CrearDatosCelda(nombre));
                    celdas.Add(pdf_documento.CrearDatosCelda(limiteInf));
                    celdas.Add(pdf_documento.CrearDatosCelda(limiteSup));

                    celdas.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0",cultura) + memoriaMtsHa));
                    celdas.Add(pdf_documento.CrearDatosCelda(precio.ToString("#,0.0000", cultura)));
                    string tipoGasto = hashDerrama["tipo_precio"].ToString();
                    // Only euros/1000m3 is shown with the euro sign; any other price type is
                    // printed as stored.
                    if (tipoGasto.Equals("euros/1000m3")) tipoGasto = "€/1000m3";

                    celdas.Add(pdf_documento.CrearDatosCelda(tipoGasto));
                    celdas.Add(pdf_documento.CrearDatosCelda(supTotal));
                    celdas.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
                    pdf_documento.CrearCeldasSinBorde(index, celdas);

                    // The rounded value is summed, so the result matches the printed totals:
                    // 10.004 and 5.004 print as 10.00 and 5.00 and add up to 15.
                    total += totalGasto;
                }
                pdf_documento.CerrarTabla(index);
            }
            return total;
        }
	}
}
