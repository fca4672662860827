/*
 * Builds a bank list from the "banco" table (id, name, bic) and returns its rows as Banco objects.
 * The constructor sets the columns, source, load target and sort order. It must run before
 * LoadBancos, which reads const_lista and casts each row.
 */
using System;

namespace QUAVALIO
{
    /// <summary>
    /// Lista de bancos.<br></br>
    /// </summary>
    public class ListaBancos : ListaPadre
    {
        /// <summary>
        /// Constructor de la lista de bancos
        /// </summary>
        public ListaBancos()
            : base()
        {
            SetSelect("id, nombre, bic");
            SetFrom("banco", "", "");
            const_lista.SetMetodo("LoadBanco");
            const_lista.SetClase("Banco");
            const_lista.SetLibreria("banco.dll");
            // Sort order is read from Banco_conf.xml, not fixed in code.
            SetOrderBy(Utilidades.GetOrdenLista("Banco_conf.xml"));
        }
        /// <summary>
        /// Obtener todos los bancos, ordenados por nombre.<br></br>
        /// </summary>
        /// <returns>Un array de Bancos.</returns>
        public Banco[] LoadBancos()
        {
            // Zero rows leave this empty array, so callers get an empty result instead of null.
            Banco[] bancos = new Banco[0];

            try
            {
                object[] obj_result = const_lista.GetLista();
                if (obj_result.Length > 0)
                {
                    bancos = new Banco[obj_result.Length];
                    for (int i = 0; i < obj_result.Length; i++)
                    {
                        // A result that is not a Banco throws here and is handled by the catch
                        // below.
                        bancos[i] = (Banco)obj_result[i];                      
                    }
                    
                }
            }
            catch (Exception)
            {
                err.SetCodigo("ListaBancos-LoadBancos-1");
                // On failure, null plus the error code distinguishes an error from an empty list.
                return (null);
            }

            return (bancos);
        }
    }
}
