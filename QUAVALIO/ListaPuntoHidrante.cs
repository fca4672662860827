/*
 * Builds lists of hydrant points from the punto_hidrante table, either as a typed PuntoHidrante
 * array or as ArrayList rows for dropdowns. The constructor fills in the inherited select, from
 * and order-by state and the loader names on const_lista, which LoadPuntosHidrantes depends on
 * when it calls const_lista.GetLista. The dropdown methods each build their own select, from,
 * where and order-by strings and pass them to the inherited GenerarListaArray.
 * LoadPuntosHidrantesDesplegableRelParcela is the exception: it sets the clauses on the inherited
 * database object and runs EjecutaSelect itself. Each query built here orders by
 * punto_hidrante.nombre.
 */
using System;
using System.Collections;
using QUAVALIO;
using log4net;
using log4net.Config;

namespace QUAVALIO
{
    /// <summary>
    /// The constructor must run before LoadPuntosHidrantes, because it supplies the query and
    /// loader settings that method uses.
    /// </summary>
    public class ListaPuntoHidrante:ListaPadre
    {
        /// <summary>
        /// Shared by all instances, and every step below logs at Info level, including the error
        /// paths.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("ListaPuntoHidrante");


        public ListaPuntoHidrante()
        {
            
            _logger.Info("co nstructor de Lista Punto Hidrante");
            // Select and from name only punto_hidrante, and the order by further down sorts by its
            // nombre column.
            this.SetSelect("distinct punto_hidrante.*");
            this.SetFrom("punto_hidrante", "", "");
            // LoadPuntosHidrantes casts every element that GetLista returns to PuntoHidrante, so
            // these method, class and library names must go with that type or the cast throws
            // InvalidCastException.
            this.const_lista.SetMetodo("LoadPuntoHidrante");
            this.const_lista.SetClase("PuntoHidrante");
            this.const_lista.SetLibreria("PuntoHidrante.dll");
            this.SetOrderBy("punto_hidrante.nombre");
            _logger.Info("Fin constructor de Lista Punto Hidrante");

        }

        /// <summary>
        /// Returns null on both failure paths, so callers must test for null rather than for an
        /// empty array. If GetLista throws, err gets the code ending in -1; if it yields no rows,
        /// err gets the code ending in -2.
        /// </summary>
        public PuntoHidrante[] LoadPuntosHidrantes()
        {
            _logger.Info("Load Puntos Hidrantes Inicializo vectores");
            // The empty array is only a starting value, because a zero-length result takes the
            // null branch below.
            PuntoHidrante[] resul = new PuntoHidrante[0];
            Object[] res = new Object[0];
            
            try
            {
                _logger.Info("Recupero la Lista");
                res = const_lista.GetLista();
                _logger.Info("Fin de recuperar la Lista");
                

            }
            catch (Exception e)
            {   
                _logger.Info("error" + e);
                err.SetCodigo("ListaPuntoHidrante-LoadPuntosHidrantes-1");

                return null;
            }
            // Zero rows counts as an error here, not as an empty list.
            if (res.Length > 0)
            {
                _logger.Info("Resultado mayor que 0");
                resul = new PuntoHidrante[res.Length];
                _logger.Info("Pasando resultado");
                // The copy goes element by element because GetLista yields Object[]; for example,
                // 3 rows give a PuntoHidrante[3] in the order they were returned.
                for (int i = 0; i < res.Length; i++)
                {

                    resul[i] = (PuntoHidrante)res[i];

                }
                _logger.Info("Devuelve vector punto hidrante");
                return resul;
            }
            else
            {
                _logger.Info("error de puntos hidrantes");
                err.SetCodigo("ListaPuntoHidrante-LoadPuntosHidrantes-2");

                return null;
            }

        }

        /// <summary>
        /// The where text is both used as given and inspected. If it mentions any of the three uso
        /// user columns, the from clause is swapped for one that joins uso so those columns exist.
        /// For example, 'uso.id_usuario_agua=5' picks the wider join, while 'punto_hidrante.id=5'
        /// keeps the plain line join. A null where throws at Contains.
        /// </summary>
        public ArrayList LoadPuntosHidrantesDesplegable(string where)
        {
            //clausula from
            string sel = "distinct punto_hidrante.id, punto_hidrante.nombre,linea_hidraulica.nombre as nombrelinea";

            // Inner joins through secundario_toma and secundario_linea to linea_hidraulica drop
            // any hydrant without that chain, and nombrelinea carries the line name.
            string from = "secundario_linea inner join (secundario_toma inner join punto_hidrante on secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma)";
            from += " on secundario_linea.id = secundario_toma.id_secundario_linea inner join linea_hidraulica on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";
            //clausula order by
            string orderBy = "punto_hidrante.nombre";

            if (where.Contains("id_usuario_agua") || where.Contains("id_usuario_gastos") || where.Contains("id_usuario_arrendatario"))
            {
                // The left joins keep hydrants that have no parcel or use, but a where that tests
                // a uso user column then keeps only rows whose uso matches.
                from = "secundario_linea inner join (secundario_toma inner join (punto_hidrante left join (rel_hidrante_parcela left join (uso inner join uso_activo on uso.id = uso_activo.id_uso)";
                from += " on rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante ) on punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante ) ";
                from += " on secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma) on secundario_linea.id = secundario_toma.id_secundario_linea";
                from += " inner join linea_hidraulica on secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
            }
             
              

            ArrayList puntosHid = this.GenerarListaArray(sel, from, where, orderBy);


             return puntosHid;
            
        }

        /// <summary>
        /// No clauses are passed here, so the result rests on the inherited state set up in the
        /// constructor rather than on strings built in this method.
        /// </summary>
        public ArrayList LoadPuntosHidrantesDesplegable()
        {
           ArrayList puntosHid = this.GenerarListaArray();
           

             return puntosHid;

        }

        /// <summary>
        /// Returns the same columns as LoadPuntosHidrantesDesplegable, with only
        /// rel_hidrante_parcela left-joined, so the where may filter on parcel links. The clauses
        /// stay set on the shared database object after the call.
        /// </summary>
        public ArrayList LoadPuntosHidrantesDesplegableRelParcela(string where)
        {
            //clausula from
            string sel = "distinct punto_hidrante.id, punto_hidrante.nombre, linea_hidraulica.nombre as nombrelinea";


            string from = " secundario_linea inner join (secundario_toma inner join (punto_hidrante left join";
            from += " rel_hidrante_parcela on punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante)";
            from += " on secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma)";
            from += " on secundario_linea.id = secundario_toma.id_secundario_linea inner join linea_hidraulica";
            from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
            //clausula order by
            string orderBy = "punto_hidrante.nombre";

            
            // All four clauses must be set before EjecutaSelect runs.
            this.database.SetSelect(sel);
            this.database.SetFrom(from, "", "");
            this.database.SetWhere(where);
            this.database.SetOrderBy(orderBy);
            ArrayList puntosHid = this.database.EjecutaSelect();


            return puntosHid;

        }

        /// <summary>
        /// The joins are written as where conditions, so only hydrants linked to a uso that has an
        /// uso_activo row come back. Distinct removes repeats when a hydrant has several such uses.
        /// </summary>
        public ArrayList LoadPuntosHidrantesDesplegableByConectadosUsos()
        {
            //clausula from
            string sel = "distinct punto_hidrante.id, punto_hidrante.nombre";
            string from = "punto_hidrante, rel_hidrante_parcela, uso , uso_activo";
            string where = "punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante";
            where += " AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante";
            where += " AND uso_activo.id_uso = uso.id";
            //clausula order by
            string orderBy = "punto_hidrante.nombre";

            ArrayList res = GenerarListaArray(sel, from, where, orderBy);

            
            return res;

        }

        public ArrayList LoadPuntosHidrantesDesplegableByConectadosUsosUsuarioTipo(int idUsuario,string tipo)
        {
            //clausula from
            string sel = "distinct punto_hidrante.id, punto_hidrante.nombre";
            string from = " punto_hidrante, rel_hidrante_parcela, uso , uso_activo";
            string where = "punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante";
            where += " AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante";
            where += " AND uso_activo.id_uso = uso.id";
            string auxUsuario = "uso.id_usuario_agua=";
            // 'usuario_arrendatario' and 'usuario_gastos' pick their own columns, and any other
            // value falls back to id_usuario_agua; a null tipo throws at Equals. For example,
            // idUsuario 7 with 'usuario_gastos' appends ' AND uso.id_usuario_gastos=7'.
            if (tipo.Equals("usuario_arrendatario")) {
                auxUsuario = "uso.id_usuario_arrendatario=";
            }
            else if (tipo.Equals("usuario_gastos")) {
                auxUsuario = "uso.id_usuario_gastos=";
            }
            where = where + " AND " + auxUsuario + idUsuario.ToString(); 
            //clausula order by
            string orderBy = "punto_hidrante.nombre";

            ArrayList res = GenerarListaArray(sel, from, where, orderBy);


            return res;

        }


        /// <summary>
        /// Adds the line chain to the active-use filter and then applies the same tipo rule. For
        /// example, idLinea 2, idUsuario 7 and tipo 'x' end the where with 'id_linea_hidraulica = 2
        /// AND uso.id_usuario_agua=7'.
        /// </summary>
        public ArrayList LoadPuntosHidrantesDesplegableByUsuarioTipoLinea(int idUsuario, string tipo,int idLinea)
        {
            //clausula from
            string sel = "distinct punto_hidrante.id, punto_hidrante.nombre";
            string from = "secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, uso , uso_activo";
            string where = "punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante";
            where += " AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante";
            where += " AND uso_activo.id_uso = uso.id";
            where += " AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma";
            where += " AND secundario_linea.id = secundario_toma.id_secundario_linea";
            where = where + " AND secundario_linea.id_linea_hidraulica = " + idLinea.ToString(); 
            string auxUsuario = "uso.id_usuario_agua=";
            if (tipo.Equals("usuario_arrendatario")) {
                auxUsuario = "uso.id_usuario_arrendatario=";
            }
            else if (tipo.Equals("usuario_gastos")) {
                auxUsuario = "uso.id_usuario_gastos=";
            }
            where = where + " AND " + auxUsuario + idUsuario.ToString(); 
            //clausula order by
            string orderBy = "punto_hidrante.nombre";

            ArrayList res = GenerarListaArray(sel, from, where, orderBy);


            return res;

        }

        /// <summary>
        /// Works like the method above but without the user condition, so hydrants on the line that
        /// have no active use are still left out.
        /// </summary>
        public ArrayList LoadPuntosHidrantesDesplegableByLinea(int idLinea) {
            //clausula from
            string sel = "distinct punto_hidrante.id, punto_hidrante.nombre";
            string from = "secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, uso , uso_activo";
            string where = "punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante";
            where += " AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante";
            where += " AND uso_activo.id_uso = uso.id";
            where += " AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma";
            where += " AND secundario_linea.id = secundario_toma.id_secundario_linea";
            where = where + " AND secundario_linea.id_linea_hidraulica = " + idLinea.ToString(); 
            //clausula order by
            string orderBy = "punto_hidrante.nombre";

            ArrayList res = GenerarListaArray(sel, from, where, orderBy);


            return res;
        }
    }

}
