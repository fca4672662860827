namespace QUAVALIO

{
	// Clase: ListaTiposCultivos.cs.
	// Se define y construye un objeto de tipo ListaTipoCultivo.
	// La clase hereda de ListaPadre.cs.
	// Premisas para ejecutar esta clase: ninguna.

	public class ListaTiposCultivos : ListaPadre
	{
		/// <summary>
		/// Configures the base list to read id, nombre and descripcion from tipo_cultivo; each row
		/// is turned into an object by calling LoadTipoCultivo on class TipoCultivo in
		/// TipoCultivo.dll.
		/// </summary>
		public ListaTiposCultivos()
		{
			this.SetSelect("id, nombre, descripcion");
			this.SetFrom("tipo_cultivo","","");
			this.const_lista.SetMetodo("LoadTipoCultivo");
			this.const_lista.SetClase("TipoCultivo");
			this.const_lista.SetLibreria("TipoCultivo.dll");
		}
		
		public TipoCultivo[] LoadTiposCultivos()
		{
		    TipoCultivo[] arrayvuelta=new TipoCultivo[0];
		    object[] lista=new object[0];


		    // Cargamos la lista.
		    try
		    {
                lista = this.const_lista.GetLista();
            }
            catch
            {
                this.err.SetCodigo("ListaTiposCultivos-LoadTiposCultivos-1");
                   // A failed load returns null, not an empty array, so callers must check for
                   // null.
                   return null;
			}
		      if (lista.Length>0) 
		      { 
		            arrayvuelta=new TipoCultivo[lista.Length];

		      for (int i=0; i<lista.Length; i++)
            {
                // Direct cast: fails if GetLista returns any element that is not a TipoCultivo.
                arrayvuelta[i] = (TipoCultivo)lista[i];
            }

            // Devolvemos el array de objetos.
            return arrayvuelta;
		    }
		      else { this.err.SetCodigo("ListaTiposCultivos-LoadTiposCultivos-2");
                    // No rows also yields null, with a different error code than a load failure.
                    return null;
                    }
		}
	}
} 
