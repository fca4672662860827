using System;
using System.Runtime.Serialization;
using log4net;

namespace QUAVALIO
{
	[Serializable]
	public class UsoUsuarioAgua : UsoUsuario, ISerializable
    {
        private static ILog _logger = LogManager.GetLogger("UsoUsuarioAgua"); 

		/// <summary>
		/// Parameterless constructor
		/// </summary>
		public UsoUsuarioAgua(): base()
		{
            // The active-state table and the data table are the only things this class changes
            // from UsoUsuario; the identifiers and dates live in the base fields.
            tabla_activo="usuario_agua_activo";
            tabla_datos="rel_uso_usuario_agua";
		}

        /// <summary>
        /// Deserializing through this constructor restores none of the values written by
        /// GetObjectData and does not set the table names, so a deserialized instance keeps only
        /// what the base class sets.
        /// </summary>
        protected UsoUsuarioAgua(SerializationInfo info, StreamingContext context)
        {
        }

        //cuando te serializan rellenan esa variable
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Uso", A_Id_Uso);
            info.AddValue("Usuario", A_Id_Usuario);
            info.AddValue("FechaAlta", A_Fecha_Alta);
            info.AddValue("FechaBaja", A_Fecha_Baja);
            info.AddValue("Id", A_Id);
            // The active state is read through the base method rather than a stored field.
            info.AddValue("Activo", base.GetEstadoUsuario());
        }




        /// <summary>
        /// Gets the IdUsuarioAgua
        /// </summary>
        /// <returns>An Int32 value.</returns>
        public int? GetIdUsuarioAgua()
        {
            return A_Id_Usuario;
        }

        /// <summary>
        /// Sets the IdUsuarioAgua
        /// </summary>
        /// <param name="value">An Int32 value.</param>
        public void SetIdUsuarioAgua(int value)
        {
            // Only a non-null value can be set, although the getter can return null.
            A_Id_Usuario = value;
        }

        /// <summary>
        /// Gets the IdUsoUsuarioAgua
        /// </summary>
        /// <returns>An Int32 value.</returns>
        public int? GetIdUsoUsuarioAgua()
        {
            return A_Id_Uso;
        }

        /// <summary>
        /// Sets the IdUsoUsuarioAgua
        /// </summary>
        /// <param name="value">An Int32 value.</param>
        public void SetIdUsoUsuarioAgua(int value)
        {
            A_Id_Uso = value;
        }
	}
}
