/*
 * Sets up a list query over the kc_fao_general table and passes a method, class and library name
 * to const_lista, whose GetLista results LoadKcFaoGeneral casts into a typed array. Empty results
 * and failures both return null and leave a distinct code in err.
 */
namespace QUAVALIO
{
    public class ListaKcFaoGeneral : ListaPadre
    {
        public ListaKcFaoGeneral()
        {
            this.SetSelect("id_rel_zona_regadio_cultivo, kc1, kc2, kc3, kc4, kc5");
            this.SetFrom("kc_fao_general", "", "");
            this.const_lista.SetMetodo("LoadKcFaoGeneral");
            this.const_lista.SetClase("KcFaoGeneral");
            this.const_lista.SetLibreria("KcFaoGeneral.dll");
        }
        public KcFaoGeneral[] LoadKcFaoGeneral()
        {
            KcFaoGeneral[] kc_fao_list = new KcFaoGeneral[0];
            try
            {
                object[] kc_fao_object = this.const_lista.GetLista();
                if (kc_fao_object.Length > 0)
                {
                    kc_fao_list = new KcFaoGeneral[kc_fao_object.Length];
                    for (int i = 0; i < kc_fao_object.Length; i++)
                    {
                        // An element that is not a KcFaoGeneral throws InvalidCastException, which
                        // the catch turns into null with code "-1".
                        kc_fao_list[i] = (KcFaoGeneral)kc_fao_object[i];
                    }
                    return kc_fao_list;
                }
                else
                {
                    this.err.SetCodigo("ListaKcFaoGeneral-LoadKcFaoGeneral-2");
                    return null;
                }
            }
            catch
            {
                this.err.SetCodigo("ListaKcFaoGeneral-LoadKcFaoGeneral-1");
                return null;
            }
        }
    }
}
