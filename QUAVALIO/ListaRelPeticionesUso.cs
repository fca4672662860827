/*
 * Loads rows of rel_peticion_uso and returns them as a RelPeticionUso array. The constructor sets
 * the columns and table, then gives const_lista the method, class and library names.
 * LoadRelPeticionUso then asks const_lista for the objects and copies them into a typed array.
 */
using System.Data.SqlClient;
using QUAVALIO;

namespace QUAVALIO
{
    public class ListaRelPeticionesUso : ListaPadre
    { 
        public ListaRelPeticionesUso()
        {
            SetSelect("id, id_peticion, id_uso, dias_uso, horas_uso, consumo_total");
            SetFrom("rel_peticion_uso", "", "");
            
            const_lista.SetMetodo("LoadRelPeticionUso");
            const_lista.SetClase("RelPeticionUso");
            const_lista.SetLibreria("RelPeticionUso.dll");

        }   
        /// <summary>Puebla un vector con los Objetos RelPeticionUso
        /// y lo devuelve.</summary>
        public RelPeticionUso[] LoadRelPeticionUso()
        {
            RelPeticionUso[] relaciones = new RelPeticionUso[0];
            
            object[] objetos = new object[0];

            try
            {
                objetos = const_lista.GetLista();//carga objetos instanciados de clase RelPeticionUso
            }   
            catch
            {
                // Any exception from GetLista is swallowed; callers see only null plus error code
                // suffix -1.
                this.err.SetCodigo("ListaRelPeticionesUso-LoadRelPeticionUso-1");
                return null;
            }

            if (objetos.Length > 0)
            {
                relaciones = new RelPeticionUso[objetos.Length];

                for (int j = 0; j < objetos.Length; j++)
                {
                    // This cast sits outside the try, so an element of another type throws here
                    // instead of setting an error code.
                    relaciones[j] = (RelPeticionUso)objetos[j];
                }
                return relaciones;
            }
            // No rows also returns null, so callers tell it from a load failure only by suffix -2
            // versus -1.
            this.err.SetCodigo("ListaRelPeticionesUso-LoadRelPeticionUso-2");

            return null;
        }
	}
}
