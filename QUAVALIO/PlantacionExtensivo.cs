using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace QUAVALIO
{
	/// <summary>
	///		Metodos de acceso a tabla
	/// </summary>
	[Serializable()]
	public class PlantacionExtensivo : CapaNegocioBase, ISerializable
	{

                #region Declaraciones

		private int?		A_Id;
		private double?		A_Altura;
        #endregion

		#region	Inicializacion y control de parametros

		//Asignacion de las variables globales del fichero de configuracion
		private static int? A_Altura_tamanyo;
		private static int? A_Altura_parteDecimal;
		private static bool check_init;

		/// <summary>
		/// Lee del fichero de configuracion los limites de formato de las variables
		/// </summary>
		private void InitParameters()
		{
			if (!check_init)
			{
			// The limits are static and read once per process; check_init makes later instances
			// reuse the values from the first construction.
			string fichero_config="PlantacionExtensivo_conf.xml";
			
				A_Altura_tamanyo=Utilidades.GetVariableXml(fichero_config, "Altura", "tamanyo");
				A_Altura_parteDecimal=Utilidades.GetVariableXml(fichero_config, "Altura", "parteDecimal");
			
				// The flag is set only after both reads, so each instance built before it is set
				// reads the file again.
				check_init=true;
			}
		}

		/// <summary>
		/// Comprueba y asigna el valor de la altura segun el fichero de configuracion
		/// </summary>
		/// <param name="p_Altura">Valor de la altura</param>
		/// <returns>True o false si lo ha asignado o no</returns>
        public bool SetAltura (double? p_Altura) 
        {

            // A null height is always accepted without checking the configured limits, so the
            // column can be cleared.
            if (!p_Altura.HasValue)
            {
                this.A_Altura = p_Altura;
                return true;
            }

            // Non-null heights must fit the total size and decimal digits read from the
            // configuration file; a rejected value leaves the previous height in place.
            if (Utilidades.ComprobarFormatoNumerico(p_Altura, A_Altura_tamanyo,
                                                   A_Altura_parteDecimal))
            {
                this.A_Altura = p_Altura;
                return true;
            }
            else
            {
                err.SetCodigo("PlantacionExtensivo-SetAltura-1");
                return false;
            }
        }

        public double? GetAltura () {return A_Altura;}


		/// <summary>
		/// Comprueba y asigna el valor del identificador
		/// </summary>
		/// <param name="p_Id">Valor del identificador</param>
		/// <returns>True o false si lo ha asignado o no</returns>
		public bool SetId(int? p_Id)
		{
			// A null identifier is rejected because save and delete locate the row by id.
			if(p_Id.HasValue)
			{
				this.A_Id=p_Id;
				return true;
			}
			else
			{
				err.SetCodigo("PlantacionExtensivo-SetId-1");
				return false;
			}
		}

		/// <summary>
		/// Obtiene el valor de la variable
		/// </summary>
		/// <returns>La variable Id</returns>		
		public int? GetId () {return A_Id;}



		#endregion

		#region Constructores

		/// <summary>
		/// Construction loads the format limits so SetAltura can validate against them.
		/// </summary>
		public PlantacionExtensivo() : base()
		{
			InitParameters();
		}

		/// for the .Net serialization mecanism
		protected PlantacionExtensivo(SerializationInfo info, StreamingContext context) 
		{ 
		} 

		#endregion

		#region Serializacion y Deserializacion
	
		/// <summary>
		/// Metodo para la serializacion
		/// </summary>
		/// <param name="info">Informacion para la serializacion</param>
		/// <param name="context">Contexto del proceso</param>
		public virtual void GetObjectData (SerializationInfo info, StreamingContext context) 
		{ 
			// Only the id and height are written; the matching constructor reads nothing back, so
			// a deserialized instance starts with both null.
			info.AddValue("Id",A_Id);
			info.AddValue("Altura",A_Altura);
		}
		#endregion

		#region Carga Datos

		/// <summary>
		/// Carga en memoria el PlantacionExtensivo indicado
		/// </summary>
		/// <param name="id">Identificador del PlantacionExtensivo</param>
		/// <returns>True o false si lo ha cargado o no</returns>
		public bool LoadPlantacionExtensivo(int? id)
		{
			if (ExistePlantacionExtensivo(id))
			{
				// Existence is checked first so a missing id sets a specific error code instead of
				// loading an empty result.
				return LoadPlantacionExtensivoByWhere("id ="+id);
			}
			else
			{
				err.SetCodigo("PlantacionExtensivo-LoadPlantacionExtensivo-1");
				return false;
			}
		
		}
				

		/// <summary>
		/// Busca en la tabla PlantacionExtensivo el registro PlantacionExtensivo con el criterio where
		/// </summary>
		/// <param name="where">Criterio para encontrar el PlantacionExtensivo</param>
		/// <returns>True o false si lo ha cargado o no</returns>
		private bool LoadPlantacionExtensivoByWhere(string where)
		{
		
			database.SetSelect("id, altura");
			database.SetFrom("plantacion_extensivo", "", "");
			database.SetWhere(where);
			// The load result is ignored and this method returns true even when the select reports
			// errors; callers must inspect the collected error list.
			LoadPlantacionExtensivo(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());

			return true ;
		
		}

		/// <summary>
		/// Carga en memoria el PlantacionExtensivo en Hashtable
		/// </summary>
		/// <param name="datos">Datos de carga en Hashtable</param>
		public bool LoadPlantacionExtensivo(Hashtable datos)
		{
			// Fields are cleared first so a missing altura does not keep the height of a previous
			// load.
			CleanPlantacionExtensivo();
			
			// The "id" value is cast straight to int?, so the hashtable must hold an int or null
			// there; altura is parsed from its text and left null when that text is empty.
			A_Id=(int?)datos["id"];
			if(datos["altura"].ToString().Length>0)
			{
				A_Altura=double.Parse(datos["altura"].ToString());
			}
			
			return true;
		}
		
		/// <summary>
		/// Limpia las variables miembro de la clase
		/// </summary>
		public void CleanPlantacionExtensivo()
		{
			A_Id=null;
			A_Altura=null;
		
		}
		#endregion

		#region Busquedas
		
		/// <summary>
		/// Busca en PlantacionExtensivo un registro que cumpla el criterio indicado
		/// </summary>
		/// <param name="where">Criterio de busqueda</param>
		/// <returns>True o false si existe o no</returns>
		private bool ExistePlantacionExtensivoByWhere(string where)
		{
			bool existe;

			database.SetSelect("id, altura");
			database.SetFrom("plantacion_extensivo", "", "");
			database.SetWhere(where);
			existe=Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());

			return existe;
			
		}
		
		/// <summary>
		/// Busca en PlantacionExtensivo un registro con el identificador indicado
		/// </summary>
		/// <param name="id">Identificador del PlantacionExtensivo</param>
		/// <returns>True o false si existe o no</returns>
		private bool ExistePlantacionExtensivo(int? id)
		{
			// A null id counts as not existing, which makes load and delete fail with their own
			// error codes.
			if(id.HasValue)
			{
				return ExistePlantacionExtensivoByWhere("id ="+id);
			}
			else
			{
				return false;
			}
			
		}

		#endregion

		#region Salvar Datos

		/// <summary>
		/// Guarda en PlantacionExtensivo el registro de la variable de memoria, insertandolo o actualizandolo si ya existe
		/// </summary>
		/// <returns>True o false si lo guarda o no</returns>
		public bool SavePlantacionExtensivo()
		{
			// The record needs an id before saving because it decides between insert and update
			// and becomes the key of the row.
			if(A_Id.HasValue)
			{
		
				// A select runs before the write, so saving costs two round trips and picks insert
				// only when no row has this id.
				if(!ExistePlantacionExtensivo(A_Id))
				{
					database.SetInsert("plantacion_extensivo");
					database.SetInsertCampos("id, altura");
					// The height goes through DoubleToNumeric so a null or fractional value is
					// formatted for the database.
					database.SetInsertValores(""+A_Id+", "+database.DoubleToNumeric(A_Altura)+"");
					
					// A result of -1 marks a failed statement; its errors are copied into this
					// object's list before returning false.
					if(database.EjecutaInsert()==-1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
					
					return true;
				}
				else
				{
					database.SetUpdate("plantacion_extensivo");
					string modificaciones="altura" + " = " + database.DoubleToNumeric(A_Altura)+"";
					database.SetModificaciones(modificaciones);
					database.SetWhere("id = "+A_Id+"");
					if(database.EjecutaUpdate()==-1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
					
					return true;
				}
			}
			else
			{
				err.SetCodigo("PlantacionExtensivo-SavePlantacionExtensivo-1");
				return false;
			}
		}
		#endregion

		#region Borrar Datos

		/// <summary>
		/// Borra el PlantacionExtensivo cargado en memoria
		/// </summary>
		/// <returns>True o false si lo borra o no</returns>
		public bool DeletePlantacionExtensivo()
		{
		
			// Deleting requires an existing row, so a null or unknown id sets an error code
			// instead of running the statement.
			if (ExistePlantacionExtensivo(A_Id))
			{
				database.SetDelete("plantacion_extensivo");
				database.SetWhere("id = "+A_Id+"");
				if(database.EjecutaDelete()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
				return true;
			}
			else
			{
				err.SetCodigo("PlantacionExtensivo-DeletePlantacionExtensivo-1");
				return false;
			}
		}

		#endregion
	}
}
