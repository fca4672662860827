using System;
using System.Collections;

using log4net;
using log4net.Config;

using QUAVALIO;

namespace QUAVALIO
{
	public partial class InformeFacturacion: CapaNegocioBase
	{
		#region INFORME GASTOS ADICIONALES
		/// <summary>
		/// Builds the member's own extra charges table, as detail or summary, and returns the sum
		/// of the rounded totals.
		/// </summary>
		public double GenerarResumenGastosUsuario(FacturacionGastoUsuarioManager factGastoUsuarioM, int idFacturacion, int idUsuario, bool detalle)
		{
			double sumImporteTotal = 0;

			_logger.Info("Entro en GenerarDetalleUsuario");

			// Four columns: concept takes 64 and quantity, price and total share the rest at 12
			// each.
			float[] tamanyos={64, 12, 12 , 12};

			int tablaPdf=0;

			//cojo los datos del listado
			ArrayList listaGastosAplicados = factGastoUsuarioM.GetGastosAplicacionPorGastoEspecialUsuario (idFacturacion, idUsuario);

			// With no applied charges nothing is written and 0 is returned, so callers can add the
			// result unconditionally.
			if (listaGastosAplicados.Count>0)
			{
				// A detailed listing starts on a new page unless SinSaltoDetalles is set; the
				// summary version never forces a page break.
				if (detalle && !SinSaltoDetalles)
					pdf_documento.NuevaPagina();

				_logger.Debug("hago la cabecera");

				int tablaTit=pdf_documento.CrearTabla(1);

				ArrayList cabcelda=new ArrayList();
				if (detalle)
					cabcelda.Add(pdf_documento.CrearDatosCelda("Detalle " + CabGastosEspecialesUsuario, "" ));
				else
					cabcelda.Add(pdf_documento.CrearDatosCelda(CabGastosEspecialesUsuario, "" ));
				pdf_documento.SetColorCelda("blanco");
				pdf_documento.CrearCeldasSinBorde(tablaTit, cabcelda);

				pdf_documento.CerrarTabla(tablaTit);


				//CREO LAS CABECERAS DE GASTOS
				_logger.Debug("Hago la cabecera de Gastos de Usuario");

				tablaPdf=pdf_documento.CrearTabla(4);

				pdf_documento.setAnchoDeColumnasTabla(tablaPdf, tamanyos);

				ArrayList align=new ArrayList();
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("derecha");
				pdf_documento.SetAlignTabla(tablaPdf, align);

				ArrayList cabcelda2=new ArrayList();
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabConcepto, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabCantidad, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabPrecio, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabTotal, "" ));

				pdf_documento.UnicasCeldasBordesArribaAbajo(tablaPdf, cabcelda2);


				Hashtable tmp;

				for (int i=0; i<listaGastosAplicados.Count; i++)
				{
					tmp=(Hashtable)listaGastosAplicados[i];

					// Values come back as objects and are rounded before display and summing:
					// quantity to 4 decimals, price to 5, total to 2, so 12.3456789 prints as
					// 12.3457 and the returned sum adds only the 2-decimal totals.
					double cantidad=Math.Round(double.Parse(tmp["gasto_aplicacion_usuario_cantidad"].ToString()),4);

					double precio=Math.Round(double.Parse(tmp["gasto_aplicacion_usuario_precio"].ToString()),5);

					double importeTotal =Math.Round(double.Parse(tmp["gasto_aplicacion_usuario_total"].ToString()),2);

					string precioStr="--";
					string cantidadStr="--";

					// A zero price or quantity is shown as "--" instead of a formatted zero; the
					// total is always printed, even when it is zero.
					if(precio!=0)
					{
						precioStr=precio.ToString("#,0.00000",cultura);
					}

					if(cantidad!=0)
					{
						cantidadStr=cantidad.ToString("#,0.0000",cultura);
					}

					ArrayList contacells=new ArrayList();
					contacells.Add(pdf_documento.CrearDatosCelda(tmp["gasto_aplicacion_usuario_concepto"].ToString()));
					contacells.Add(pdf_documento.CrearDatosCelda(cantidadStr));
					contacells.Add(pdf_documento.CrearDatosCelda(precioStr));
					contacells.Add(pdf_documento.CrearDatosCelda(importeTotal.ToString("#,0.00",cultura)));
					pdf_documento.CrearCeldasSinBorde(tablaPdf, contacells);

					// The returned sum is built from the rounded totals, so it equals the sum of
					// the printed amounts, not of the raw stored ones.
					sumImporteTotal+=importeTotal;

				}
				// The detailed listing closes its table with an extra argument of 1, while the
				// summary uses the plain close; both paths always close the table opened above.
				if (detalle)
				{
					pdf_documento.CerrarTabla(tablaPdf,1);
				}
				else
				{
					pdf_documento.CerrarTabla(tablaPdf);
				}

			}

			return sumImporteTotal;
		}

		/// <summary>
		/// Builds the per irrigated hectare charges table for one member and returns the sum of the
		/// printed totals; 0 when nothing applies.
		/// </summary>
		public double GenerarResumenGastosHaRiego(FacturacionGastoHaRiegoManager factGastoHaRiegoM, int idFacturacion, int idUsuario )
		{
			double sumImporteTotal = 0;

			_logger.Info("Entro en GenerarDetalleUsuario");

			//cojo los datos del listado
			ArrayList listaGastosAplicados = factGastoHaRiegoM.GetGastosAplicacionPorGastoHaRiego(idFacturacion, idUsuario);


			// With no applied per-hectare charges nothing is written and 0 is returned.
			if (listaGastosAplicados.Count>0)
			{


				_logger.Debug("hago la cabecera");

				int tablaTit=pdf_documento.CrearTabla(1);

				ArrayList cabcelda=new ArrayList();
				cabcelda.Add(pdf_documento.CrearDatosCelda(CabGastosHaRiego, "" ));
				pdf_documento.SetColorCelda("blanco");
				pdf_documento.CrearCeldasSinBorde(tablaTit, cabcelda);

				pdf_documento.CerrarTabla(tablaTit);

				//CREO LAS CABECERAS DE GASTOS
				_logger.Debug("Hago la cabecera de Gastos de Ha/Riego");

				int tablaPdf=pdf_documento.CrearTabla(6);

				float[] tamanyos={40, 12, 12 , 12, 12 , 12};
				pdf_documento.setAnchoDeColumnasTabla(tablaPdf, tamanyos);

				ArrayList align=new ArrayList();
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("derecha");
				pdf_documento.SetAlignTabla(tablaPdf, align);


				ArrayList cabcelda2=new ArrayList();
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabConcepto, "" ));

				// The header layout is chosen from the first row only; every later row reuses this
				// same tipo, so a list mixing "horas" with dated rows would print all rows in the
				// layout of the first one.
				Hashtable ja = (Hashtable)listaGastosAplicados[0];
				string tipo = ja["tipo"].ToString();
				// For "horas" rows the two date columns are blanked and the third column is headed
				// "Horas"; the column count stays at six either way so widths and alignment still
				// match.
				if(tipo.Equals("horas"))
				{
					cabcelda2.Add(pdf_documento.CrearDatosCelda(" ", "" ));
					cabcelda2.Add(pdf_documento.CrearDatosCelda(" ", "" ));
					cabcelda2.Add(pdf_documento.CrearDatosCelda("Horas", "" ));
				}
				else
				{
					cabcelda2.Add(pdf_documento.CrearDatosCelda(CabFechaInicio, "" ));
					cabcelda2.Add(pdf_documento.CrearDatosCelda(CabFechaFin, "" ));
					cabcelda2.Add(pdf_documento.CrearDatosCelda(CabSuperficie, "" ));
				}

				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabPrecio, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabTotal, "" ));

				pdf_documento.UnicasCeldasBordesArribaAbajo(tablaPdf, cabcelda2);

				for (int i=0; i<listaGastosAplicados.Count; i++)
				{
					Hashtable tmp = (Hashtable)listaGastosAplicados[i];

					double superficie=Math.Round(double.Parse(tmp["gasto_aplicacion_ha_riego_superficie"].ToString()),2);

					double precio=Math.Round(double.Parse(tmp["gasto_especial_ha_riego_precio"].ToString()),5);

					double importeTotal =Math.Round(double.Parse(tmp["gasto_aplicacion_ha_riego_total"].ToString()),2);

					DateTime fInicio = DateTime.Parse (tmp["gasto_especial_ha_riego_fecha_inicio"].ToString());
					DateTime fFin = DateTime.Parse (tmp["gasto_especial_ha_riego_fecha_fin"].ToString());

					string inicioStr="--";
					string finStr="--";
					// The cell variable named for the start date actually carries the price, and
					// the one named for the end carries the surface; they are added in swapped
					// order further down so the surface lands under the third header and the price
					// under CabPrecio.
					if(precio!=0)
					{
						inicioStr=precio.ToString("#,0.00000",cultura);
					}

					if(superficie!=0)
					{
						finStr=superficie.ToString("#,0.00",cultura);
					}

					ArrayList contacells=new ArrayList();
					contacells.Add(pdf_documento.CrearDatosCelda(tmp["gasto_especial_ha_riego_nombre"].ToString()));
					if(tipo.Equals("horas"))
					{
						contacells.Add(pdf_documento.CrearDatosCelda(" "));
						contacells.Add(pdf_documento.CrearDatosCelda(" "));
					}
					else
					{
						contacells.Add(pdf_documento.CrearDatosCelda(fInicio.ToShortDateString()));
						contacells.Add(pdf_documento.CrearDatosCelda(fFin.ToShortDateString()));
					}
					// Surface or hours go in the fourth column and price in the fifth, matching
					// the header order built above.
					contacells.Add(pdf_documento.CrearDatosCelda(finStr));
					contacells.Add(pdf_documento.CrearDatosCelda(inicioStr));
					contacells.Add(pdf_documento.CrearDatosCelda(importeTotal.ToString("#,0.00",cultura)));
					pdf_documento.CrearCeldasSinBorde(tablaPdf, contacells);

					sumImporteTotal+=importeTotal;

				}

				pdf_documento.CerrarTabla(tablaPdf);
			}

			return sumImporteTotal;
		}

		/// <summary>
		/// Builds the land-use special charges table for one member from the charges selected for
		/// this billing run and returns their summed totals.
		/// </summary>
		public double GenerarResumenGastosUsos(FacturacionGastoUsoManager factGastoUsoM, int idFacturacion, int idUsuario)
		{
			double sumImporteTotal = 0;

			_logger.Info("Entro en GenerarDetalleUsos");

			// Five columns for name, type, hectares, quantity and total.
			float[] tamanyos = {52, 11, 12 , 12, 13};

			//pongo una variable para controlar si se han añadido datos de gasto especial a la factura
			//y asi crear las tablas correspondientes en el pdf
			int tablaPdf=0;

			int tablaTit = 0;

			bool hayGastoEspecial=false;

			bool creadaTabla = false;

			//comenzar un bucle recorriendo los gastos especiales seleccionados para usos
			if (listaGastosEspecialesUsosFacturacion.Count>0)
			{

				_logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales de la facturacion");

				// One row is written per selected special charge that has data for this member;
				// charges with no data are skipped silently.
				for(int g=0; g<listaGastosEspecialesUsosFacturacion.Count;g++)
				{
					_logger.Debug("Recupero los datos del gasto especial de usos ");

					Hashtable cbtmp = (Hashtable)listaGastosEspecialesUsosFacturacion[g];

					int idgastoespecial = int.Parse(cbtmp["id"].ToString());

					//comprobar quien es el pagador del gasto especial
					string tipopagador = cbtmp["tipo_pagador"].ToString();

					_logger.Debug("Gasto especial " + idgastoespecial.ToString());

					// The payer type of the charge is passed on so the manager can decide which
					// member the charge falls on.
					ArrayList totalGastoUsosAplicado = factGastoUsoM.GetGastoEspecialUsoAplicadoUsuarioFacturacion(idFacturacion, idgastoespecial, tipopagador, idUsuario);

					_logger.Debug("Recuperado el total del gasto especial para ese usuario y facturacion");

					// The title and column headers are created only on the first charge that has
					// data for this member, so a member with no applicable charges gets no section
					// at all and a sum of 0.
					if (totalGastoUsosAplicado.Count>0)
					{
						hayGastoEspecial=true;

						//CREAR la cabecera del titulo la primera vez que hay datos
						if (!creadaTabla)
						{

							_logger.Debug("hago la cabecera");

							tablaTit = pdf_documento.CrearTabla(1);
							// The title table is left open until the end of the loop so it is
							// closed together with the data table.
							ArrayList cabcelda=new ArrayList();
							ArrayList cabcelda2=new ArrayList();
							cabcelda = new ArrayList();

							cabcelda.Add(pdf_documento.CrearDatosCelda(CabGastosEspecialesUsos, "" ));
							pdf_documento.SetColorCelda("blanco");
							pdf_documento.CrearCeldasSinBorde(tablaTit, cabcelda);

							//CREO LAS CABECERAS DE GASTOS
							_logger.Debug("Hago la cabecera de Gastos de usos");

							tablaPdf=pdf_documento.CrearTabla(5);
							pdf_documento.setAnchoDeColumnasTabla(tablaPdf, tamanyos);

							ArrayList align=new ArrayList();
							align.Add("izquierda");
							align.Add("izquierda");
							align.Add("izquierda");
							align.Add("izquierda");
							align.Add("derecha");
							pdf_documento.SetAlignTabla(tablaPdf, align);

							cabcelda2.Add(pdf_documento.CrearDatosCelda(CabNombre, "" ));
							cabcelda2.Add(pdf_documento.CrearDatosCelda(CabTipo, "" ));
							cabcelda2.Add(pdf_documento.CrearDatosCelda(CabHaUsos, "" ));
							cabcelda2.Add(pdf_documento.CrearDatosCelda(CabCantidad, "" ));
							cabcelda2.Add(pdf_documento.CrearDatosCelda(CabTotal, "" ));

							pdf_documento.UnicasCeldasBordesArribaAbajo(tablaPdf, cabcelda2);

							creadaTabla=true;

						}//fin si ha creado la cabecera de gasto especial usos ya que hay datos



						//HAY DATOS DE GASTOS ESPECIALES escribir los datos en el pdf

						_logger.Debug("Hay datos de gasto especial entro para despues escribirlos en el pdf factura");

						ArrayList dataCeldas=new ArrayList();

						_logger.Debug("Antes de recuperar los datos de valores double");

						// The result is read by position, not by key: [0] name, [1] user type, [2]
						// quantity, [3] price, [4] total. Changing the order returned by the
						// manager shifts every column.
						double cantidad=Math.Round(double.Parse( totalGastoUsosAplicado[2].ToString()),4);

						// Price here is rounded and printed with 4 decimals, one fewer than in the
						// per-member and per-hectare tables.
						double precio=Math.Round(double.Parse( totalGastoUsosAplicado[3].ToString() ),4);

						double importeTotal =Math.Round(double.Parse( totalGastoUsosAplicado[4].ToString()),2);

						_logger.Debug("Sup " + cantidad.ToString() + " precio " + precio.ToString() + " total " + importeTotal.ToString() );


						//añadir los datos del gasto especial a la tabla pdf si existe, para ese usuario
						//Valores [0]-->nombre [1]-->tipousuario [2]-->sumSupRiegoParSupPrecario
						//[3]-->precio_gasto [4]-->importetotalsum
						dataCeldas.Add(pdf_documento.CrearDatosCelda(totalGastoUsosAplicado[0].ToString() ));
						dataCeldas.Add(pdf_documento.CrearDatosCelda(totalGastoUsosAplicado[1].ToString() ));
						dataCeldas.Add(pdf_documento.CrearDatosCelda(cantidad.ToString("#,0.0000", cultura) ));
						dataCeldas.Add(pdf_documento.CrearDatosCelda(precio.ToString("#,0.0000", cultura) ));
						dataCeldas.Add(pdf_documento.CrearDatosCelda(importeTotal.ToString("#,0.00", cultura) ));
						pdf_documento.CrearCeldasSinBorde(tablaPdf, dataCeldas);

						_logger.Debug("Celdas creadas en el pdf");

						//sumar los importes en la suma de subtotales
						sumImporteTotal+=importeTotal;

						_logger.Debug("Sumas parciales");
					}//fin si hay datos del usuario para los gastos especiales de usos

				}//fin de control para el for de los gastosespeciales elegidos
				 //FIN de la inclusion de los datos en la factura de GastosEspeciales de Usos



				//si ha creado las tablas y entrado, cerrar .----------
				if (hayGastoEspecial)
				{
					pdf_documento.CerrarTabla(tablaTit);
					pdf_documento.CerrarTabla(tablaPdf);
				}
			}//fin de control de tener algun gasto especial seleccionado


			_logger.Debug("Fin");

			return sumImporteTotal;
		}

		//metodo que genere los datos para sacar la tabla para los anexos parcelas
		public double GenerarResumenGastosParcelas(FacturacionGastoParcelaManager factGastoParcelaM, int idFacturacion, int idUsuario)
		{
			double sumImporteTotal = 0;

			_logger.Info("Entro en GenerarDetalleParcelas");

			//*******************AHORA LAS PARCELAS***********
			float[] tamanyos = {57, 14 , 14 , 15};

			//pongo una variable para controlar si se han añadido datos de gasto especial a la factura
			//y asi crear las tablas correspondientes en el pdf
			int tablaPdf=0;

			int tablaTit=0;

			bool hayGastoEspecial=false;

			//comenzar un bucle recorriendo los gastos especiales seleccionados para Parcelas
			if (listaGastosEspecialesParcelaFacturacion.Count>0)
			{
				_logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales Parcela de la facturacion");

				for(int g=0; g<listaGastosEspecialesParcelaFacturacion.Count;g++)
				{
					_logger.Debug("Recupero los datos del gasto especial de Parcelas ");

					Hashtable cbtmp = (Hashtable)listaGastosEspecialesParcelaFacturacion[g];

					int idgastoespecial = int.Parse( cbtmp["id"].ToString() );

					_logger.Debug("Gasto especial " + idgastoespecial.ToString());

					ArrayList totalGastoParcelasAplicado = factGastoParcelaM.GetGastoEspecialParcelaAplicadoUsuarioFacturacion(idFacturacion, idgastoespecial, idUsuario);

					_logger.Debug("Recuperado el total del gasto especial parcela para ese usuario y facturacion");

					//si no viene vacio el arraylist poner los datos
					if (totalGastoParcelasAplicado.Count>0)
					{
						// The same flag marks that the header was written and that the tables need
						// closing, so the header is written once even if many charges apply.
						if (!hayGastoEspecial)
						{
							_logger.Debug("hago la cabecera");

							tablaTit = pdf_documento.CrearTabla(1);
							ArrayList cabcelda = new ArrayList();
							ArrayList cabcelda2 = new ArrayList();
							cabcelda = new ArrayList();

							cabcelda.Add(pdf_documento.CrearDatosCelda(CabGastosParcela, "" ));
							pdf_documento.SetColorCelda("blanco");
							pdf_documento.CrearCeldasSinBorde(tablaTit, cabcelda);

							//CREO LAS CABECERAS DE GASTOS
							_logger.Debug("Hago la cabecera de Gastos de Parcelas");

							tablaPdf=pdf_documento.CrearTabla(4);
							pdf_documento.setAnchoDeColumnasTabla(tablaPdf, tamanyos);

							ArrayList align=new ArrayList();
							align.Add("izquierda");
							align.Add("izquierda");
							align.Add("izquierda");
							align.Add("derecha");
							pdf_documento.SetAlignTabla(tablaPdf, align);

							cabcelda2.Add(pdf_documento.CrearDatosCelda(CabNombre, "" ));
							cabcelda2.Add(pdf_documento.CrearDatosCelda(CabSuperficie, "" ));
							cabcelda2.Add(pdf_documento.CrearDatosCelda(CabCantidad, "" ));
							cabcelda2.Add(pdf_documento.CrearDatosCelda(CabTotal, "" ));

							pdf_documento.UnicasCeldasBordesArribaAbajo(tablaPdf, cabcelda2);

							hayGastoEspecial=true;
						}


						//HAY DATOS DE GASTOS ESPECIALES escribir los datos en el pdf

						_logger.Debug("Hay datos de gasto especial entro para despues escribirlos en el pdf factura");

						ArrayList dataCeldas=new ArrayList();

						// Only the first row of the returned list is used for each special charge;
						// it is expected to hold the already summed surface and total.
						Hashtable total = (Hashtable)totalGastoParcelasAplicado[0];

						_logger.Debug("Antes de recuperar los datos de valores double");


						double superficie=Math.Round(double.Parse( total["sum_parcela_sup_riego_parcela_sup_precario"].ToString() ),4);

						double precio=Math.Round(double.Parse( total["gasto_especial_precio_hectarea"].ToString()),4);

						double importeTotal =Math.Round(double.Parse( total["sum_gasto_aplicacion_parcela_total_gasto"].ToString()),2);

						_logger.Debug("Sup " + superficie.ToString() + " precio " + precio.ToString() + " total " + importeTotal.ToString() );


						//añadir los datos del gasto especial a la tabla pdf si existe, para ese usuario
						dataCeldas.Add(pdf_documento.CrearDatosCelda(total["gasto_especial_nombre"].ToString()));
						dataCeldas.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
						dataCeldas.Add(pdf_documento.CrearDatosCelda(precio.ToString("#,0.0000", cultura)));
						dataCeldas.Add(pdf_documento.CrearDatosCelda(importeTotal.ToString("#,0.00", cultura)));
						pdf_documento.CrearCeldasSinBorde(tablaPdf, dataCeldas);

						_logger.Debug("Celdas creadas en el pdf");

						//sumar los importes en la suma de subtotales
						sumImporteTotal+=importeTotal;

						_logger.Debug("Sumas parciales");
					}//fin si hay datos del usuario para los gastos especiales de Parcelas
				}//fin de control para el for de los gastosespeciales elegidos

				//si ha creado las tablas y entrado, cerrar
				if (hayGastoEspecial)
				{
				  pdf_documento.CerrarTabla(tablaTit);
				  pdf_documento.CerrarTabla(tablaPdf);
				}
				//FIN de la inclusion de los datos en la factura de GastosEspeciales de Parcelas
			}//fin de control de tener algun gasto especial seleccionado

			_logger.Debug("Fin");

			return sumImporteTotal;
		}
		#endregion

		#region INFORME FACTURA CONSUMOS ACEQUIAS
		//metodo que genere los datos para sacar la tabla para resumen contadores
		public double GenerarResumenContadores(int idUsuario, string fechaInicio, string fechaFin, int idFacturaActual)
		{
			double sumImporteTotal = 0;

			float[] tamanyos={20, 14 , 15 , 18, 17, 16};

			ListaFacturacionContadores listaFacturaConsumos= new ListaFacturacionContadores();
			// The invoice id is concatenated straight into the filter; it is an int, so only a
			// number can reach the query text.
			listaFacturaConsumos.SetWhere("id_factura = "+ idFacturaActual);
			// Rows come ordered by land use so each use type appears in a stable order on the
			// invoice.
			listaFacturaConsumos.SetOrderBy("tipo_uso");
			listaFacturaConsumos.EjecutaSelect();
			FacturacionContadores[] arrayFacturaConsumos=new FacturacionContadores[0];
			arrayFacturaConsumos=listaFacturaConsumos.LoadFacturacionContadores();

			//si hay resultados siguiente paso-->SENCILLO
			if (arrayFacturaConsumos!=null)
			{
				//crear cabeceras de la tabla para los datos
				_logger.Debug("hago la cabecera");
				int tablaTit=pdf_documento.CrearTabla(1);
				ArrayList cabcelda=new ArrayList();
				cabcelda.Add(pdf_documento.CrearDatosCelda(CabFacturacionContadores, "" ));
				pdf_documento.SetColorCelda("blanco");
				pdf_documento.CrearCeldasSinBorde(tablaTit, cabcelda);
				pdf_documento.CerrarTabla(tablaTit);
				//CREO LAS CABECERAS DE CONSUMOS

				_logger.Debug("Hago la cabecera de Consumo Contadores");
				int tablaPdf=pdf_documento.CrearTabla(6);
				pdf_documento.setAnchoDeColumnasTabla(tablaPdf, tamanyos);

				ArrayList align=new ArrayList();
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("derecha");
				pdf_documento.SetAlignTabla(tablaPdf, align);

				ArrayList cabcelda2=new ArrayList();
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabTipoUso, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabConsumo, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabHa, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabConsumoM3Ha, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabPrecioAgua, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabImporteTotal, "" ));

				pdf_documento.UnicasCeldasBordesArribaAbajo(tablaPdf, cabcelda2);


				//comenzar un bucle recorriendo los datos recibidos y poniendo los datos de los consumos
				//de contador
				_logger.Debug("Antes de entrar en bucle a Recorrer la lista de Resumen Concesiones de la factura");

				for (int i=0;i < arrayFacturaConsumos.Length;i++)
				{
					FacturacionContadores tipoc=arrayFacturaConsumos[i];

					ArrayList dataCeldas=new ArrayList();

					string m3_ha_str = " -- ";
					string has_regadas_str = " -- ";

					double has_regadas = tipoc.GetHaRegadas();
					double m3_ha = tipoc.GetM3Ha();
					// The stored price is per litre-scaled unit and is shown multiplied by 1000,
					// so a stored 0.045 prints as 45.00 in the water price column; the importe
					// column is printed as stored and is not recomputed from this value.
					double precioAgua = tipoc.GetPrecio() * 1000;

					// Both m3/ha and irrigated hectares must be positive to be printed; otherwise
					// both cells keep " -- ", so the two columns always appear or disappear
					// together.
					if (m3_ha > 0 && has_regadas > 0)
					{
						m3_ha_str = m3_ha.ToString("#,0.00", cultura);
						has_regadas_str = has_regadas.ToString("#,0.0000", cultura);
					}

					//añadir los datos del consumo a la tabla pdf si existe, para ese usuario
					dataCeldas.Add(pdf_documento.CrearDatosCelda(tipoc.GetTipoUso()));
					dataCeldas.Add(pdf_documento.CrearDatosCelda(tipoc.GetConsumo().ToString("#,0", cultura)));
					dataCeldas.Add(pdf_documento.CrearDatosCelda(has_regadas_str));
					dataCeldas.Add(pdf_documento.CrearDatosCelda(m3_ha_str));
					dataCeldas.Add(pdf_documento.CrearDatosCelda(precioAgua.ToString("#,0.00", cultura)));
					dataCeldas.Add(pdf_documento.CrearDatosCelda(tipoc.GetImporte().ToString("#,0.00", cultura)));
					pdf_documento.CrearCeldasSinBorde(tablaPdf, dataCeldas);
					_logger.Debug("Celdas creadas en el pdf");
					//sumar los importes en la suma de subtotales
					sumImporteTotal+=tipoc.GetImporte();

					_logger.Debug("Sumas parciales de importe Consumo");
				}//fin de control for de los resultados recibidos

				//cerrar la tabla
				pdf_documento.CerrarTabla(tablaPdf);
			}//fin de la comprobacion de si hay resultados

			return sumImporteTotal;
		}


		//metodo que genere los datos para sacar la tabla para resumen acequias
		public double GenerarResumenAcequias(int idUsuario, string fechaInicio, string fechaFin, int idFacturaActual)
		{
			double sumImporteTotal = 0;

			float[] tamanyos = {20, 14, 15, 18, 17, 16};

			//query para sacar los datos de los resultados
			ListaFacturacionConcesiones listaFacturaAcequias = new ListaFacturacionConcesiones();
			listaFacturaAcequias.SetWhere("id_factura = " + idFacturaActual);
			listaFacturaAcequias.SetOrderBy("tipo_uso");
			listaFacturaAcequias.EjecutaSelect();
			FacturacionConcesiones[] arrayFacturaAcequias=new FacturacionConcesiones[0];
			arrayFacturaAcequias=listaFacturaAcequias.LoadFacturacionConcesiones();

			//si hay resultados siguiente paso-->SENCILLO
			if (arrayFacturaAcequias!=null)
			{
				//crear cabeceras de la tabla para los datos
				_logger.Debug("hago la cabecera");

				int tablaTit=pdf_documento.CrearTabla(1);


				ArrayList cabcelda = new ArrayList();

				cabcelda.Add(pdf_documento.CrearDatosCelda(CabFacturacionAcequias, "" ));
				pdf_documento.SetColorCelda("blanco");
				pdf_documento.CrearCeldasSinBorde(tablaTit, cabcelda);

				pdf_documento.CerrarTabla(tablaTit);

				_logger.Debug("Hago la cabecera de Concesiones");
				int tablaPdf=pdf_documento.CrearTabla(6);
				pdf_documento.setAnchoDeColumnasTabla(tablaPdf, tamanyos);

				ArrayList align=new ArrayList();
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("derecha");
				pdf_documento.SetAlignTabla(tablaPdf, align);

				ArrayList cabcelda2=new ArrayList();
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabTipoUso, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabConsumo, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabHa, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabConsumoM3Ha, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabPrecioAgua, "" ));
				cabcelda2.Add(pdf_documento.CrearDatosCelda(CabImporteTotal, "" ));

				pdf_documento.UnicasCeldasBordesArribaAbajo(tablaPdf, cabcelda2);


				//comenzar un bucle recorriendo los datos recibidos y poniendo los datos de las acequias
				//de agua
				_logger.Debug("Antes de entrar en bucle a Recorrer la lista de Resumen Concesiones de la factura");

				for (int i=0;i<arrayFacturaAcequias.Length;i++)
				{
					FacturacionConcesiones tipoa=arrayFacturaAcequias[i];

					ArrayList dataCeldas=new ArrayList();

					string m3_ha_str = " -- ";
					string has_regadas_str = " -- ";

					double m3_ha = tipoa.GetM3Ha();
					double has_regadas = tipoa.GetHaRegadas();
					double precioAgua = tipoa.GetPrecio() * 1000;

          _logger.Debug("Factura Tipo Uso " + tipoa.GetTipoUso() + " has_regadas " + has_regadas.ToString() + " m3_ha " + m3_ha.ToString());

					// Both m3/ha and irrigated hectares must be positive to be printed; if either
					// is zero or negative both cells keep " -- ", so a row never shows a
					// consumption per hectare without its surface.
					if (m3_ha > 0 && has_regadas > 0)
					{
						m3_ha_str = m3_ha.ToString("#,0.00", cultura);
						has_regadas_str = has_regadas.ToString("#,0.0000", cultura);
					}

					//añadir los datos de la concesion a la tabla pdf si existe, para ese usuario
					dataCeldas.Add(pdf_documento.CrearDatosCelda(tipoa.GetTipoUso()));
					dataCeldas.Add(pdf_documento.CrearDatosCelda(tipoa.GetConsumo().ToString("#,0", cultura)));
					dataCeldas.Add(pdf_documento.CrearDatosCelda(has_regadas_str));
					dataCeldas.Add(pdf_documento.CrearDatosCelda(m3_ha_str));
					dataCeldas.Add(pdf_documento.CrearDatosCelda(precioAgua.ToString("#,0.00", cultura)));
					dataCeldas.Add(pdf_documento.CrearDatosCelda(tipoa.GetImporte().ToString("#,0.00", cultura)));
					pdf_documento.CrearCeldasSinBorde(tablaPdf, dataCeldas);
					_logger.Debug("Celdas creadas en el pdf");
					//sumar los importes en la suma de subtotales
					sumImporteTotal+=tipoa.GetImporte();

					_logger.Debug("Sumas parciales de importe Consumo");
				}//fin de control for de los resultados recibidos

				//cerrar la tabla
				pdf_documento.CerrarTabla(tablaPdf);
			}//fin de la comprobacion de si hay resultados

			return sumImporteTotal;
		}
		#endregion

		#region TOTAL FACTURA
		/// <summary>
		/// Each line (consumption, charges, VAT) is printed only when it applies: consumption and
		/// charges when not zero, VAT when the member pays it and the amount is positive. The grand
		/// total line is always printed. importeTotal is printed as given and is not recomputed
		/// here.
		/// </summary>
		public void datosTotalFactura(double importeConsumos, double importeGastos, double importeTotal, double importeIva, int porcentaje)
		{
			//Total Consumos
			int tablaConsumo=pdf_documento.CrearTabla(2);
			// Widths 70 and 25 put the label and amount in the right-hand column, with an empty
			// cell on the left.
			float[] tamanyos={70,25};
			pdf_documento.setAnchoDeColumnasTabla(tablaConsumo, tamanyos);

			ArrayList align=new ArrayList();
			align.Add("izquierda");
			align.Add("derecha");
			pdf_documento.SetAlignTabla(tablaConsumo, align);


			// After writing a line the table is closed and a fresh two-column table with the same
			// widths and alignment is opened, so the next optional line always has an open table
			// to write into.
			if(importeConsumos!=0)
			{
				ArrayList total=new ArrayList();
				total.Add(pdf_documento.CrearDatosCelda(""));
				// These totals are formatted without the culture used in the detail tables, so
				// separators follow the current thread culture.
				total.Add(pdf_documento.CrearDatosCelda(CabTotalConsumo, " " + importeConsumos.ToString("#,0.00")));
				pdf_documento.SetColorCelda("blanco");
				pdf_documento.CrearCeldasSinBorde(tablaConsumo, total);
				pdf_documento.CerrarTabla(tablaConsumo);

				tablaConsumo=pdf_documento.CrearTabla(2);
				pdf_documento.setAnchoDeColumnasTabla(tablaConsumo, tamanyos);
				pdf_documento.SetAlignTabla(tablaConsumo, align);
			}



			//Total Gastos
			if(importeGastos!=0)
			{
				ArrayList total=new ArrayList();
				total.Add(pdf_documento.CrearDatosCelda(""));
				total.Add(pdf_documento.CrearDatosCelda(CabTotalGasto, " " + importeGastos.ToString("#,0.00")));
				pdf_documento.SetColorCelda("blanco");
				pdf_documento.CrearCeldasSinBorde(tablaConsumo, total);
				pdf_documento.CerrarTabla(tablaConsumo);

				tablaConsumo=pdf_documento.CrearTabla(2);
				pdf_documento.setAnchoDeColumnasTabla(tablaConsumo, tamanyos);
				pdf_documento.SetAlignTabla(tablaConsumo, align);
			}

			//si tiene iva el usuario, poner el correspondiente
			_logger.Debug("Iva y importe Iva " + conIva.ToString() + " -- " + importeIva.ToString());
			// VAT is shown only when the member is flagged with VAT and the amount is above zero;
			// a zero or negative amount hides the line even for VAT members.
			if (conIva && importeIva > 0)
			{
				ArrayList total = new ArrayList();
				total.Add (pdf_documento.CrearDatosCelda(""));
				// The percentage is an int, so a rate like 21 prints as "IVA (21%)".
				total.Add (pdf_documento.CrearDatosCelda("IVA (" + porcentaje.ToString() + "%)", " " + importeIva.ToString("#,0.00")));
				pdf_documento.SetColorCelda("blanco");
				pdf_documento.CrearCeldasSinBorde(tablaConsumo, total);
				pdf_documento.CerrarTabla (tablaConsumo);
				tablaConsumo=pdf_documento.CrearTabla(2);
				pdf_documento.setAnchoDeColumnasTabla(tablaConsumo, tamanyos);
				pdf_documento.SetAlignTabla(tablaConsumo, align);
			}

			//Total Factura
			tablaConsumo=pdf_documento.CrearTabla(2);
			pdf_documento.setAnchoDeColumnasTabla(tablaConsumo, tamanyos);
			pdf_documento.SetAlignTabla(tablaConsumo, align);

			ArrayList total2=new ArrayList();
			total2.Add(pdf_documento.CrearDatosCelda(""));
			total2.Add(pdf_documento.CrearDatosCelda(CabTotalFactura, " " + importeTotal.ToString("#,0.00")));
			pdf_documento.SetColorCelda("blanco");
			pdf_documento.CrearCeldasSinBorde(tablaConsumo, total2);
			pdf_documento.CerrarTabla(tablaConsumo);
		}

		/// <summary>
		/// Writes the free text held in tmpTxtLibre as a single justified cell in the small font,
		/// with no border.
		/// </summary>
		public void escribirTxtLibre()
		{
			int tablaTexto=pdf_documento.CrearTabla(1);

			// The small font is set before the cell is created so it applies to the free text.
			pdf_documento.SetTamanyoFuentePeque();

			ArrayList align=new ArrayList();
			align.Add("justificar");
			pdf_documento.SetAlignTabla(tablaTexto, align);

			ArrayList textoc = new ArrayList();
			textoc.Add(pdf_documento.CrearDatosCelda(tmpTxtLibre));
			pdf_documento.SetColorCelda("blanco");
			pdf_documento.CrearCeldasSinBorde(tablaTexto, textoc);
			pdf_documento.CerrarTabla(tablaTexto);

		}//fin de escribirTxtLibre
		#endregion
	}//fin de clase
}//fin de namespace
