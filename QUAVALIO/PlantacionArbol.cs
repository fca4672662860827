/*
 * Maps one tree plantation record to the plantacion_arbol table, keeping id, tipo, tree spacing,
 * row spacing and canopy as nullable fields. The numeric setters check each value against size and
 * decimal limits that are read once from PlantacionArbol_conf.xml and shared by all instances.
 * Load, Save and Delete each check first whether the id exists, then build the query through the
 * inherited database object and copy its errors into err. Save inserts when the id is absent and
 * updates when it is present.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;

namespace QUAVALIO
{
	/// <summary>
	/// Serialization writes Id, Copa, DistanciaArboles, DistanciaFilas and Tipo, and the
	/// deserialization constructor reads them back.
	/// </summary>
	[Serializable()]
	public class PlantacionArbol : CapaNegocioBase, ISerializable
	{
		/// <summary>
		/// Instance values stay null, and tipo stays empty, until a setter, a load or
		/// deserialization fills them.
		/// </summary>
		private int? A_Id = null;
		private double? A_DistanciaArboles = null;
		private double? A_DistanciaFilas = null;
		private double? A_Copa = null;
		private string A_tipo = "";
		
		/// <summary>
		/// The limits are static, so the configuration file is read only by the first instance
		/// built; every later instance reuses the same values.
		/// </summary>
		private static bool check_init = false;
		private static int? A_DistanciaArboles_tamanyo = null;
		private static int? A_DistanciaArboles_parteDecimal = null;
		private static int? A_DistanciaFilas_parteDecimal = null;
		private static int? A_DistanciaFilas_tamanyo = null;
		private static int? A_Copa_tamanyo = null;
		private static int? A_Copa_parteDecimal = null;
		
		private void InitParameters()
		{
			if (check_init == false) {
				string fichero_conf = "PlantacionArbol_conf.xml";
				A_DistanciaArboles_tamanyo = Utilidades.GetVariableXml(fichero_conf, "DistanciaArboles", "tamanyo");
				A_DistanciaArboles_parteDecimal = Utilidades.GetVariableXml(fichero_conf, "DistanciaArboles", "parteDecimal");
				A_DistanciaFilas_tamanyo = Utilidades.GetVariableXml(fichero_conf, "DistanciaFilas", "tamanyo");
				A_DistanciaFilas_parteDecimal = Utilidades.GetVariableXml(fichero_conf, "DistanciaFilas", "parteDecimal");
				A_Copa_tamanyo = Utilidades.GetVariableXml(fichero_conf, "Copa", "tamanyo");
				A_Copa_parteDecimal = Utilidades.GetVariableXml(fichero_conf, "Copa", "parteDecimal");
				check_init = true;
			}
		}
		
		/// <summary>
		/// A null id is refused: the stored id is left as it was and an error code is set.
		/// </summary>
		public bool SetId(int? p_Id)
		{
			if (p_Id.HasValue) {
				A_Id = p_Id;
				return true;
			} else {
				err.SetCodigo("PlantacionArbol-SetId-1");
				return false;
			}
		}

		public int? GetId()
		{
			return (A_Id);
		}
		
		/// <summary>
		/// The value is stored only if ComprobarFormatoNumerico accepts it under the configured
		/// size and decimal limits; on rejection the old value stays and an error code is set.
		/// </summary>
		public bool SetDistanciaArboles(double? p_DistanciaArboles)
		{
			if (Utilidades.ComprobarFormatoNumerico(p_DistanciaArboles, A_DistanciaArboles_tamanyo, A_DistanciaArboles_parteDecimal)) {
				A_DistanciaArboles = p_DistanciaArboles;
				return true;
			} else {
				err.SetCodigo("PlantacionArbol-SetDistanciaArboles-1");
				return false;
			}
		}

		public double? GetDistanciaArboles()
		{
			return (A_DistanciaArboles);
		}
		
		public bool SetDistanciaFilas(double? p_DistanciaFilas)
		{
			if (Utilidades.ComprobarFormatoNumerico(p_DistanciaFilas, A_DistanciaFilas_tamanyo, A_DistanciaFilas_parteDecimal)) {
				A_DistanciaFilas = p_DistanciaFilas;
				return true;
			} else {
				err.SetCodigo("PlantacionArbol-SetDistanciaFilas-1");
				return false;
			}
		}

		public double? GetDistanciaFilas()
		{
			return (A_DistanciaFilas);
		}
		
		public bool SetCopa(double? p_Copa)
		{
			if (Utilidades.ComprobarFormatoNumerico(p_Copa, A_Copa_tamanyo, A_Copa_parteDecimal)) {
				A_Copa = p_Copa;
				return true;
			} else {
				err.SetCodigo("PlantacionArbol-SetCopa-1");
				return false;
			}
		}

		public double? GetCopa()
		{
			return (A_Copa);
		}
		
		/// <summary>
		/// No check is made here, so any string, null included, is stored.
		/// </summary>
		public bool SetTipo (string p_Tipo)
		{
			A_tipo = p_Tipo;
			return true;
		}
		public string GetTipo ()
        {
			return A_tipo;
		}
		
		/// <summary>
		/// InitParameters runs here so the numeric setters have their limits before any value is
		/// validated.
		/// </summary>
		public PlantacionArbol() : base()
		{
			InitParameters();
		}
		/// <summary>
		/// Restores every serialized field and calls InitParameters so the format limits are
		/// loaded.
		/// </summary>
		protected PlantacionArbol(SerializationInfo info, StreamingContext context) : base()
		{
			InitParameters();
			A_Id = (int?)info.GetValue("Id", typeof(int?));
			A_Copa = (double?)info.GetValue("Copa", typeof(double?));
			A_DistanciaArboles = (double?)info.GetValue("DistanciaArboles", typeof(double?));
			A_DistanciaFilas = (double?)info.GetValue("DistanciaFilas", typeof(double?));
			A_tipo = info.GetString("Tipo");
		}

		// serialization
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// These keys must match the ones the deserialization constructor reads, or restoring
			// the object fails.
			info.AddValue("Id", A_Id);
			info.AddValue("Copa", A_Copa);
			info.AddValue("DistanciaArboles", A_DistanciaArboles);
			info.AddValue("DistanciaFilas", A_DistanciaFilas);
			info.AddValue("Tipo", A_tipo);
		}
		
		/// <summary>
		/// Existence is checked first, so a null or unknown id sets an error code and runs no
		/// select.
		/// </summary>
		public bool LoadPlantacionArbol(int? id)
		{
			if (this.ExistePlantacionArbol(id)) {
				return LoadPlantacionArbolByWhere("id =" + id);
			} else {
				err.SetCodigo("PlantacionArbol-LoadPlantacionExtensivo-1");
				return false;
			}
		}
		
		private bool LoadPlantacionArbolByWhere(string where)
		{
			database.SetSelect("id, tipo, distancia_arboles, distancia_filas, copa");
			database.SetFrom("plantacion_arbol", "", "");
			database.SetWhere(where);
			// The first result row is read into a Hashtable and handed to the Hashtable overload;
			// the method returns true even when the database reported errors, which are only
			// appended to err.
			LoadPlantacionArbol(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(((AccesoDB)(database)).GetError().GetLista());
			return true;
		}
		
		public bool LoadPlantacionArbol(Hashtable datos)
		{
			// Clearing first matters because the distance and canopy fields are assigned only for
			// non-empty values; a row with an empty copa therefore leaves Copa null, not the value
			// from an earlier load.
			this.CleanPlantacionArbol();
			// The cast works only when the column value is a boxed int or null.
			this.A_Id = (int?)(datos["id"]);
			if (datos["distancia_arboles"].ToString().Length > 0) {
				// double.Parse uses the current culture, so the text's decimal separator must
				// match it.
				this.A_DistanciaArboles = double.Parse(datos["distancia_arboles"].ToString());
			}
			if (datos["distancia_filas"].ToString().Length > 0) {
				this.A_DistanciaFilas = double.Parse(datos["distancia_filas"].ToString());
			}
			if (datos["copa"].ToString().Length > 0) {
				this.A_Copa = double.Parse(datos["copa"].ToString());
			}
			this.A_tipo = datos["tipo"].ToString();
			return true;
		}
		
		public void CleanPlantacionArbol()
		{
			this.A_Id = null;
			A_DistanciaArboles = null;
			A_DistanciaFilas = null;
			A_Copa = null;
			A_tipo = "";
		}
		
		private bool ExistePlantacionArbolByWhere(string where)
		{
			database.SetSelect("id");
			database.SetFrom("plantacion_arbol", "", "");
			database.SetWhere(where);
			// True when the select returned at least one row.
			bool e = Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(((AccesoDB)(database)).GetError().GetLista());
			return e;
		}
		
		private bool ExistePlantacionArbol(int? id)
		{
			// A null id returns false without querying the database.
			if (id.HasValue) {
				return this.ExistePlantacionArbolByWhere("id =" + id);
			} else {
				return false;
			}
		}
		
		public bool SavePlantacionArbol()
		{
			if (A_Id.HasValue) {
				// Single quotes are doubled so the text stays inside its SQL literal; a tipo of
				// it's is written as 'it''s'.
				string tipo_sql = (A_tipo ?? "").Replace("'", "''");
				// This existence check chooses between INSERT and UPDATE, so the same call both
				// creates and updates the row.
				if (!this.ExistePlantacionArbol(this.A_Id)) {
					database.SetInsert("plantacion_arbol");
					database.SetInsertCampos("id, tipo, distancia_arboles, distancia_filas, copa");

					database.SetInsertValores(
						A_Id.ToString() + ",'" + tipo_sql + "'," + database.DoubleToNumeric(A_DistanciaArboles) + "," + database.DoubleToNumeric(A_DistanciaFilas) + "," + database.DoubleToNumeric(A_Copa));

					int? resultado = database.EjecutaInsert();
					// A result of -1 means the statement failed; the database's error list is
					// copied into err before returning false.
					if (resultado == -1){
						err.AddListaErrores(((AccesoDB)(database)).GetError().GetLista());
						return false;						
					}
					return true;	
				} else {
					database.SetUpdate("plantacion_arbol");

					// Every column except id is rewritten, so values never set or loaded are
					// written as whatever DoubleToNumeric produces for null.
					string set_update = "tipo = '" + tipo_sql + "', distancia_arboles = " + database.DoubleToNumeric(A_DistanciaArboles) + ", distancia_filas = " + database.DoubleToNumeric(A_DistanciaFilas) + ", copa = " + database.DoubleToNumeric(A_Copa);
				
					database.SetModificaciones(set_update);
					database.SetWhere("id = " + A_Id);
								
					int? resultado = database.EjecutaUpdate();
					if (resultado == -1){
						err.AddListaErrores(((AccesoDB)(database)).GetError().GetLista());
						return false;						
					}
					return true;
				}
			} else {
				err.SetCodigo("PlantacionArbol-SavePlantacionArbol-1");
				return false;
			}
		}
		
		public bool DeletePlantacionArbol()
		{
			// Delete runs only if a row with the current id exists; otherwise, including when the
			// id is null, an error code is set.
			if (this.ExistePlantacionArbol(A_Id)) {
				database.SetDelete("plantacion_arbol");
				database.SetWhere("id = " + A_Id);
				int? resultado = database.EjecutaDelete();
					if (resultado == -1){
						err.AddListaErrores(((AccesoDB)(database)).GetError().GetLista());
						return false;						
					}
				return true;				
			} else {
				err.SetCodigo("PlantacionArbol-DeletePlantacionArbol-1");
				return false;
			}
		}


	}
	
	
}
