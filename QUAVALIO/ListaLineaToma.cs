using System.Collections;
using System.Data.Odbc;
namespace QUAVALIO
{
    /// <summary>
    /// Lista de líneas de toma.
    /// </summary>
    public class ListaLineaToma: ListaPadre
    {
        /// <summary>
        /// The constructor fixes the query to distinct rows of linea_toma. It names LoadLineaToma
        /// in LineaToma.dll as what builds each object, so renaming that class, method or library
        /// breaks loading.
        /// </summary>
        public ListaLineaToma()
            : base()
		{
            base.SetSelect("distinct *");
            base.SetFrom("linea_toma", "", "");
            const_lista.SetMetodo("LoadLineaToma");
            const_lista.SetClase("LineaToma");
            const_lista.SetLibreria("LineaToma.dll");		
        }

        /// <summary>
        /// Devuelve los nombres de las líneas de toma junto con su id de forma ordenada alfabéticamente
        /// </summary>
        /// <param name="cadenaSelect">Cláusula select</param>
        /// <param name="cadenaFrom">Cláusula from</param>
        /// <param name="cadenaWhere">Cláusula where</param>
        /// <returns>Nombres de las líneas de toma ordenados alfabéticamente </returns>
        public System.Collections.ArrayList LoadLineaTomaDesplegable(string cadenaSelect, string cadenaFrom, string cadenaWhere)
        {
            // Sorting is always by nombre, whatever the caller passes, so selectors list lines
            // alphabetically.
            string cadenaOrderBy = "nombre";
            System.Collections.ArrayList listaObjetosDesplegable = base.GenerarListaArray(cadenaSelect, cadenaFrom, cadenaWhere, cadenaOrderBy);
            return listaObjetosDesplegable;
        }

        /// <summary>
        /// Lineas de toma de la consulta ejecutada (EjecutaSelect); null si falla la carga.
        /// </summary>
        public LineaToma[] LoadLineaToma()
        {
            LineaToma[] resultado = new LineaToma[0];
            object[] lista = new object[0];
            try
            {
                lista = const_lista.GetLista();
            }
            catch
            {
                err.SetCodigo("ListaLineaToma-LoadLineaToma-1");
                return null;
            }
            if (lista.Length > 0)
            {
                resultado = new LineaToma[lista.Length];
                for (int i = 0; i < lista.Length; i++)
                    resultado[i] = (LineaToma)lista[i];
            }
            return resultado;
        }
	}
}
