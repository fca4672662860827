/*
 * Adds a capacity and a type to a hydraulic line and stores them in table linea_aforador, keyed by
 * the parent line's id. Both values are checked against limits read from an XML file. Saving first
 * saves the parent line, then inserts or updates the child row. Loading checks that the row
 * exists, loads the parent line, and then copies the columns into the fields. Deleting refuses any
 * line that still has parents or children, then removes the child row before the parent.
 */
using System;
using System.Xml.Serialization; 
using System.Runtime.Serialization;
using System.Collections;

namespace QUAVALIO
{
	[Serializable]
	public class LineaAforador : LineaHidraulica, ISerializable
	{
		/// <summary>
		/// These limits are shared by every instance. The first constructor call reads them from
		/// LineaAforador_conf.xml, and they are not read again.
		/// </summary>
		static private int? A_Capacidad_Tamanyo;
		static private int? A_Capacidad_PDecimal;
		static private int? A_Capacidad_RSuperior;
		static private int? A_Tipo_Tamanyo;
		static private string A_ElementoRed_Denominacion;
		
		private double? A_Capacidad = null;
		private string A_Tipo = "";
		
		/// <summary>
		/// Static flag, so the XML file is read at most once per process. Changes to it need a
		/// restart.
		/// </summary>
		static private bool check_init = false;
		private void InitParameters()
		{
			if (!check_init)
			{
				string Nombre_Archivo = "LineaAforador_conf.xml";
				A_Capacidad_Tamanyo = Utilidades.GetVariableXml(Nombre_Archivo, "Capacidad", "tamanyo");
				A_Capacidad_PDecimal = Utilidades.GetVariableXml(Nombre_Archivo, "Capacidad", "parteDecimal");
				A_Capacidad_RSuperior = Utilidades.GetVariableXml(Nombre_Archivo, "Capacidad", "rangoSuperior");
				A_Tipo_Tamanyo = Utilidades.GetVariableXml(Nombre_Archivo, "Tipo", "tamanyo");
				
				A_ElementoRed_Denominacion = Utilidades.GetCadenaXml(Nombre_Archivo, "ElementoRed", "Denominacion");
			
				check_init = true;
			}
		}	
		
		// Constructor
		public LineaAforador():base()
		{
			InitParameters();
			// InitParameters must run first, because the element denomination it passes to the
			// base class comes from the configuration.
			base.SetElementoRed(A_ElementoRed_Denominacion);			
		}
		
		// Constructor para la deserialización
		public LineaAforador(SerializationInfo info, StreamingContext context)
		{
		}
		
		// Proceso de serialización
	    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    	{
    		// Base data is written first, then the id, capacity and type under their own keys.
    		base.GetObjectData(info, context);
    		info.AddValue("Id_Linea", A_Id);
    		info.AddValue("Capacidad", A_Capacidad);
    		info.AddValue("Tipo", A_Tipo); 		
   		}
   		
   		
  		public double? GetCapacidad()
  		{
  			return A_Capacidad;
  		}

 		public bool SetCapacidad(double? p_Capacidad)
  		{		
  			// A null capacity is accepted and returns true, but the stored value stays unchanged.
  			if (p_Capacidad == null)
  				return true;
  						
  			if (Utilidades.ComprobarFormatoNumerico(p_Capacidad,A_Capacidad_Tamanyo, A_Capacidad_PDecimal))
  			{	
  				// The upper bound is exclusive and there is no lower bound. For example, with
  				// rangoSuperior 100, 99.9 is stored and 100 fails with code -2.
  				if (p_Capacidad < A_Capacidad_RSuperior)
  				{
					A_Capacidad = p_Capacidad;
					return true;
				}
				else
				{
					err.SetCodigo("LineaAforador-SetCapacidad-2");
					return false;
				}
			}
			else
			{
				err.SetCodigo("LineaAforador-SetCapacidad-1");
				return false;
			}
  		}

  		public string GetTipo()
  		{
  			return A_Tipo;
  		}

 		public bool SetTipo(string p_tipo)
  		{			
			// If the configured size is missing (null), this comparison is false, so every type is
			// rejected.
			if (p_tipo.Length <= A_Tipo_Tamanyo)
			{
				A_Tipo = p_tipo;
				return true;
			}
			else
			{
				err.SetCodigo("LineaAforador-SetTipo-1");
				return false;
			}
  		}
  		
   		// Guardado en Base de Datos
		public bool SaveLineaAforador()
		{
			// The parent line is saved first, and the child row then reuses its id A_Id.
			if (SaveLineaHidraulica())
			{		
				if (A_nuevo) // insertamos un nuevo elemento
				{	
					database.SetInsert("linea_aforador");
					database.SetInsertCampos("id_linea, capacidad, tipo");
					database.SetInsertValores(Utilidades.ComprobarNulo(A_Id)+","+database.DoubleToNumeric(A_Capacidad)+","+Utilidades.ComprobarNulo(A_Tipo));
					if (database.EjecutaInsert() == -1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						// If the child insert fails, the parent row just saved is deleted and the
						// id is cleared, so the object still counts as new.
						DeleteLineaHidraulica();
						A_Id = null;
						return false;
					}
					
					A_nuevo = false;
					
					return true;
				}
				else // modificamos el elemento
				{
					// An update needs an existing child row. Otherwise the save fails with code
					// -1.
					if (ExisteLineaAforador(A_Id)) 
					{
						database.SetUpdate("linea_aforador");
						database.SetModificaciones("capacidad = " + database.DoubleToNumeric(A_Capacidad)+
						                            ", tipo = " + Utilidades.ComprobarNulo(A_Tipo));
						database.SetWhere("id_linea = "+A_Id);
						if (database.EjecutaUpdate() == -1)			
						{
							err.AddListaErrores(database.GetError().GetLista());
							return false;
						}
				
						return true;
					}
					else
					{
						err.SetCodigo("LineaAforador-SaveLineaAforador-1");
						return false;
					}
				}
			}
			else
			{
				err.SetCodigo("LineaAforador-SaveLineaAforador-2");
				return false;
			}
		}
		
		private bool LoadLineaAforadorByWhere(string where)
		{
			database.SetSelect("id_linea, capacidad, tipo");
			database.SetFrom("linea_aforador", "", "");
			database.SetWhere(where);
			bool ok = LoadLineaAforador(Utilidades.LeerArray(database.EjecutaSelect()));
			// Database errors are added even when the load succeeds.
			err.AddListaErrores(database.GetError().GetLista());
			return ok;			
		}
		
		
		private bool LoadLineaAforador(Hashtable datos)
		{
			// Fields are cleared before loading, so a failed parent load leaves an empty object
			// marked as new.
			CleanLineaAforador();
			if (LoadLineaHidraulica((int?)datos["id_linea"]))
			{
				A_Id = (int?)datos["id_linea"];
				// An empty string marks a NULL column, which leaves the capacity null after the
				// clear.
				if (datos["capacidad"].ToString().Length > 0)
				{
					A_Capacidad = Double.Parse(datos["capacidad"].ToString());
				}
				A_Tipo = datos["tipo"].ToString();
														
				A_nuevo = false;
					
				return true;
			}
			else 
			{
				err.SetCodigo("LineaAforador-LoadLineaAforador-1");
				return false;
			}
		}
		
		public bool LoadLineaAforador(int? p_id)
		{		
			if (ExisteLineaAforador(p_id))
			{
				return LoadLineaAforadorByWhere("id_linea = "+p_id);
			}
			else
			{
				err.SetCodigo("LineaAforador-LoadLineaAforador-1");
				return false;		
			}
		}
		
		
		private void CleanLineaAforador()
		{
			A_Id = null;
			
			A_Capacidad = null;
			A_Tipo = "";
			// Marking the object new makes the next save insert instead of update.
			A_nuevo = true;
			err.Clean();
		}
		
		public bool DeleteLineaAforador()
		{
			// A line still linked in the network is refused before anything is deleted (the parent
			// line refuses those).
			if ((A_Id != null) && (ExisteLineaAforador(A_Id)) && GetPadres().Length == 0 && GetHijos().Length == 0)
			{
				database.SetDelete("linea_aforador");
				database.SetWhere("id_linea = "+A_Id);
				
				// Eliminada de la base de datos
				if (database.EjecutaDelete() == -1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
				
				// The child row is removed before the parent row, so the result depends on the
				// parent delete.
				return DeleteLineaHidraulica();
			}
			else
			{
				err.SetCodigo("LineaAforador-DeleteLineaAforador-1");
				return false;
			}
		}
		
		private bool ExisteLineaAforadorByWhere(string where)
		{
			database.SetSelect("id_linea");
			database.SetFrom("linea_aforador", "", "");
			database.SetWhere(where);
			
			bool ok = Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());
			
			return ok;
		}
		
		private bool ExisteLineaAforador(int? id)
		{
			if (id != null)
				return ExisteLineaAforadorByWhere("id_linea = '"+id+"'");
			else
				return false;
		}
		
	}
}
