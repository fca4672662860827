using System;
using System.Collections;

namespace QUAVALIO
{
    /************************************************
     Clase: ListaSigConsumoHectarea
     Basado en la clase de negocio CapaNegocioBase
     Clase para obtener los objetos de tipo SigConsumoHectarea
     de la base de datos.
     ************************************************/
    public class ListaSigConsumoHectarea : CapaNegocioBase
    {
        public ListaSigConsumoHectarea()
        {
            
        }

        /// <summary>
        /// Returns null, not an empty array, when the query yields no rows.
        /// </summary>
        public SigConsumoHectarea[] GetConsumoHectarea()
        {
            String consulta = "";
            // Ratio of sums per cadastral plot: each use adds its concession total plus its
            // metered volume, nulls count as 0, and the result is divided by the summed irrigated
            // area. Example: uses 300+100 and 200 over areas 2 and 3 give 600/5 = 120.
            consulta = "SELECT Sum(coalesce(rel_concesion_uso.consumo_total,0)+ coalesce(consumo_uso_contador.volumen_consumo,0))/Sum(parcela.sup_riego)as consumo,parcela.id_catastro as parcela";                 
            // The INNER JOIN on uso_agricola keeps only agricultural uses; the LEFT JOINs keep
            // uses that have no meter reading or no concession.
            consulta += " FROM (parcela inner join uso on (parcela.id=uso.id_parcela) LEFT JOIN consumo_uso_contador ON (uso.Id = consumo_uso_contador.id_uso) INNER JOIN uso_agricola ON (uso.Id = uso_agricola.id_uso) ";
            consulta += "LEFT JOIN rel_concesion_uso LEFT JOIN concesion ON (rel_concesion_uso.id_concesion = concesion.Id) ON uso.id = rel_concesion_uso.id_uso) GROUP BY parcela.id_catastro;";

            // The column list must match the aliases in the SELECT, since each row is read back by
            // these keys.
            ArrayList beneficiosStats = database.EjecutaSelect(consulta, "consumo,parcela");
            err.AddListaErrores(database.GetError().GetLista());

            //Si hay datos disponible
            if (beneficiosStats.Count > 0)
            {
                SigConsumoHectarea[] resultado = new SigConsumoHectarea[beneficiosStats.Count];
                
                int i = 0;
                foreach (Hashtable hash in beneficiosStats)
                {
                    SigConsumoHectarea sigConsumo = new SigConsumoHectarea();
                    // Parsing depends on the current culture's decimal separator.
                    sigConsumo.A_consumoHectarea = Double.Parse(hash["consumo"].ToString());
                    sigConsumo.A_idCatastro = hash["parcela"].ToString();
                    resultado[i] = sigConsumo;
                    i++;
                }
                return resultado;
            }
            else
                return null;
        }
    }
}
