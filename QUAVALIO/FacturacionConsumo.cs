/*
 * Builds and runs aggregate SQL queries over water concessions in a date window for one water
 * user: the total charge and consumption, the same filtered by kind of use, and the total surface
 * of agricultural uses. Each query method parses two es-ES date strings and assembles SELECT, FROM
 * and WHERE text. The FROM text opens a derived table that the WHERE text closes with ") as
 * resul". The three parts go to the inherited database object, whose result list is returned. The
 * joins lead from concession through use, hydrant point, secondary lines, hydraulic line and
 * management unit to the water type and its price for the use's type.
 */
using System;
using System.Collections;
using System.Web;
using System.Runtime.Serialization;
using System.Globalization;


namespace QUAVALIO
{
	[Serializable]
		public class FacturacionConsumo: CapaNegocioBase, ISerializable 
	{		
		/// <summary>
		/// Nullable transaction number; it starts with no value and is read only through
		/// GetNumTransaccion.
		/// </summary>
		private int? A_numTransaccion = new int?();
	
		public FacturacionConsumo()
		{			
			InitParameters();			
		}
		
		private void InitParameters()
		{

		}

		private bool EscribirAtributos(Hashtable hash_valores)
		{
			return true;

		}

		
		public int? GetNumTransaccion()
		{
			return A_numTransaccion;
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{ 
		}
		
		/// <summary>
		/// Returns the result of sum(importe), sum(consumo), where each joined row's importe is its
		/// price times its consumo_total; for example, price 0.5 and consumption 200 give 100
		/// before summing.
		/// </summary>
		public ArrayList GetImporteConsumosConcesionesVerificadas(string fechaInicio, string fechaFin, int idUsuarioAgua)
		{
			DateTime inicio = DateTime.Now;
			DateTime fin = DateTime.Now;
			// The es-ES culture reads numeric dates with the day before the month.
			IFormatProvider provider = new CultureInfo(@"es-ES", true);
			// Both strings must be non-empty for either to be parsed; otherwise both bounds stay
			// at the current moment. The non-short-circuit & reads both lengths in every case.
			if ((fechaInicio.Length > 0 & fechaFin.Length > 0)) {
				// NoCurrentDateDefault gives a time-only string the date 1/1/0001 instead of
				// today.
				inicio = DateTime.Parse(fechaInicio, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				fin = DateTime.Parse(fechaFin, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			}
			string select;
			select = "sum(importe), sum(consumo)";
			string from;
			// Opens the parenthesis of a derived table. The matching close and alias are appended
			// at the end of the WHERE text, so the date, join and user conditions filter the inner
			// rows and the outer sums run over them.
			from = " (select rel_concesion_uso.consumo_total as consumo, uso.tipo, ";
			from += "uso.id_punto_hidrante, punto_hidrante.id_secundario_toma, secundario_linea.id_linea_hidraulica, ";
			from += "linea_hidraulica.id_unidad_gestion, unidad_gestion.id_tipo_agua, precio_agua.precio as precio, uso.id_usuario_agua, ";
			from += "precio_agua.precio * rel_concesion_uso.consumo_total as importe ";
			from += "from concesion, rel_concesion_uso, uso, punto_hidrante, secundario_toma, ";
			from += "secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua ";
			// Keeps only concessions that start on or after inicio and end on or before fin, so a
			// concession crossing either bound is left out. The DateTime values are inserted as
			// text.
			string where;
			where = ("concesion.fecha_inicio_uso >= \' " + inicio + "\' and ");
			where = where + "concesion.fecha_fin_uso  <=  \'" + fin + "\' ";
			where = where + "and concesion.id = rel_concesion_uso.id_concesion ";
			where = where + "and rel_concesion_uso.id_uso = uso.id ";
			where = where + "and uso.id_punto_hidrante = punto_hidrante.id ";
			where = where + "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
			where = where + "and secundario_toma.id_secundario_linea = secundario_linea.id ";
			where = where + "and secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";
			where = where + "and linea_hidraulica.id_unidad_gestion = unidad_gestion.id ";
			where = where + "and unidad_gestion.id_tipo_agua = tipo_agua.id ";
			where = where + "and tipo_agua.id = precio_agua.id_tipo_agua ";
			where = where + "and precio_agua.tipo_uso = uso.tipo";
			// Restricts the rows to the given water user by writing the integer id straight into
			// the condition.
			if ((idUsuarioAgua.ToString().Length > 0)) {
				where = where + " and uso.id_usuario_agua = " + idUsuarioAgua;
			} else {
				return null;
			}
			where = where + " ) as resul";
			// All three parts are set before EjecutaSelect runs the composed query on the shared
			// database object.
			database.SetSelect(select);
			database.SetFrom(from, "", "");
			database.SetWhere(where);
			ArrayList resultado = database.EjecutaSelect();
			return resultado;
		}
		
		/// <summary>
		/// Works like the charge query but sums consumo_total and can restrict the rows to one kind
		/// of use. The derived table also exposes id_uso and id_concesion_verificada, which the
		/// outer select does not aggregate.
		/// </summary>
		public ArrayList GetConsumosConcesionesVerificadasUsos(string fechaInicio, string fechaFin, int idUsuarioAgua, string tipoUso)
		{
			DateTime inicio = DateTime.Now;
			DateTime fin = DateTime.Now;
			IFormatProvider provider = new CultureInfo(@"es-ES", true);
			if ((fechaInicio.Length > 0 & fechaFin.Length > 0)) {
				inicio = DateTime.Parse(fechaInicio, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				fin = DateTime.Parse(fechaFin, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			}
			string select;
			select = "sum(importe), sum(consumo_total)";
			string from;
			from = " (select rel_concesion_uso.consumo_total as consumo, uso.tipo, ";
			from += "uso.id_punto_hidrante, punto_hidrante.id_secundario_toma, secundario_linea.id_linea_hidraulica, ";
			from += "linea_hidraulica.id_unidad_gestion, unidad_gestion.id_tipo_agua, precio_agua.precio as precio, uso.id_usuario_agua, ";
			from += "precio_agua.precio * rel_concesion_uso.consumo_total as importe, ";
			from += "rel_concesion_uso.consumo_total as consumo_total, ";
			from += " uso.id as id_uso, rel_concesion_uso.id_concesion as id_concesion_verificada ";
			from += "from concesion, rel_concesion_uso, uso, punto_hidrante, secundario_toma, ";
			from += "secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua ";
			string where;
			where = ("concesion.fecha_inicio_uso >= \' " + inicio + "\' and ");
			where = where + "concesion.fecha_fin_uso  <=  \'" + fin + "\' ";
			where = where + "and concesion.id = rel_concesion_uso.id_concesion ";
			where = where + "and rel_concesion_uso.id_uso = uso.id ";
			where = where + "and uso.id_punto_hidrante = punto_hidrante.id ";
			where = where + "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
			where = where + "and secundario_toma.id_secundario_linea = secundario_linea.id ";
			where = where + "and secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";
			where = where + "and linea_hidraulica.id_unidad_gestion = unidad_gestion.id ";
			where = where + "and unidad_gestion.id_tipo_agua = tipo_agua.id ";
			where = where + "and tipo_agua.id = precio_agua.id_tipo_agua ";
			where = where + "and precio_agua.tipo_uso = uso.tipo ";
			// Each recognised kind joins its own use table on id_uso. The table name is appended
			// to the still-open inner FROM list, so this step must run before SetFrom. An empty,
			// null or unrecognised tipoUso adds no join and counts every kind of use.
			switch (tipoUso) {
				case "agricola":
					from = from + ", uso_agricola ";
					where = where + "and uso.id = uso_agricola.id_uso ";
					break;
				case "ganadero":
					from = from + ", uso_ganadero ";
					where = where + "and uso.id = uso_ganadero.id_uso ";
					break;
				case "industrial":
					from = from + ", uso_industrial ";
					where = where + "and uso.id = uso_industrial.id_uso ";
					break;
				case "urbano":
					from = from + ", uso_urbano ";
					where = where + "and uso.id = uso_urbano.id_uso ";
					break;
				case "":
					break;
			}
			if ((idUsuarioAgua.ToString().Length > 0)) {
				where = where + " and uso.id_usuario_agua = " + idUsuarioAgua;
			} else {
				return null;
			}
			where = where + " ) as resul";
			database.SetSelect(select);
			database.SetFrom(from, "", "");
			database.SetWhere(where);
			ArrayList resultado = database.EjecutaSelect();
			return resultado;
		}
		
		/// <summary>
		/// Sums the surface of agricultural uses in the window for one water user. It uses the same
		/// date parsing and join chain as the other queries.
		/// </summary>
		public ArrayList GetHectareasConcesionesVerificadasUsoAgricola(string fechaInicio, string fechaFin, int idUsuarioAgua)
		{
			DateTime inicio = DateTime.Now;
			DateTime fin = DateTime.Now;
			IFormatProvider provider = new CultureInfo(@"es-ES", true);
			if ((fechaInicio.Length > 0 & fechaFin.Length > 0)) {
				inicio = DateTime.Parse(fechaInicio, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				fin = DateTime.Parse(fechaFin, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			}
			string select;
			select = "sum(suma_superficie)";
			string from;
			// The distinct keeps one row per id_uso and superficie pair. A use with superficie 10
			// that is linked to two concessions gives one row and adds 10, not 20.
			from = " ( select distinct uso_agricola.id_uso, uso_agricola.superficie as suma_superficie ";
			from += "from concesion, rel_concesion_uso, uso, punto_hidrante, secundario_toma, ";
			from += "secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua, uso_agricola ";
			// uso_agricola is always joined here, so only uses with an agricultural record count.
			string where;
			where = ("concesion.fecha_inicio_uso >= \' " + inicio + "\' and ");
			where = where + "concesion.fecha_fin_uso  <=  \'" + fin + "\' ";
			where = where + "and concesion.id = rel_concesion_uso.id_concesion ";
			where = where + "and rel_concesion_uso.id_uso = uso.id ";
			where = where + "and uso.id_punto_hidrante = punto_hidrante.id ";
			where = where + "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
			where = where + "and secundario_toma.id_secundario_linea = secundario_linea.id ";
			where = where + "and secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";
			where = where + "and linea_hidraulica.id_unidad_gestion = unidad_gestion.id ";
			where = where + "and unidad_gestion.id_tipo_agua = tipo_agua.id ";
			where = where + "and tipo_agua.id = precio_agua.id_tipo_agua ";
			where = where + "and precio_agua.tipo_uso = uso.tipo ";
			where = where + "and uso.id = uso_agricola.id_uso ";
			if ((idUsuarioAgua.ToString().Length > 0)) {
				where = where + " and uso.id_usuario_agua = " + idUsuarioAgua;
			} else {
				return null;
			}
			where = where + " ) as resul";
			database.SetSelect(select);
			database.SetFrom(from, "", "");
			database.SetWhere(where);
			ArrayList resultado = database.EjecutaSelect();
			return resultado;
		}
	}
}
