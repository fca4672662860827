/*
 * Represents one row of the linea_hidraulica table as an editable object. It loads and saves that
 * row, and keeps parent/child links between lines as rows of grafo_red, where inferior is the
 * child and superior the parent. Text and number setters check values against limits read once
 * from LineaHidraulica_conf.xml into static fields. Database queries are built through the
 * inherited database builder. Any failure leaves a code or the builder's error list in the
 * inherited err object, and the method returns false. Tree walks load every related line as a new
 * LineaHidraulica, each running its own queries.
 */
using System;
using log4net;
using System.Runtime.Serialization;
using System.Collections;
using QUAVALIO;
namespace QUAVALIO
{
	/// <summary>
	/// With ISerializable, the formatter calls GetObjectData and the protected constructor below
	/// rather than copying fields itself, so both must use the same keys.
	/// </summary>
	[Serializable]
	public class LineaHidraulica : CapaNegocioBase, ISerializable
	{
		/// <summary>
		/// These limits are shared by all instances and stay null until InitParameters runs. In C#,
		/// comparing a length with a null int? gives false, so a text setter rejects every value
		/// until the limits are loaded.
		/// </summary>
		private static int? A_Descripcion_Tamanyo;
		private static int? A_Nombre_Tamanyo;
		private static int? A_TipoLinea_Tamanyo;
		/// <summary>
		/// This is the name pattern SetUnidadGestion falls back to when the given id is not found.
		/// </summary>
		private static String A_UnidadGestion_Denominacion;
		private static int? A_Longitud_Tamanyo;
		private static int? A_Longitud_PDecimal;
		/// <summary>
		/// The logger is used only by DeleteLineaHidraulica.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("LineaHidraulica");

		// Para cada objeto gestionado (asociaciones bidireccionales con estructura en arbol)
		protected int? A_Id = null;
		private int? A_idUnidadGestion = null;
		private String A_Descripcion = "";
		private String A_Nombre = "";
		private String A_TipoLinea = "";
		private int A_idElementoRed = -1;
		/// <summary>
		/// These are owned helper objects that are loaded and cleaned in place; the setters,
		/// getters, Save and Clean never replace them.
		/// </summary>
		private MaterialElementoRed A_objeto_MaterialElementoRed;
		private ElementoRed A_objeto_ElementoRed;
		private double? A_Longitud = null;
		/// <summary>
		/// Save requires both node positions, but no setter checks their values.
		/// </summary>
		private int? A_Pos_X_Nodo = null;
		private int? A_Pos_Y_Nodo = null;
		//La siguiente es una variable obligatoria en todos los objetos
		protected bool A_nuevo = true;
		/// <summary>
		/// This is set after the first load, so the XML file is read once for the whole process and
		/// later instances reuse the static limits.
		/// </summary>
		private static bool check_init = false;
		void InitParameters()
		{
			if (! check_init)
			{	
				String file_configuration = "LineaHidraulica_conf.xml";
				A_Descripcion_Tamanyo = Utilidades.GetVariableXml(file_configuration, "Descripcion", "tamanyo");
				A_Nombre_Tamanyo = Utilidades.GetVariableXml(file_configuration, "Nombre", "tamanyo");
				A_TipoLinea_Tamanyo = Utilidades.GetVariableXml(file_configuration, "TipoLinea", "tamanyo");
				A_UnidadGestion_Denominacion = Utilidades.GetCadenaXml(file_configuration, "UnidadGestion", "denominacion");
				A_Longitud_Tamanyo = Utilidades.GetVariableXml(file_configuration, "Longitud", "tamanyo");
				// Longitud has both a total size and a decimal-part limit; SetLongitud passes both
				// on.
				A_Longitud_PDecimal = Utilidades.GetVariableXml(file_configuration, "Longitud", "parteDecimal");
				check_init = true;
			}
		}

		public LineaHidraulica()
		{
			// The limits must be loaded before any setter compares against them.
			InitParameters();
			// Start with empty helper objects; their GetId stays null until something is loaded,
			// which is what the getters and Save test for.
			this.A_objeto_MaterialElementoRed = new MaterialElementoRed();
			this.A_objeto_ElementoRed = new ElementoRed();
		}
		//---------------------------------------------
		// Constructor por deserialización
		//---------------------------------------------  
		protected LineaHidraulica (SerializationInfo info, StreamingContext context)
		{
			// GetObjectData writes nullable numbers with ToString, and a null int? gives an empty
			// string. An empty string therefore restores null: for example, "" leaves A_Id null,
			// while "42" becomes 42.
			if (info.GetString("Id").Length > 0) A_Id = int.Parse(info.GetString("Id"));
			A_Descripcion = info.GetString("Descripcion");
			A_Nombre = info.GetString("Nombre");
			// The error object and both helper objects are restored whole, not as strings.
			err = (Error) info.GetValue("Error", typeof(Error));
			A_TipoLinea = info.GetString("TipoLinea");
			A_objeto_ElementoRed = (ElementoRed) info.GetValue("ElementoRed", typeof(ElementoRed));
			A_objeto_MaterialElementoRed = (MaterialElementoRed) info.GetValue("MaterialElementoRed", typeof(MaterialElementoRed));
			if (info.GetString("IdUnidadGestion").Length > 0) A_idUnidadGestion = int.Parse(info.GetString("IdUnidadGestion"));
			if (info.GetString("Longitud").Length > 0) A_Longitud = double.Parse(info.GetString("Longitud"));
			if (info.GetString("PosXNodo").Length > 0) A_Pos_X_Nodo = int.Parse(info.GetString("PosXNodo"));
			if (info.GetString("PosYNodo").Length > 0) A_Pos_Y_Nodo = int.Parse(info.GetString("PosYNodo"));
		}

		/// <summary>
		/// Every key written here must match the names read in the deserialization constructor.
		/// </summary>
		public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Id", this.A_Id.ToString());
			info.AddValue("Descripcion", this.A_Descripcion);
			info.AddValue("Nombre", this.A_Nombre);
			info.AddValue("Error", err);
			info.AddValue("TipoLinea", this.A_TipoLinea);
			info.AddValue("ElementoRed", this.A_objeto_ElementoRed);
			info.AddValue("MaterialElementoRed", this.A_objeto_MaterialElementoRed);
			info.AddValue("IdUnidadGestion", this.A_idUnidadGestion.ToString());		    
			info.AddValue("Longitud", this.A_Longitud.ToString());			
			info.AddValue("PosXNodo", this.A_Pos_X_Nodo.ToString());
			info.AddValue("PosYNodo", this.A_Pos_Y_Nodo.ToString());	
		}
		#region Métodos get-set
		//metodos get/set a Id
		public bool SetId (int? id)
		{
			// No check is made here; whether the id exists is only tested later by Save, Load and
			// the link methods.
			A_Id = id;
			return true;
		}
		public int? GetId ()
		{
			return A_Id;
		}
		//metodos get/set a Descripcion
		public bool SetDescripcion (string p_Descripcion)
		{
			// Longitud de la cadena
			if (p_Descripcion.Length <= A_Descripcion_Tamanyo)
			{
				// The length must be at or under the configured limit: with a limit of 50, 50
				// characters are stored and 51 are rejected. A null argument throws because Length
				// is read first.
				A_Descripcion = p_Descripcion;
				return true;
			}
			else
			{
				// On rejection the old value is kept and only the error code is recorded.
				err.SetCodigo("LineaHidraulica-SetDescripcion-1");
				return false;
			}
		}
		public String GetDescripcion ()
		{
			return A_Descripcion;
		}
		//metodos get/set a Nombre
		public bool SetNombre (string p_Nombre)
		{
			// Longitud de la cadena
			if (p_Nombre.Length <= A_Nombre_Tamanyo)
			{
				A_Nombre = p_Nombre;
				return true;
			}
			else
			{
				err.SetCodigo("LineaHidraulica-SetNombre-1");
				return false;
			}
		}
		public String GetNombre ()
		{
			return A_Nombre;
		}

		//metodos get/set a TipoLinea
		public bool SetTipoLinea (string p_TipoLinea)
		{
			// Longitud de la cadena
			if (p_TipoLinea.Length <= A_TipoLinea_Tamanyo)
			{
				A_TipoLinea = p_TipoLinea;
				return true;
			}
			else
			{
				err.SetCodigo("LineaHidraulica-SetTipoLinea-1");
				return false;
			}
		}
		public String GetTipoLinea ()
		{
			return A_TipoLinea;
		}

		//metodos get/set a Longitud
		public bool SetLongitud (double? p_Longitud)
		{
			// A null value returns true but keeps the previous Longitud; only
			// CleanLineaHidraulica, or a load with empty longitud text, resets it to null.
			if(!p_Longitud.HasValue)
				return true;
			bool check;
			// The value is passed with the two configured Longitud limits to
			// Utilidades.ComprobarFormatoNumerico, and only a true result stores it.
			check = Utilidades.ComprobarFormatoNumerico(p_Longitud, A_Longitud_Tamanyo, A_Longitud_PDecimal);
			if (check)
			{				
				A_Longitud = p_Longitud;
				return true;
			}
			else
			{
				err.SetCodigo("LineaHidraulica-SetLongitud-1");
				return false;
			}
		}
		public double? GetLongitud()
		{
			return A_Longitud;
		}
		//metodos get/set a Posición X de la linea
		public bool SetPosXNodo(int? p_posx)
		{
			// Any value is taken as it is, including null, which makes Save refuse the line.
			A_Pos_X_Nodo = p_posx;
			return true;
		}
		public int? GetPosXNodo()
		{
			return A_Pos_X_Nodo;
		}
		//metodos get/set a Posición Y de la linea
		public bool SetPosYNodo(int? p_posy)
		{
			A_Pos_Y_Nodo = p_posy;
			return true;
		}
		public int? GetPosYNodo()
		{
			return A_Pos_Y_Nodo;
		}

		public bool SetElementoRed(String p_elemento)
		{
			// Looks up the element by text in the existing owned object. The int? overload below
			// does the same by id with its own error code.
			if(A_objeto_ElementoRed.LoadElementoRed(p_elemento))
				return true;
			else
			{
				err.SetCodigo("LineaHidraulica-SetElementoRed-string-1");
				return false;
			}
		}

		public bool SetElementoRed(int? p_elemento)
		{
			if(A_objeto_ElementoRed.LoadElementoRed(p_elemento))
				return true;
			else
			{
				err.SetCodigo("LineaHidraulica-SetElementoRed-int?-1");
				return false;
			}
		}
		public ElementoRed GetElementoRed()
		{
			// An owned object whose id is null counts as not set, so callers get null and an error
			// code rather than the empty object.
			if(A_objeto_ElementoRed.GetId() != null)
				return A_objeto_ElementoRed;
			else{
				err.SetCodigo("LineaHidraulica-GetElementoRed-1");
				return null;
			}
		}

		public bool SetMaterialElementoRed(int? p_material)
		{
			if (A_objeto_MaterialElementoRed.LoadMaterialElementoRed(p_material))
			{
				return true;
			}
			else
			{
				err.SetCodigo("LineaHidraulica-SetMaterialElementoRed-1");
				return false;
			}
		}
		
		public MaterialElementoRed GetMaterialElementoRed ()
		{
			if (A_objeto_MaterialElementoRed.GetId() != null)
			{
				return A_objeto_MaterialElementoRed;
			}
			else
			{
				err.SetCodigo("LineaHidraulica-GetMaterialElementoRed-1");
				return null;
			}
		}

		public bool SetUnidadGestion(int? p_UnidadGestion)
		{

			// First try the argument as an existing unidad_gestion id. A null argument
			// concatenates as empty text after "id = ".
			database.SetSelect("id");
			database.SetFrom("unidad_gestion", "", "");
			database.SetWhere("id = " + p_UnidadGestion);
			ArrayList array = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			// Only exactly one row counts as found.
			if (array.Count == 1)
			{
				// Se ha encontrado una unidad de gestion con el id dado
				A_idUnidadGestion = p_UnidadGestion;
				return true;
			}
			else
			{
				database.SetSelect("id");
				database.SetFrom("unidad_gestion", "", "");
				// Fallback: search for the row whose nombre matches the configured denominacion
				// wrapped in angle brackets. If there is exactly one match, its id is stored
				// instead of the argument. For example, an argument of 99 with no such row and a
				// matching row with id 3 stores 3 and returns true.
				database.SetWhere("nombre like'<" + A_UnidadGestion_Denominacion + ">'");
				ArrayList array_aux = database.EjecutaSelect();
				// The row read here is used for its id only when the query returned exactly one
				// row.
				Hashtable datos_unidad_gestion = Utilidades.LeerArray(array_aux);
				err.AddListaErrores(database.GetError().GetLista());
				if (array_aux.Count == 1)
				{
					// Se encuentra la UnidadGestion
					A_idUnidadGestion = int.Parse(datos_unidad_gestion["id"].ToString());
					return true;
				}
				else 
				{	
					err.SetCodigo("LineaHidraulica-SetUnidadGestion-1");
					return false;
				}
			}
		}
		
		public int? GetUnidadGestion()
		{
			return A_idUnidadGestion;
		}


		#endregion

		#region Metodos para utilizar la base de datos
		/// <summary>
		/// Returns true when the query returns at least one row.
		/// </summary>
		private bool ExisteLineaHidraulicaByWhere(String where)
		{
			database.SetSelect("id");
			database.SetFrom("linea_hidraulica", "", "");
			database.SetWhere(where);
			ArrayList array = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			return Utilidades.TieneElementos(array);
		}
		private bool ExisteLineaHidraulica(int? id)
		{
			if (id != null)
			{
				// Here the id is quoted as text, unlike the unquoted ids in the other queries.
				return ExisteLineaHidraulicaByWhere("id = '" + id + "'");
			}
			else
			return false;
		}
		// Inserta o actualiza en la base de datos
		public bool SaveLineaHidraulica()
		{
			// These fields are required: a non-empty Nombre, a loaded ElementoRed and
			// MaterialElementoRed, a UnidadGestion and both positions. Longitud, TipoLinea and
			// Descripcion may be empty or null.
			if(this.A_Nombre.Length > 0 
				&& this.A_objeto_ElementoRed.GetId() != null && this.A_objeto_MaterialElementoRed.GetId() != null
				&& this.A_idUnidadGestion != null && this.A_Pos_X_Nodo != null && this.A_Pos_Y_Nodo != null) {
				// A null id means insert; a set id is updated only if that row still exists.
				if(A_Id == null)
				{
					// Insert
					A_nuevo = true;
					database.SetInsert("linea_hidraulica");
					database.SetInsertCampos("id_elemento_red, id_material, id_unidad_gestion, longitud, nombre, pos_x_nodo, pos_y_nodo, tipo_linea, descripcion");
					// The values must follow the same order as the column list above. Text fields
					// go through ComprobarNulo and Longitud through DoubleToNumeric.
					string values = A_objeto_ElementoRed.GetId() 	+ ","
										+ A_objeto_MaterialElementoRed.GetId() 	+ ","
										+ A_idUnidadGestion 			+ ","
										+ database.DoubleToNumeric(A_Longitud) 	+ ","
										+ Utilidades.ComprobarNulo(A_Nombre) 		+ ","
										+ A_Pos_X_Nodo 					+ ","
										+ A_Pos_Y_Nodo 					+ ","
										+ Utilidades.ComprobarNulo(A_TipoLinea) 	+ ","
										+ Utilidades.ComprobarNulo(A_Descripcion);
					database.SetInsertValores(values);
					// The returned key becomes this object's id. A result of 0 is taken as
					// failure, and A_Id then keeps 0 rather than going back to null.
					A_Id = database.EjecutaInsert();
					err.AddListaErrores(database.GetError().GetLista());
					if (A_Id == 0)
					{
						// En caso de error
						return false;						
					}
				}
				else if (ExisteLineaHidraulica(A_Id))
				{
					A_nuevo = false;
					database.SetUpdate("linea_hidraulica");
					database.SetModificaciones("id_elemento_red = " + A_objeto_ElementoRed.GetId()
						+ ", id_material = " + A_objeto_MaterialElementoRed.GetId()
						+ ", id_unidad_gestion = " + A_idUnidadGestion
						+ ", longitud = " + database.DoubleToNumeric(A_Longitud)
						+ ", nombre = " + Utilidades.ComprobarNulo(A_Nombre)
						+ ", pos_x_nodo = " + A_Pos_X_Nodo
						+ ", pos_y_nodo = " + A_Pos_Y_Nodo
						+ ", tipo_linea = " + Utilidades.ComprobarNulo(A_TipoLinea)
						+ ", descripcion = " + Utilidades.ComprobarNulo(A_Descripcion));
					database.SetWhere("id = " + A_Id);
					// A result of -1 from EjecutaUpdate means failure. The builder's errors are
					// copied before returning in either case.
					bool fallo_update = database.EjecutaUpdate() == -1;
					err.AddListaErrores(database.GetError().GetLista());
					if (fallo_update)
					{
						// En caso de error
						return false;
					}
				}
				else
				{
					// If an id is set but no matching row exists, nothing is written.
					err.SetCodigo("LineaHidraulica-SaveLineaHidraulica-2");
					return false;
				}
				return true;
			}
			
			else
			{
				err.SetCodigo("LineaHidraulica-SaveLineaHidraulica-1");
				return false;
			}
		}

		/// <summary>
		/// Returns true whether or not a row was read; the public overload checks existence before
		/// calling this.
		/// </summary>
		private bool LoadLineaHidraulicaByWhere(String where)
		{
			database.SetSelect("id, id_elemento_red, id_material, id_unidad_gestion, longitud, nombre, pos_x_nodo, pos_y_nodo, tipo_linea, descripcion");
			database.SetFrom("linea_hidraulica", "", "");
			database.SetWhere(where);
			// Utilidades.LeerArray turns the result into the Hashtable that the other overload
			// reads by column name.
			LoadLineaHidraulica(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
			return true;
		}
		// Carga datos del interfaz de id
		public bool LoadLineaHidraulica(int?id)
		{
			if (id!=null)
			{
				if (ExisteLineaHidraulica(id))
				{
					return LoadLineaHidraulicaByWhere("id = " + id);
				}
				else
				{
					err.SetCodigo("LineaHidraulica-LoadLineaHidraulica-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("LineaHidraulica-LoadLineaHidraulica-2");
				return false;
			}
		}
		// Carga datos de la Hashtable
		public bool LoadLineaHidraulica(Hashtable datos)
		{
			// Clearing first resets the helper objects before they are reloaded by id below.
			CleanLineaHidraulica();
			// Casting a boxed int or null to int? works; a value of any other type throws
			// InvalidCastException.
			A_Id = (int?)datos["id"];
			A_Descripcion = datos["descripcion"].ToString();
			A_TipoLinea = datos["tipo_linea"].ToString();
			A_Nombre = datos["nombre"].ToString();
            // When longitud is empty text, A_Longitud stays null from the clear above.
            if(datos["longitud"].ToString().Length > 0) {
				A_Longitud =  double.Parse(datos["longitud"].ToString());
			}
			A_objeto_ElementoRed.LoadElementoRed((int?)datos["id_elemento_red"]);
			A_objeto_MaterialElementoRed.LoadMaterialElementoRed((int?)datos["id_material"]);
			A_idUnidadGestion = (int?)datos["id_unidad_gestion"];
			A_Pos_Y_Nodo = (int?)datos["pos_y_nodo"];
			A_Pos_X_Nodo = (int?)datos["pos_x_nodo"];
			return true;
		}
		// Limpiar los datos del interfaz
		public void CleanLineaHidraulica()
		{
			// A_idUnidadGestion and A_nuevo are not reset here.
			A_Descripcion = "";
			A_TipoLinea = "";
			A_Nombre = "";
			A_objeto_MaterialElementoRed.CleanMaterialElementoRed();
			A_objeto_ElementoRed.CleanElementoRed();
			A_Id = null;
			A_Pos_Y_Nodo = null;
			A_Pos_X_Nodo = null;
			A_Longitud = null;
		}
		// Borrado 
		public bool DeleteLineaHidraulica()
		{
			_logger.Debug("Entro en delete Linea Hidraulica Padre");
			// Only a line with no parents and no children in grafo_red can be deleted. Checking
			// this loads every related line.
			if (GetPadres().Length == 0 && GetHijos().Length == 0)
			{
				_logger.Debug("No tiene padres ni hijos dentro de la linea");
				if (A_Id != null)
				{											
					database.SetDelete("linea_hidraulica");
					database.SetWhere("id = " + A_Id);
					_logger.Debug("Intento borrar Linea Hidraulica Padre");
					// Builder errors are copied into err only on failure.
					if (database.EjecutaDelete() == -1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
					else{
						_logger.Debug("Borrado correctamente");
						return true;
					}
				}
				else
				{
					err.SetCodigo("LineaHidraulica-DeleteLineaHidraulica-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("LineaHidraulica-DeleteLineaHidraulica-2");
				return false;
			}
		}	
		
		/// <summary>
		/// Checks for the edge row (inferior = this line, superior = id_papa).
		/// </summary>
		private bool EsMiPadre(int? id_papa) {
			database.SetSelect("inferior");
			database.SetFrom("grafo_red", "", "");
			database.SetWhere("inferior = " + A_Id + " and superior = " + id_papa);
			ArrayList array = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			return Utilidades.TieneElementos(array);
		}
		/// <summary>
		/// Checks for the edge row (inferior = id_hijo, superior = this line).
		/// </summary>
		private bool EsMiHijo(int? id_hijo) {
			database.SetSelect("inferior");
			database.SetFrom("grafo_red", "", "");
			database.SetWhere("inferior = " + id_hijo + " and superior = " + A_Id);
			ArrayList array = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			return Utilidades.TieneElementos(array);
		}
		// Eliminar padre
		public bool DeletePadre(int? id_papa)
		{
			// Requires two different non-null ids, and the other line must exist in
			// linea_hidraulica. Lifted != on two nulls gives false, so that case falls to the
			// error branch.
			if(A_Id != id_papa && A_Id != null && id_papa != null && ExisteLineaHidraulica(id_papa))
			{
				if (EsMiPadre(id_papa))
				{
					database.SetDelete("grafo_red");
					database.SetWhere("inferior = " + A_Id + " and superior = " + id_papa);
					// The delete result is not tested; true is returned, and any failure shows
					// only in err.
					database.EjecutaDelete();
					err.AddListaErrores(database.GetError().GetLista());
					return true;
				}
				else
				{
					err.SetCodigo("LineaHidraulica-DeletePadre-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("LineaHidraulica-DeletePadre-2");
				return false;
			}
		}
		// Eliminar hijo
		public bool DeleteHijo(int? id_hijo)
		{
			if(A_Id != id_hijo && A_Id != null && id_hijo != null && ExisteLineaHidraulica(id_hijo))
			{
				if (EsMiHijo(id_hijo))
				{
					database.SetDelete("grafo_red");
					database.SetWhere("inferior = " + id_hijo + " and superior = " + A_Id);
					database.EjecutaDelete();
					err.AddListaErrores(database.GetError().GetLista());
					return true;
				}
				else
				{
					err.SetCodigo("LineaHidraulica-DeleteHijo-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("LineaHidraulica-DeleteHijo-2");
				return false;
			}
		}
		// Añadir padre
		public bool SetPadre(int? id_papa)
		{
			if(A_Id != id_papa && A_Id != null && id_papa != null && ExisteLineaHidraulica(id_papa))
			{
				// Adding a link that already exists is rejected with SetPadre-1.
				if (!EsMiPadre(id_papa))
				{
					database.SetInsert("grafo_red");
					database.SetInsertCampos("inferior, superior");
					database.SetInsertValores(A_Id + "," + id_papa);
					// The insert result is not tested; true is returned, and any failure shows
					// only in err.
					database.EjecutaInsert();
					err.AddListaErrores(database.GetError().GetLista());
					return true;
				}
				else
				{
					err.SetCodigo("LineaHidraulica-SetPadre-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("LineaHidraulica-SetPadre-2");
				return false;
			}
		}
		// Añadir Hijo
		public bool SetHijo(int? id_hijo)
		{
			if(A_Id != id_hijo && A_Id != null && id_hijo != null && ExisteLineaHidraulica(id_hijo))
			{
				if (!EsMiHijo(id_hijo))
				{
					database.SetInsert("grafo_red");
					database.SetInsertCampos("inferior, superior");
					// Writes the same (inferior, superior) order as SetPadre, with the roles
					// swapped.
					database.SetInsertValores(id_hijo + "," + A_Id);
					database.EjecutaInsert();
					err.AddListaErrores(database.GetError().GetLista());
					return true;
				}
				else
				{
					err.SetCodigo("LineaHidraulica-SetHijo-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("LineaHidraulica-SetHijo-2");
				return false;
			}
		}
		// Devuelve las lineas hidraulicas de las que depende la linea hidraulica en la que se llama al método
		public LineaHidraulica[] GetPadres()
		{
			// Each parent id is read from the superior column of edges where this line is
			// inferior.
			return GetListaAux("superior", "grafo_red", "inferior = " + A_Id);
		}
		public LineaHidraulica[] GetCaminoRaiz()
		{
			LineaHidraulica[] array = GetPadres();
			ArrayList objects = new ArrayList();
			while (array.Length > 0) {
				objects.Add(array[0]);
				array = array[0].GetPadres();
			}
			LineaHidraulica[] lista = new LineaHidraulica[objects.Count];
			for (int i = 0; i < objects.Count; i++) {
				lista[i] = (LineaHidraulica)objects[i];
			}
			return lista;
		}
		public LineaHidraulica GetMyNodoRaiz()
		{
			LineaHidraulica[] array = GetPadres();
			// A line with no parents is its own root.
			LineaHidraulica ultimo = this;
			while(array.Length > 0)
			{
				ultimo = array[0];
				array = array[0].GetPadres();
			}
			return ultimo;
		}
		
		// Devuelve las lineas hidraulicas que dependen de la linea hidraulica en la que se llama al método
		public LineaHidraulica[] GetHijos()
		{
			return GetListaAux("inferior", "grafo_red", "superior = " + A_Id);
		}
		// Otros métodos
		// Devuelve las lineas raices de la red
		
		public LineaHidraulica[] GetRaices ()
		{
			// Roots are lines that never appear as inferior, so lines with no links at all are
			// included.
			return GetListaAux("id", "linea_hidraulica", 
				"id not in (Select inferior from grafo_red)");		
		}

		// Devuelve las lineas sin relacionar
		public LineaHidraulica[] GetSinRelacionar()
		{
			// Returns only lines that appear in no edge, neither as child nor as parent.
			return GetListaAux("id", "linea_hidraulica",
				"id not in (Select inferior from grafo_red) and id not in (Select superior from grafo_red)");
		}

		/// <summary>
		/// The column named by select is both queried and read from each row, so it must hold an
		/// int id of linea_hidraulica.
		/// </summary>
		private LineaHidraulica[] GetListaAux(String select, String from, String where)
		{
			ArrayList ids = new ArrayList();		
			database.SetSelect(select);		
			database.SetFrom(from, "", "");
			database.SetWhere(where);
			ArrayList array = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			IEnumerator lista = array.GetEnumerator();
			Hashtable dicc = new Hashtable();
			while (lista.MoveNext())		
			{			
				dicc = (Hashtable) lista.Current;
				LineaHidraulica LineaHidraulica_aux = new LineaHidraulica();
				// Each row becomes a fresh, fully loaded object, which runs an existence check, a
				// select and the helper loads for every line.
				LineaHidraulica_aux.LoadLineaHidraulica((int)dicc[select]);
				ids.Add(LineaHidraulica_aux);		
			}
			// Copies the list into a typed array, keeping the query's row order.
			LineaHidraulica[] result = new LineaHidraulica[ids.Count];
			for (int i = 0; i < ids.Count; i++)
			{
				result[i] = (LineaHidraulica)ids[i];
			}						
			return result;
		}	
		#endregion
	}
}
