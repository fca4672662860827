/*
 * Adapts UsoUsuario to the expenses user by giving it its own active-flag and relation table
 * names, typed accessors for the user and use ids, and serialization of those fields plus the
 * current active state.
 */
namespace QUAVALIO
{
    // Serializacion.
	using System;
    using System.Runtime.Serialization;
    
    using log4net;
    [Serializable()]
    public class UsoUsuarioGastos : UsoUsuario, ISerializable		
	{
		
		/// <summary>
		/// Sets the two inherited table-name fields that set this subclass apart from other
		/// UsoUsuario variants.
		/// </summary>
		public UsoUsuarioGastos() {
			tabla_activo = "usuario_gastos_activo";
			tabla_datos = "rel_uso_usuario_gastos";
		}
		
        protected UsoUsuarioGastos(SerializationInfo info, StreamingContext context)
        {
         }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Uso", A_Id_Uso);     
            info.AddValue("Usuario", A_Id_Usuario);   
            info.AddValue("FechaAlta", A_Fecha_Alta);
            info.AddValue("FechaBaja", A_Fecha_Baja);        
            info.AddValue("Id",A_Id );
            // Activo is computed by GetEstadoUsuario when serialization runs, not copied from a
            // stored field.
            info.AddValue("Activo",GetEstadoUsuario());

        }		
		/// <summary>
		/// The inherited id is nullable, so this returns null while unset.
		/// </summary>
		public int? GetIdUsuarioGastos()
		{
			return A_Id_Usuario;
		}

		public void SetIdUsuarioGastos(int value)
		{
			A_Id_Usuario = value;
		}
		
		public int? GetIdUsoUsuarioGastos()
		{
			return A_Id_Uso;
		}

		public void SetIdUsoUsuarioGastos(int value)
		{
			A_Id_Uso = value;
		}
		
		
       private static readonly ILog _logger =  LogManager.GetLogger("UsoUsuarioAgua");
		
	}
}
