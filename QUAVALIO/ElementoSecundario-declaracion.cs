using System;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Description résumée de ElementoSecundario.
	/// </summary>
	[Serializable]
	public partial class ElementoSecundario : CapaNegocioBase, ISerializable
	{
		private int?	A_id = null;
		private string	A_descripcion = "";
		private string	A_tipo = "";


		/// <summary>
		/// Shared by every instance; null until some code sets a size.
		/// </summary>
		private static int? A_descripcion_tamanyo = null;
		private static int? A_tipo_tamanyo = null;

		private static bool check_init = false;


		#region Constructor
		public ElementoSecundario()
		{
			InitParameters();
		}

		#endregion Constructor

		#region implementación de ISerializable

		/// <summary>
		/// Constructor
		/// </summary>
		protected ElementoSecundario(SerializationInfo info, StreamingContext context){
		}
		/// <summary>
		/// Método para poder almacenar los datos de una instancia de 
		/// la clase. El almacenamiento se realiza en el parámetro info
		/// de tipo SerializationInfo
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info,StreamingContext context){
			// These key names are what readers of the stored data look up, so renaming one breaks
			// data written earlier.
			info.AddValue("Id",A_id);
			info.AddValue("Descripcion",A_descripcion);
			info.AddValue("Tipo",A_tipo);
			// err is inherited from CapaNegocioBase, so the base error state is stored with the
			// fields.
			info.AddValue("Error",err);
		}

		#endregion
	}
}
