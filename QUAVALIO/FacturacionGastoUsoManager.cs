/*
 * Answers billing questions about special expenses ("gastos especiales") and their per-use
 * applications ("gasto_aplicacion"), and charges them to a user's invoice. Most methods build SQL
 * text for a CapaNegocioBase query object: select, from, where and sometimes group-by or order-by,
 * then EjecutaSelect. The rows come back as an ArrayList of Hashtables. Per-use data sits in five
 * tables (agricola, precario, ganadero, industrial, urbano), so those methods run one query per
 * table and either merge the rows or return them as five lists in that fixed order.
 * SetFacturaGastoEspecialUsuario writes to the database, and GetTipoUsuarioWhere chooses which
 * user column of uso is matched against usuario.id.
 */
using System;
using System.Runtime.Remoting.Metadata;
using System.Diagnostics;
using System.Collections;
using log4net;
using System.Collections.Generic;

namespace QUAVALIO
{
	/// <summary>
	/// The class is a MarshalByRefObject with SOAP metadata, so it can be exposed through .NET
	/// Remoting. Callers in another app domain reach it through a proxy, and the SoapAction URIs
	/// below name each remoted method. The class has no instance state: every method builds its own
	/// query objects, so one instance can serve repeated calls.
	/// </summary>
	[SoapType(XmlNamespace = "uri:FacturacionGastoUsoManager")]
	public class FacturacionGastoUsoManager : MarshalByRefObject
	{
		/// <summary>
		/// Shared log4net logger for the class; only SetFacturaGastoEspecialUsuario writes to it.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("FacturacionGastoUsoManager");

		/// <summary>
		/// Nothing to initialise, because each method creates the CapaNegocioBase or list objects
		/// it needs.
		/// </summary>
		public FacturacionGastoUsoManager()
		{
		}

		//Método que obtien la vista de los gastos para poder facturarlos a los usuarios
		[SoapMethod(SoapAction = "uri:FacturacionGastoUsoManager/GetGastosEspecialesUsosSinFacturar")]
		public ArrayList GetGastosEspecialesUsosSinFacturar()
		{
			// Returns one Hashtable per gasto_especial row that has not yet been tied to a billing
			// run, with the seven listed columns as keys.
			CapaNegocioBase cnb = new CapaNegocioBase();
			ArrayList gastosEspecialesUsos;
						
			cnb.database.SetSelect("id, nombre, aplicacion_derrama, precio_hectarea, cuenta_contabilidad, descripcion, tipo_pagador");
			cnb.database.SetFrom("gasto_especial", "", "");
			// A null id_facturacion is the only test here, so every special expense not yet
			// assigned to a facturación is returned, whatever its tipo_pagador.
			cnb.database.SetWhere("id_facturacion is null");
			
			gastosEspecialesUsos = cnb.database.EjecutaSelect();
						
			return gastosEspecialesUsos;
		}
		
		//Método que obtien la vista de los gastos para poder facturarlos a los usuarios
		[SoapMethod(SoapAction = "uri:FacturacionGastoUsoManager/GetGastosEspecialesUsos")]
		public ArrayList GetGastosEspecialesUsos(int idFacturacion, int idUsuario)
		{
			CapaNegocioBase cnb = new CapaNegocioBase();

			string select = "sum(importe) ";
			// The from text opens a derived table and leaves it open. The where text built below
			// supplies the inner join conditions and filters, and then closes it with ") as
			// resul". The outer query sums importe over that derived table, so the result only
			// comes out right if the where text is placed straight after the from text.
			string from = "( select gasto_especial.nombre, gasto_especial.id as id_gasto_especial, ";
			from += " gasto_aplicacion.id_uso, gasto_aplicacion.total_gasto as importe, ";
			from += " gasto_especial.id_facturacion, uso.id_usuario_agua ";
			from += " from gasto_especial, gasto_aplicacion, uso ";
						
			// These join conditions belong to the inner query: each gasto_aplicacion row is
			// matched to its gasto_especial and to its uso.
			string where = " gasto_especial.id = gasto_aplicacion.id_gasto_especial ";
			where += " and gasto_aplicacion.id_uso = uso.id ";
						
			ArrayList ListaGastosEspecialesUsos;

			if (idFacturacion.ToString().Length > 0)
				where += " and gasto_especial.id_facturacion = " + idFacturacion;
			else return null;
						
			// The user is matched on uso.id_usuario_agua. Other methods in this class match on
			// id_usuario_gastos or on the column that GetTipoUsuarioWhere chooses.
			if (idUsuario.ToString().Length > 0)
				where += " and uso.id_usuario_agua = " + idUsuario;
			else return null;				
			
			where += " ) as resul";
			
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from, "", "");
			cnb.database.SetWhere(where);
			
			// The aggregate has no group-by, so the list is expected to hold a single row with the
			// sum over all matching applications. Example: applications of 30 and 12.5 for this
			// facturación and water user sum to 42.5.
			ListaGastosEspecialesUsos = cnb.database.EjecutaSelect();
						
			return ListaGastosEspecialesUsos;
		}

		//OBTIENE EL GASTO ESPECIAL APLICADO A UN USUARIO EN CONCRETO
		public ArrayList GetGastoEspecialUsoAplicadoUsuarioFacturacion(int idFacturacion, int idGastoEspecial, string tipoPagador, int idUsuario)
		{
			// Result layout for this method: [0] expense name, [1] aplicacion_derrama, [2] summed
			// area or equivalent hectares, [3] precio_hectarea, [4] summed total_gasto. The list
			// stays empty when none of the five use-table queries returns a row.
			ArrayList cad = new ArrayList(5);
			ArrayList listaDatos;
			Hashtable resultado;
			
			// Becomes true once cad holds its five entries, whichever use table filled them. Later
			// blocks then add into cad[2] and cad[4] instead of appending a second set of entries.
			bool datosAgricolas = false;
						
			// tipoPagador decides which uso column links the user: arrendatario, agua, or the
			// default gastos column. It must not be null, because GetTipoUsuarioWhere calls Equals
			// on it.
			string whereTipoUsuario = GetTipoUsuarioWhere(tipoPagador);
			
			CapaNegocioBase cnb = new CapaNegocioBase();
			
			//#AGRICOLA
			string select = "gasto_especial.nombre as gasto_especial_nombre, gasto_especial.aplicacion_derrama as gasto_especial_aplicacion_derrama,";
			// The two sums are left without aliases. The code below reads them back under the keys
			// sum_gasto_aplicacion_total_gasto and sum_uso_agricola_superficie, so any rename here
			// must be matched there.
			select += " gasto_especial.precio_hectarea as gasto_especial_precio_hectarea, sum(gasto_aplicacion.total_gasto), sum(uso_agricola.superficie)";
			string from = "gasto_especial, gasto_aplicacion, uso, uso_agricola, usuario";
			string where = "gasto_especial.id = gasto_aplicacion.id_gasto_especial";
			where += " AND gasto_aplicacion.id_uso = uso.id";
			where += " AND gasto_especial.id_facturacion = " + idFacturacion.ToString() + " AND gasto_especial.id = " + idGastoEspecial.ToString();
			where += " AND " + whereTipoUsuario + " AND usuario.id = " + idUsuario.ToString();
			where += " AND uso.id = uso_agricola.id_uso";
			// Grouping includes uso.tipo, so one expense can yield several rows, one per use type.
			// Only the first row is read below.
			string groupBy = " gasto_especial.nombre, gasto_especial.aplicacion_derrama, gasto_especial.precio_hectarea, uso.tipo";
			
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from, "", "");
			cnb.database.SetWhere(where);
			cnb.database.SetGroupBy(groupBy);
			
			listaDatos = cnb.database.EjecutaSelect();
			
			if (listaDatos.Count > 0)
			{
				// Only the first row of the result is used; any further grouped rows are not read.
				resultado = (Hashtable) listaDatos[0];
			
				cad.Add(resultado["gasto_especial_nombre"].ToString());
				cad.Add(resultado["gasto_especial_aplicacion_derrama"].ToString());
				// The values are parsed from their string form so they can be held as double.
				// cad[2] and cad[4] must be doubles, because later blocks unbox them with (double)
				// before adding.
				cad.Add(double.Parse(resultado["sum_uso_agricola_superficie"].ToString()));
				cad.Add(double.Parse(resultado["gasto_especial_precio_hectarea"].ToString()));
				cad.Add(double.Parse(resultado["sum_gasto_aplicacion_total_gasto"].ToString()));
				
				datosAgricolas = true;
			}
			
			//#PRECARIO
			
			select = "gasto_especial.nombre as gasto_especial_nombre, gasto_especial.aplicacion_derrama as gasto_especial_aplicacion_derrama,";
			select += " gasto_especial.precio_hectarea as gasto_especial_precio_hectarea, sum(gasto_aplicacion.total_gasto), sum(uso_precario.superficie)";
			from = "gasto_especial, gasto_aplicacion, uso, uso_precario, usuario";
			where = "gasto_especial.id = gasto_aplicacion.id_gasto_especial";
			where += " AND gasto_aplicacion.id_uso = uso.id";
			where += " AND gasto_especial.id_facturacion = " + idFacturacion.ToString() + " AND gasto_especial.id = " + idGastoEspecial.ToString();
			where += " AND " + whereTipoUsuario + " AND usuario.id = " + idUsuario.ToString();
			where += " AND uso.id = uso_precario.id_uso";
			groupBy = " gasto_especial.nombre, gasto_especial.aplicacion_derrama, gasto_especial.precio_hectarea, uso.tipo";
			
			// The same CapaNegocioBase is reused from the agricultural query. Select, from, where
			// and group-by are all set again before the second execution.
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from, "", "");
			cnb.database.SetWhere(where);
			cnb.database.SetGroupBy(groupBy);
			
			ArrayList listaDatosPrecario;
			listaDatosPrecario = cnb.database.EjecutaSelect();
						
			if (listaDatosPrecario.Count > 0)
			{
				resultado = (Hashtable) listaDatosPrecario[0];
				
				// When an earlier block already filled cad, only the quantity and the amount are
				// accumulated. The name, derrama and price from the first block that matched are
				// kept.
				if (datosAgricolas)
				{
					// Example: agricultural 2.5 ha and 100 of expense, then precario 1.5 ha and
					// 60, gives cad[2] = 4.0 and cad[4] = 160.
					cad[2] = (double) cad[2] + double.Parse(resultado["sum_uso_precario_superficie"].ToString());
					cad[4] = (double) cad[4] + double.Parse(resultado["sum_gasto_aplicacion_total_gasto"].ToString());
				}
				else
				{
					cad.Add(resultado["gasto_especial_nombre"].ToString());
					cad.Add(resultado["gasto_especial_aplicacion_derrama"].ToString());
					cad.Add(double.Parse(resultado["sum_uso_precario_superficie"].ToString()));
					cad.Add(double.Parse(resultado["gasto_especial_precio_hectarea"].ToString()));
					cad.Add(double.Parse(resultado["sum_gasto_aplicacion_total_gasto"].ToString()));
					
					datosAgricolas = true;
				}
			}
			
			//#GANADERO
			
			select = "gasto_especial.nombre as gasto_especial_nombre, gasto_especial.aplicacion_derrama as gasto_especial_aplicacion_derrama,";
			select += " gasto_especial.precio_hectarea as gasto_especial_precio_hectarea, sum(gasto_aplicacion.total_gasto), sum(uso_ganadero.hect_equiparadas)";
			from = "gasto_especial, gasto_aplicacion, uso, uso_ganadero, usuario";
			where = "gasto_especial.id = gasto_aplicacion.id_gasto_especial";
			where += " AND gasto_aplicacion.id_uso = uso.id";
			where += " AND gasto_especial.id_facturacion = " + idFacturacion.ToString() + " AND gasto_especial.id = " + idGastoEspecial.ToString();
			where += " AND " + whereTipoUsuario + " AND usuario.id = " + idUsuario.ToString();
			where += " AND uso.id = uso_ganadero.id_uso";
			groupBy = " gasto_especial.nombre, gasto_especial.aplicacion_derrama, gasto_especial.precio_hectarea, uso.tipo";
			
			// From the ganadero query onward, each use table gets a fresh CapaNegocioBase instead
			// of the reused one.
			cnb = new CapaNegocioBase();
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from, "", "");
			cnb.database.SetWhere(where);
			cnb.database.SetGroupBy(groupBy);
			
			ArrayList listaDatosGanadero;
			listaDatosGanadero = cnb.database.EjecutaSelect();
						
			if (listaDatosGanadero.Count > 0)
			{
				resultado = (Hashtable) listaDatosGanadero[0];
				
				if (datosAgricolas)
				{
					// For ganadero, industrial and urbano uses the quantity added is
					// hect_equiparadas, not superficie. cad[2] therefore mixes real hectares and
					// equivalent hectares in one total.
					cad[2] = (double) cad[2] + double.Parse(resultado["sum_uso_ganadero_hect_equiparadas"].ToString());
					cad[4] = (double) cad[4] + double.Parse(resultado["sum_gasto_aplicacion_total_gasto"].ToString());
				}
				else
				{
					cad.Add(resultado["gasto_especial_nombre"].ToString());
					cad.Add(resultado["gasto_especial_aplicacion_derrama"].ToString());
					cad.Add(double.Parse(resultado["sum_uso_ganadero_hect_equiparadas"].ToString()));
					cad.Add(double.Parse(resultado["gasto_especial_precio_hectarea"].ToString()));
					cad.Add(double.Parse(resultado["sum_gasto_aplicacion_total_gasto"].ToString()));
					
					datosAgricolas = true;
				}
			}

			//#INDUSTRIAL
			
			select = "gasto_especial.nombre as gasto_especial_nombre, gasto_especial.aplicacion_derrama as gasto_especial_aplicacion_derrama,";
			select += " gasto_especial.precio_hectarea as gasto_especial_precio_hectarea, sum(gasto_aplicacion.total_gasto), sum(uso_industrial.hect_equiparadas)";
			from = "gasto_especial, gasto_aplicacion, uso, uso_industrial, usuario";
			where = "gasto_especial.id = gasto_aplicacion.id_gasto_especial";
			where += " AND gasto_aplicacion.id_uso = uso.id";
			where += " AND gasto_especial.id_facturacion = " + idFacturacion.ToString() + " AND gasto_especial.id = " + idGastoEspecial.ToString();
			where += " AND " + whereTipoUsuario + " AND usuario.id = " + idUsuario.ToString();
			where += " AND uso.id = uso_industrial.id_uso";
			groupBy = " gasto_especial.nombre, gasto_especial.aplicacion_derrama, gasto_especial.precio_hectarea, uso.tipo";
						
			cnb = new CapaNegocioBase();
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from, "", "");
			cnb.database.SetWhere(where);
			cnb.database.SetGroupBy(groupBy);
			
			ArrayList listaDatosIndustrial;
			listaDatosIndustrial = cnb.database.EjecutaSelect();
						
			if (listaDatosIndustrial.Count > 0)
			{
				resultado = (Hashtable) listaDatosIndustrial[0];
				
				if (datosAgricolas)
				{
					// Same merge as for ganadero: the industrial equivalent hectares and expense
					// total are added onto whatever earlier blocks stored.
					cad[2] = (double) cad[2] + double.Parse(resultado["sum_uso_industrial_hect_equiparadas"].ToString());
					cad[4] = (double) cad[4] + double.Parse(resultado["sum_gasto_aplicacion_total_gasto"].ToString());
				}
				else
				{
					cad.Add(resultado["gasto_especial_nombre"].ToString());
					cad.Add(resultado["gasto_especial_aplicacion_derrama"].ToString());
					cad.Add(double.Parse(resultado["sum_uso_industrial_hect_equiparadas"].ToString()));
					cad.Add(double.Parse(resultado["gasto_especial_precio_hectarea"].ToString()));
					cad.Add(double.Parse(resultado["sum_gasto_aplicacion_total_gasto"].ToString()));
					
					datosAgricolas = true;
				}
			}

			//#URBANO
			
			select = "gasto_especial.nombre as gasto_especial_nombre, gasto_especial.aplicacion_derrama as gasto_especial_aplicacion_derrama,";
			select += " gasto_especial.precio_hectarea as gasto_especial_precio_hectarea, sum(gasto_aplicacion.total_gasto), sum(uso_urbano.hect_equiparadas)";
			from = "gasto_especial, gasto_aplicacion, uso, uso_urbano, usuario";
			where = "gasto_especial.id = gasto_aplicacion.id_gasto_especial";
			where += " AND gasto_aplicacion.id_uso = uso.id";
			where += " AND gasto_especial.id_facturacion = " + idFacturacion.ToString() + " AND gasto_especial.id = " + idGastoEspecial.ToString();
			where += " AND " + whereTipoUsuario + " AND usuario.id = " + idUsuario.ToString();
			where += " AND uso.id = uso_urbano.id_uso";
			groupBy = " gasto_especial.nombre, gasto_especial.aplicacion_derrama, gasto_especial.precio_hectarea, uso.tipo";
			
			cnb = new CapaNegocioBase();
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from, "", "");
			cnb.database.SetWhere(where);
			cnb.database.SetGroupBy(groupBy);
			
			ArrayList listaDatosUrbano;
			listaDatosUrbano = cnb.database.EjecutaSelect();
						
			if (listaDatosUrbano.Count > 0)
			{
				resultado = (Hashtable) listaDatosUrbano[0];
				
				if (datosAgricolas)
				{
					// Urbano is the last block, so after this cad[2] and cad[4] hold the totals
					// across every use table that returned a row.
					cad[2] = (double) cad[2] + double.Parse(resultado["sum_uso_urbano_hect_equiparadas"].ToString());
					cad[4] = (double) cad[4] + double.Parse(resultado["sum_gasto_aplicacion_total_gasto"].ToString());
				}
				else
				{
					cad.Add(resultado["gasto_especial_nombre"].ToString());
					cad.Add(resultado["gasto_especial_aplicacion_derrama"].ToString());
					cad.Add(double.Parse(resultado["sum_uso_urbano_hect_equiparadas"].ToString()));
					cad.Add(double.Parse(resultado["gasto_especial_precio_hectarea"].ToString()));
					cad.Add(double.Parse(resultado["sum_gasto_aplicacion_total_gasto"].ToString()));
					
					datosAgricolas = true;
				}
			}
			
			// The list can hold zero or five entries, never any other count.
			return cad;
		}
		
		//OBTIENE UN ARRAYLIST CON ARRAYLIST'S DE LOS DETALLES DEL GASTO ESPECIAL APLICADO A UN USUARIO EN CONCRETO
		//EN TODOS LOS USOS
		public ArrayList GetDetalleGastoEspecialUsoAplicadoUsuarioFacturacion(int idFacturacion, int idGastoEspecial, string tipoPagador, int idUsuario)
		{
			// Returns five lists in the fixed order agricola, precario, ganadero, industrial,
			// urbano. A list stays in its slot even when it is empty, so callers can tell the use
			// type by its position.
			ArrayList cad = new ArrayList(4);
			
			string whereTipoUsuario = GetTipoUsuarioWhere(tipoPagador);
			
			//#AGRICOLA
			
			CapaNegocioBase cnb = new CapaNegocioBase();

			// Unlike the summary method, these rows are not grouped. Each application row comes
			// with its parcel identifiers (polígono, parcela, subparcela), the municipio
			// codigo_catastral and the paraje name, so it can be listed line by line.
			string select = "gasto_especial.nombre as gasto_especial_nombre, gasto_especial.aplicacion_derrama as gasto_especial_aplicacion_derrama, parcela.poligono, parcela.parcela, parcela.subparcela, municipio.codigo_catastral,";
			select += " paraje.nombre as paraje, gasto_especial.precio_hectarea as gasto_especial_precio_hectarea, gasto_aplicacion.total_gasto, uso_agricola.superficie, uso.tipo";
			string from = "gasto_especial, gasto_aplicacion, uso, uso_agricola, usuario, parcela, municipio, paraje";
			string where = "gasto_especial.id = gasto_aplicacion.id_gasto_especial";
			where += " AND gasto_aplicacion.id_uso = uso.id";
			where += " AND gasto_especial.id_facturacion = " + idFacturacion.ToString() + " AND gasto_especial.id = " + idGastoEspecial.ToString();
			where += " AND " + whereTipoUsuario + " AND usuario.id = " + idUsuario.ToString();
			where += " AND uso.id = uso_agricola.id_uso";
			where += " AND parcela.id_municipio = municipio.id AND parcela.id_paraje = paraje.id AND uso.id_parcela = parcela.id";
			
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from, "", "");
			cnb.database.SetWhere(where);
			// Rows within each use type are sorted by expense name only; no further order is set.
			cnb.database.SetOrderBy("gasto_especial.nombre");
			
			ArrayList cabeceraAgricola = cnb.database.EjecutaSelect();
			
			cad.Add(cabeceraAgricola);
			
			//#PRECARIO
			
			select = "gasto_especial.nombre as gasto_especial_nombre, gasto_especial.aplicacion_derrama as gasto_especial_aplicacion_derrama, parcela.poligono, parcela.parcela, parcela.subparcela, municipio.codigo_catastral,";
			select += " paraje.nombre as paraje, gasto_especial.precio_hectarea as gasto_especial_precio_hectarea, gasto_aplicacion.total_gasto, uso_precario.superficie, uso.tipo";
			from = "gasto_especial, gasto_aplicacion, uso, uso_precario, usuario, parcela, municipio, paraje";
			where = "gasto_especial.id = gasto_aplicacion.id_gasto_especial";
			where += " AND gasto_aplicacion.id_uso = uso.id";
			where += " AND gasto_especial.id_facturacion = " + idFacturacion.ToString() + " AND gasto_especial.id = " + idGastoEspecial.ToString();
			where += " AND " + whereTipoUsuario + " AND usuario.id = " + idUsuario.ToString();
			where += " AND uso.id = uso_precario.id_uso";
			where += " AND parcela.id_municipio = municipio.id AND parcela.id_paraje = paraje.id AND uso.id_parcela = parcela.id";
			
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from, "", "");
			cnb.database.SetWhere(where);
			cnb.database.SetOrderBy("gasto_especial.nombre");
						
			ArrayList cabeceraPrecario = cnb.database.EjecutaSelect();
								
			cad.Add(cabeceraPrecario);
			
			//#GANADERO
			
			select = "gasto_especial.nombre as gasto_especial_nombre, gasto_especial.aplicacion_derrama as gasto_especial_aplicacion_derrama,parcela.poligono, parcela.parcela, parcela.subparcela, municipio.codigo_catastral,";
			// Ganadero, industrial and urbano rows report hect_equiparadas in the column where the
			// first two report superficie. Callers must read the quantity by a per-table column
			// name.
			select += " paraje.nombre as paraje, gasto_especial.precio_hectarea as gasto_especial_precio_hectarea, gasto_aplicacion.total_gasto, uso_ganadero.hect_equiparadas, uso.tipo";
			from = "gasto_especial, gasto_aplicacion, uso, uso_ganadero, usuario, parcela, municipio, paraje";
			where = "gasto_especial.id = gasto_aplicacion.id_gasto_especial";
			where += " AND gasto_aplicacion.id_uso = uso.id";
			where += " AND gasto_especial.id_facturacion = " + idFacturacion.ToString() + " AND gasto_especial.id = " + idGastoEspecial.ToString();
			where += " AND " + whereTipoUsuario + " AND usuario.id = " + idUsuario.ToString();
			where += " AND uso.id = uso_ganadero.id_uso";
			where += " AND parcela.id_municipio = municipio.id AND parcela.id_paraje = paraje.id AND uso.id_parcela = parcela.id";
						
			// A new CapaNegocioBase is created here, as in the summary method; the agricultural
			// and precario queries shared the first one.
			cnb = new CapaNegocioBase();
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from, "", "");
			cnb.database.SetWhere(where);
			cnb.database.SetOrderBy("gasto_especial.nombre");
			
			ArrayList cabeceraGanadero = cnb.database.EjecutaSelect();
			
			cad.Add(cabeceraGanadero);
			
			//#INDUSTRIAL
			
			select = "gasto_especial.nombre as gasto_especial_nombre, gasto_especial.aplicacion_derrama as gasto_especial_aplicacion_derrama,parcela.poligono, parcela.parcela, parcela.subparcela, municipio.codigo_catastral,";
			select += " paraje.nombre as paraje, gasto_especial.precio_hectarea as gasto_especial_precio_hectarea, gasto_aplicacion.total_gasto, uso_industrial.hect_equiparadas,uso.tipo";
			from = "gasto_especial, gasto_aplicacion, uso, uso_industrial, usuario, parcela, municipio, paraje ";
			where = "gasto_especial.id = gasto_aplicacion.id_gasto_especial";
			where += " AND gasto_aplicacion.id_uso = uso.id";
			where += " AND gasto_especial.id_facturacion = " + idFacturacion.ToString() + " AND gasto_especial.id = " + idGastoEspecial.ToString();
			where += " AND " + whereTipoUsuario + " AND usuario.id = " + idUsuario.ToString();
			where += " AND uso.id = uso_industrial.id_uso";
			where += " AND parcela.id_municipio = municipio.id AND parcela.id_paraje = paraje.id AND uso.id_parcela = parcela.id";
						
			cnb = new CapaNegocioBase();
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from, "", "");
			cnb.database.SetWhere(where);
			cnb.database.SetOrderBy("gasto_especial.nombre");
			
			ArrayList cabeceraIndustrial = cnb.database.EjecutaSelect();
								
			cad.Add(cabeceraIndustrial);

			//#URBANO
			
			select = "gasto_especial.nombre as gasto_especial_nombre, gasto_especial.aplicacion_derrama as gasto_especial_aplicacion_derrama,parcela.poligono, parcela.parcela, parcela.subparcela, municipio.codigo_catastral,";
			select += " paraje.nombre as paraje, gasto_especial.precio_hectarea as gasto_especial_precio_hectarea, gasto_aplicacion.total_gasto, uso_urbano.hect_equiparadas,uso.tipo";
			from = "gasto_especial, gasto_aplicacion, uso, uso_urbano, usuario, parcela, municipio, paraje";
			where = "gasto_especial.id = gasto_aplicacion.id_gasto_especial";
			where += " AND gasto_aplicacion.id_uso = uso.id";
			where += " AND gasto_especial.id_facturacion = " + idFacturacion.ToString() + " AND gasto_especial.id = " + idGastoEspecial.ToString();
			where += " AND " + whereTipoUsuario + " AND usuario.id = " + idUsuario.ToString();
			where += " AND uso.id = uso_urbano.id_uso";
			where += " AND parcela.id_municipio = municipio.id AND parcela.id_paraje = paraje.id AND uso.id_parcela = parcela.id";
						
			cnb = new CapaNegocioBase();
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from, "", "");
			cnb.database.SetWhere(where);
			cnb.database.SetOrderBy("gasto_especial.nombre");
			
			ArrayList cabeceraUrbano = cnb.database.EjecutaSelect();
								
			cad.Add(cabeceraUrbano);
						
			// Each element is the ArrayList of Hashtables returned by the corresponding query.
			return cad;
		}
		
		//MÉTODO QUE CALCULA LOS GASTOS ESPECIALES APLICADOS --> GASTOS
		//DE USO POR USUARIO Y SUS IMPORTES TOTALES
		[SoapMethod(SoapAction = "uri:FacturacionGastoUsoManager/GetGastosAplicacionPorGastoEspecialUso")]
		public ArrayList GetGastosAplicacionPorGastoEspecialUso(int idFacturacion, int idUsuario)
		{
			// Returns five lists (agricola, precario, ganadero, industrial, urbano), each with one
			// row per expense and use type for this facturación. The user is matched on
			// uso.id_usuario_gastos regardless of payer type.
			CapaNegocioBase cnb = new CapaNegocioBase();

			string select = "gasto_especial.id as gasto_especial_id, ";
			select += " gasto_especial.nombre as gasto_especial_nombre, gasto_especial.aplicacion_derrama as gasto_especial_aplicacion_derrama,";
			select += " gasto_especial.precio_hectarea as gasto_especial_precio_hectarea, uso.tipo as uso_tipo, ";
			select += " sum(gasto_aplicacion.total_gasto)";
			// Only these fragments differ between the five queries. Each is appended to the shared
			// select, from and where text to target one use table.
			string selectAgricola = ",sum(uso_agricola.superficie)";
			string selectPrecario = ",sum(uso_precario.superficie)";
			string selectGanadero = ",sum(uso_ganadero.hect_equiparadas)";
			string selectIndustrial = ",sum(uso_industrial.hect_equiparadas)";
			string selectUrbano = ",sum(uso_urbano.hect_equiparadas)";
			string fromAgricola = ",uso_agricola";
			string fromPrecario = ",uso_precario";
			string fromGanadero = ",uso_ganadero";
			string fromIndustrial = ",uso_industrial";
			string fromUrbano = ",uso_urbano";
			string whereAgricola = " AND uso.id = uso_agricola.id_uso";
			string wherePrecario = " AND uso.id = uso_precario.id_uso";
			string whereGanadero = " AND uso.id = uso_ganadero.id_uso";
			string whereIndustrial = " AND uso.id = uso_industrial.id_uso";
			string whereUrbano = " AND uso.id = uso_urbano.id_uso";
			string from = "gasto_especial, gasto_aplicacion, uso";
			string where = "gasto_especial.id = gasto_aplicacion.id_gasto_especial";
			where += " and gasto_aplicacion.id_uso = uso.id";
			where += " and gasto_especial.id_facturacion = " + idFacturacion;
			where += " and uso.id_usuario_gastos = " + idUsuario;
			// Grouping by gasto_especial.id together with uso.tipo gives one aggregated row per
			// expense and use type, rather than one per application.
			string groupBy = " gasto_especial.id, gasto_especial.nombre, gasto_especial.aplicacion_derrama, gasto_especial.precio_hectarea, uso.tipo";
			
			// One CapaNegocioBase serves all five queries. All four clauses are set again before
			// each execution.
			cnb.database.SetSelect(select + selectAgricola);
			cnb.database.SetFrom(from + fromAgricola, "", "");
			cnb.database.SetWhere(where + whereAgricola);
			cnb.database.SetGroupBy(groupBy);
			ArrayList listaGastosEspAplicados = cnb.database.EjecutaSelect();
			
			cnb.database.SetSelect(select + selectPrecario);
			cnb.database.SetFrom(from + fromPrecario, "", "");
			cnb.database.SetWhere(where + wherePrecario);
			cnb.database.SetGroupBy(groupBy);
			ArrayList listaGastosEspAplicadosPrecario = cnb.database.EjecutaSelect();
			
			cnb.database.SetSelect(select + selectGanadero);
			cnb.database.SetFrom(from + fromGanadero, "", "");
			cnb.database.SetWhere(where + whereGanadero);
			cnb.database.SetGroupBy(groupBy);
			ArrayList listaGastosEspAplicados2 = cnb.database.EjecutaSelect();
			
			cnb.database.SetSelect(select + selectIndustrial);
			cnb.database.SetFrom(from + fromIndustrial, "", "");
			cnb.database.SetWhere(where + whereIndustrial);
			cnb.database.SetGroupBy(groupBy);
			ArrayList listaGastosEspAplicados3 = cnb.database.EjecutaSelect();
			
			cnb.database.SetSelect(select + selectUrbano);
			cnb.database.SetFrom(from + fromUrbano, "", "");
			cnb.database.SetWhere(where + whereUrbano);
			cnb.database.SetGroupBy(groupBy);
			ArrayList listaGastosEspAplicados4 = cnb.database.EjecutaSelect();

							
			// The order of Add calls fixes the position of each use type in the result, so it must
			// stay aligned with callers that index into it.
			ArrayList resultado = new ArrayList();
			
			resultado.Add(listaGastosEspAplicados);
			resultado.Add(listaGastosEspAplicadosPrecario);
			resultado.Add(listaGastosEspAplicados2);
			resultado.Add(listaGastosEspAplicados3);
			resultado.Add(listaGastosEspAplicados4);
						
			return resultado;
		}

		//Método que obtien la vista de los gastos para poder facturarlos a los usuarios
		[SoapMethod(SoapAction = "uri:FacturacionGastoUsoManager/GetGastosEspecialesFacturacion")]
		public GastoEspecial[] GetGastosEspecialesFacturacion(int idFacturacion)
		{
			// Uses the typed ListaGastosEspeciales loader, so callers get GastoEspecial objects
			// rather than Hashtables.
			ListaGastosEspeciales listaGastosEspeciales = new ListaGastosEspeciales();
			
			string where = "";
			if (idFacturacion.ToString().Length > 0)
				where =  "gasto_especial.id_facturacion = " + idFacturacion;
			else 
				return null;
			
			listaGastosEspeciales.SetWhere(where);

			listaGastosEspeciales.EjecutaSelect();
			
			// LoadGastoEspecial turns the rows fetched by EjecutaSelect into objects. It comes
			// after EjecutaSelect, which runs the query.
			GastoEspecial[] gastoEspecialResultado = listaGastosEspeciales.LoadGastoEspecial();
			
			return gastoEspecialResultado;
		}		

		//Método que obtien la vista de los gastos para poder facturarlos a los usuarios
		[SoapMethod(SoapAction = "uri:FacturacionGastoUsoManager/GetGastosEspecialesFacturacionBySel")]
		public ArrayList GetGastosEspecialesFacturacionBySel(int idFacturacion, string listaGastosUsos)
		{
			// Returns the same seven columns as GetGastosEspecialesUsosSinFacturar, but restricted
			// to one facturación and, optionally, to a chosen set of expense ids.
			CapaNegocioBase cnb = new CapaNegocioBase();
			cnb.database.SetSelect("id, nombre, aplicacion_derrama, precio_hectarea, cuenta_contabilidad, descripcion, tipo_pagador");
			cnb.database.SetFrom("gasto_especial", "", "");

			string where = "";
			
			if (idFacturacion.ToString().Length > 0)
			{			
				where =  "gasto_especial.id_facturacion = " + idFacturacion;

				// An empty listaGastosUsos returns every expense of the facturación; it must not
				// be null, since Length is read. Example: "4, 9,abc" becomes "id in (4,9)".
				if (listaGastosUsos.Length > 0)
				{
					where = where + " AND gasto_especial.id in (" + GetListaIdsNumericos(listaGastosUsos) + ")";
				}
			}
			else
				return null;
			
			cnb.database.SetWhere(where);
			             
			ArrayList resultado = cnb.database.EjecutaSelect();
			
			return resultado;
		}

		/// <summary>
		/// Charges one special expense to one user's invoice for a facturación. It finds the user's
		/// applications, loads or creates the invoice, adds each application's total_gasto to the
		/// invoice, links each application to the invoice, then saves the invoice. Returns
		/// numFactura when a new invoice was created, 0 when an existing one was used, and -1 if
		/// the final save fails.
		/// </summary>
		[SoapMethod(SoapAction = "uri:FacturacionGastoUsoManager/SetFacturaGastoEspecialUsuario")]
		public int SetFacturaGastoEspecialUsuario(int idUsuario, int idGastoEspecial, int idFacturacion, string tipoUsuario, int numFactura)
		{
			// Inicia el log
			
			_logger.Info("Entro en SetFacturaGastoEspecialUsuario");

			//Obtengo los gastos de especial uso y los voy sumando por cada uno de ellos
			ListaGastosAplicacion listaGastos = new ListaGastosAplicacion();
			// The where text joins usuario, uso and gasto_aplicacion. Which uso column links the
			// user depends on tipoUsuario.
			string from = "gasto_aplicacion,uso,usuario";

			string where = "";
			int idFacturaGenerada = 0;
			
			where = GetTipoUsuarioWhere(tipoUsuario);
						
			where += " AND uso.id = gasto_aplicacion.id_uso";
			where = where + " AND gasto_aplicacion.id_gasto_especial = " + idGastoEspecial;
			where = where + " AND usuario.id = " + idUsuario;
			
			// Only applications of this expense linked to this user are loaded; the facturación is
			// not part of this filter.
			listaGastos.SetSelect("gasto_aplicacion.id, gasto_aplicacion.caso_especial, gasto_aplicacion.total_gasto, gasto_aplicacion.id_factura, gasto_aplicacion.id_uso, gasto_aplicacion.id_gasto_especial");
			listaGastos.SetFrom(from, "","");
			listaGastos.SetWhere(where);
			
			// Escribo varios mensajes de depuración para localizar donde se produce una excepción
			
			_logger.Debug("Recuperando la lista de gastos especiales");
			
			listaGastos.EjecutaSelect();
			// LoadGastoAplicacion turns the rows just fetched into objects that can be changed and
			// saved individually.
			GastoAplicacion[] listaGA = listaGastos.LoadGastoAplicacion();

			_logger.Debug("Recuperada la lista de Gastos especiales");

			Factura factura = new Factura();

			_logger.Debug("Busco factura Usuario");
			
			//Busco si existe una fatura para el id de usuario y de facturación
			if (!factura.LoadFactura(idUsuario, idFacturacion))
			{
				_logger.Debug("El usuario no tiene factura");
				//Se crea la factura provisional
				factura.SetUsuario(idUsuario);
				// A newly created invoice starts with every amount at 0.0. That way the
				// GetTotalFactura().Value and GetImporteGasto().Value reads below have values to
				// return.
				factura.SetFacturacion(idFacturacion);
				factura.SetImporteGasto(0.0);
				factura.SetTotalFactura(0.0);
				factura.SetNumero(numFactura);
				factura.SetConsumoTotal(0.0);
				factura.SetImporteConsumo(0.0);
				
				//Utilizo el númro en el retorno si el usuario no tiene factura que es la que se le aplica
				idFacturaGenerada = numFactura;
				
				_logger.Debug("Guardo la Factura Provisional para tener idFactura");
				
				// The invoice is saved before the loop because each gasto_aplicacion is stamped
				// with factura.GetId(), which needs the stored record.
				factura.SaveFactura();
				
				_logger.Debug("Factura con ID " + factura.GetId());
			}

			//Recorrer cada Gasto Especial Aplicado
			
			_logger.Debug("Recorrer cada Gasto Especial Aplicado");
			
			// Totals start from what the invoice already holds, so expenses are added on top of
			// earlier charges. Example: total 50 and importe 20, plus applications of 10 and 5,
			// gives 65 and 35.
			double totalFactura = factura.GetTotalFactura().Value;
			double importeGasto = factura.GetImporteGasto().Value;
			
			_logger.Debug("Gasto uso Factura " + idUsuario + " " + totalFactura.ToString() + "  " + importeGasto.ToString());
			
			foreach (GastoAplicacion gastoAplicado in listaGA)
			{
				// The same amount goes into both the overall total and the expense component of
				// the invoice.
				totalFactura += gastoAplicado.GetTotalGasto().Value;
				importeGasto += gastoAplicado.GetTotalGasto().Value;
				
				_logger.Debug("Actualizo el gasto aplicacion IdFactura");
				gastoAplicado.SetIdFactura(factura.GetId());
				
				_logger.Debug("Grabo el gasto aplicacion");
				
				//Actualizar ID GASTO y actualizarlo
				if (factura.GetNumTransaccion()!=null)
				{
					// The invoice's transaction number, when present, is copied to each
					// application so they are saved under the same transaction.
					gastoAplicado.SetNumTransaccion(factura.GetNumTransaccion());
				}
				// Each application is saved on its own inside the loop, before the invoice totals
				// are written.
				gastoAplicado.SaveGastoAplicacion();
			}
			
			//Actualizar factura
			
			_logger.Debug("actualizar factura");
			
			factura.SetImporteGasto(importeGasto);
			factura.SetTotalFactura(totalFactura);
			
			_logger.Debug("grabo la factura antes de finalizar");
			
			if (factura.SaveFactura())
			{
				//Realiza la transaccion si todos los cobros se han realizado correctamente
				//En principio, esta transaccion se debe hacer siempre de manera que no influye el tipo de cobro aplicado
				//Si el cobro se ha aplicado mediante domiciliacion y se produce una devolucion de las domiciliaciones
				//a posteriori se hace una anulacion de la transaccion
				if (factura.GetNumTransaccion()!=null)
				{
					// The transaction runs only after the invoice save succeeds and only when it
					// has a number.
					factura.EjecutaTransaccion(factura.GetNumTransaccion());
				}

				// For an existing invoice idFacturaGenerada is still 0, so a successful save
				// returns 0 in that case.
				return idFacturaGenerada;
			}
			else
				return -1;
		}
		
		//Método que se encarga de filtrar 
		private string GetTipoUsuarioWhere(string tipoUsuario)
		{
			// Default link is the expense-paying user. Only the exact, case-sensitive strings
			// "arrendatario" and "agua" choose the tenant or water-user column. Any other value,
			// such as "gastos" or "Agua", falls back to this default.
			string where = "usuario.id=uso.id_usuario_gastos";
			
			// Equals is called on the argument itself, so a null tipoUsuario throws
			// NullReferenceException here.
			if (tipoUsuario.Equals("arrendatario"))
				where = "usuario.id = uso.id_usuario_arrendatario";
			else if (tipoUsuario.Equals("agua"))
				where = "usuario.id = uso.id_usuario_agua";
				
			return where;
		}
		
		//Devuelve la lista de identificadores separados por comas quedándose solo con los numéricos
		private string GetListaIdsNumericos(string listaIds)
		{
			List<string> ids = new List<string>();
			
			// Pieces are trimmed and parsed with int.TryParse. Only entries that parse are kept,
			// and they are rewritten in canonical form. Example: " 007,x, -3,,12" yields
			// "7,-3,12". Values beyond int range are dropped like any other non-numeric piece.
			foreach (string valor in listaIds.Split(','))
			{
				int id;
				if (int.TryParse(valor.Trim(), out id))
					ids.Add(id.ToString());
			}
			
			// With no valid ids the method returns the text NULL, so the caller's "id in (NULL)"
			// matches no rows. An empty parenthesised list would be invalid SQL.
			if (ids.Count == 0)
				return "NULL";
				
			return string.Join(",", ids);
		}
		
	}
}
