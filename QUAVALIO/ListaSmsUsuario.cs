namespace QUAVALIO
{
	/// <summary>
	/// Lista de los registros de la tabla sms_numeros
	/// </summary>
	public class ListaSmsUsuario : ListaPadre
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ListaSmsUsuario() 
		{
			string setSelect="sms_numeros.* ";
			string setFrom="sms_numeros";
			const_lista.SetSelect(setSelect);
			const_lista.SetFrom(setFrom, "", "");

			const_lista.SetMetodo("LoadSmsUsuario");
			const_lista.SetClase("SmsUsuario");
			const_lista.SetLibreria("SmsUsuario.dll");
		}
		/// <summary>
		/// Carga la lista de SmsUsuario
		/// </summary>
		/// <returns>SmsUsuario</returns>
		public SmsUsuario[] LoadSmsUsuario()
		{

			SmsUsuario[] vDatos=new SmsUsuario[0];
			
			object[] vSal=new object[0];
			try
			{
				vSal=const_lista.GetLista();
			}
			catch
			{
				// On a load failure the caller gets null, not an empty array, and the error code
				// is left on err.
				err.SetCodigo("ListaSmsUsuario-LoadSmsUsuario-1");
				return null;
			}
			// An empty result returns the zero-length array set above, so null only ever means
			// failure.
			if (vSal.Length>0)
			{
				vDatos=new SmsUsuario[vSal.Length];
				for (int i=0;i<vSal.Length ;i++ )
					vDatos[i]=(SmsUsuario)vSal[i];
			}
			return vDatos;
		}


	}
}
