/*
 * Holds an incident's id, date, name and description. The name and description setters check
 * length against limits read from an XML file. Every setter returns a success flag, and rejected
 * values leave the field unchanged and set an error code. The constructor loads the limits before
 * any setter can use them.
 */
using System;

namespace QUAVALIO
{
	public class Incidencia : CapaNegocioBase    
	{
		// Inicialización de los tamaños de las columnas de la tabla
		protected static bool check_init = false;
		protected void InitParameters()
		{
			// The flag and the limits are static, so only the first instance created reads the XML
			// file and later instances reuse its values.
			if (check_init == false)
			{
				string NombreArchivoConfiguracion = "Incidencia_conf.xml";
					check_init = true;A_Nombre_tamanyo = Utilidades.GetVariableXml(NombreArchivoConfiguracion,"Nombre","tamanyo");
				A_Descripcion_tamanyo = Utilidades.GetVariableXml(NombreArchivoConfiguracion,"Descripcion","tamanyo");
			}	
		}

		public bool SetId(int? p_Id)
		{
			if (p_Id != null)
			{
				A_Id = p_Id;
				return true;
			}
			else
			{
				err.SetCodigo("Incidencia-SetId-1");
				return false;
			}
		}

		public int? GetId()
		{
			return A_Id;
		}
		public bool SetDescripcion(string p_Descripcion)
		{
			
			// A length equal to the limit passes. With a limit of 100, 100 characters are accepted
			// and 101 are rejected. A null limit rejects every value.
			if ((!(p_Descripcion.Length > A_Descripcion_tamanyo)) && A_Descripcion_tamanyo != null)
			{
				A_Descripcion = p_Descripcion;
				return true;
			}
			else
			{
				err.SetCodigo("Incidencia-SetDescripcion-1");
				return false;
			}
		}

		public string GetDescripcion()
		{
			return A_Descripcion;
		}
		public bool SetNombre(string p_Nombre)
		{
			
			// Same rule as the description setter, using the name limit.
			if ((!(p_Nombre.Length > A_Nombre_tamanyo)) && A_Nombre_tamanyo != null)
			{
				A_Nombre = p_Nombre;
				return true;
			}
			else
			{
				err.SetCodigo("Incidencia-SetNombre-1");
				return false;
			}
		}

		public string GetNombre()
		{
			return A_Nombre;
		}
		public bool SetFecha(Nullable<DateTime> p_Fecha)
		{

			// Any value is accepted, including null.
			A_Fecha = p_Fecha;
			return true;
		}

		public Nullable<DateTime> GetFecha()
		{
			return A_Fecha;
		}
		
		/// Variables internas a la clase
		protected int? A_Id = null;
		protected DateTime? A_Fecha = null;
		protected string A_Nombre = "";
		protected string A_Descripcion = "";

		public Incidencia()        //Constructor
		{
			InitParameters();
		}

		protected static int? A_Nombre_tamanyo = null;
		protected static int? A_Descripcion_tamanyo = null;
	}
}
