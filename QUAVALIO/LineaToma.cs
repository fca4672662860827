using System;
using System.Runtime.Serialization;
using System.Xml.XPath;
using System.Collections;

using QUAVALIO;
using log4net;

namespace QUAVALIO
{
#region Linea Toma
    [Serializable()]
    public class LineaToma : LineaHidraulica, ISerializable
    	{
		/// <summary>
        /// Logger del LineaToma
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("LineaToma");

		#region Atributos estáticos
        static private int? A_ClaveTomaAgricola_Tamanyo;
        static private int? A_ClaveTomaIndustrial_Tamanyo;
		static private int? A_Denominacion_Tamanyo;
        static private string A_ElementoRed_Denominacion;
        #endregion
		
		#region Atributos privados
       	private string A_ClaveTomaAgricola = "";
       	private string A_ClaveTomaIndustrial = "";
		private string A_Denominacion = "";
		#endregion

		/// <summary>
		/// Shared by all instances: the configuration file is read once per process, by the first
		/// constructor call.
		/// </summary>
		static private bool check_init = false;
        private void InitParameters()
        {
            if (!check_init)
            {
                string p_ruta_xml = "LineaToma_conf.xml";
	        	// Sizes are nullable because the configuration value may be absent.
	        	A_ClaveTomaAgricola_Tamanyo = Utilidades.GetVariableXml(p_ruta_xml,"ClaveTomaAgricola","tamanyo");
	        	A_ClaveTomaIndustrial_Tamanyo = Utilidades.GetVariableXml(p_ruta_xml,"ClaveTomaIndustrial","tamanyo");
	        	A_Denominacion_Tamanyo = Utilidades.GetVariableXml(p_ruta_xml,"Denominacion","tamanyo");
	        	
		        //Cargamos el elemento propietario
		        A_ElementoRed_Denominacion = Utilidades.GetCadenaXml(p_ruta_xml,"ElementoRed","Denominacion");

                check_init = true;
            }
        }

		/// <summary>
		/// Obtiene la clave de la toma agrícola, tiene que estar cargado y ser nuevo=false
		/// </summary>
        public string GetClaveTomaAgricola()
        {
			return A_ClaveTomaAgricola;
        }
		/// <summary>
		/// Asigna la clave de la toma agrícola, tiene que estar cargado y ser nuevo=false
		/// </summary>
        public bool SetClaveTomaAgricola(string p_ClaveTomaAgricola)
        {
			A_ClaveTomaAgricola= p_ClaveTomaAgricola;
			return true;
        }

		/// <summary>
		/// Obtiene la clave de la toma Industrial, tiene que estar cargado y ser nuevo=false
		/// </summary>
        public string GetClaveTomaIndustrial()
        {
        	return A_ClaveTomaIndustrial;
        }
        /// <summary>
        /// Asigna la clave de la toma Industrial, tiene que estar cargado y ser nuevo=false
        /// </summary>
        public bool SetClaveTomaIndustrial(string p_ClaveTomaIndustrial)
        {
			A_ClaveTomaIndustrial = p_ClaveTomaIndustrial;
			return true;
        }

		/// <summary>
		/// Da una denominación
		/// </summary>
		public bool SetDenominacion(string p_Denominacion)
		{
			A_Denominacion = p_Denominacion;
			return true;
		}
		/// <summary>
		/// Obtiene la denominación
		/// </summary>
		public string GetDenominacion()
		{
			return A_Denominacion;
		}
		
        #region Constructores y destructor
        /// <summary>
        /// Constructor para serialización: the base data is read through the base class, then the
        /// two keys and the denomination; InitParameters is not run.
        /// </summary>
        protected LineaToma(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            A_Denominacion = info.GetString("Denominacion");
            A_ClaveTomaAgricola = info.GetString("ClaveTomaAgricola");
            A_ClaveTomaIndustrial = info.GetString("ClaveTomaIndustrial");
        }

        public LineaToma () : base()
        {
        	_logger.Info("Constructor de Linea Toma");
			InitParameters();

            // Asignamos el elemento al que pertenece
            _logger.Debug("Set elemento de Red");

            SetElementoRed(A_ElementoRed_Denominacion);
        }
        #endregion
		
		/// <summary>
		/// The base data is written first; the keys added here must not repeat any key the base
		/// adds, since SerializationInfo rejects duplicate names.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info,context);
			info.AddValue("Id_Linea", A_Id);
			info.AddValue("Denominacion", A_Denominacion);
			info.AddValue("ClaveTomaAgricola", A_ClaveTomaAgricola);
			info.AddValue("ClaveTomaIndustrial", A_ClaveTomaIndustrial);
		}
		
		#region Guardar, Cargar y eliminar
		/// <summary>
		/// Guarda la Toma en la BD, actualmente no tiene campos especiales, el elemento tiene que estar cargado y tener claveToma(Agricola e Industrial) y denominacion asignados
		/// </summary>
		public bool SaveLineaToma ()
        {
			// The key and name checks run before the parent hydraulic line is saved, so an empty key
			// writes no parent row and the else branch has none to delete.
			if (A_ClaveTomaAgricola.Length > 0 && A_ClaveTomaIndustrial.Length > 0 && A_Denominacion.Length > 0
                    && SaveLineaHidraulica())
            {
				// A failed insert removes the parent line just saved and clears A_Id, so a retry
				// inserts both again.
				if (A_nuevo)
				{
					database.SetInsert("linea_toma");
					database.SetInsertCampos("id_linea, clave_toma_agricola, clave_toma_industrial, denominacion");
					// ComprobarNulo wraps each value for the INSERT; the column order must match
					// the field list on the line above.
					database.SetInsertValores(Utilidades.ComprobarNulo(A_Id) + "," + Utilidades.ComprobarNulo(A_ClaveTomaAgricola) + "," + Utilidades.ComprobarNulo(A_ClaveTomaIndustrial) + "," + Utilidades.ComprobarNulo(A_Denominacion));
					if (database.EjecutaInsert()==-1)
					{
						DeleteLineaHidraulica();
						A_Id = null;
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
					else
					{
						A_nuevo=false;
						return true;
					}
				}
				else
				{
					// An update with no linea_toma row for this id inserts nothing and fails with
					// code SaveLineaToma-1; the parent hydraulic line is kept.
					if (ExisteLineaToma(A_Id))
					{
						database.SetUpdate("linea_toma");
						database.SetModificaciones("clave_toma_agricola = " + Utilidades.ComprobarNulo(A_ClaveTomaAgricola) + ", clave_toma_industrial = " + Utilidades.ComprobarNulo(A_ClaveTomaIndustrial) + ", denominacion = " + Utilidades.ComprobarNulo(A_Denominacion));
						// The id is appended unquoted, while ExisteLineaToma compares it as a
						// quoted string.
						database.SetWhere("id_linea = " + A_Id);
						if (database.EjecutaUpdate()==-1)
						{
							err.AddListaErrores(database.GetError().GetLista());
							return false;
						}
						else return true;
					}
					else
					{ 
						err.SetCodigo("LineaToma-SaveLineaToma-1");
						return false;
					}
				}
			}else{ 
				err.SetCodigo("LineaToma-SaveLineaToma-2");
				return false;
			}
		}
		
		/// <summary>
		/// Llama a la base de datos igualmente porque no es cacheable ya que podría cargarse otro de forma natural y no conocer este los cambios producidos en otro
		/// </summary>
		private bool LoadLineaTomaByWhere(string where)
		{
			_logger.Info("Entro en LoadLineaTomaByWhere");
			
			database.SetSelect("id_linea, clave_toma_agricola, clave_toma_industrial, denominacion");
			database.SetFrom("linea_toma", "", "");
			database.SetWhere(where);
			_logger.Debug("Construido el select para recuperar la información lo ejecuto");
			rs_query = database.EjecutaSelect();
			// Database errors are copied into err on both branches; a row found returns the result
			// of its load.
			if (rs_query.Count>0)
			{
				bool cargada = LoadLineaToma(Utilidades.LeerArray(rs_query));
				
				_logger.Debug("Recupero errores de la bd si los ha habido");
				err.AddListaErrores(database.GetError().GetLista());
				
				_logger.Debug("Devuelvo true la toma se ha recuperado");
				return cargada;
			}
			else
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
		}
		
        
		/// <summary>
		/// Carga los datos de la base de datos en el objeto
		/// </summary>
		public bool LoadLineaToma (Hashtable datos)
		{
			_logger.Info("Entro en LoadLineaToma HashTable");
			// Cleaning first resets A_nuevo and err, so a failed parent load leaves the object
			// empty and marked as new.
			CleanLineaToma();
			_logger.Info("Despues de limpiar linea toma");
			// The parent line must load first; if it fails no field of this row is copied.
			if(LoadLineaHidraulica((int?)datos["id_linea"]))
			{
				_logger.Info("Recuperados datos de Linea Hidraulica");
				
				A_Id = (int?)datos["id_linea"];
				// ToString on a missing or DBNull column does not throw for DBNull, which gives an
				// empty string, but a missing key in the table throws.
				A_ClaveTomaAgricola = datos["clave_toma_agricola"].ToString();
				A_ClaveTomaIndustrial = datos["clave_toma_industrial"].ToString();
				A_Denominacion = datos["denominacion"].ToString();
				
				_logger.Info("Asignados los datos de los campos");
				
				A_nuevo=false;
				
				return true;
			}
			else
			{
				err.SetCodigo("LineaToma-LoadLineaToma-1");
				return false;
			}
		}

        /// <summary>
        /// Busca por el identificador pasado y recupera los parámetros del objeto, marca error si no encuentra nada en la BD
        /// </summary>
		public bool LoadLineaToma (int? p_id)
        {
			_logger.Info("Entro en LoadLineaToma");
			if (ExisteLineaToma(p_id))
			{
				_logger.Debug("Comprobado que existe la Toma con ese identificador Cargo la linea");
				return LoadLineaTomaByWhere("id_linea = " + p_id.Value);
			}
			else
			{
				_logger.Debug("Error al Cargar LineaToma-1");
				err.SetCodigo("LineaToma-LoadLineaToma-1");
                return false;
			}
		}

		/// <summary>
        /// Busca por el código de toma recupera los parámetros del objeto
        /// </summary>
		public bool LoadLineaToma (string claveToma)
        {
			// Single quotes are doubled so a key holding an apostrophe stays inside the SQL
			// literal; a null key becomes an empty string.
			string clave = (claveToma ?? "").Replace("'", "''");
			// One key is matched against both the agricultural and the industrial column, and only
			// the first row read by LeerArray is loaded when several rows match.
			if (LoadLineaTomaByWhere("clave_toma_agricola = '" + clave + "' OR clave_toma_industrial = '" + clave + "'"))
			{
				return true;
			}
			else
			{
				_logger.Debug("Error al Cargar LineaToma-1");
				err.SetCodigo("LineaToma-LoadLineaToma-1");
                return false;
			}
		}
        
        /// <summary>
		/// Limpia las variables y deja al objeto como nuevo
		/// </summary>
        private void CleanLineaToma()
        {
            A_Id = null;
            A_ClaveTomaAgricola = "";
            A_ClaveTomaIndustrial = "";
            A_Denominacion = "";
            A_nuevo = true;
            err.Clean();
        }
        
		/// <summary>
		/// Elimina el objeto de la base de datos
		/// </summary>
		public bool DeleteLineaToma ()
        {
			// A_Id must have a value, a row must exist and the line must have no parent or child
			// (the parent line refuses those); the toma row is deleted before the parent so a
			// failed delete leaves both in place.
			if(A_Id.HasValue && ExisteLineaToma(A_Id) && GetPadres().Length == 0 && GetHijos().Length == 0)
			{
				database.SetDelete("linea_toma");
				database.SetWhere("id_linea = " + A_Id);
				if (database.EjecutaDelete()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
				else
				{
					// The result then depends on the parent delete.
					return DeleteLineaHidraulica();
				}
			}
			else
			{
				err.SetCodigo("LineaToma-DeleteLineaToma-1");
				return false;
			}
		}
        #endregion Guardar, Cargar y eliminar
        
		#region Funciones Comprobación Ligadas a la base de datos
		/// <summary>
		/// Comprueba si existe el elemento dado el where que recibe los datos en la BD
		/// </summary>
		private bool ExisteLineaTomaByWhere(string where)
		{
			_logger.Info("Entro en ExisteLineaTomaByWhere");
			database.SetSelect("id_linea");
			database.SetFrom("linea_toma", "", "");
			database.SetWhere(where);
			
			_logger.Debug("Ya he construido el Select lo ejecuto para comprobar is hay elementos");
			// Database errors are added to err even when the query finds rows.
			bool resultado = Utilidades.TieneElementos(database.EjecutaSelect());
			
			_logger.Debug("Recupero los errores de la BD si existen");
			err.AddListaErrores(database.GetError().GetLista());
			
			_logger.Debug("Devuelvo el resultado");
			return resultado;
		}

		/// <summary>
		/// Comprueba si existe el elemento dado el identificador en la base de datos
		/// </summary>
		private bool ExisteLineaToma(int? id)
		{
			_logger.Info("Entro en existe Linea Toma");
			if (id != null)
			{
				_logger.Debug("El parametro id tiene valor LLamo a la bd para comprobarlo");
				// The id is sent as a quoted literal; an id of null returns false without a query.
				return ExisteLineaTomaByWhere("id_linea = '" + id + "'");
			}
			else return false;
		}
		#endregion
    }
    #endregion Linea Toma
}
