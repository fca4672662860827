/*
 * Keeps a description string whose maximum length is read from an XML config file once and shared
 * by every instance through static fields. The constructor loads the limit, and SetDescripcion
 * checks each new value against it.
 */
namespace QUAVALIO
{
	using System;
	public class SecundarioGeneral : SecundarioLinea
	{

		#region Section Principal

		public SecundarioGeneral()
		{
			InitParameters();
		}
		//Init Parameters ************************************
		private void InitParameters()
		{
			string path_document = "SecundarioGeneral_conf.xml";

			// The flag is static, so only the first instance reads the file and later instances
			// reuse the cached limit.
			if (check_init == false) {
				A_descripcion_tamanyo = Utilidades.GetVariableXml(path_document, "descripcion","tamanyo");
				check_init = true;
			}
		}

		#endregion

		#region Section GenericMethod

		public string GetDescripcion()
		{
			return A_descripcion;
		}

		public bool SetDescripcion(string descripcion)
		{
			bool status_Setdescripcion;
			// A limit of 50 accepts 50 characters and rejects 51. A null limit makes the lifted
			// comparison false, so the value is rejected.
			if((descripcion.Length <= A_descripcion_tamanyo) && (A_descripcion_tamanyo != null)) {
				A_descripcion = descripcion;
				status_Setdescripcion = true;
			}
			else {
				// On rejection the previous description is kept, and the error code is recorded on
				// err.
				err.SetCodigo("SecundarioGeneral-SetDescripcion-1");
				status_Setdescripcion = false;
			}
			return status_Setdescripcion;
		}
		/// Limpia la clase
		public void CleanSecundarioGeneral()
		{
			A_descripcion = "";
			err.Clean();
			return;
		}

		#endregion

		#region Section Attribute
		protected string A_descripcion = "";
		#endregion

		#region Section AttributeStatic
		static int? A_descripcion_tamanyo = null;
		static bool check_init = false;
		#endregion


	}
}
