using log4net;
using System;
using QUAVALIO;
using System.Runtime.Serialization;
using System.Collections;

namespace QUAVALIO
{
	/// <summary>
	/// Object CadorSuceso
	/// </summary>

	[Serializable]
	public class CadorSuceso : CapaNegocioBase, ISerializable
	{
		#region Atributos de Objeto y Encapsulación
		private int? A_Numero = null;

		private DateTime? A_Fecha = null;

		private string A_Hora="";

		private int A_Tipo=0;

		private string A_Tipo_S="";

		private int? A_Peticion = null;

		private string A_Descripcion="";

		private static readonly ILog _logger = LogManager.GetLogger("CadorSuceso");

		#endregion 
		#region Constructores
		
		/// <summary>
		/// Constructor used by the .Net framework.
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="context">StreamingContext</param>
		protected CadorSuceso(SerializationInfo info, StreamingContext context) : base()
		{
		}

		/// <summary>
		/// Serializes the object to the specified SerializationInfo.
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="context">context</param>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Numero", A_Numero);
			info.AddValue("Fecha", A_Fecha);
			info.AddValue("Hora", A_Hora);
			// The readable label is written under "Tipo", not the numeric code, so a reader of
			// this data sees the outcome text.
			info.AddValue("Tipo", A_Tipo_S);
			info.AddValue("Peticion", A_Peticion);
			info.AddValue("Descripcion", A_Descripcion);
			info.AddValue("Error", err);

	  	}

		public CadorSuceso() : base()
		{
		}
		#endregion
		#region Constructor methods
	    /// <summary>
        /// Buscamos un CADORSUCESO en la Base de Datos
        /// </summary>
		private bool ExisteCadorSucesoByWhere(string where)
		{
			bases.SetSelect("*");
			bases.SetFrom("sucesos","","");

			bases.SetWhere(where);
			
			this.rs_query=bases.EjecutaSelect();

			this.err.AddListaErrores(bases.GetError().GetLista());

			return Utilidades.TieneElementos(this.rs_query);
		}
		/// <summary>
		/// ExisteCadorSuceso	By Id
		/// </summary>
		private bool ExisteCadorSuceso( string id)
		{
			// Single quotes are doubled so the id stays inside the quoted literal; a null id
			// becomes an empty string and matches "numero = ''".
			string idSeguro = id == null ? "" : id.Replace("'", "''");
			return ExisteCadorSucesoByWhere("numero = '"+idSeguro+"'");
		}
		/// <summary>
		/// Loads a CadorSuceso by Id
		/// </summary>
		public bool LoadCadorSuceso(string id)
		{
			bool ok=false;
			if(ExisteCadorSuceso(id))
			{
				this.err.AddListaErrores(bases.GetError().GetLista());
				ok=LoadCadorSuceso(Utilidades.LeerArray(rs_query));
			}
			else { err.SetCodigo("CadorSuceso-LoadCadorSuceso");}

            return ok;
		}
		
		/// <summary>
		/// Cleans the attributes of an Object CadorSuceso 
		/// </summary>
		public void CleanCadorSuceso()
		{
			this.A_Numero=null;this.A_Fecha=null;this.A_Hora="";this.A_Tipo=0;this.A_Tipo_S="";this.A_Peticion=null;this.A_Descripcion="";
			this.err.Clean();
		}
	

		/// <summary>
		/// Fills the attributes of an object CadorSuceso 
		/// by using an Hashtable
		/// </summary>
		public bool LoadCadorSuceso( Hashtable datos)
		{
			string[] Matriz_tipo = new string [6] { "todo correcto", "error base de datos", "error conexión", "otros errores", "error padron regantes", "error PAC" };

			// Clearing first also empties the error list, so errors gathered during the existence
			// check are dropped once a row loads.
			CleanCadorSuceso();

			// Each column is read with ToString, so a missing key throws NullReferenceException
			// before the method returns true.
			this.A_Numero=Convert.ToInt32(datos["numero"].ToString());
			this.A_Fecha=DateTime.Parse(datos["fecha"].ToString());
			this.A_Hora=datos["hora"].ToString();
			this.A_Tipo=Convert.ToInt32(datos["tipo"].ToString());
			// The type code indexes the label table directly, so only 0 to 5 map; any other value
			// throws IndexOutOfRangeException. The label keeps a trailing space.
			this.A_Tipo_S= Matriz_tipo[ Convert.ToInt32( datos["tipo"].ToString() ) ] +" ";
			this.A_Peticion=Convert.ToInt32(datos["peticion_a_cador"].ToString());
			this.A_Descripcion=datos["descripcion"].ToString();
			return true;
		}

		#endregion

	}
}
