/*
 * Reads, validates and stores high-pressure pipe lines kept in the linea_alta table, as an
 * extension of a parent line record. Validation limits and the element name come from an XML
 * configuration file that is read once and shared by all instances. Each setter checks the
 * number's format and range against those limits and records an error code on failure. Saving and
 * deleting touch the parent line and the linea_alta row in a fixed order, and database errors are
 * gathered into err.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;

namespace QUAVALIO {
// Clase acceso linea_alta que deriva de LineaTuberia

	[Serializable()]
	public partial class LineaAltaPresion: LineaTuberia, ISerializable {

// privadas de parametrizacion

		static private     int?    A_PresionNominal_Tamanyo = null;
		/// <summary>
		/// These limits stay null until the first instance runs InitParameters; a lifted comparison
		/// against a null bound is false, so a pressure would then be rejected with code -2.
		/// </summary>
		static private     int?    A_PresionNominal_PDecimal = null;
		static private     int?    A_PresionNominal_RSuperior = null;
		static private     int?    A_PresionNominal_RInferior = null;

		/// <summary>
		/// The diameter has only an upper limit, so no lower bound is checked in SetDiametro.
		/// </summary>
		static private     int?    A_Diametro_Tamanyo = null;
		static private     int?    A_Diametro_PDecimal = null;
		static private     int?    A_Diametro_RSuperior = null;

		static private     string  A_ElementoRed_Denominacion = null;
// privadas de la instancia

		private     double?   A_PresionNominal = null;

		/// <summary>
		/// Static, so the configuration file is read by the first constructed instance only and
		/// later instances reuse the same values.
		/// </summary>
		static	private bool	check_init = false;

		private void InitParameters() {
			if (!check_init) {

				string fichero = "LineaAltaPresion_conf.xml";

				A_PresionNominal_Tamanyo = Utilidades.GetVariableXml(fichero,"PresionNominal","tamanyo");
				A_PresionNominal_PDecimal = Utilidades.GetVariableXml(fichero,"PresionNominal","parteDecimal");
				A_PresionNominal_RSuperior = Utilidades.GetVariableXml(fichero,"PresionNominal","rangoSuperior");
				A_PresionNominal_RInferior = Utilidades.GetVariableXml(fichero,"PresionNominal","rangoInferior");

				A_Diametro_Tamanyo = Utilidades.GetVariableXml(fichero,"Diametro","tamanyo");
				A_Diametro_PDecimal = Utilidades.GetVariableXml(fichero,"Diametro","parteDecimal");
				A_Diametro_RSuperior = Utilidades.GetVariableXml(fichero,"Diametro","rangoSuperior");

				A_ElementoRed_Denominacion = Utilidades.GetCadenaXml(fichero,"ElementoRed","Denominacion");

				check_init = true;
			}
		}

// **************************************************************
// Metodos publicos y privados 
// **************************************************************


		public double? GetPresionNominal() { return A_PresionNominal; }


		/// <summary>
		/// A null argument returns true and keeps the stored value. Format failure gives code -1
		/// and range failure code -2. The range includes the lower bound and excludes the upper:
		/// with limits 0 and 100, 99.5 passes and 100 fails.
		/// </summary>
		public bool SetPresionNominal(double? p_PresionNominal) {

			if(p_PresionNominal != null) {
				bool aux = Utilidades.ComprobarFormatoNumerico(p_PresionNominal,A_PresionNominal_Tamanyo,A_PresionNominal_PDecimal);
				// Comprobamos el tamanyo y la parte decimal
				if (aux){
					// Comprobamos el rango
					if ((p_PresionNominal >= A_PresionNominal_RInferior) && (p_PresionNominal < A_PresionNominal_RSuperior)) {
						A_PresionNominal = p_PresionNominal;
						return true;
					}
					else{
						err.SetCodigo("LineaAltaPresion-SetPresionNominal-2");
						return false;
					}
				}
				else{
					err.SetCodigo("LineaAltaPresion-SetPresionNominal-1");
					return false;
				}
			}
			return true;
		}

		public bool SetDiametro(double? p_diametro) {
			if(p_diametro != null) {
				bool aux = Utilidades.ComprobarFormatoNumerico(p_diametro,A_Diametro_Tamanyo,A_Diametro_PDecimal);
				// Comprobamos el tamanyo y la parte decimal
				if (aux){
					// The upper limit is strict, so a diameter equal to rangoSuperior is refused
					// with code -2.
					if (p_diametro < A_Diametro_RSuperior){
						A_Diametro = p_diametro;
						return true;
					}
					else{
						err.SetCodigo("LineaAltaPresion-SetDiametro-2");
						return false;
					}
				}
				else{
					err.SetCodigo("LineaAltaPresion-SetDiametro-1");
					return false;
				}
			}
			return true;
		}

// constructor 
		public LineaAltaPresion() {
			// Parameters must be loaded first, because the denominacion passed to SetElementoRed
			// is read from the configuration.
			InitParameters();
			SetElementoRed(A_ElementoRed_Denominacion);
		}

		/// <summary>
		/// Restores no field and does not read the configuration, so the limits stay as they are.
		/// </summary>
		protected LineaAltaPresion(SerializationInfo info, StreamingContext context) {}

		/// <summary>
		/// Adds the parent's values first, then this class's four values under fixed keys.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {

			base.GetObjectData(info,context);
			info.AddValue("Id_Linea",A_Id);
			info.AddValue("Capacidad",A_Capacidad);
			info.AddValue("PresionNominal",A_PresionNominal);
			info.AddValue("Diametro",A_Diametro);
		}

		/// <summary>
		/// The parent line is saved first, and the linea_alta row is written only when that
		/// succeeds; otherwise code -2. A new line is inserted, while an existing one is updated
		/// only if its row is present, else code -1.
		/// </summary>
		public bool SaveLineaAltaPresion(){

			if(SaveLineaHidraulica()){
				if (A_nuevo){
					database.SetInsert("linea_alta");
					database.SetInsertCampos("id_linea, capacidad, diametro, presion_nominal");
					database.SetInsertValores(Utilidades.ComprobarNulo(A_Id) + "," + database.DoubleToNumeric(A_Capacidad) + "," + database.DoubleToNumeric(A_Diametro) + "," + database.DoubleToNumeric(A_PresionNominal));

					// A failed insert also removes the parent row just written and clears the id,
					// so the next save inserts both again.
					if (database.EjecutaInsert()==-1){
						err.AddListaErrores(database.GetError().GetLista());
						DeleteLineaHidraulica();
						A_Id = null;
						return false;
					}
					// Later saves of this object take the update branch.
					A_nuevo = false;
				}
				else{
					if (ExisteLineaAltaPresion(A_Id)){
						database.SetUpdate("linea_alta");
						database.SetModificaciones("capacidad = " + database.DoubleToNumeric(A_Capacidad) + ", diametro = " + database.DoubleToNumeric(A_Diametro) + ",presion_nominal = " + database.DoubleToNumeric(A_PresionNominal));
						database.SetWhere("id_linea = " + A_Id);

						if (database.EjecutaUpdate()==-1){
							err.AddListaErrores(database.GetError().GetLista());
							return false;
						}
					}
					else{
						err.SetCodigo("LineaAltaPresion-SaveLineaAltaPresion-1");
						return false;
					}
				}
				return true;
			}
			else{
				err.SetCodigo("LineaAltaPresion-SaveLineaAltaPresion-2");
				return false;
			}
		}

		private bool LoadLineaAltaPresionByWhere(string where){

			database.SetSelect("id_linea, capacidad, diametro, presion_nominal");
			database.SetFrom("linea_alta","","");
			database.SetWhere(where);

			// Errors from the select are collected after loading, and the method returns the
			// result of the load whatever they contain.
			bool bResult = LoadLineaAltaPresion(Utilidades.LeerArray(database.EjecutaSelect()));

			// Errors from the select are added after the load, which has already cleared err.
			err.AddListaErrores(database.GetError().GetLista());

			return bResult;
		}

		// Deja la linea vacia y marcada como nueva (como LineaBombeo/LineaCanal).
		private void CleanLineaAltaPresion() {
			A_Id = null;
			A_Capacidad = null;
			A_Diametro = null;
			A_PresionNominal = null;
			A_nuevo = true;
			err.Clean();
		}

		private bool LoadLineaAltaPresion(Hashtable datos){
			// Cleaning first means a failed parent load leaves an empty line marked as new, and
			// errors recorded before the load are discarded.
			CleanLineaAltaPresion();
			if (LoadLineaHidraulica((int?)datos["id_linea"])){
				A_Id = (int?)datos["id_linea"];

				// An empty column value leaves the field null instead of parsing it.
				if (datos["capacidad"].ToString().Length > 0) A_Capacidad = double.Parse(datos["capacidad"].ToString());
				if (datos["diametro"].ToString().Length > 0) A_Diametro = double.Parse(datos["diametro"].ToString());
				if (datos["presion_nominal"].ToString().Length > 0) A_PresionNominal = double.Parse(datos["presion_nominal"].ToString());

				A_nuevo = false;
				return true;

			}
			else {
				err.SetCodigo("LineaAltaPresion-LoadLineaAltaPresion-1");
				return false;
			}
		}

		/// <summary>
		/// Runs an existence query before the select, so an unknown or null id fails with code -1
		/// without loading.
		/// </summary>
		public bool LoadLineaAltaPresion(int? p_id){

			if (ExisteLineaAltaPresion(p_id)){
				return LoadLineaAltaPresionByWhere("id_linea = " + p_id);
			}
			else{
				err.SetCodigo("LineaAltaPresion-LoadLineaAltaPresion-1");
				return false;
			}
		}

		/// <summary>
		/// The linea_alta row is removed before the parent line.
		/// </summary>
		public bool DeleteLineaAltaPresion(){

			// A line still linked in the network is refused before anything is deleted (the parent
			// line refuses those).
			if (A_Id != null && (ExisteLineaAltaPresion(A_Id)) && GetPadres().Length == 0 && GetHijos().Length == 0){
				database.SetDelete("linea_alta");
				database.SetWhere("id_linea = " + A_Id);

				if (database.EjecutaDelete()==-1){
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}

				// After the row is gone, the result depends only on the parent deletion.
				return DeleteLineaHidraulica();
			}
			else{
				err.SetCodigo("LineaAltaPresion-DeleteLineaAltaPresion-1");
				return false;
			}
		}

		private bool ExisteLineaAltaPresionByWhere(string where){

			bool bResult; // retorno de la funcion

			database.SetSelect("id_linea");
			database.SetFrom("linea_alta","","");
			database.SetWhere(where);

			// True when the select returns any row; errors are gathered afterwards either way.
			bResult = Utilidades.TieneElementos(database.EjecutaSelect());

			err.AddListaErrores(database.GetError().GetLista());

			return bResult;
		}

		/// <summary>
		/// A null id returns false without querying; otherwise the id is compared as a quoted
		/// value.
		/// </summary>
		private bool ExisteLineaAltaPresion(int? id){
			if (id != null){
				return ExisteLineaAltaPresionByWhere("id_linea = '" + id + "'");
			}
			return false;
		}
	}
}
