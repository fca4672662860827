/*
 * Holds one row of the rel_zona_regadio_cultivo table, which links a crop, a calculation type and
 * an irrigation zone, plus five optional day numbers. Setters check day numbers with
 * Utilidades.DiaJulianoValido and load related objects by id or name. On failure they write a code
 * into the inherited err and return false. SaveRelZonaRegadioCultivo inserts when A_Id is null and
 * updates otherwise, and the Load overloads rebuild state from a Hashtable row. Each query sets
 * its select/from/where or insert/update parts on the shared database object before the matching
 * Ejecuta call, and afterwards its errors are copied into err.
 */
using System;
using System.Collections;

namespace QUAVALIO
{
	[Serializable]
	public class RelZonaRegadioCultivo : CapaNegocioBase, System.Runtime.Serialization.ISerializable
	{


		#region Variables de clase

		/// <summary>
		/// Null means the row has not been stored yet, and Save relies on that to choose between
		/// insert and update.
		/// </summary>
		protected int? A_Id=null;
		protected int? A_fecha1 = null;
		protected int? A_fecha2 = null;
		protected int? A_fecha3 = null;
		protected int? A_fecha4 = null;
		protected int? A_fecha5 = null;
		/// <summary>
		/// The related objects are created here and later only cleaned or reloaded, never replaced.
		/// Whether one is "set" is judged by its GetId or GetCodigo being null.
		/// </summary>
		protected Cultivo A_obj_Cultivo = new Cultivo();
		protected TipoCalculo A_obj_TipoCalculo = new TipoCalculo();
		protected ZonaRegadio A_obj_ZonaRegadio = new ZonaRegadio();

		#endregion

		#region Inicializar parametros
		/// <summary>
		/// The flag is static, so it is shared by every instance and flips only on the first
		/// construction. InitParameters has no other effect.
		/// </summary>
		private static bool check_init=false;
		private void InitParameters()
		{
			if(!check_init)
			{
				check_init=true;
			}
		}

		#endregion

		#region Constructores

		public RelZonaRegadioCultivo()
		{
			InitParameters();
		}

		#endregion

		#region Serializacion

		/// <summary>
		/// Reads nothing from info, so field initializers alone decide the state: null id and days,
		/// and fresh related objects.
		/// </summary>
		protected RelZonaRegadioCultivo(	System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context) 
		{
		}
		
		/// <summary>
		/// The crop is written as its id and name, while the calculation type and zone are added as
		/// whole objects and so must themselves be serializable.
		/// </summary>
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context) 
		{
			// Guardar Id
			info.AddValue("Id",A_Id);
			info.AddValue("IdCultivo",A_obj_Cultivo.GetId());
			info.AddValue("NombreCultivo",A_obj_Cultivo.GetNombre());
			info.AddValue("TipoCalculo",A_obj_TipoCalculo);
			info.AddValue("ZonaRegadio",A_obj_ZonaRegadio);
			info.AddValue("Fecha1",A_fecha1);
			info.AddValue("Fecha2",A_fecha2);
			info.AddValue("Fecha3",A_fecha3);
			info.AddValue("Fecha4",A_fecha4);
			info.AddValue("Fecha5",A_fecha5);

			info.AddValue("Error",err);
			
			return;
		}

		#endregion 

		#region Acceso a datos

		public bool SetId(int? id)
		{
			A_Id=id;
			return true;
		}

		public int? GetId()
		{
			return A_Id;
		}

		/// <summary>
		/// A rejected value keeps the previous day and records an error code. Whether null passes
		/// depends entirely on Utilidades.DiaJulianoValido.
		/// </summary>
		public bool SetFecha1(int? p_fecha1)
		{
			if(Utilidades.DiaJulianoValido(p_fecha1))
			{
				A_fecha1=p_fecha1;
				return true;
			}else{
				err.SetCodigo("RelZonaRegadioCultivo-SetFecha1");
				return false;
			}
		}

		public int? GetFecha1()
		{
			return A_fecha1;
		}
		/// <summary>
		/// Same validation rule as SetFecha1.
		/// </summary>
		public bool SetFecha2(int? p_fecha2)
		{
			if(Utilidades.DiaJulianoValido(p_fecha2))
			{
				A_fecha2 = p_fecha2;
				return true;
			}
			else 
			{
				err.SetCodigo("RelZonaRegadioCultivo-SetFecha2");
				return false;
			}
		}

		public int? GetFecha2()
		{
			return A_fecha2;
		}


		public bool SetFecha3(int? p_fecha3)
		{
			if(Utilidades.DiaJulianoValido(p_fecha3))
			{
				A_fecha3 = p_fecha3;
				return true;
			}
			else 
			{
				err.SetCodigo("RelZonaRegadioCultivo-SetFecha3");
				return false;
			}
		}

		public int? GetFecha3()
		{
			return A_fecha3;
		}

		public bool SetFecha4(int? p_fecha4)
		{
			if(Utilidades.DiaJulianoValido(p_fecha4))
			{
				A_fecha4 = p_fecha4;
				return true;
			}
			else 
			{
				err.SetCodigo("RelZonaRegadioCultivo-SetFecha4");
				return false;
			}
		}

		public int? GetFecha4()
		{
			return A_fecha4;
		}

		public bool SetFecha5(int? p_fecha5)
		{
			if(Utilidades.DiaJulianoValido(p_fecha5))
			{
				A_fecha5 = p_fecha5;
				return true;
			}
			else 
			{
				err.SetCodigo("RelZonaRegadioCultivo-SetFecha5");
				return false;
			}
		}

		public int? GetFecha5()
		{
			return A_fecha5;
		}

		/// <summary>
		/// The result depends only on Cultivo.LoadCultivo, and the error code tells the id overload
		/// apart from the name overload.
		/// </summary>
		public bool SetCultivo(int? id_cultivo)
		{
			if(A_obj_Cultivo.LoadCultivo(id_cultivo))
			{
				return true;
			}
			else 
			{
				err.SetCodigo("RelZonaRegadioCultivo-SetCultivo-int?-1");
				return false;
			}
		}

		public bool SetCultivo(string nombre_cultivo)
		{
			if(A_obj_Cultivo.LoadCultivo(nombre_cultivo))
			{
				return true;
			}
			else 
			{
				err.SetCodigo("RelZonaRegadioCultivo-SetCultivo-string-1");
				return false;
			}
		}

		/// <summary>
		/// Returns null rather than the empty crop object when no id is loaded, so callers must
		/// check for null.
		/// </summary>
		public Cultivo GetCultivo()
		{
			if(A_obj_Cultivo.GetId()==null)
			{
				err.SetCodigo("RelZonaRegadioCultivo-GetCultivo-1");
				return null;
			}
			return A_obj_Cultivo;
		}

		public bool SetTipoCalculo(int? id_tipo)
		{
			if(A_obj_TipoCalculo.LoadTipoCalculo(id_tipo))
			{
				return true;
			}
			else 
			{
				err.SetCodigo("RelZonaRegadioCultivo-SetTipoCalculo-int?-1");
				return false;
			}
		}

		public TipoCalculo GetTipoCalculo()
		{
			if(A_obj_TipoCalculo.GetId()==null)
			{
				err.SetCodigo("RelZonaRegadioCultivo-GetTipoCalculo-1");
				return null;
			}
			return A_obj_TipoCalculo;
		}

		public bool SetTipoCalculo(string nombre_tipo)
		{
			if(A_obj_TipoCalculo.LoadTipoCalculo(nombre_tipo))
			{
				return true;
			}
			else 
			{
				err.SetCodigo("RelZonaRegadioCultivo-SetTipoCalculo-string-1");
				return false;
			}
		}

		public bool SetZonaRegadio (int? id_zona)
		{
			if(A_obj_ZonaRegadio.LoadZonaRegadio(id_zona))
			{
				return true;
			}
			else 
			{
				err.SetCodigo("RelZonaRegadioCultivo-SetZonaRegadio-int?-1");
				return false;
			}
		}

		public bool SetZonaRegadio (string nombre_zona)
		{
			if(A_obj_ZonaRegadio.LoadZonaRegadio(nombre_zona))
			{
				return true;
			}
			else 
			{
				err.SetCodigo("RelZonaRegadioCultivo-SetZonaRegadio-string-1");
				return false;
			}
		}
		/// <summary>
		/// The zone counts as loaded by its GetCodigo, which is also the value written to
		/// id_zona_agroclimatica.
		/// </summary>
		public ZonaRegadio GetZonaRegadio()
		{				  
			if(A_obj_ZonaRegadio.GetCodigo()==null)
			{
				err.SetCodigo("RelZonaRegadioCultivo-GetZonaRegadio");
				return null;
			}
			return A_obj_ZonaRegadio;

		}

		#endregion 

		#region Metodos Privados

		/// <summary>
		/// Runs SELECT id with the given filter and returns whether any row came back. Database
		/// errors are appended to err rather than thrown.
		/// </summary>
		private bool ExisteRelZonaRegadioCultivoByWhere(string where)
		{
			database.SetSelect("id");
			database.SetFrom("rel_zona_regadio_cultivo","","");
			database.SetWhere(where);			
			bool existe=Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());
			return existe;
		}

		/// <summary>
		/// Returns false for a null key without querying. For zone 3 and crop 7 the filter is
		/// "id_cultivo = 7 and id_zona_agroclimatica = 3".
		/// </summary>
		private bool ExisteRelZonaRegadioCultivo(int? id_zona,int? id_cultivo)
		{
			if(id_zona!=null && id_cultivo!=null)
			{
				return ExisteRelZonaRegadioCultivoByWhere("id_cultivo = "+id_cultivo+" and id_zona_agroclimatica = "+id_zona);
			}
			return false;
		}

		private bool ExisteRelZonaRegadioCultivo(int? id)
		{
			if(id!=null)
			{
				// Produces a quoted filter, for example id 5 gives "id = '5'".
				return ExisteRelZonaRegadioCultivoByWhere("id = '"+id+"'");
			}
			return false;
		}
		#endregion

		#region Metodos base de datos

		public bool SaveRelZonaRegadioCultivo()
		{
			// All three related objects must be loaded, while every day number may be null.
			if(A_obj_Cultivo.GetId()!=null && A_obj_TipoCalculo.GetId()!=null && 
				A_obj_ZonaRegadio.GetCodigo()!=null)
			{
				// An insert is allowed only when no row has the same crop and zone, so that pair
				// acts as the row's unique key, and the calculation type is not part of it.
				if(A_Id==null)
				{
					// Comprobar si existe
					if(!ExisteRelZonaRegadioCultivoByWhere("id_cultivo = "+A_obj_Cultivo.GetId()+" and id_zona_agroclimatica = "+A_obj_ZonaRegadio.GetCodigo()))
					{
						// Insertar 
						database.SetInsert("rel_zona_regadio_cultivo");
						database.SetInsertCampos("id_cultivo, id_tipo_calculo, id_zona_agroclimatica,fecha1, fecha2, fecha3, fecha4, fecha5 ");
						// ComprobarNulo turns each nullable day into SQL text. For crop 7, type 2,
						// zone 3 and only fecha1 = 120, the values start "7,2,3,120" and are
						// followed by the null rendering of the other four days.
						database.SetInsertValores(A_obj_Cultivo.GetId()+","+A_obj_TipoCalculo.GetId()+","+A_obj_ZonaRegadio.GetCodigo()+","+Utilidades.ComprobarNulo(A_fecha1)+","+Utilidades.ComprobarNulo(A_fecha2)+","+Utilidades.ComprobarNulo(A_fecha3)+","+Utilidades.ComprobarNulo(A_fecha4)+","+Utilidades.ComprobarNulo(A_fecha5));
						// EjecutaInsert yields the new id or -1. On -1 the id is reset to null so
						// that a later Save again takes the insert path.
						A_Id = database.EjecutaInsert();
						if(A_Id==-1)
						{
							err.AddListaErrores(database.GetError().GetLista());
							A_Id=null;
							return false;
						}
						return true;
					}else{
						err.SetCodigo("RelZonaRegadioCultivo-SaveRelZonaRegadioCultivo-3");
						return false;
					}
				}else{ // Update
					// Comprobar que existe 
					if(ExisteRelZonaRegadioCultivo(A_Id))
					{
						// Actualiza
						database.SetUpdate("rel_zona_regadio_cultivo");
						// Rewrites every column of the row whose id is A_Id, including crop and
						// zone.
						database.SetModificaciones("id_cultivo = "+A_obj_Cultivo.GetId()+", id_tipo_calculo = "+A_obj_TipoCalculo.GetId()+", id_zona_agroclimatica ="+A_obj_ZonaRegadio.GetCodigo()+", fecha1 = "+Utilidades.ComprobarNulo(A_fecha1)+", fecha2 = "+Utilidades.ComprobarNulo(A_fecha2)+", fecha3 = "+Utilidades.ComprobarNulo(A_fecha3)+", fecha4 = "+Utilidades.ComprobarNulo(A_fecha4)+", fecha5 = "+Utilidades.ComprobarNulo(A_fecha5));
						database.SetWhere("id = "+A_Id);
						if(database.EjecutaUpdate()==-1)
						{
							err.AddListaErrores(database.GetError().GetLista());
							return false;
						}
						return true;

					}else{
						err.SetCodigo("RelZonaRegadioCultivo-SaveRelZonaRegadioCultivo-2");
						return false;
					}
				}

			}else{
				err.SetCodigo("RelZonaRegadioCultivo-SaveRelZonaRegadioCultivo-1");
				return false;
			}

		}


		/// <summary>
		/// Always returns true, even when the select fails, and database errors are only added to
		/// err. The public callers therefore check existence first, which costs two queries per
		/// load.
		/// </summary>
		private bool LoadRelZonaRegadioCultivoByWhere(string where)
		{
			database.SetSelect("id, id_cultivo, id_tipo_calculo, id_zona_agroclimatica,fecha1, fecha2, fecha3, fecha4, fecha5");
			database.SetFrom("rel_zona_regadio_cultivo","","");
			database.SetWhere(where);
			LoadRelZonaRegadioCultivo(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
			return true;
		}

		/// <summary>
		/// A null id and an unknown id get different error codes, so callers can tell them apart.
		/// </summary>
		public bool LoadRelZonaRegadioCultivo(int? id)
		{
			if(id!=null)
			{
				if(ExisteRelZonaRegadioCultivo(id))
				{
					return LoadRelZonaRegadioCultivoByWhere("id = "+id);
				}else{
					err.SetCodigo("RelZonaRegadioCultivo-LoadRelZonaRegadioCultivo-int?-1");
					return false;	
				}
			}else{
				err.SetCodigo("RelZonaRegadioCultivo-LoadRelZonaRegadioCultivo-int?-2");
				return false;
			}
		}

		/// <summary>
		/// The arguments are zone first, then crop, while the filter lists crop first.
		/// </summary>
		public bool LoadRelZonaRegadioCultivo(int? id_zona,int? id_cultivo)
		{
			if(id_zona!=null && id_cultivo!=null)
			{
				if(ExisteRelZonaRegadioCultivo(id_zona,id_cultivo))
				{
					return LoadRelZonaRegadioCultivoByWhere("id_cultivo = "+id_cultivo+" and id_zona_agroclimatica = "+id_zona);
				}else{
					err.SetCodigo("RelZonaRegadioCultivo-LoadRelZonaRegadioCultivo-int?-int?-1");
					return false;	
				}
			}else{
				err.SetCodigo("RelZonaRegadioCultivo-LoadRelZonaRegadioCultivo-int?-int?-2");
				return false;
			}
		}
		


		/// <summary>
		/// Cleaning first resets every field and also empties err, so earlier error codes are lost.
		/// The id is cast directly, so the row value must be a boxed int or null, or the cast
		/// throws.
		/// </summary>
		public bool LoadRelZonaRegadioCultivo(Hashtable datos)
		{
			CleanRelZonaRegadioCultivo();
			
			// Id
			A_Id = (int?)datos["id"];
			
			// Each date entry must be non-null because ToString is called on it. Empty text stands
			// for a NULL column and leaves the day null, while other text must parse as an
			// integer.
			if(datos["fecha1"].ToString().Length>0)
			{
				A_fecha1 = int.Parse(datos["fecha1"].ToString());
			}

			if(datos["fecha2"].ToString().Length>0)
			{
				A_fecha2 = int.Parse(datos["fecha2"].ToString());
			}

			if(datos["fecha3"].ToString().Length>0)
			{
				A_fecha3 = int.Parse(datos["fecha3"].ToString());
			}

			if(datos["fecha4"].ToString().Length>0)
			{
				A_fecha4 = int.Parse(datos["fecha4"].ToString());
			}

			if(datos["fecha5"].ToString().Length>0)
			{
				A_fecha5 = int.Parse(datos["fecha5"].ToString());
			}
			
			// The related objects are loaded by id, their return values are ignored, and so this
			// method returns true even if a lookup fails.
			A_obj_Cultivo.LoadCultivo(int.Parse(datos["id_cultivo"].ToString()));
			A_obj_TipoCalculo.LoadTipoCalculo(int.Parse(datos["id_tipo_calculo"].ToString()));
			A_obj_ZonaRegadio.LoadZonaRegadio(int.Parse(datos["id_zona_agroclimatica"].ToString()));
			
			return true;
		}


		/// <summary>
		/// The related objects are cleaned in place, so references already handed out by
		/// GetCultivo, GetTipoCalculo or GetZonaRegadio also see the cleared state.
		/// </summary>
		public void CleanRelZonaRegadioCultivo()
		{
			A_Id=null;
			A_fecha1 = null;
			A_fecha2 = null;
			A_fecha3 = null;
			A_fecha4 = null;
			A_fecha5 = null;
			A_obj_Cultivo.CleanCultivo();
			A_obj_TipoCalculo.CleanTipoCalculo();
			A_obj_ZonaRegadio.CleanZonaRegadio();
			err.Clean();
		}

		/// <summary>
		/// Fails with an error code when A_Id is null or no longer in the table. After a successful
		/// delete the in-memory state, A_Id included, is left unchanged.
		/// </summary>
		public bool DeleteRelZonaRegadioCultivo()
		{
			if(ExisteRelZonaRegadioCultivo(A_Id))
			{
				database.SetDelete("rel_zona_regadio_cultivo");
				database.SetWhere("id = "+A_Id);
				if(database.EjecutaDelete()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
				return true;
			}else{
				err.SetCodigo("RelZonaRegadioCultivo-DeleteRelZonaRegadioCultivo-1");
				return false;
			}
			
		}

		#endregion



		
	}
}
