/*
 * Builds arrays and lists of municipality rows from the municipio table, using query settings
 * inherited from ListaPadre. The constructor stores the select, table, loader method, class and
 * library names in const_lista, with the row order read from Municipio_conf.xml. LoadMunicipios
 * runs that stored query, while LoadMunicipiosDesplegable runs its own query with a
 * caller-supplied filter.
 */
using System;
using System.Linq;
using System.Data.OleDb;



namespace QUAVALIO
{
    public class ListaMunicipios:ListaPadre
    {
        public ListaMunicipios()
            : base()
        {
            string select = "distinct municipio.id, municipio.nombre, municipio.codigo_catastral, municipio.id_provincia";
            string from = "municipio";

            const_lista.SetSelect(select);
            const_lista.SetFrom(from, "", "");
            const_lista.SetMetodo("LoadMunicipio");
            const_lista.SetClase("Municipio");
            const_lista.SetLibreria("Municipio.dll");

            SetOrderBy(Utilidades.GetOrdenLista("Municipio_conf.xml"));
        }

        public Municipio[] LoadMunicipios()
        {
            // Starting with a zero-length array means an empty result returns an empty array
            // rather than null.
            Municipio[] ma = new Municipio[0];

            object[] oa;
            try
            {
                oa = const_lista.GetLista();
            }
            catch
            {
                // Any failure in GetLista records this error code in err and returns null, so
                // callers must tell null apart from empty.
                err.SetCodigo("ListaMunicipios-LoadMunicipios-1");
                return null;
            }
                if (oa.Length > 0)
                {
                    ma = new Municipio[oa.Length];
                    for (int i = 0; i < oa.Length; i++)
                    {

                        // This cast throws if GetLista yields anything other than a Municipio.
                        ma[i] = (Municipio)oa[i];
                    }
                }
                return ma;
        }

        public System.Collections.ArrayList LoadMunicipiosDesplegable(String where)
        {
            System.Collections.ArrayList al;

            string s1 = "distinct id, nombre, codigo_catastral, id_provincia";
            string f = "municipio";
            // This reads the same order file as the constructor, so both queries sort alike.
            string o = Utilidades.GetOrdenLista("Municipio_conf.xml");

            al = GenerarListaArray(s1, f, where, o);

            return al;
        }
    }
}
