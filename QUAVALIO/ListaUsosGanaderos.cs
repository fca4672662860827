
/*
 * Configures a query over the uso_ganadero table's four columns, then converts what
 * const_lista.GetLista returns into a typed UsoGanadero array; the constructor's setup must run
 * before loading.
 */
namespace QUAVALIO
{
    public class ListaUsosGanaderos : ListaPadre
    {
		public ListaUsosGanaderos()
		{
			string columnas="id_uso, descripcion, hect_equiparadas, nec_agua";
			string tablas="uso_ganadero";

			SetSelect(columnas);
			SetFrom(tablas,"","");
            const_lista.SetMetodo("LoadUsoGanadero");
            const_lista.SetClase("UsoGanadero");
            const_lista.SetLibreria("UsoGanadero.dll");
        }
        public UsoGanadero[] LoadUsoGanadero(){
            // Stays empty when nothing is returned, so callers get a zero-length array rather than
            // null.
            UsoGanadero[] UsoGanaderos= new UsoGanadero[0];
            object[] getUsosGanaderos;
            try{
                getUsosGanaderos=const_lista.GetLista();
            }catch{
                // Failure is signalled by the error code and a null return.
                err.SetCodigo("ListaUsosGanaderos-LoadUsosGanaderos-1");
                return null;
            }
            if (getUsosGanaderos.Length>0) {
	        UsoGanaderos= new UsoGanadero[getUsosGanaderos.Length];
	        // Each element is cast directly, so a non-UsoGanadero item throws InvalidCastException
	        // here.
	        for (int i = 0; i < getUsosGanaderos.Length;i++)
			UsoGanaderos[i]=(UsoGanadero)getUsosGanaderos[i];
            }
            return UsoGanaderos;
        }
    }
}
