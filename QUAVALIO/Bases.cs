/*
 * Keeps a name field that is saved and restored through the "Nombre" serialization key, and
 * switches the active database through the shared Configuracion instance.
 */
namespace QUAVALIO {
    using System;
    using System.Data.SqlClient;
    using System.Runtime.Serialization;
    
    [Serializable]
    public class Bases : CapaNegocioBase, ISerializable {
		private string A_Nombre;

		#region Constructor
		protected Bases(SerializationInfo info, StreamingContext context) {
			A_Nombre = info.GetString("Nombre"); 
		}

		/// <summary>
		/// The key written here must match the one read by the deserialization constructor, or the
		/// name is lost on restore.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("Nombre", A_Nombre);
		}


        public Bases() {
			// Defaults
			A_Nombre = "test";
 
        }
		#endregion

        #region Metodos

        /// <summary>
        /// Passes back SetBaseDeDatos's result and leaves A_Nombre unchanged.
        /// </summary>
        public bool SeleccionarBaseDeDatos(string Nombre) {
            QUAVALIO.Configuracion configuracion;
            configuracion = QUAVALIO.Configuracion.Instance;
            if (configuracion.SetBaseDeDatos(Nombre)) {
                return true;
            }
            else {
                return false;
            }
        }
        #endregion
 

    }
}
