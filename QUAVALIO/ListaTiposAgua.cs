
/*
 * Builds a list query over id and nombre of tipo_agua and turns the objects it returns into a
 * TipoAgua array.
 */
namespace QUAVALIO
{
    public class ListaTiposAgua : ListaPadre
    {
        public ListaTiposAgua() : base()
        {
            this.SetSelect("id,nombre");
            base.SetFrom("tipo_agua", "", "");
            this.const_lista.SetMetodo("LoadTipoAgua");
            this.const_lista.SetClase("TipoAgua");
            this.const_lista.SetLibreria("TipoAgua.dll");
        }
        public TipoAgua[] LoadTiposAgua()
        {
            TipoAgua[] pseToReturn = new TipoAgua[0];
            object[] o;
            try
            {
                o = this.const_lista.GetLista();
            }
            catch
            {
                // Any exception from GetLista is recorded as this error code and yields null,
                // unlike an empty result, which yields a zero-length array.
                this.err.SetCodigo("ListaTipoAgua-LoadTiposAgua-1");
                return null;
            }
            if (o.Length > 0)
            {
                pseToReturn = new TipoAgua[o.Length];
                // Each element must be a TipoAgua, or the cast throws.
                for (int i = 0; i < o.Length; i++)
                    pseToReturn[i] = (TipoAgua)o[i];
            }
            return pseToReturn;
        }        
    }
}
