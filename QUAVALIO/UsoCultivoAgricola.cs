using System;
using System.Collections;
using System.Security.Cryptography;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Especialización de la clase UsoCultivo
	/// correspondiente uso agrícola
	/// </summary>
    [Serializable]
	public class UsoCultivoAgricola : UsoCultivo,ISerializable
	{
		#region ATRIBUTOS - PROPIEDADES

		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("UsoCultivoPrecario");

		/// <summary>
		/// Id del uso agrícola
		/// </summary>
		private int? A_Id_UsoAgricola = null;

		#endregion

		#region MÉTODOS

		/// <summary>
		/// Establece Id del uso agrícola
		/// </summary>
		public bool SetUsoAgricola(int? id)
		{
			A_Id_UsoAgricola=id;
			return true;
		}
		
		/// <summary>
		/// Devuelve el id del usoCultivoAgricola
		/// </summary>
		public int? GetUsoAgricola()
		{
			if(A_Id_UsoAgricola!=null)
				return (int?)A_Id_UsoAgricola;
			else
			{
				err.SetCodigo("UsoCultivoAgricola-GetUsoAgricola-1");
				return null;
			}
		}

		#endregion

		#region SERIALIZACION
		/// <summary>
		/// Constructor de deserialización
		/// </summary>
		protected UsoCultivoAgricola(SerializationInfo info, StreamingContext context)
		{

		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("Error", (object)err);
			info.AddValue("IdUsoAgricola",(object)A_Id_UsoAgricola);

		}

		#endregion

		/// <summary>
		/// Constructor de la clase que inicializa
		/// las variables base.
		/// </summary>
		public UsoCultivoAgricola()
		{
		}
		
		#region FUNCIONES BASE DATOS

		/// <summary>
		/// Cargar los datos del usoCultivoAgricola en el objeto
		/// </summary>
		/// <param name="where">Condicion para seleccionar los usosCultivo</param>
		/// <returns>Verdadero si los datos son cargados correctamente</returns>
		private bool LoadUsoCultivoAgricolaByWhere(string where)
		{		
			// The column list must include every key LoadUsoCultivoAgricola(Hashtable) and
			// base.LoadUsoCultivo read, since each row's values are looked up by name.
			database.SetSelect("uso_cultivo.id, id_uso_agricola, id_cultivo, superficie, fecha_siembra, precipitacion, etc, nhn, nhb, fecha_nh, id_catastro");

			database.SetFrom("uso_cultivo, uso_agricola, uso, parcela", "","");

			// The joins are always applied, so a crop row is loaded only when its agricultural
			// use, use and parcel rows all exist; the caller's filter is ANDed on.
			string wheretmp = "uso_cultivo.id_uso_agricola = uso_agricola.id_uso AND uso_agricola.id_uso = uso.id AND uso.id_parcela = parcela.id";
			// An empty filter adds nothing, leaving only the join conditions.
			if (where.Length > 0 )
			{
				wheretmp=wheretmp+" AND "+where;
			}
			database.SetWhere(wheretmp);

			// Database errors are copied into err, and the method returns whether a row was
			// loaded.
			ArrayList filas = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			if (!Utilidades.TieneElementos(filas))
			{
				err.SetCodigo("UsoCultivoAgricola-LoadUsoCultivoAgricola-2");
				return false;
			}

			return LoadUsoCultivoAgricola(Utilidades.LeerArray(filas));
		}
			
		/// <summary>
		/// Cargar los datos del usocultivo en el objeto tomandolos de la BBDD por id
		/// <param name="id">identificador del uso_cultivo</param> 
		/// <returns>Verdadero o falso según se haya cargado o no correctamente</returns>
		/// </summary>
		public bool LoadUsoCultivoAgricola(int? id)
		{
			if(id!=null)
			{
				return (LoadUsoCultivoAgricolaByWhere("uso_cultivo.id = "+id));
			}
			else
			{
				err.SetCodigo("UsoCultivo-LoadUsoCultivoAgricola-1");
				return false;
			}
		}
			
		/// <summary>
		/// Cargar los datos del usocultivo en el objeto pasándolos como parámetros,
		/// tomandolos (por ejemplo) de una consulta a la BBDD
		/// </summary>
		/// <param name="datos">Hashtable con los datos del usocultivo</param>
		/// <returns>Verdadero o falso según se haya cargado o no correctamente</returns>
		public bool LoadUsoCultivoAgricola(Hashtable datos)
		{
			A_Id_UsoAgricola = null;
			// The direct cast to int throws if the row lacks id_uso_agricola or holds a database
			// null.
			A_Id_UsoAgricola = (int) datos["id_uso_agricola"];
			
			// The agricultural use id is set before the shared crop fields are loaded from the
			// same row.
			base.LoadUsoCultivo(datos);

			return true;
		}
		
		/// <summary>
		/// Comprueba si existe un uso_cultivo teniendo en cuenta las condiciones del where
		/// que se le pasa
		/// </summary>
		/// <param name="where">Filtro para la busqueda</param>
		/// <returns>Verdadero o falso para la existencia del uso_cultivo en la BD</returns>
		private bool ExisteUsoCultivoAgricolaByWhere(string where)
		{
			ArrayList valores;

			database.SetSelect("id");	
			database.SetFrom("uso_cultivo","","");
			database.SetWhere(where);

			valores=database.EjecutaSelect();

			bool salida=Utilidades.TieneElementos(valores);
			err.AddListaErrores(database.GetError().GetLista());

			return salida;
		}
			
		/// <summary>
		/// Comprueba si existe un uso_cultivo con este id en la DB
		/// </summary>
		/// <param name="id">el id que se quiere comprobar</param>
		/// <returns> si existe o no el uso_cultivo</returns>
		private bool ExisteUsoCultivoAgricola(int? id)
		{
			if(id!=null)
			{
				// Checks only the uso_cultivo table, without the joins the load uses, so a row can
				// exist here yet fail to load.
				return ExisteUsoCultivoAgricolaByWhere("id = "+id);
			}
			else
				return false;    
		}
        
        /// <summary>
        /// Insertar un nuvo uso_cultivo en la BD
        /// </summary>
        /// <returns>Verdadero o falso según se inserte correctamente o no</returns>
		private bool InsertUsoCultivoAgricola()
		{
			database.SetInsert("uso_cultivo");
							
			// fecha_siembra is left out of the column list when there is no sowing date, so the
			// insert sends no value for it.
			if (A_fechaSiembra!=null)
			{
				database.SetInsertCampos("id_cultivo, id_uso_agricola,fecha_siembra");
				// The date is written with ToShortDateString, which follows the current culture,
				// so the text the database receives depends on the server's regional settings.
				database.SetInsertValores(Utilidades.ComprobarNulo(A_Id_cultivo) + "," + Utilidades.ComprobarNulo(A_Id_UsoAgricola)+",'"+((DateTime)A_fechaSiembra).ToShortDateString()+"'");
			}
			else
			{
				database.SetInsertCampos("id_cultivo, id_uso_agricola");
				database.SetInsertValores(Utilidades.ComprobarNulo(A_Id_cultivo) + "," + Utilidades.ComprobarNulo(A_Id_UsoAgricola));
			}
			A_Id = database.EjecutaInsert();
			// EjecutaInsert returns -1 on failure; A_Id is reset to null so a later save tries an
			// insert again instead of an update.
			if(A_Id==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				A_Id = null;
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Borrar un uso_cultivo de la BD
		/// </summary>
		/// <returns>Verdadero o falso según se borre correctamente o no</returns>
        public bool DeleteUsoCultivoAgricola()
		{
			// Deleting requires a stored row; an unsaved object (A_Id null) fails with an error
			// code rather than deleting nothing silently.
			if(ExisteUsoCultivoAgricola(A_Id))
			{
				database.SetDelete("uso_cultivo");
				database.SetWhere("id = "+A_Id);
				if(database.EjecutaDelete()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
			}
			else
			{
				err.SetCodigo("UsoCultivoAgricola-DeleteUsoCultivoAgricola-1");
				return false;
			}
			return true;
		}

        /// <summary>
        /// Borrar los uso_cultivo que tienen una referencia a un uso_aagricola
        /// </summary>
        /// <param name="idUso">Id del uso agrícola</param>
        /// <returns>Verdadero o falso según se borre correctamente o no</returns>
        public bool DeleteCultivosUsoAgricola(int idUso)
        {
                database.SetDelete("uso_cultivo");
                database.SetWhere("id_uso_agricola = "+idUso);
                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            return true;
        }

		/// <summary>
		/// Guardar el usocultivo en la BD en función de si es nuevo "insert" o no "update"
		/// </summary>
		/// <returns>Verdadero o falso según se haya realizado con éxito o no</returns>
		public bool SaveUsoCultivoAgricola()
		{
			// An agricultural use id is required for both insert and update; without it nothing is
			// written.
			if(A_Id_UsoAgricola!=null)
			{
				// A null A_Id means the row has never been stored, so it is inserted; otherwise
				// the existing row is updated by id.
				if(A_Id==null)
				{
					if(InsertUsoCultivoAgricola())
					{
						return true;
					}
					else
						return false;
				}
				else
				{
					// When there is no sowing date the update leaves the stored fecha_siembra
					// unchanged rather than clearing it.
					if (A_fechaSiembra != null)
					{
	                    database.SetInsertCampos(" id_cultivo, id_uso_agricola, fecha_siembra");
	                    database.SetUpdate("uso_cultivo");
	                    database.SetModificaciones("id_cultivo = " + Utilidades.ComprobarNulo(A_Id_cultivo) + ", id_uso_agricola = " + Utilidades.ComprobarNulo(A_Id_UsoAgricola) + ", fecha_siembra = '" + ((DateTime)A_fechaSiembra).ToShortDateString() + "'");
					}
					else
					{
		                database.SetInsertCampos(" id_cultivo, id_uso_agricola");
		                database.SetUpdate("uso_cultivo");
		                database.SetModificaciones("id_cultivo = " + Utilidades.ComprobarNulo(A_Id_cultivo) + ", id_uso_agricola = " + Utilidades.ComprobarNulo(A_Id_UsoAgricola));
					}

					database.SetWhere("id = " +A_Id);
					
					if(database.EjecutaUpdate()==-1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
				}
			}
			else
			{
				err.SetCodigo("UsoCultivoAgricola-SaveUsoCultivoAgricola-1");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Actualiza los datos de NH en la en la tabla uso_cultivo en la BD 
		/// </summary>
		/// <returns>Verdadero o falso según se haya realizado con éxito o no</returns>
		public bool UpdateNHUsoCultivoAgricola()
		{
			// Only an already stored row can be updated; a null A_Id returns false without an
			// error code.
			if(A_Id!=null)
			{
				database.SetInsertCampos(" precipitacion, etc, nhn, nhb, fecha_nh");
				database.SetUpdate("uso_cultivo");
				// Only the water and nitrogen balance columns are written here, separately from
				// SaveUsoCultivoAgricola. The cast of A_fechaNH throws if it is null, so the NH
				// date must be set before calling.
				database.SetModificaciones("precipitacion = " + Utilidades.ConvertirFloatDB(this.A_precipitacion) +", etc = " + Utilidades.ConvertirFloatDB( this.A_etc) + ", nhn = " + Utilidades.ConvertirFloatDB( this.A_nhn) + ", nhb = " + Utilidades.ConvertirFloatDB(this.A_nhb) + ", fecha_nh = '" + ((DateTime)this.A_fechaNH).ToShortDateString() + "'");
				database.SetWhere("id = " + this.A_Id);
				if(database.EjecutaUpdate()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
			}
			else
			{
				return false;
			}
			return true;
		}
		#endregion

	}
}
