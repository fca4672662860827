using System;
using System.Collections;

namespace QUAVALIO {
    [Serializable()]
    public class LineaBombeo : LineaHidraulica, System.Runtime.Serialization.ISerializable {
        /// <summary>
        /// Nullable measurements where null means not set; only the setters and LoadLineaBombeo
        /// assign them, and CleanLineaBombeo resets them to null.
        /// </summary>
        private double? A_Caudal;
        private double? A_Presion;
        /// <summary>
        /// Static limits shared by every instance and read once from LineaBombeo_conf.xml by
        /// InitParameters; the size and decimal limits feed the numeric format check, and each
        /// upper range is an exclusive bound in its setter.
        /// </summary>
        static int? A_Caudal_Tamanyo;
        static int? A_Caudal_PDecimal;
        static int? A_Caudal_RSuperior;
        static int? A_Presion_Tamanyo;
        static int? A_Presion_PDecimal;
        static int? A_Presion_RSuperior;
        static int? A_Potencia_RSuperior;
        static string A_ElementoRed_Denominacion;
        bool A_Electrificado;
        private int? A_NumeroGrupos;
        private int? A_Potencia;

        /// <summary>
        /// Set after the first read so that later constructors skip the XML lookups and reuse the
        /// static values.
        /// </summary>
        static bool check_init = false;

        /// <summary>
        /// Loads all static limits and the element denomination on first use; every LineaBombeo
        /// after that sees the same values.
        /// </summary>
        private void InitParameters() {
            if(!check_init) {
                string Fichero = "LineaBombeo_conf.xml";
                A_Caudal_Tamanyo = Utilidades.GetVariableXml(Fichero, "Caudal", "tamanyo");
                A_Caudal_PDecimal = Utilidades.GetVariableXml(Fichero, "Caudal", "parteDecimal");
                A_Caudal_RSuperior = Utilidades.GetVariableXml(Fichero, "Caudal", "rangoSuperior");
                A_Presion_Tamanyo = Utilidades.GetVariableXml(Fichero, "Presion", "tamanyo");
                A_Presion_PDecimal = Utilidades.GetVariableXml(Fichero, "Presion", "parteDecimal");
                A_Presion_RSuperior = Utilidades.GetVariableXml(Fichero, "Presion", "rangoSuperior");
                A_Potencia_RSuperior = Utilidades.GetVariableXml(Fichero, "Potencia", "rangoSuperior");
                A_ElementoRed_Denominacion = Utilidades.GetCadenaXml(Fichero, "ElementoRed", "Denominacion");
                check_init = true;
          }
        }

        protected LineaBombeo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
	
		}

		///	<summary>
		///	Constructor por defecto
		///	</summary>
		public LineaBombeo() {
			// InitParameters has to run first because SetElementoRed takes the denomination from
			// the static field that it fills.
			InitParameters();
			SetElementoRed(A_ElementoRed_Denominacion);
        }
        
        public double? GetCaudal()
		{
			return A_Caudal;		
		}
		/// <summary>
		/// A null argument keeps the stored value and still reports success. A non-null value must
		/// pass the format check (code -1) and then stay strictly below the upper range (code -2);
		/// with a range of 100, 99.5 is stored and 100 is rejected. If the range was not read, the
		/// lifted comparison with null is false, so every value is rejected with -2.
		/// </summary>
		public bool SetCaudal(double? p_Caudal)
		{
			
			if (!p_Caudal.HasValue)
			    return true;
			
			bool resultado = Utilidades.ComprobarFormatoNumerico(p_Caudal, A_Caudal_Tamanyo, A_Caudal_PDecimal);
			if (resultado) {
				if (p_Caudal < A_Caudal_RSuperior) {
					A_Caudal = p_Caudal;
				    return true;
				}
				else {
				    err.SetCodigo("LineaBombeo-SetCaudal-2");
				    return false;
				}
			}
			err.SetCodigo("LineaBombeo-SetCaudal-1");
			return false;
		}
		public double? GetPresion()
		{
			return A_Presion;		
		}
		/// <summary>
		/// Uses the same rules as SetCaudal, with the pressure limits and error codes.
		/// </summary>
		public bool SetPresion(double? p_Presion)
		{	
			
			if (!p_Presion.HasValue)
			    return true;
			
			bool resultado = Utilidades.ComprobarFormatoNumerico(p_Presion, A_Presion_Tamanyo, A_Presion_PDecimal);
			if (resultado) {
				if (p_Presion < A_Presion_RSuperior) {
					A_Presion = p_Presion;
				    return true;
				}
				else {
				    err.SetCodigo("LineaBombeo-SetPresion-2");
				    return false;
				}
			}
			err.SetCodigo("LineaBombeo-SetPresion-1");
			return false;
		}
		public bool GetElectrificado()
		{
			return A_Electrificado;		
		}
		public bool SetElectrificado(bool p_Electrificado)
		{	
			A_Electrificado = p_Electrificado;
			return true;
		}
		/// <summary>
		/// No validation: a null argument is ignored, any other value is stored, and the result is
		/// always true.
		/// </summary>
		public bool SetNumeroGrupos(int? p_NumeroGrupos)
		{		
			if (p_NumeroGrupos.HasValue)
				A_NumeroGrupos = p_NumeroGrupos;
			return true;
			
		}
		public int? GetNumeroGrupos()
		{
			return A_NumeroGrupos;
			
		}
		/// <summary>
		/// Only the upper bound is checked here, with no format check; null keeps the current value
		/// and returns true.
		/// </summary>
		public bool SetPotencia(int? p_Potencia)
		{			
			if (p_Potencia != null) {
				if (p_Potencia < A_Potencia_RSuperior) {
					A_Potencia = p_Potencia;
				    return true;
				}
				else {
				    err.SetCodigo("LineaBombeo-SetPotencia-2");
				    return false;
				}
			}
			return true;
		}
		public int? GetPotencia()
		{
			return A_Potencia;
			
		}

        #region Persistencia

        /// <summary>
        /// Base data is written first, then this class adds its own fields under fixed keys;
        /// Caudal, NumeroGrupos, Potencia and Presion may be null.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
		System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Id_Linea", A_Id);
			info.AddValue("Caudal", A_Caudal);
			info.AddValue("Electrificado", A_Electrificado);
			info.AddValue("NumeroGrupos", A_NumeroGrupos);
			info.AddValue("Potencia", A_Potencia);
			info.AddValue("Presion", A_Presion);
		}

		public bool SaveLineaBombeo() {
			
			// The parent hydraulic line is saved first; the linea_bombeo row uses the same
			// id_linea, so it can only be written once the parent has an id.
			if (SaveLineaHidraulica()) {
				
				// A_nuevo picks INSERT or UPDATE; SaveLineaHidraulica has just set it (true for a
				// new line, false for an existing one).
				if (A_nuevo) {
					database.SetInsert("linea_bombeo");
					database.SetInsertCampos("id_linea, caudal, presion, numero_grupos, potencia, electrificado");
					// Values are joined as SQL text and must follow the column order given in
					// SetInsertCampos.
					database.SetInsertValores(
                        Utilidades.ComprobarNulo(A_Id) + "," +
                        database.DoubleToNumeric(A_Caudal) + "," +
                        database.DoubleToNumeric(A_Presion) + "," +
                        Utilidades.ComprobarNulo(A_NumeroGrupos) + "," +
                        Utilidades.ComprobarNulo(A_Potencia) + "," +
                        Utilidades.ConvertirBoolDB(A_Electrificado)
                    );
					
					// If the insert fails, the parent row just created is deleted and A_Id is
					// cleared; A_nuevo stays true, so the next save starts again from a fresh
					// insert.
					if (database.EjecutaInsert() == -1) {
					    err.AddListaErrores(database.GetError().GetLista());
					    DeleteLineaHidraulica();
					    A_Id = null;
					    return false; 
					}
					else {
						A_nuevo = false;
					    return true;
					}
					
				}
				else {
					
					// An update needs the child row to exist already; otherwise it fails with code
					// -1, even though the parent line has been saved.
					if (ExisteLineaBombeo(A_Id)) {
						database.SetUpdate("linea_bombeo");
						database.SetModificaciones("caudal = " + database.DoubleToNumeric(A_Caudal) + 
						",presion = " + database.DoubleToNumeric(A_Presion) + 
						",numero_grupos = " + Utilidades.ComprobarNulo(A_NumeroGrupos) + 
						", potencia = " + Utilidades.ComprobarNulo(A_Potencia) +
						", electrificado = " + Utilidades.ConvertirBoolDB(A_Electrificado));
						database.SetWhere("id_linea = " + A_Id);
						if (database.EjecutaUpdate() == -1) {
						    err.AddListaErrores(database.GetError().GetLista());
						    return false; 
						}
						else 
						    return true;
					}
					else {
					    err.SetCodigo("LineaBombeo-SaveLineaBombeo-1");
					    return false;
					}
				}
			}
			else {
			    err.SetCodigo("LineaBombeo-SaveLineaBombeo-2");
			    return false;
			}
		}

		private bool LoadLineaBombeoByWhere(string where) {
			// These column names are the keys that LoadLineaBombeo reads from the row hashtable.
			database.SetSelect("id_linea, caudal, presion, numero_grupos, potencia, electrificado");
			database.SetFrom("linea_bombeo", "", "");
			database.SetWhere(where);
			// The boolean this returns is the result of the load; database errors are also added
			// to err.
			bool cargado = LoadLineaBombeo(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
			return cargado;
		}

		/// <summary>
		/// Clearing first keeps values from an earlier load out of this one and also empties err.
		/// Empty column text leaves the nullable field null, so a caudal of "" stays null and
		/// "12.5" becomes 12.5.
		/// </summary>
		private bool LoadLineaBombeo(Hashtable datos) {
			CleanLineaBombeo();
			
			if (LoadLineaHidraulica((int?) datos["id_linea"])) {
				A_Id = (int?) (datos["id_linea"] ==  null ? null : datos["id_linea"]);
				A_Electrificado = Boolean.Parse(datos["electrificado"].ToString());
				if (datos["caudal"].ToString().Length > 0)
					A_Caudal = Double.Parse(datos["caudal"].ToString());
				if (datos["presion"].ToString().Length > 0)
					A_Presion = Double.Parse(datos["presion"].ToString());
				if (datos["numero_grupos"].ToString().Length > 0)
					A_NumeroGrupos = Int32.Parse(datos["numero_grupos"].ToString());
				if (datos["potencia"].ToString().Length > 0)
					A_Potencia = Int32.Parse(datos["potencia"].ToString());
				A_nuevo = false;
				return true;
			}
			else {
			    err.SetCodigo("LineaBombeo-LoadLineaBombeo-1");
			    return false;
			}
		}

		/// <summary>
		/// Runs one query to check that the row exists and a second query to load it; a missing or
		/// null id fails with code -1.
		/// </summary>
		public bool LoadLineaBombeo(int? p_id) {
			
			if(ExisteLineaBombeo(p_id)) {
				return LoadLineaBombeoByWhere("id_linea = " + p_id);
			}
			else {
			    err.SetCodigo("LineaBombeo-LoadLineaBombeo-1");
			    return false;
			}
		}

		/// <summary>
		/// Puts the object back in the new state, so the next SaveLineaBombeo inserts rather than
		/// updates.
		/// </summary>
		private void CleanLineaBombeo() {
			A_Id =        null;
            A_Caudal =    null;
			A_Electrificado = false;
            A_NumeroGrupos =    null;
            A_Potencia =    null;
            A_Presion =    null;
			A_nuevo = true;
			err.Clean();
		}
		
		public bool DeleteLineaBombeo() {
			
			// The child row is deleted before the parent line, and the parent is removed only if
			// that delete succeeds; a line still linked in the network is refused before either
			// (the parent line refuses those).
			if (A_Id.HasValue && ExisteLineaBombeo(A_Id) && GetPadres().Length == 0 && GetHijos().Length == 0) {
				// The child row is removed by the same id_linea that links it to the parent line.
				database.SetDelete("linea_bombeo");
				database.SetWhere("id_linea = " + A_Id);
				if (database.EjecutaDelete() == -1) {
				    err.AddListaErrores(database.GetError().GetLista());
				    return false;
				}
				else
				    return DeleteLineaHidraulica();
			}
			else {
			    err.SetCodigo("LineaBombeo-DeleteLineaBombeo-1");
			    return false;
			}
			
		}

		/// <summary>
		/// Returns true when the select returns any row; database errors are added to err whatever
		/// the result.
		/// </summary>
		private bool ExisteLineaBombeoByWhere(string where) {
			database.SetSelect("id_linea");
			database.SetFrom("linea_bombeo", "", "");
			database.SetWhere(where);
			bool existe = Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());
			return existe;
		}

		/// <summary>
		/// A null id returns false without querying the database.
		/// </summary>
		private bool ExisteLineaBombeo(int? id) {
			
			if (id.HasValue)
				return ExisteLineaBombeoByWhere("id_linea = '" + id + "'");
			return false;
		}

        #endregion
    }
}
