using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;

namespace QUAVALIO {
	/// <summary>
	/// Extends UsoCultivo with the id of the uso precario that a crop use belongs to, and keeps
	/// that link in the uso_cultivo_precario table. Loading, saving and deleting go through the
	/// shared database object, and failures are reported by a false return plus codes or error
	/// lists gathered in err.
	/// </summary>
	[Serializable]
	public class UsoCultivoPrecario : UsoCultivo, ISerializable {

		#region Atributos



		/// <summary>
		/// Stays null until it is set or loaded, and SaveUsoCultivoPrecario refuses to run while it
		/// is null.
		/// </summary>
		private int? A_Id_UsoPrecario = null;

		#endregion

		#region Setters

		/// <summary>
		/// Always returns true, even for null; a null value only fails later, when saving.
		/// </summary>
		public bool SetUsoPrecario(int? id) {
			A_Id_UsoPrecario = id;
			return true;
		}

		#endregion

		#region Getters

		/// <summary>
		/// When the value is null, it records an error code in err and returns null instead of
		/// throwing.
		/// </summary>
		public int? GetUsoPrecario() {
			if (A_Id_UsoPrecario != null)
				return A_Id_UsoPrecario.Value;
			else {
				err.SetCodigo("UsoCultivoPrecario-GetUsoPrecario-1");
				return null;
			}
		}

		#endregion

		#region Grabar

		/// <summary>
		/// Chooses between insert and update from A_Id. A new object has A_Id null, so the first
		/// call inserts and InsertUsoCultivoPrecario assigns A_Id. A second call then updates the
		/// row where id equals A_Id.
		/// </summary>
		public bool SaveUsoCultivoPrecario() {
			if(A_Id_UsoPrecario != null ){
				if(A_Id == null){
					if(InsertUsoCultivoPrecario())
						return true;
					else
						return false;
				}
				else{
					// fecha_siembra is written only when it has a value, so a null date leaves the
					// stored column unchanged on update.
					if(A_fechaSiembra != null){
						database.SetInsertCampos(" id_cultivo, id_uso_precario, fecha_siembra");
						database.SetUpdate("uso_cultivo_precario");
						database.SetModificaciones("id_cultivo = " + Utilidades.ComprobarNulo(A_Id_cultivo) + ", id_uso_precario = " +
							Utilidades.ComprobarNulo(A_Id_UsoPrecario) +", fecha_siembra = '" + A_fechaSiembra.Value.ToShortDateString() + "'");
					}else{
						database.SetInsertCampos(" id_cultivo, id_uso_precario");
						database.SetUpdate("uso_cultivo_precario");
						database.SetModificaciones("id_cultivo = " + Utilidades.ComprobarNulo(A_Id_cultivo) + ", id_uso_precario = " +
							Utilidades.ComprobarNulo(A_Id_UsoPrecario));
					}
					database.SetWhere("id = " + A_Id);
					// EjecutaUpdate returns -1 on failure, and the database's error list is then
					// copied into err.
					if(database.EjecutaUpdate()==-1){
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
					return true;
				}
			}
			else {
				err.SetCodigo("UsoCultivoPrecario-SaveUsoCultivoPrecario-1");
				return false;
			}
		}
		/// <summary>
		/// Writes precipitacion, etc, nhn, nhb and fecha_nh to an existing row. A_fechaNH must have
		/// a value, because .Value is read. If A_Id is null, it returns false without setting any
		/// error code.
		/// </summary>
		public bool UpdateNHUsoCultivoPrecario(){
			if(A_Id !=null){
				database.SetInsertCampos(" precipitacion, etc, nhn, nhb, fecha_nh");
				database.SetUpdate("uso_cultivo_precario");
				database.SetModificaciones("precipitacion = " + Utilidades.ConvertirFloatDB(A_precipitacion) + ", etc = " +
					 Utilidades.ConvertirFloatDB(A_etc) + ", nhn = " + Utilidades.ConvertirFloatDB(A_nhn)
				+ ", nhb = " + Utilidades.ConvertirFloatDB(A_nhb)+ ", fecha_nh = '" + A_fechaNH.Value.ToShortDateString() + "'");
				database.SetWhere("id = " + A_Id.Value);
				if(database.EjecutaUpdate()==-1){
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
				return true;
			}else{
				return false;
			}
		}

		#endregion

		#region Serializable

		protected UsoCultivoPrecario(SerializationInfo info, StreamingContext context) {}
		
		/// <summary>
		/// Adds Error and IdUsoPrecario after the base class's values.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("Error", err);
			info.AddValue("IdUsoPrecario", A_Id_UsoPrecario);
	    }
		#endregion

		#region Constructores

		public UsoCultivoPrecario(){}

		#endregion

		#region Cargar

		/// <summary>
		/// The joins keep only rows whose uso_precario links to a uso that has a parcela. A
		/// non-empty filter is appended with AND, and the row read by Utilidades.LeerArray is
		/// passed to the Hashtable overload.
		/// </summary>
		private bool LoadUsoCultivoPrecarioByWhere(string where){

			database.SetSelect("uso_cultivo_precario.id, id_uso_precario, id_cultivo, superficie, fecha_siembra, precipitacion, etc, nhn, nhb, fecha_nh, id_catastro");
			database.SetFrom("uso_cultivo_precario, uso_precario, uso, parcela","","");
			string aux = "uso_cultivo_precario.id_uso_precario = uso_precario.id_uso AND uso_precario.id_uso = uso.id AND uso.id_parcela = parcela.id";
			if(where.Length > 0) 
				aux += " AND " + where;
			database.SetWhere(aux);
			// Database errors are collected after the select, and the method returns whether a row
			// was loaded.
			ArrayList filas = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			if (!Utilidades.TieneElementos(filas)) {
				err.SetCodigo("UsoCultivoPrecario-LoadUsoCultivoPrecario-2");
				return false;
			}
			return LoadUsoCultivoPrecario(Utilidades.LeerArray(filas));

		}
		public bool LoadUsoCultivoPrecario(int? id){
			if(id != null)
				return LoadUsoCultivoPrecarioByWhere("uso_cultivo_precario.id = " + id);
			else {
				err.SetCodigo("UsoCultivo-LoadUsoCultivoPrecario-1");
				return false;
			}
		}

		/// <summary>
		/// datos["id_uso_precario"] must hold a boxed int; a missing key or another type makes the
		/// cast throw. LoadUsoCultivo then fills the inherited fields, and the method always
		/// returns true.
		/// </summary>
		public bool LoadUsoCultivoPrecario(Hashtable datos){
			_logger.Debug("Entro en LoadUsoCultivoPrecario");
			A_Id_UsoPrecario = null;
			A_Id_UsoPrecario = (int)(datos["id_uso_precario"]);
			LoadUsoCultivo(datos);
			return true;
		}

		#endregion

		#region Existe
			/// <summary>
			/// Returns true when at least one row matches. Database errors are collected in err but
			/// do not change the result.
			/// </summary>
			private bool ExisteUsoCultivoPrecarioByWhere(string where){
				database.SetSelect("id");
				database.SetFrom("uso_cultivo_precario","","");
				database.SetWhere(where);
				bool resultado = Utilidades.TieneElementos(database.EjecutaSelect());
				err.AddListaErrores(database.GetError().GetLista());
				return resultado;
		}
		/// <summary>
		/// A null id returns false without querying.
		/// </summary>
		private bool ExisteUsoCultivoPrecario(int? id){
			if(id !=null){
				return ExisteUsoCultivoPrecarioByWhere("id = " + id);
			}
			else return false;
			
		}
		#endregion

		#region Funciones insert, update y delete
		/// <summary>
		/// Stores the id that EjecutaInsert returns. On -1, A_Id is reset to null, so a later save
		/// tries to insert again instead of updating id -1.
		/// </summary>
		private bool InsertUsoCultivoPrecario(){
			database.SetInsert("uso_cultivo_precario");
			if(A_fechaSiembra != null){
				database.SetInsertCampos("id_cultivo, id_uso_precario,fecha_siembra");
				database.SetInsertValores(Utilidades.ComprobarNulo(A_Id_cultivo) + "," +
					Utilidades.ComprobarNulo(A_Id_UsoPrecario) + ",'" + A_fechaSiembra.Value.ToShortDateString()+"'");
			}else{
				database.SetInsertCampos("id_cultivo, id_uso_precario");
				database.SetInsertValores(Utilidades.ComprobarNulo(A_Id_cultivo) + "," +
					Utilidades.ComprobarNulo(A_Id_UsoPrecario));
			}
			A_Id = database.EjecutaInsert();
			if (A_Id == -1) {
				err.AddListaErrores(database.GetError().GetLista());
				A_Id = null;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Checking that the row exists first means a missing row gets its own error code rather
		/// than a database error.
		/// </summary>
		public bool DeleteUsoCultivoPrecario(){
			if(ExisteUsoCultivoPrecario(A_Id)){
			database.SetDelete("uso_cultivo_precario");
			database.SetWhere("id = " + A_Id);
			if(database.EjecutaDelete()==-1) {
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
				return true;
			}else {
				err.SetCodigo("UsoCultivoPrecario-DeleteUsoCultivoPrecario-1");
				return false;
			}
		}
		/// <summary>
		/// Removes every row for idUso, whatever this object's A_Id is, and leaves this object's
		/// fields unchanged.
		/// </summary>
		public bool DeleteCultivosUsoPrecario(int idUso){
			database.SetDelete("uso_cultivo_precario");
			database.SetWhere("id_uso_precario = " + idUso);
			if(database.EjecutaDelete()==-1) {
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			return true;
		}
		#endregion

		#region Atributos Estaticos

		/// <summary>
		/// One logger is shared by all instances.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("UsoCultivoPrecario");

		#endregion
	}
}
