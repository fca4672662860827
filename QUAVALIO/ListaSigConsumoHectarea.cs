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
            // Ratio of sums per cadastral plot: every concession total and metered volume of its
            // agricultural uses counts once, nulls count as 0, and the result is divided by the
            // irrigated area of its parcels, each counted once. Example: 300+100 and 200 on parcels
            // of 2 and 3 ha give 600/5 = 120.
            consulta = "SELECT Sum(uso.consumo)/Sum(parcela.sup_riego)as consumo,parcela.id_catastro as parcela";                 
            // The INNER JOIN on uso_agricola keeps only agricultural uses; the LEFT JOINs keep
            // uses that have no meter reading or no concession.
            consulta += " FROM (parcela inner join (SELECT uso.id_parcela, Sum(coalesce(rel_concesion_uso.consumo_total,0)+ coalesce(consumo_uso_contador.volumen_consumo,0)) as consumo FROM uso LEFT JOIN (SELECT id_uso, Sum(volumen_consumo) as volumen_consumo FROM consumo_uso_contador GROUP BY id_uso) consumo_uso_contador ON (uso.Id = consumo_uso_contador.id_uso) INNER JOIN uso_agricola ON (uso.Id = uso_agricola.id_uso) ";
            consulta += "LEFT JOIN (SELECT rel_concesion_uso.id_uso, Sum(rel_concesion_uso.consumo_total) as consumo_total FROM rel_concesion_uso LEFT JOIN concesion ON (rel_concesion_uso.id_concesion = concesion.Id) GROUP BY rel_concesion_uso.id_uso) rel_concesion_uso ON uso.id = rel_concesion_uso.id_uso GROUP BY uso.id_parcela) uso on (parcela.id=uso.id_parcela)) GROUP BY parcela.id_catastro;";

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
