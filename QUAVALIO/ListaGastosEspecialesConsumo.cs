namespace QUAVALIO
{
/// <summary>
/// clase para gestionar una lista de gasto especial de consumo, 
/// </summary>
public class ListaGastosEspecialesConsumo: ListaPadre 
	{
	 /// <summary>
		/// constructor de la clase
		/// </summary>
		public ListaGastosEspecialesConsumo()
		{
		  //atributos a seleccionar
		  this.SetSelect("id, nombre, descripcion, cuenta_contabilidad, id_facturacion, fecha_inicio, fecha_fin, tipo_consumo, filtrounidades");
		  // tabla a usar
		  this.SetFrom("gasto_especial_consumo","","");
		  // These three settings name the loader used by GetLista to turn each row into an object;
		  // the cast below depends on them.
		  this.const_lista.SetMetodo("LoadGastoEspecialConsumo");
		  this.const_lista.SetClase("GastoEspecialConsumo");
		  this.const_lista.SetLibreria("GastoEspecialConsumo.dll");
		}	  
	/// <summary>
	/// metodo que devuelve la lista con gastos especiales de consumo encontradas
	/// </summary>
	/// <returns></returns>
	public GastoEspecialConsumo[] LoadGastoEspecialConsumo()
	  {
	     // definición de variables
		 GastoEspecialConsumo[] l_ges= new GastoEspecialConsumo[0];
		 object[] objects = new object[0];
		 // Starts empty so Length is zero if nothing is assigned.
		 int i=0;
		// se recuperan los gastos encontrados de la petición
		 try//control de errores
		 {
		   objects = this.const_lista.GetLista();
		 }// en caso de peticion erronea lanza el fallo
		catch 
		 {
		    // A failed query and an empty result both return null, not an empty array; callers
		    // tell them apart only by the code suffix -1 or -2.
		    base.err.SetCodigo("ListaGastosEspecialesConsumo-LoadGastoEspecialConsumo-1");
			return null;
		 }
		// si la peticion ha encontrado objetos
		if (objects.Length>0)
		   {
		    // se busca el espacio
	        l_ges=new GastoEspecialConsumo[objects.Length];
		    // se guardan los gastos
	        for (i=0;i< objects.Length;i++)
		      {
		       // Each row comes back as a GastoEspecialConsumo built by LoadGastoEspecialConsumo
		       // from the configured library, so this cast fails with an exception if that
		       // configuration changes.
		       l_ges[i]= (GastoEspecialConsumo)objects[i];
		      }
		    return l_ges;
		   }// en caso contrario se indica el error
		   else
		   {
		    base.err.SetCodigo("ListaGastosEspecialesConsumo-LoadGastoEspecialConsumo-2");
		    return null;
		   }
	  } // fin del metodo LoadGastoEspecialConsumo
  }// fin de la clase ListaGastosEspecialesConsumo
}
