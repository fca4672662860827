/*
 * Turns JSON text from a remote service into lists of RiegosWeb, DerramaWeb and ParcelasDerramaWeb
 * objects, and reads owners with their parcels' cadastre ids from the local database. The riego
 * and parcel-derrama parsers look up each incoming cadastre id through ParcelaManager and, when a
 * match comes back, mark the item as existing locally and keep the first match's id. getUsuarios
 * builds its query on the inherited database object and keeps the raw rows in rsQuery.
 */
using System;
using System.Collections.Generic;
using log4net;
using log4net.Repository;
using log4net.Config;
using System.Collections;
using Newtonsoft.Json;
using System.Web.UI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Schema;
using System.Dynamic;

namespace QUAVALIO
{
    public class WebAdor: CapaNegocioBase
    {
        private static readonly ILog _logger = LogManager.GetLogger("WebAdor");

        /// <summary>
        /// Rows of the last getUsuarios query, each a Hashtable keyed by column name; replaced on
        /// every call.
        /// </summary>
        private ArrayList rsQuery;

        public WebAdor():base()
        {
        }        


        /**
         * metodo para parsear la informacion recibida, devuelve un arrayList con los objetos de la clase riegosweb
         **/
        public ArrayList getListaRiegos(string response)
        {
            // Parsed as dynamic JSON, so members such as riegos and fechariego are resolved by
            // name only at runtime.
            dynamic json = JsonConvert.DeserializeObject<dynamic>(response);

            _logger.Debug("Recibido del servidor " + response);
            var lista = new ArrayList();
            // One ParcelaManager serves every lookup in the loop.
            ParcelaManager pm = new ParcelaManager();
            foreach (var riego in json.riegos)
            {
                RiegosWeb rw = new RiegosWeb();
                rw.id = riego.id;
                rw.parcela = riego.parcela;
                _logger.Debug("elemento "+riego.id+" - "+riego.parcela+" - "+riego.fechariego);
                // A fechariego that cannot be converted to the type of fecha is only logged,
                // leaving fecha at its default, and the record is still added.
                try
                {
                    rw.fecha = riego.fechariego;
                }
                catch (Exception e)
                {
                    _logger.Debug("Error " + e.ToString());
                    _logger.Debug("elemento " + riego.id + " - " + riego.parcela + " - " + riego.fechariego);
                }
                _logger.Debug("Busco si existe parcela "+(string)riego.parcela);
                // A null result leaves existeAdor and idParcela unset; when several parcels share
                // the cadastre id only the first one's id is kept.
                Parcela[] parcelas = pm.GetListaByIdCatastro((string)riego.parcela);
                if (parcelas != null)
                {
                    rw.existeAdor = true;
                    rw.idParcela = parcelas[0].GetId().Value;
                }

                lista.Add(rw);


            }
            return lista;

        }

        public ArrayList getListaDerramas(string response) {
            dynamic json = JsonConvert.DeserializeObject<dynamic>(response);

            var lista = new ArrayList();

            // Fields are copied as they come, with no local parcel lookup, unlike the other two
            // parsers.
            foreach (var derrama in json.derramas)
            {
                DerramaWeb dw = new DerramaWeb();
                dw.id = derrama.id;
                dw.nombre = derrama.nombre;
                dw.tipo = derrama.tipo;
                dw.totalprocesado = derrama.totalProcesado;
                
                lista.Add(dw);

            }
            return lista;
        }

        public ArrayList getListaParcelasDerrama(string response) {
            string aux;
            dynamic json = JsonConvert.DeserializeObject<dynamic>(response);
            // The top-level tipo applies to every parcel; only the exact value "hectarea" sets ha,
            // so "Hectarea" gives false.
            aux = json.tipo;
            ParcelaManager pm = new ParcelaManager();
            var lista = new ArrayList();

            foreach (var derrama in json.parcelas)
            {
                ParcelasDerramaWeb pdw = new ParcelasDerramaWeb();
                pdw.id = derrama.id;
                pdw.parcela = derrama.parcela;
                pdw.minutos = derrama.minutos;
                pdw.metros = derrama.metros;
                pdw.ha = (aux.Equals("hectarea")) ? true : false;
                _logger.Debug("Busco si existe parcela " + (string)derrama.parcela);
                Parcela[] parcelas = pm.GetListaByIdCatastro((string)derrama.parcela);
                if (parcelas != null)
                {
                    pdw.existeAdor = true;
                    pdw.idParcela = parcelas[0].GetId().Value;
                }
                lista.Add(pdw);
            }
            return lista;
        }

        /**
        * metodo que devuelve una lista con los regantes y los id de catastro de sus parcelas
        **/
        public List<WebRegantesParcelas> getUsuarios() {

            // Coalesce turns a null second surname or name into an empty string so the whole name
            // is not null; apellido1 "Ruiz", apellido2 null, nombre "Ana" gives "Ruiz  Ana" with
            // two spaces. Distinct drops repeated owner and parcel pairs.
            string select = "distinct apellido1 || ' ' || coalesce(apellido2,'') || ' ' || coalesce(nombre,'') as regante, parcela.id_catastro";
            string from = "usuario, parcela";
            // Inner join: owners without parcels and parcels without an owner are left out.
            string where = " usuario.id = parcela.id_usuario_propietario";
            string orderby = "apellido1 || ' ' || coalesce(apellido2,'') || ' ' || coalesce(nombre,''), parcela.id_catastro";

            // All four setters run before EjecutaSelect, which executes the query assembled from
            // them.
            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(where);
            database.SetOrderBy(orderby);

            rsQuery = database.EjecutaSelect();
            List<WebRegantesParcelas> lista = new List<WebRegantesParcelas>();
	            for(int i=0;i<rsQuery.Count;i++){
	                Hashtable item = (Hashtable)rsQuery[i];
                    _logger.Debug("recorriendo Usuarios para insertar en app Ellaro");
                    WebRegantesParcelas wp = new WebRegantesParcelas();
	                // Keys are the select alias regante and the column id_catastro, without its
	                // table prefix.
	                wp.regante = item["regante"].ToString();
                    wp.id_catastro = item["id_catastro"].ToString();
                    _logger.Debug("Add usuario a la lista");
                    lista.Add(wp);
	            }            
                _logger.Debug("Devuelvo lista de usuarios");
                return lista;
        }



    }
}
