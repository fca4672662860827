/*
 * Serves the queries and invoice-generation steps of a water-consumption billing run to remote
 * callers through .NET Remoting, as a MarshalByRefObject whose public methods carry SOAP actions.
 * The read methods each create their own CapaNegocioBase. They build SELECT, FROM and WHERE
 * fragments as strings, with the parsed dates, ids and filters concatenated in, and return the
 * rows of c.database.EjecutaSelect as an ArrayList. Several of them wrap a subselect so the outer
 * query sums importe (price times volume) and consumo. The Set methods read unbilled consumption
 * through ListaPadre, grouped by user, use type, water type and price, then load or create the
 * user's Factura for a facturación, add each group's volume and amount to its totals, write a
 * FacturacionConcesiones or FacturacionContadores line and save. Consumption comes from
 * concessions (rel_concesion_uso, concesion_verificada) or from meters (consumo_uso_contador), and
 * no state is shared between calls apart from the static logger.
 */
using System;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Collections;
using System.Collections.Generic;
using log4net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using System.Globalization;

using QUAVALIO;

namespace QUAVALIO
{
    /// <summary>
    /// Modulo Remoting para el manager FacturacionConsumo.
    /// </summary>
    [SoapType(XmlNamespace = "uri:FacturacionConsumoManager")]
    public class FacturacionConsumoManager:MarshalByRefObject
    {
        /// <summary>
        /// Static log4net logger shared by every instance. Only the invoice-generating Set methods
        /// write to it: at Info when they start and at Debug for each row field, insert and save.
        /// The read methods log nothing.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("FacturacionConsumoManager");

        /// <summary>
        /// Takes no arguments and sets nothing. Every method creates its own CapaNegocioBase,
        /// ListaPadre, FacturacionConsumo or Factura, so an instance carries no state from one
        /// remote call to the next, and calls can arrive in any order.
        /// </summary>
        public FacturacionConsumoManager()
        {
        }

        /// <summary>
        /// Recupera lista de Facturaciones aplicando where
        /// </summary>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetListaFacturaciones")]
        public Object GetListaFacturaciones(string where)
        {
            // The where argument goes unchanged into the condition on facturacion, so the caller
            // supplies the complete SQL filter text. The rows carry id, nombre and the start, end
            // and issue dates, and the ArrayList from EjecutaSelect is handed back typed only as
            // Object.
            CapaNegocioBase c = new CapaNegocioBase();

            c.database.SetSelect("id, nombre, fecha_inicio, fecha_fin, fecha_emision");
            c.database.SetFrom("facturacion", "", "");
            c.database.SetWhere(where);
            ArrayList result = null;

            result = c.database.EjecutaSelect();
            return result;
        }

        /// <summary>
        /// Recupera Consumos de Concesiones verificadas entre dos fechas.
        /// NO REALIZA AGRUPACIONES: DEVUELVE UNA LISTA DE CONCESIONES CON SU CONSUMO VERIFICADO DE FORMA INDIVIDUAL.
        /// NECESITA POSTERIOR AGRUPACIÓN POR USUARIO O POR TIPO DE USO PARA FACTURACION.
        /// </summary>
        /// <param name="fechaInicio">Fecha Inicio de Facturación</param>
        /// <param name="fechaFin">Fecha Fin de Facturación</param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetConsumosConcesionesVerificadas")]
        public Object GetConsumosConcesionesVerificadas2(string fechaInicio, string fechaFin)
        {
            // Returns one row per verified concession and linked use, with no grouping. Each row
            // carries the use's volume, every id on the path from the hydrant to the water type,
            // the unit price for that water type and use type, and importe. Callers that group by
            // user or by type do so on these rows.
            CapaNegocioBase c = new CapaNegocioBase();
            // With the es-ES culture, dates are read day first. NoCurrentDateDefault makes a
            // string holding only a time take day one of year one instead of today. A string that
            // does not parse throws FormatException before any query is built, and a null string
            // throws ArgumentNullException.
            IFormatProvider culture = new CultureInfo("es-ES", true);
            DateTime dFechaInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dFechaFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            
            // The select list gives the volume as consumo, the use type, the ids along the network
            // path, the price as precio, the user, and importe. Later code reads these columns by
            // these aliases.
            string query1 = "rel_concesion_verificada_uso.consumo_total as consumo, uso.tipo, ";
            query1 += "uso.id_punto_hidrante, punto_hidrante.id_secundario_toma, secundario_linea.id_linea_hidraulica, ";
            query1 += "linea_hidraulica.id_unidad_gestion, unidad_gestion.id_tipo_agua, precio_agua.precio as precio, uso.id_usuario_agua, ";
            // importe is computed in SQL for each row. For example, consumo_total 120 at precio
            // 0.05 gives importe 6. Nothing is summed here.
            query1 += "precio_agua.precio * rel_concesion_verificada_uso.consumo_total as importe ";

            // Ten tables joined by commas. The where text below supplies every join condition, so
            // leaving one condition out turns that pair of tables into a cross product and
            // multiplies the rows.
            string query2 = "concesion_verificada, rel_concesion_verificada_uso, uso, punto_hidrante, secundario_toma, ";
            query2 += "secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua ";

            // The parsed dates go back into text through DateTime.ToString, which follows the
            // current culture of the server thread, not es-ES, so the database must accept that
            // format. A concession is kept only when its whole use period lies inside the range:
            // its start is at or after the first date and its end at or before the second.
            string query3 = "concesion_verificada.fecha_inicio_uso >= ' "+ dFechaInicio + "' and ";
            query3 += "concesion_verificada.fecha_fin_uso  <=  '" + dFechaFin + "' ";
            query3 += "and concesion_verificada.id = rel_concesion_verificada_uso.id_concesion_verificada ";
            query3 += "and rel_concesion_verificada_uso.id_uso = uso.id ";
            query3 += "and uso.id_punto_hidrante = punto_hidrante.id ";
            // The network chain matches punto_hidrante.id_secundario_toma to
            // secundario_toma.id_secundario_linea, then continues through secundario_linea,
            // linea_hidraulica and unidad_gestion to tipo_agua. These are inner joins, so a use
            // with any missing link drops out of the result.
            query3 += "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
            query3 += "and secundario_toma.id_secundario_linea = secundario_linea.id ";
            query3 += "and secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";
            query3 += "and linea_hidraulica.id_unidad_gestion = unidad_gestion.id ";
            query3 += "and unidad_gestion.id_tipo_agua = tipo_agua.id ";
            query3 += "and tipo_agua.id = precio_agua.id_tipo_agua ";
            // The price row is picked by both the water type and uso.tipo. A use whose type has no
            // precio_agua row for its water type is left out, and two price rows for the same pair
            // would list the use twice.
            query3 += "and precio_agua.tipo_uso = uso.tipo";

            // The three fragments go to c.database as the select list, the from list and the where
            // condition, and EjecutaSelect runs the assembled statement.
            c.database.SetSelect(query1);
            c.database.SetFrom(query2, "", "");
            c.database.SetWhere(query3);
            ArrayList result = null;

            result = c.database.EjecutaSelect();
            return result;
        }

        /// <summary>
        /// Calcula datos de facturacion en concesiones por usuario concreto.
        /// Devuelve el importe y los consumos verificados entre dos fechas.
        /// Agrupacion por usuario.
        /// </summary>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <param name="idUsuarioAgua"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetImporteConsumosConcesionesVerificadas")]
        public ArrayList GetImporteConsumosConcesionesVerificadas(string fechaInicio, string fechaFin, int idUsuarioAgua)
        {
            // Returns the total importe and the total volume of one user's verified concessions in
            // the range. The detail rows are the same as in GetConsumosConcesionesVerificadas2,
            // wrapped in a derived table that the outer select sums.
            CapaNegocioBase c = new CapaNegocioBase();
            // Both bounds default to the time of the call. They are replaced only when both
            // strings are non-empty; if one is empty, neither is parsed and the range shrinks to
            // the current moment. The & operator evaluates both Length calls, so a null string
            // throws NullReferenceException.
            DateTime dFechaInicio = DateTime.Now;
            DateTime dFechaFin = DateTime.Now;
            IFormatProvider culture = new CultureInfo("es-ES", true);

            if ((fechaInicio.Length > 0) & (fechaFin.Length > 0))
            {
                dFechaInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
                dFechaFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            }

            //calculamos importe y consumo
            string query1 = "sum(importe), sum(consumo)";
            // query2 opens a parenthesis and a subselect, and the where text finishes it. SetFrom
            // therefore receives an unbalanced fragment. The outer sum(importe), sum(consumo) read
            // the importe and consumo aliases that the subselect defines.
            string query2 = " (select rel_concesion_verificada_uso.consumo_total as consumo, uso.tipo, ";
            query2 += "uso.id_punto_hidrante, punto_hidrante.id_secundario_toma, secundario_linea.id_linea_hidraulica, ";
            query2 += "linea_hidraulica.id_unidad_gestion, unidad_gestion.id_tipo_agua, precio_agua.precio as precio, uso.id_usuario_agua, ";
            query2 += "precio_agua.precio * rel_concesion_verificada_uso.consumo_total as importe ";
            query2 += "from concesion_verificada, rel_concesion_verificada_uso, uso, punto_hidrante, secundario_toma, ";
            query2 += "secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua ";
            // These conditions end up inside the subselect, so they filter the detail rows before
            // they are summed. The dates become literals through DateTime.ToString in the server's
            // current culture.
            string query3 = "concesion_verificada.fecha_inicio_uso >= ' " + dFechaInicio + "' and ";
            query3 += "concesion_verificada.fecha_fin_uso  <=  '" + dFechaFin + "' ";
            query3 += "and concesion_verificada.id = rel_concesion_verificada_uso.id_concesion_verificada ";
            query3 += "and rel_concesion_verificada_uso.id_uso = uso.id ";
            query3 += "and uso.id_punto_hidrante = punto_hidrante.id ";
            query3 += "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
            query3 += "and secundario_toma.id_secundario_linea = secundario_linea.id ";
            query3 += "and secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";
            query3 += "and linea_hidraulica.id_unidad_gestion = unidad_gestion.id ";
            query3 += "and unidad_gestion.id_tipo_agua = tipo_agua.id ";
            query3 += "and tipo_agua.id = precio_agua.id_tipo_agua ";
            query3 += "and precio_agua.tipo_uso = uso.tipo";

            if (idUsuarioAgua.ToString().Length > 0) {
                // The user filter goes before the closing parenthesis, inside the subselect, so it
                // limits which detail rows reach the sums.
                query3 += " and uso.id_usuario_agua = " + idUsuarioAgua;
            }
            else {
                return null;
            }

            // Closes the subselect opened in query2 and names it resul. The statement is valid SQL
            // only if the builder writes the where text directly after the from text, with nothing
            // between them.
            query3 += " ) as resul";

            // The outer select has aggregates and no GROUP BY, so when no detail row matches, the
            // result is a single row whose two sums are SQL NULL, not an empty list.
            c.database.SetSelect(query1);
            c.database.SetFrom(query2, "", "");
            c.database.SetWhere(query3);
            ArrayList result = null;

            result = c.database.EjecutaSelect();

            return result;
        }

        /// <summary>
        /// Calcula Hectareas verificadas de uso Agrario por usuario concreto.
        /// Devuelve la superficie verificada entre dos fechas determinados.
        /// </summary>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <param name="idUsuarioAgua"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetHectareasConcesionesVerificadasUsoAgricola")]
        public ArrayList GetHectareasConcesionesVerificadasUsoAgricola(string fechaInicio, string fechaFin, int idUsuarioAgua)
        {
            // Hands the three arguments unchanged to FacturacionConsumo and returns its list as
            // is. Date parsing and the area query both happen in that class.
            FacturacionConsumo FC = new FacturacionConsumo();

            ArrayList list = FC.GetHectareasConcesionesVerificadasUsoAgricola(fechaInicio, fechaFin, idUsuarioAgua);

            return list;
        }


        /// <summary>
        /// Recupera Consumos Verificados en un Uso concreto entre dos fechas concretas.
        /// </summary>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <param name="idUsuarioAgua"></param>
        /// <param name="tipoUso"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetConsumosConcesionesVerificadasUsos")]
        public ArrayList GetConsumosConcesionesVerificadasUsos(string fechaInicio, string fechaFin, int idUsuarioAgua, string tipoUso)
        {
            // Passes the dates, the user and the use type unchanged to FacturacionConsumo and
            // returns its list as is.
            FacturacionConsumo FC = new FacturacionConsumo();

            ArrayList list = FC.GetConsumosConcesionesVerificadasUsos(fechaInicio, fechaFin, idUsuarioAgua, tipoUso);

            return list;
        }

        /// <summary>
        /// Calcula datos de facturacion asociados al consumo de los contadores asociados a Usos.
        /// Devuelve el importe y los consumos verificados entre dos fechas.
        /// Agrupacion por usuario.
        /// </summary>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <param name="idUsuarioAgua"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetImporteConsumosUsosContador")]
        public ArrayList GetImporteConsumosUsosContador(string fechaInicio, string fechaFin, int idUsuarioAgua)
        {
            // Follows the same sum-over-a-derived-table pattern as
            // GetImporteConsumosConcesionesVerificadas, but the detail rows come from meter
            // consumption in consumo_uso_contador, with volumen_consumo as the volume that is
            // priced.
            CapaNegocioBase c = new CapaNegocioBase();
            DateTime dFechaInicio = DateTime.Now;
            DateTime dFechaFin = DateTime.Now;
            IFormatProvider culture = new CultureInfo("es-ES", true);

            if ((fechaInicio.Length > 0) & (fechaFin.Length > 0))
            {
                dFechaInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
                dFechaFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            }

            //calculamos importe y consumo
            string query1 = "sum(importe), sum(consumo)";

            // Each detail row prices one consumption line: for example, volumen_consumo 300 at
            // precio 0.02 gives importe 6. The outer select adds up these products and the
            // volumes.
            string query2 = " (select consumo_uso_contador.volumen_consumo as consumo, uso.tipo, ";
            query2 += " uso.id_punto_hidrante, punto_hidrante.id_secundario_toma, secundario_linea.id_linea_hidraulica, ";
            query2 += " linea_hidraulica.id_unidad_gestion, unidad_gestion.id_tipo_agua, precio_agua.precio as precio, uso.id_usuario_agua, ";
            query2 += " precio_agua.precio * consumo_uso_contador.volumen_consumo as importe ";
            query2 += "from consumo_uso_contador, uso, punto_hidrante, secundario_toma, ";
            query2 += "secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua ";

            // Only consumption not yet linked to an invoice (id_factura is null) and whose
            // fecha_fin is on or before the end date is summed. No lower date bound applies, so
            // older unbilled consumption is included.
            string query3 = "consumo_uso_contador.id_factura is null and ";
            query3 += "consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' ";
            // Consumption links to its use by id_uso, and the use links straight to
            // punto_hidrante.id. From there the same network chain leads to the water type and its
            // price for uso.tipo.
            query3 += "and consumo_uso_contador.id_uso = uso.id  ";
            query3 += "and uso.id_punto_hidrante = punto_hidrante.id ";
            query3 += "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
            query3 += "and secundario_toma.id_secundario_linea = secundario_linea.id ";
            query3 += "and secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";
            query3 += "and linea_hidraulica.id_unidad_gestion = unidad_gestion.id ";
            query3 += "and unidad_gestion.id_tipo_agua = tipo_agua.id ";
            query3 += "and tipo_agua.id = precio_agua.id_tipo_agua ";
            query3 += "and precio_agua.tipo_uso = uso.tipo";

            if (idUsuarioAgua.ToString().Length > 0)
            {
                query3 += " and uso.id_usuario_agua = " + idUsuarioAgua;
            }
            else
            {
                return null;
            }

            // Closes the subselect that query2 opened. As in the concession version, the user
            // filter and the unbilled filter both sit inside it.
            query3 += " ) as resul";

            c.database.SetSelect(query1);
            c.database.SetFrom(query2, "", "");
            c.database.SetWhere(query3);
            ArrayList result = null;

            result = c.database.EjecutaSelect();

            return result;
        }

        /// <summary>
        /// Lists one user's concessions that are attached to an invoice within the date range. Each
        /// row gives the hydrant name, the parcel's polygon, parcel and subparcel, the use dates
        /// and hours, the granted flow and volume, the consumed total, the invoice id, the user and
        /// the municipality's cadastral code.
        /// </summary>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetConsumoConcesiones")]
        public ArrayList GetConsumoConcesiones(string fechaInicio, string fechaFin, int idUsuarioAgua, int idFactura)
        {
            CapaNegocioBase c = new CapaNegocioBase();
            DateTime dFechaInicio = DateTime.Now;
            DateTime dFechaFin = DateTime.Now;
            IFormatProvider culture = new CultureInfo("es-ES", true);

            // The dates are read day first with es-ES and are replaced only when both strings are
            // non-empty; otherwise the range is the moment of the call.
            if ((fechaInicio.Length > 0) & (fechaFin.Length > 0))
            {
                dFechaInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
                dFechaFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            }

            // rel_concesion_uso.consumo_total is the volume recorded on the link between the
            // concession and the use, and rel_concesion_factura.id_factura is the invoice it
            // belongs to.
            string query1 = "punto_hidrante.nombre, parcela.poligono, parcela.parcela, parcela.subparcela, concesion.fecha_inicio_uso, concesion.hora_inicio_uso, concesion.fecha_fin_uso, concesion.hora_fin_uso, concesion.caudal_concedido, concesion.consumo_concedido, rel_concesion_uso.consumo_total,";
            query1 += "rel_concesion_factura.id_factura, uso.id_usuario_agua, municipio.codigo_catastral";

            string query2 = " concesion, rel_concesion_factura, rel_concesion_uso, uso, parcela, municipio, rel_hidrante_parcela, punto_hidrante";

            // The concession's whole use period must lie inside the range. The dates enter the
            // text through DateTime.ToString in the server's current culture.
            string query3 = "concesion.fecha_inicio_uso >= ' " + dFechaInicio + "' AND ";
            query3 += "concesion.fecha_fin_uso  <=  '" + dFechaFin + "' ";
            // rel_concesion_uso.id_factura holds the id of a rel_concesion_factura row, not an
            // invoice id. The invoice id is the link row's id_factura, which is the column the
            // optional filter below compares.
            query3 += "AND rel_concesion_uso.id_factura = rel_concesion_factura.id ";
            query3 += "AND rel_concesion_uso.id_concesion = concesion.id ";
            query3 += "AND uso.id = rel_concesion_uso.id_uso ";
            // Each use must have a parcel, and each parcel a municipality, for the row to appear.
            query3 += "AND uso.id_parcela = parcela.id AND parcela.id_municipio = municipio.id ";
            // Here the use's id_punto_hidrante is matched to
            // rel_hidrante_parcela.idhidranteparcela, and only through that link row to
            // punto_hidrante. The verified-concession queries match it to punto_hidrante.id
            // directly.
            query3+= "AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela ";
            query3 += "AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id ";

            // Despite its name, this list is passed to SetOrderBy, so it sorts the rows by dates
            // and then location, and groups nothing.
            string queryGroupBy = "concesion.fecha_inicio_uso, concesion.fecha_fin_uso, municipio.codigo_catastral, parcela.poligono, parcela.parcela, parcela.subparcela";

            if (idUsuarioAgua.ToString().Length > 0)
            {
                // The user filter is appended with the int's default text form, so only digits and
                // a possible minus sign enter the SQL.
                query3 += " AND uso.id_usuario_agua = " + idUsuarioAgua;
            }
            else
            {
                return null;
            }

            if (idFactura.ToString().Length > 0)
            {
                // Restricts the list to concessions whose link row names this invoice id. Without
                // the filter, concessions from every invoice in the range would be listed.
                query3 += " AND rel_concesion_factura.id_factura = " + idFactura;
            }

            c.database.SetSelect(query1);
            c.database.SetFrom(query2, "", "");
            c.database.SetWhere(query3);
            // No SetGroupBy is called, so a concession linked to several uses of the user produces
            // one row per use.
            c.database.SetOrderBy(queryGroupBy);

            ArrayList result = null;

            result = c.database.EjecutaSelect();

            return result;
        }

        /// <summary>
        /// Lists one user's invoiced concessions with the hydraulic line name, the hydrant name,
        /// the concession id, the use dates, the granted volume and the invoice. The path runs from
        /// the use through rel_hidrante_parcela and the hydrant network to linea_hidraulica.
        /// </summary>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetConsumoConcesionesHidrante")]
        public ArrayList GetConsumoConcesionesHidrante(string fechaInicio, string fechaFin, int idUsuarioAgua, int idFactura)
        {
            CapaNegocioBase c = new CapaNegocioBase();
            DateTime dFechaInicio = DateTime.Now;
            DateTime dFechaFin = DateTime.Now;
            IFormatProvider culture = new CultureInfo("es-ES", true);

            if ((fechaInicio.Length > 0) & (fechaFin.Length > 0))
            {
                dFechaInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
                dFechaFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            }

            // The line name is aliased nombrelinea so that it does not collide with the hydrant's
            // nombre column in the rows returned.
            string query1 = "linea_hidraulica.nombre as nombrelinea, punto_hidrante.nombre, concesion.id, concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.consumo_concedido, ";
            query1 += "rel_concesion_factura.id_factura";

            string query2 = " concesion, rel_concesion_factura, rel_concesion_uso, uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";

            string query3 = "concesion.fecha_inicio_uso >= ' " + dFechaInicio + "' AND ";
            query3 += "concesion.fecha_fin_uso  <=  '" + dFechaFin + "' ";
            query3 += "AND rel_concesion_uso.id_factura = rel_concesion_factura.id ";
            query3 += "AND rel_concesion_uso.id_concesion = concesion.id ";
            query3 += "AND uso.id = rel_concesion_uso.id_uso ";
            // The use reaches the hydrant through rel_hidrante_parcela, and the hydrant reaches
            // its line through secundario_toma and secundario_linea, as in the other network
            // queries.
            query3 += "AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela ";
            query3 += "AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id ";
            query3 += "AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
            query3 += "AND secundario_toma.id_secundario_linea = secundario_linea.id ";
            query3 += "AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";

            // Grouping collapses the rows a concession gets once for each linked use into one row
            // per line, hydrant, concession and invoice. The dates and consumo_concedido are
            // selected without being grouped; PostgreSQL accepts this when concesion.id is the
            // primary key of concesion, because those columns then depend on it.
            string queryGroupBy = "linea_hidraulica.nombre, punto_hidrante.nombre, concesion.id, rel_concesion_factura.id_factura";
            // The rows are sorted by use dates and then by line and hydrant name, so every
            // concession of one period comes together.
            string queryOrderBy = "concesion.fecha_inicio_uso, concesion.fecha_fin_uso, linea_hidraulica.nombre, punto_hidrante.nombre";

            if (idUsuarioAgua.ToString().Length > 0)
            {
                query3 += " AND uso.id_usuario_agua = " + idUsuarioAgua;
            }
            else
            {
                return null;
            }

            if (idFactura.ToString().Length > 0)
            {
                // Adds the invoice filter on the link row's id_factura, as in
                // GetConsumoConcesiones.
                query3 += " AND rel_concesion_factura.id_factura = " + idFactura;
            }

            c.database.SetSelect(query1);
            c.database.SetFrom(query2, "", "");
            c.database.SetWhere(query3);
            c.database.SetGroupBy(queryGroupBy);
            c.database.SetOrderBy(queryOrderBy);

            ArrayList result = null;

            result = c.database.EjecutaSelect();

            return result;
        }

        /// <summary>
        /// Lists one user's meter consumption assigned to uses. Each row gives the first and last
        /// reading of the consumption total, the hydrant, the parcel's cadastral id, the use and an
        /// area figure. The method writes the full SQL text itself and runs it through the
        /// two-argument EjecutaSelect.
        /// </summary>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetConsumoAsignadoContadoresConSuperficie")]
        public ArrayList GetConsumoAsignadoContadoresConSuperficie(string fechaInicio, string fechaFin, int idUsuarioAgua, string filtrounidades)
        {
            CapaNegocioBase c = new CapaNegocioBase();
            DateTime dFechaInicio = DateTime.Now;
            DateTime dFechaFin = DateTime.Now;
            IFormatProvider culture = new CultureInfo("es-ES", true);

            // The dates are read day first with es-ES, and both fall back to the time of the call
            // unless both strings are non-empty.
            if ((fechaInicio.Length > 0) & (fechaFin.Length > 0))
            {
                dFechaInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
                dFechaFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            }

            // filtrounidades is a list of management-unit ids separated by dashes. For example,
            // "3-7-x-12" yields " AND linea_hidraulica.id_unidad_gestion IN (3, 7, 12)". An empty
            // string adds no unit filter, so every unit is included.
            string unidades = "";
            if (filtrounidades.Length > 0)
            {
                string[] listaunidades = filtrounidades.Split('-');
                string d = " AND linea_hidraulica.id_unidad_gestion IN (";
                foreach (string ud in listaunidades)
                {
                    int idUnidad;
                    // Only the parsed integer is appended, never the raw part, so the IN list
                    // holds numbers alone. Int32.TryParse accepts surrounding spaces, and because
                    // '-' is the separator a negative id cannot be given.
                    if (Int32.TryParse(ud, out idUnidad))
                    {
                        // The first id that parses carries the " AND ... IN (" prefix in d. After
                        // it, d becomes a comma, so the ids are separated correctly even when
                        // invalid parts came earlier.
                        unidades = unidades + d + idUnidad;
                        d = ", ";
                    }
                }
                // The closing parenthesis is added only when at least one id was written. A list
                // with no valid ids leaves unidades empty and applies no unit filter.
                if (unidades.Length > 0)
                    unidades = unidades + ")";

            }

            // Five SELECTs joined with UNION, one for each use subtype table. Each maps its own
            // area column to superficie: superficie for uso_agricola and uso_precario,
            // hect_equiparadas for uso_ganadero, uso_industrial and uso_urbano. A use found in
            // none of these tables is left out, and UNION also removes identical rows across the
            // branches.
            string query1 = "(SELECT consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura) as fechainicio, min(lectura_punto_hidrante.numero_lectura) as nlecturainicio, min(lectura_punto_hidrante.lectura_contador) as lecturainicio,";
            // min and max over the readings linked to one consumption total give its first and
            // last date, reading number and counter value. Each is taken independently, so the
            // three minimums come from the same reading only when date, number and counter value
            // rise together.
            query1 += " max(lectura_punto_hidrante.fecha_lectura) as fechafin, max(lectura_punto_hidrante.numero_lectura) as nlecturafin, max(lectura_punto_hidrante.lectura_contador) as lecturafin, punto_hidrante.nombre,";
            query1 += " consumo_uso_contador.volumen_consumo as consumo, uso.id_usuario_agua, parcela.id_catastro, uso_agricola.superficie as superficie, uso.id as iduso, uso.tipo";
            query1 += " FROM consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso, uso_agricola, parcela";
            query1 += " ,secundario_toma, secundario_linea, linea_hidraulica";
            // The join path runs from consumption to its consumption total, through the link table
            // to the individual readings, then from each reading to its meter and hydrant, and
            // from the consumption to the use.
            query1 += " WHERE consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND consumo_uso_contador.id_uso = uso.id AND consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query1 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            // unidades is spliced right after the last network join in each of the five branches,
            // so it must be empty or start with " AND". The same filter therefore applies to every
            // branch.
            query1 += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" + unidades;
            query1 += " AND uso.id = uso_agricola.id_uso AND uso.id_parcela = parcela.id AND";
            // Consumption is kept when its fecha_fin is after the start and on or before the end.
            // A period ending exactly on the start date therefore belongs to the previous range,
            // not to this one.
            query1 += " consumo_uso_contador.fecha_fin > '" + dFechaInicio + "' AND";
            query1 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            // The user id is written into every branch. Each branch repeats the same filters; only
            // the subtype table and its area column differ.
            query1 += " uso.id_usuario_agua = " + idUsuarioAgua;
            // Every branch groups by the same columns, including consumo_total, which is not
            // selected. Because volumen_consumo, the parcel and the use are in the group, a
            // consumption total split across several uses gives one row per use, with the same
            // readings repeated.
            query1 += " GROUP BY consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua, consumo_uso_contador.volumen_consumo, parcela.id_catastro, uso.id, uso_agricola.superficie)";
            query1 += " UNION ";
            query1 += " (SELECT consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura) as fechainicio, min(lectura_punto_hidrante.numero_lectura) as nlecturainicio, min(lectura_punto_hidrante.lectura_contador) as lecturainicio,";
            query1 += " max(lectura_punto_hidrante.fecha_lectura) as fechafin, max(lectura_punto_hidrante.numero_lectura) as nlecturafin, max(lectura_punto_hidrante.lectura_contador) as lecturafin, punto_hidrante.nombre,";
            query1 += " consumo_uso_contador.volumen_consumo as consumo, uso.id_usuario_agua, parcela.id_catastro, uso_precario.superficie as superficie, uso.id as iduso, uso.tipo";
            query1 += " FROM consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso, uso_precario, parcela";
            query1 += " ,secundario_toma, secundario_linea, linea_hidraulica";
            query1 += " WHERE consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND consumo_uso_contador.id_uso = uso.id AND consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query1 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            query1 += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" + unidades;
            query1 += " AND uso.id = uso_precario.id_uso AND uso.id_parcela = parcela.id AND";
            query1 += " consumo_uso_contador.fecha_fin > '" + dFechaInicio + "' AND";
            query1 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            query1 += " uso.id_usuario_agua = " + idUsuarioAgua;
            query1 += " GROUP BY consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua, consumo_uso_contador.volumen_consumo,parcela.id_catastro, uso.id, uso_precario.superficie)";
            query1 += " UNION ";
            query1 += " (SELECT consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura) as fechainicio, min(lectura_punto_hidrante.numero_lectura) as nlecturainicio, min(lectura_punto_hidrante.lectura_contador) as lecturainicio,";
            query1 += " max(lectura_punto_hidrante.fecha_lectura) as fechafin, max(lectura_punto_hidrante.numero_lectura) as nlecturafin, max(lectura_punto_hidrante.lectura_contador) as lecturafin, punto_hidrante.nombre,";
            query1 += " consumo_uso_contador.volumen_consumo as consumo, uso.id_usuario_agua, parcela.id_catastro, uso_ganadero.hect_equiparadas as superficie, uso.id as iduso, uso.tipo";
            query1 += " FROM consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso, uso_ganadero, parcela";
            query1 += " ,secundario_toma, secundario_linea, linea_hidraulica";
            query1 += " WHERE consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND consumo_uso_contador.id_uso = uso.id AND consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query1 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            query1 += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" + unidades;
            query1 += " AND uso.id = uso_ganadero.id_uso AND uso.id_parcela = parcela.id AND";
            query1 += " consumo_uso_contador.fecha_fin > '" + dFechaInicio + "' AND";
            query1 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            query1 += " uso.id_usuario_agua = " + idUsuarioAgua;
            query1 += " GROUP BY consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua, consumo_uso_contador.volumen_consumo, parcela.id_catastro, uso.id, uso_ganadero.hect_equiparadas)";
            query1 += " UNION ";
            query1 += " (SELECT consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura) as fechainicio, min(lectura_punto_hidrante.numero_lectura) as nlecturainicio, min(lectura_punto_hidrante.lectura_contador) as lecturainicio,";
            query1 += " max(lectura_punto_hidrante.fecha_lectura) as fechafin, max(lectura_punto_hidrante.numero_lectura) as nlecturafin, max(lectura_punto_hidrante.lectura_contador) as lecturafin, punto_hidrante.nombre,";
            query1 += " consumo_uso_contador.volumen_consumo as consumo, uso.id_usuario_agua, parcela.id_catastro, uso_industrial.hect_equiparadas as superficie, uso.id as iduso, uso.tipo";
            query1 += " FROM consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso, uso_industrial, parcela";
            query1 += " ,secundario_toma, secundario_linea, linea_hidraulica";
            query1 += " WHERE consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND consumo_uso_contador.id_uso = uso.id AND consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query1 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            query1 += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" + unidades;
            query1 += " AND uso.id = uso_industrial.id_uso AND uso.id_parcela = parcela.id AND";
            query1 += " consumo_uso_contador.fecha_fin > '" + dFechaInicio + "' AND";
            query1 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            query1 += " uso.id_usuario_agua = " + idUsuarioAgua;
            query1 += " GROUP BY consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua, consumo_uso_contador.volumen_consumo, parcela.id_catastro, uso.id, uso_industrial.hect_equiparadas)";
            query1 += " UNION ";
            query1 += " (SELECT consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura) as fechainicio, min(lectura_punto_hidrante.numero_lectura) as nlecturainicio, min(lectura_punto_hidrante.lectura_contador) as lecturainicio,";
            query1 += " max(lectura_punto_hidrante.fecha_lectura) as fechafin, max(lectura_punto_hidrante.numero_lectura) as nlecturafin, max(lectura_punto_hidrante.lectura_contador) as lecturafin, punto_hidrante.nombre,";
            query1 += " consumo_uso_contador.volumen_consumo as consumo, uso.id_usuario_agua, parcela.id_catastro, uso_urbano.hect_equiparadas as superficie, uso.id as iduso, uso.tipo";
            query1 += " FROM consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso, uso_urbano, parcela";
            query1 += " ,secundario_toma, secundario_linea, linea_hidraulica";
            query1 += " WHERE consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND consumo_uso_contador.id_uso = uso.id AND consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query1 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            query1 += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" + unidades;
            query1 += " AND uso.id = uso_urbano.id_uso AND uso.id_parcela = parcela.id AND";
            query1 += " consumo_uso_contador.fecha_fin > '" + dFechaInicio + "' AND";
            query1 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            query1 += " uso.id_usuario_agua = " + idUsuarioAgua;
            query1 += " GROUP BY consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua, consumo_uso_contador.volumen_consumo, parcela.id_catastro, uso.id, uso_urbano.hect_equiparadas)";
            // This ORDER BY follows the last branch, so it sorts the whole union by the output
            // aliases nombre and id_catastro, not just that branch.
            query1 += " ORDER BY nombre, id_catastro";
            
            // Names the output columns in the order the union produces them. It must stay in step
            // with the aliases in every branch whenever a column is added or moved.
            string query2 = "id,fechainicio,nlecturainicio,lecturainicio,fechafin,nlecturafin,lecturafin,nombre,consumo,id_usuario_agua,id_catastro,superficie,iduso,tipo";

            // This overload takes the complete statement instead of SetSelect, SetFrom and
            // SetWhere fragments, since a UNION with its own ORDER BY does not fit the single
            // select-from-where shape those fragments build.
            ArrayList result = c.database.EjecutaSelect(query1, query2);
            return result;
        }

        /// <summary>
        /// The same five-branch union as GetConsumoAsignadoContadoresConSuperficie, narrowed to
        /// consumption linked to one invoice through rel_consumo_contador_factura. Its columns,
        /// sort order and unit filter are identical.
        /// </summary>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetConsumoAsignadoContadoresConSuperficie")]
        public ArrayList GetConsumoAsignadoContadoresConSuperficieWithFactura(string fechaInicio, string fechaFin, int idUsuarioAgua, string filtrounidades, int idFactura)
        {
            CapaNegocioBase c = new CapaNegocioBase();
            DateTime dFechaInicio = DateTime.Now;
            DateTime dFechaFin = DateTime.Now;
            IFormatProvider culture = new CultureInfo("es-ES", true);

            // Same date defaults as in the method above: the call time, unless both strings are
            // non-empty and parse day first.
            if ((fechaInicio.Length > 0) & (fechaFin.Length > 0))
            {
                dFechaInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
                dFechaFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            }

            // Builds the same optional IN list of management units from a dash-separated string,
            // keeping only the parts that parse as integers.
            string unidades = "";
            if (filtrounidades.Length > 0)
            {
                string[] listaunidades = filtrounidades.Split('-');
                string d = " AND linea_hidraulica.id_unidad_gestion IN (";
                foreach (string ud in listaunidades)
                {
                    int idUnidad;
                    if (Int32.TryParse(ud, out idUnidad))
                    {
                        unidades = unidades + d + idUnidad;
                        d = ", ";
                    }
                }
                if (unidades.Length > 0)
                    unidades = unidades + ")";

            }

            string query1 = "(SELECT consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura) as fechainicio, min(lectura_punto_hidrante.numero_lectura) as nlecturainicio, min(lectura_punto_hidrante.lectura_contador) as lecturainicio,";
            query1 += " max(lectura_punto_hidrante.fecha_lectura) as fechafin, max(lectura_punto_hidrante.numero_lectura) as nlecturafin, max(lectura_punto_hidrante.lectura_contador) as lecturafin, punto_hidrante.nombre,";
            query1 += " consumo_uso_contador.volumen_consumo as consumo, uso.id_usuario_agua, parcela.id_catastro, uso_agricola.superficie as superficie, uso.id as iduso, uso.tipo";
            // rel_consumo_contador_factura is added to every branch's from list. Its join sits at
            // the head of each where clause.
            query1 += " FROM rel_consumo_contador_factura, consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso, uso_agricola, parcela";
            query1 += " ,secundario_toma, secundario_linea, linea_hidraulica";
            // consumo_uso_contador.id_factura points to a rel_consumo_contador_factura row, and
            // that row's id_factura is the value compared with idFactura. Only consumption
            // attached to the given invoice through a link row is listed.
            query1 += " WHERE rel_consumo_contador_factura.id = consumo_uso_contador.id_factura AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND consumo_uso_contador.id_uso = uso.id AND consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query1 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            query1 += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" + unidades;
            query1 += " AND uso.id = uso_agricola.id_uso AND uso.id_parcela = parcela.id AND";
            // The date window still applies on top of the invoice filter, so invoiced consumption
            // whose fecha_fin lies outside the range is not listed.
            query1 += " consumo_uso_contador.fecha_fin > '" + dFechaInicio + "' AND";
            query1 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            query1 += " uso.id_usuario_agua = " + idUsuarioAgua + " AND";
            // idFactura closes each branch's where text just before its GROUP BY. A new condition
            // must go before this line, or be joined with AND.
            query1 += " rel_consumo_contador_factura.id_factura = " + idFactura;
            query1 += " GROUP BY consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua, consumo_uso_contador.volumen_consumo, parcela.id_catastro, uso.id, uso_agricola.superficie)";
            query1 += " UNION ";
            query1 += " (SELECT consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura) as fechainicio, min(lectura_punto_hidrante.numero_lectura) as nlecturainicio, min(lectura_punto_hidrante.lectura_contador) as lecturainicio,";
            query1 += " max(lectura_punto_hidrante.fecha_lectura) as fechafin, max(lectura_punto_hidrante.numero_lectura) as nlecturafin, max(lectura_punto_hidrante.lectura_contador) as lecturafin, punto_hidrante.nombre,";
            query1 += " consumo_uso_contador.volumen_consumo as consumo, uso.id_usuario_agua, parcela.id_catastro, uso_precario.superficie as superficie, uso.id as iduso, uso.tipo";
            query1 += " FROM rel_consumo_contador_factura, consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso, uso_precario, parcela";
            query1 += " ,secundario_toma, secundario_linea, linea_hidraulica";
            query1 += " WHERE rel_consumo_contador_factura.id = consumo_uso_contador.id_factura AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND consumo_uso_contador.id_uso = uso.id AND consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query1 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            query1 += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" + unidades;
            query1 += " AND uso.id = uso_precario.id_uso AND uso.id_parcela = parcela.id AND";
            query1 += " consumo_uso_contador.fecha_fin > '" + dFechaInicio + "' AND";
            query1 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            query1 += " uso.id_usuario_agua = " + idUsuarioAgua + " AND";
            query1 += " rel_consumo_contador_factura.id_factura = " + idFactura;
            query1 += " GROUP BY consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua, consumo_uso_contador.volumen_consumo,parcela.id_catastro, uso.id, uso_precario.superficie)";
            query1 += " UNION ";
            query1 += " (SELECT consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura) as fechainicio, min(lectura_punto_hidrante.numero_lectura) as nlecturainicio, min(lectura_punto_hidrante.lectura_contador) as lecturainicio,";
            query1 += " max(lectura_punto_hidrante.fecha_lectura) as fechafin, max(lectura_punto_hidrante.numero_lectura) as nlecturafin, max(lectura_punto_hidrante.lectura_contador) as lecturafin, punto_hidrante.nombre,";
            query1 += " consumo_uso_contador.volumen_consumo as consumo, uso.id_usuario_agua, parcela.id_catastro, uso_ganadero.hect_equiparadas as superficie, uso.id as iduso, uso.tipo";
            query1 += " FROM rel_consumo_contador_factura, consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso, uso_ganadero, parcela";
            query1 += " ,secundario_toma, secundario_linea, linea_hidraulica";
            query1 += " WHERE rel_consumo_contador_factura.id = consumo_uso_contador.id_factura AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND consumo_uso_contador.id_uso = uso.id AND consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query1 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            query1 += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" + unidades;
            query1 += " AND uso.id = uso_ganadero.id_uso AND uso.id_parcela = parcela.id AND";
            query1 += " consumo_uso_contador.fecha_fin > '" + dFechaInicio + "' AND";
            query1 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            query1 += " uso.id_usuario_agua = " + idUsuarioAgua + " AND";
            query1 += " rel_consumo_contador_factura.id_factura = " + idFactura;
            query1 += " GROUP BY consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua, consumo_uso_contador.volumen_consumo, parcela.id_catastro, uso.id, uso_ganadero.hect_equiparadas)";
            query1 += " UNION ";
            query1 += " (SELECT consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura) as fechainicio, min(lectura_punto_hidrante.numero_lectura) as nlecturainicio, min(lectura_punto_hidrante.lectura_contador) as lecturainicio,";
            query1 += " max(lectura_punto_hidrante.fecha_lectura) as fechafin, max(lectura_punto_hidrante.numero_lectura) as nlecturafin, max(lectura_punto_hidrante.lectura_contador) as lecturafin, punto_hidrante.nombre,";
            query1 += " consumo_uso_contador.volumen_consumo as consumo, uso.id_usuario_agua, parcela.id_catastro, uso_industrial.hect_equiparadas as superficie, uso.id as iduso, uso.tipo";
            query1 += " FROM rel_consumo_contador_factura, consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso, uso_industrial, parcela";
            query1 += " ,secundario_toma, secundario_linea, linea_hidraulica";
            query1 += " WHERE rel_consumo_contador_factura.id = consumo_uso_contador.id_factura AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND consumo_uso_contador.id_uso = uso.id AND consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query1 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            query1 += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" + unidades;
            query1 += " AND uso.id = uso_industrial.id_uso AND uso.id_parcela = parcela.id AND";
            query1 += " consumo_uso_contador.fecha_fin > '" + dFechaInicio + "' AND";
            query1 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            query1 += " uso.id_usuario_agua = " + idUsuarioAgua + " AND";
            query1 += " rel_consumo_contador_factura.id_factura = " + idFactura;
            query1 += " GROUP BY consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua, consumo_uso_contador.volumen_consumo, parcela.id_catastro, uso.id, uso_industrial.hect_equiparadas)";
            query1 += " UNION ";
            query1 += " (SELECT consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura) as fechainicio, min(lectura_punto_hidrante.numero_lectura) as nlecturainicio, min(lectura_punto_hidrante.lectura_contador) as lecturainicio,";
            query1 += " max(lectura_punto_hidrante.fecha_lectura) as fechafin, max(lectura_punto_hidrante.numero_lectura) as nlecturafin, max(lectura_punto_hidrante.lectura_contador) as lecturafin, punto_hidrante.nombre,";
            query1 += " consumo_uso_contador.volumen_consumo as consumo, uso.id_usuario_agua, parcela.id_catastro, uso_urbano.hect_equiparadas as superficie, uso.id as iduso, uso.tipo";
            query1 += " FROM rel_consumo_contador_factura, consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso, uso_urbano, parcela";
            query1 += " ,secundario_toma, secundario_linea, linea_hidraulica";
            query1 += " WHERE rel_consumo_contador_factura.id = consumo_uso_contador.id_factura AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND consumo_uso_contador.id_uso = uso.id AND consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query1 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            query1 += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" + unidades;
            query1 += " AND uso.id = uso_urbano.id_uso AND uso.id_parcela = parcela.id AND";
            query1 += " consumo_uso_contador.fecha_fin > '" + dFechaInicio + "' AND";
            query1 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            query1 += " uso.id_usuario_agua = " + idUsuarioAgua + " AND";
            query1 += " rel_consumo_contador_factura.id_factura = " + idFactura;
            query1 += " GROUP BY consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua, consumo_uso_contador.volumen_consumo, parcela.id_catastro, uso.id, uso_urbano.hect_equiparadas)";
            // Sorts the whole union by hydrant name and cadastral id, as in the version without an
            // invoice.
            query1 += " ORDER BY nombre, id_catastro";

            // The column list has to match the union's aliases in order, exactly as in the version
            // without an invoice.
            string query2 = "id,fechainicio,nlecturainicio,lecturainicio,fechafin,nlecturafin,lecturafin,nombre,consumo,id_usuario_agua,id_catastro,superficie,iduso,tipo";

            ArrayList result = c.database.EjecutaSelect(query1, query2);
            return result;
        }

        /// <summary>
        /// Returns, per consumption total of one user, the first and last reading date, reading
        /// number and counter value, the hydrant name, the total volume and the user. It carries no
        /// use, parcel or area detail.
        /// </summary>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetConsumoAsignadoContadores")]
        public ArrayList GetConsumoAsignadoContadores(string fechaInicio, string fechaFin, int idUsuarioAgua)
        {
            CapaNegocioBase c = new CapaNegocioBase();
            DateTime dFechaInicio = DateTime.Now;
            DateTime dFechaFin = DateTime.Now;
            IFormatProvider culture = new CultureInfo("es-ES", true);

            // Dates are parsed day first with es-ES; when either string is empty, both bounds are
            // the call time.
            if ((fechaInicio.Length > 0) & (fechaFin.Length > 0))
            {
                dFechaInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
                dFechaFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            }

            // distinct heads the select text, so it applies to the whole row. The group by already
            // gives one row per consumption total, hydrant and user, so a total split over several
            // uses of the same user appears once.
            string query1 = "distinct consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura), min(lectura_punto_hidrante.numero_lectura), min(lectura_punto_hidrante.lectura_contador),";
            query1 += " max(lectura_punto_hidrante.fecha_lectura), max(lectura_punto_hidrante.numero_lectura), max(lectura_punto_hidrante.lectura_contador), punto_hidrante.nombre,";
            query1 += " consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua";

            // Unlike the ...ConSuperficie queries, there is no join to parcels, use subtypes or
            // the hydraulic network, so consumption appears whatever the use's subtype or
            // management unit.
            string query2 = "consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso";

            string query3 = " consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND";
            query3 += " consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query3 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND";
            query3 += " lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id AND";
            query3 += " punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            query3 += " consumo_uso_contador.id_uso = uso.id AND";
            // Here >= also keeps consumption ending exactly on the start date, while the
            // ...ConSuperficie queries use > for that bound.
            query3 += " consumo_uso_contador.fecha_fin >= '" + dFechaInicio + "' AND";
            query3 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            query3 += " uso.id_usuario_agua = " + idUsuarioAgua;

            // Every selected column that is not aggregated appears in this group by, along with
            // consumo_total. Adding a plain column to the select list needs a matching entry here.
            string queryGroupBy ="consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua";
            string queryOrderBy ="punto_hidrante.nombre";


            c.database.SetSelect(query1);
            c.database.SetFrom(query2, "", "");
            c.database.SetWhere(query3);
            c.database.SetGroupBy(queryGroupBy);
            // The rows are sorted by hydrant name only, so the order among totals of the same
            // hydrant is left to the database.
            c.database.SetOrderBy(queryOrderBy);
            ArrayList result = null;

            result = c.database.EjecutaSelect();
            return result;
        }

        /// <summary>
        /// The same per-total reading summary as GetConsumoAsignadoContadores, limited to
        /// consumption linked to one invoice.
        /// </summary>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetConsumoAsignadoContadoresWithFactura")]
        public ArrayList GetConsumoAsignadoContadoresWithFactura(string fechaInicio, string fechaFin, int idUsuarioAgua, int idFactura)
        {
            CapaNegocioBase c = new CapaNegocioBase();
            DateTime dFechaInicio = DateTime.Now;
            DateTime dFechaFin = DateTime.Now;
            IFormatProvider culture = new CultureInfo("es-ES", true);

            if ((fechaInicio.Length > 0) & (fechaFin.Length > 0))
            {
                dFechaInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
                dFechaFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            }

            string query1 = "distinct consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura), min(lectura_punto_hidrante.numero_lectura), min(lectura_punto_hidrante.lectura_contador),";
            query1 += " max(lectura_punto_hidrante.fecha_lectura), max(lectura_punto_hidrante.numero_lectura), max(lectura_punto_hidrante.lectura_contador), punto_hidrante.nombre,";
            query1 += " consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua";

            // rel_consumo_contador_factura is joined at the front of the from list, and its
            // condition comes first in the where text.
            string query2 = "rel_consumo_contador_factura, consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso";

            // The consumption's id_factura is matched to the link row's id, and the link row's
            // id_factura to idFactura. This is the same two-step link used by the other
            // invoice-filtered meter queries.
            string query3 = " rel_consumo_contador_factura.id = consumo_uso_contador.id_factura AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND";
            query3 += " consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            query3 += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND";
            query3 += " lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id AND";
            query3 += " punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            query3 += " consumo_uso_contador.id_uso = uso.id AND";
            // The date bounds still apply, so invoiced consumption outside the range is left out.
            query3 += " consumo_uso_contador.fecha_fin >= '" + dFechaInicio + "' AND";
            query3 += " consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' AND";
            query3 += " uso.id_usuario_agua = " + idUsuarioAgua + " AND";
            query3 += " rel_consumo_contador_factura.id_factura = " + idFactura;

            string queryGroupBy = "consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua";
            string queryOrderBy = "punto_hidrante.nombre";


            c.database.SetSelect(query1);
            c.database.SetFrom(query2, "", "");
            c.database.SetWhere(query3);
            c.database.SetGroupBy(queryGroupBy);
            c.database.SetOrderBy(queryOrderBy);
            ArrayList result = null;

            result = c.database.EjecutaSelect();
            return result;
        }

        /// <summary>
        /// Recupera Fechas Inicio y Fin de la Asignación de Contadores a Usos de una Factura
        /// </summary>
        /// <param name="idFactura"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetFechasAsignacionConsumosContadoresUsos")]
        public ArrayList GetFechasAsignacionConsumosContadoresUsos(int idFactura)
        {
            // Returns the earliest fecha_inicio and the latest fecha_fin of the consumption
            // attached to an invoice.
            CapaNegocioBase c = new CapaNegocioBase();

            // The group key is consumo_uso_contador.id_factura, which is the link row's id. An
            // invoice with several rel_consumo_contador_factura rows therefore yields one row per
            // link, each with its own date span.
            string query1 = "consumo_uso_contador.id_factura, min(fecha_inicio), max(fecha_fin)";

            string query2 = " consumo_uso_contador, rel_consumo_contador_factura";

            // idFactura is written as its int text, and the link row's id_factura is the only
            // filter. An invoice with no linked consumption returns no rows.
            string query3 = " consumo_uso_contador.id_factura = rel_consumo_contador_factura.id AND rel_consumo_contador_factura.id_factura = " + idFactura.ToString();

            string query4 = " consumo_uso_contador.id_factura";

            c.database.SetSelect(query1);
            c.database.SetFrom(query2, "", "");
            c.database.SetWhere(query3);
            c.database.SetGroupBy(query4);
            ArrayList result = null;

            result = c.database.EjecutaSelect();
            return result;
        }

        /// <summary>
        /// Recupera Fechas Inicio y Fin de la Facturacion de las Concesiones
        /// </summary>
        /// <param name="idFactura"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetFechasAsignacionConsumosPeticiones")]
        public ArrayList GetFechasAsignacionConsumosPeticiones(int idFactura)
        {
            // Walks from factura through rel_concesion_factura and rel_concesion_uso to concesion,
            // and returns one row for the invoice holding the earliest use start and the latest
            // use end.
            CapaNegocioBase c = new CapaNegocioBase();

            string query1 = "factura.id, min(concesion.fecha_inicio_uso), max(concesion.fecha_fin_uso)";

            string query2 = " factura, concesion, rel_concesion_uso, rel_concesion_factura";

            // rel_concesion_uso.id_factura refers to a rel_concesion_factura row, as in the other
            // concession queries. The invoice is reached only through that row.
            string query3 = " factura.id = rel_concesion_factura.id_factura AND rel_concesion_factura.id = rel_concesion_uso.id_factura AND ";
            query3 += " rel_concesion_uso.id_concesion = concesion.id AND factura.id = " + idFactura.ToString();

            // Grouping by factura.id together with the equality filter gives at most one row. An
            // invoice with no linked concessions returns none.
            string query4 = " factura.id";

            c.database.SetSelect(query1);
            c.database.SetFrom(query2, "", "");
            c.database.SetWhere(query3);
            c.database.SetGroupBy(query4);
            ArrayList result = null;

            result = c.database.EjecutaSelect();
            return result;
        }

        /// <summary>
        /// Calcula el importe y el consumo de los contadores asignados a Usos aun no facturados de un usuario,
        /// con fecha fin anterior a la fecha fin indicada, filtrando por tipo de uso.
        /// </summary>
        /// <param name="fechaInicio">Fecha Inicio de Facturación</param>
        /// <param name="fechaFin">Fecha Fin de Facturación</param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetConsumosContadoresUsos")]
        public ArrayList GetConsumosContadoresUsos(string fechaInicio, string fechaFin, int idUsuarioAgua, string tipoUso)
        {
            // The same unbilled meter-consumption sum as GetImporteConsumosUsosContador,
            // optionally restricted to one use subtype by joining its table.
            CapaNegocioBase c = new CapaNegocioBase();
            IFormatProvider culture = new CultureInfo("es-ES", true);

            DateTime dFechaInicio = DateTime.Now;
            DateTime dFechaFin = DateTime.Now;
            
            // Both dates fall back to the call time unless both strings are non-empty. Only the
            // end date reaches the query below.
            if ((fechaInicio.Length > 0) & (fechaFin.Length > 0))
            {
                dFechaInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
                dFechaFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            }

            //calculamos importe y consumo
            string query1 = "sum(importe), sum(consumo)";

            string query2 = " (select consumo_uso_contador.volumen_consumo as consumo, uso.tipo, ";
            query2 += " uso.id_punto_hidrante, punto_hidrante.id_secundario_toma, secundario_linea.id_linea_hidraulica, ";
            query2 += " linea_hidraulica.id_unidad_gestion, unidad_gestion.id_tipo_agua, precio_agua.precio as precio, uso.id_usuario_agua, ";
            query2 += " precio_agua.precio * consumo_uso_contador.volumen_consumo as importe ";
            query2 += "from consumo_uso_contador, uso, punto_hidrante, secundario_toma, ";
            query2 += "secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua ";

            // Unbilled consumption ending on or before the end date, with no lower bound, is what
            // the subselect prices.
            string query3 = "consumo_uso_contador.id_factura is null and ";
            query3 += "consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' ";
            query3 += "and consumo_uso_contador.id_uso = uso.id  ";
            query3 += "and uso.id_punto_hidrante = punto_hidrante.id ";
            query3 += "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
            query3 += "and secundario_toma.id_secundario_linea = secundario_linea.id ";
            query3 += "and secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";
            query3 += "and linea_hidraulica.id_unidad_gestion = unidad_gestion.id ";
            query3 += "and unidad_gestion.id_tipo_agua = tipo_agua.id ";
            query3 += "and tipo_agua.id = precio_agua.id_tipo_agua ";
            // This fragment ends with a space and the subselect is still open, so the subtype join
            // and the user filter can still be appended inside it.
            query3 += "and precio_agua.tipo_uso = uso.tipo ";

            // Each known tipoUso adds its subtype table to the subselect's from list and a join on
            // id_uso, so only uses present in that table are summed. Matching is exact and
            // case-sensitive. Any other value, including null or "precario", adds nothing, and
            // every type is summed.
            switch (tipoUso)
            {
                case "agricola":
                    // Appending to query2 works because query2 still ends inside the subselect's
                    // from list; the table lands after precio_agua and before the where text.
                    query2 += ", uso_agricola ";
                    query3 += "and uso.id = uso_agricola.id_uso ";
                    break;
                case "ganadero":
                    query2 += ", uso_ganadero ";
                    query3 += "and uso.id = uso_ganadero.id_uso ";
                    break;
                case "industrial":
                    query2 += ", uso_industrial ";
                    query3 += "and uso.id = uso_industrial.id_uso ";
                    break;
                case "urbano":
                    query2 += ", uso_urbano ";
                    query3 += "and uso.id = uso_urbano.id_uso ";
                    break;
            }      
            
            if (idUsuarioAgua.ToString().Length > 0)
            {
                query3 += " and uso.id_usuario_agua = " + idUsuarioAgua;
            }
            else {
                return null;
            }
            
            // Closes the subselect. The outer sum(importe), sum(consumo) then run over whatever
            // rows the optional subtype join left.
            query3 += " ) as resul";
      
      
            c.database.SetSelect(query1);
            c.database.SetFrom(query2, "", "");
            c.database.SetWhere(query3);
            ArrayList result = null;
            result = c.database.EjecutaSelect();
            return result;        
        }

        /// <summary>
        /// Sums the agricultural area of one user's uses that have unbilled meter consumption
        /// ending on or before the end date.
        /// </summary>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/GetHectareasContadoresUsos")]
        public ArrayList GetHectareasContadoresUsos(string fechaInicio, string fechaFin, int idUsuarioAgua)
        {
            CapaNegocioBase c = new CapaNegocioBase();
            IFormatProvider culture = new CultureInfo("es-ES", true);

            DateTime dFechaInicio = DateTime.Now;
            DateTime dFechaFin = DateTime.Now;

            if ((fechaInicio.Length > 0) & (fechaFin.Length > 0))
            {
                dFechaInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
                dFechaFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            }

            //calculamos la superficie agricola
            string query1 = "sum(suma_superficie)";

            // select distinct on id_uso and superficie counts each use once, however many
            // consumption rows it has. For example, a 2.5 ha use with three unbilled readings adds
            // 2.5, not 7.5.
            string query2 = " ( select distinct uso_agricola.id_uso, uso_agricola.superficie as suma_superficie ";
            query2 += "from consumo_uso_contador, uso, punto_hidrante, secundario_toma, ";
            query2 += "secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua, uso_agricola ";

            // Unbilled consumption only, with fecha_fin on or before the end date and no lower
            // bound, as in the amount queries.
            string query3 = "consumo_uso_contador.id_factura is null and ";
            query3 += "consumo_uso_contador.fecha_fin <= '" + dFechaFin + "' ";
            query3 += "and consumo_uso_contador.id_uso = uso.id  ";
            query3 += "and uso.id_punto_hidrante = punto_hidrante.id ";
            query3 += "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
            query3 += "and secundario_toma.id_secundario_linea = secundario_linea.id ";
            query3 += "and secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";
            query3 += "and linea_hidraulica.id_unidad_gestion = unidad_gestion.id ";
            query3 += "and unidad_gestion.id_tipo_agua = tipo_agua.id ";
            query3 += "and tipo_agua.id = precio_agua.id_tipo_agua ";
            // The price and network joins stay although no price column is read, so a use whose
            // water type has no price for its use type adds no area.
            query3 += "and precio_agua.tipo_uso = uso.tipo ";
            // The join to uso_agricola limits the sum to agricultural uses; other subtypes have no
            // superficie column here.
            query3 += "and uso.id = uso_agricola.id_uso ";

            if (idUsuarioAgua.ToString().Length > 0)
            {
                query3 += " and uso.id_usuario_agua = " + idUsuarioAgua;
            }
            else
            {
                return null;
            }

            // Closes the derived table. The outer sum(suma_superficie) returns one row, with NULL
            // when the user has no matching use.
            query3 += " ) as resul";

            c.database.SetSelect(query1);
            c.database.SetFrom(query2, "", "");
            c.database.SetWhere(query3);
            ArrayList result = null;
            result = c.database.EjecutaSelect();
            return result;
        }

        /// <summary>
        /// Genera Factura groupando las Concesiones por Tipo de Uso
        /// </summary>
        /// <param name="tipoUso"></param>
        /// <param name="idFacturacion"></param>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <param name="numFactura"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/SetFacturaConcesionesTipoUso")]
        public int SetFacturaConcesionesTipoUso(string tipoUso, int idFacturacion, string fechaInicio, string fechaFin, int numFactura)
        {
            // For one use type, bills every user's not yet invoiced concession volume whose use
            // period overlaps the range. The result has one grouped row per user, use type, water
            // type and price, and each row is added to that user's invoice in the given
            // facturación.
            _logger.Info("Entro en SetFacturaConcesionesTipoUso");
            ListaPadre lp = new ListaPadre();

            // Dates are parsed by Utilidades.String2DateTime with the es-ES culture, not with
            // DateTime.Parse as in the read methods.
            DateTime dFechaInicio = Utilidades.String2DateTime("es-ES", fechaInicio);
            DateTime dFechaFin = Utilidades.String2DateTime("es-ES", fechaFin);

            _logger.Info("TIPO USO recupero la lista de concesiones de un tipo de uso agrupadas por usuarios para facturar");
            //select
            string query1 = "distinct uso.id_usuario_agua, uso.tipo, sum(rel_concesion_uso.consumo_total), tipo_agua.nombre, tipo_agua.id, precio_agua.precio, precio_agua.tipo_uso";
            //from
            string query2 = "concesion, rel_concesion_uso, rel_hidrante_parcela, uso, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua";

            string query3 = "concesion.id = rel_concesion_uso.id_concesion AND";
            query3 += " rel_concesion_uso.id_uso = uso.id AND";
            // The use reaches punto_hidrante through rel_hidrante_parcela, as in
            // GetConsumoConcesiones, then follows the network to the water type and to its price
            // for uso.tipo.
            query3 += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
            query3 += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
            query3 += " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
            query3 += " secundario_linea.id = secundario_toma.id_secundario_linea AND";
            query3 += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
            query3 += " linea_hidraulica.id_unidad_gestion = unidad_gestion.id AND";
            query3 += " unidad_gestion.id_tipo_agua = tipo_agua.id AND";
            query3 += " tipo_agua.id = precio_agua.id_tipo_agua AND";
            query3 += " precio_agua.tipo_uso = uso.tipo AND";
            // PostgreSQL OVERLAPS keeps a concession whose use period shares any time with the
            // range, unlike the read methods, which need the whole period inside it. The bounds
            // are written with ToShortDateString in the thread's current culture and cast with
            // ::date, so the server's date style must read that format.
            query3 += " (concesion.fecha_inicio_uso, concesion.fecha_fin_uso) OVERLAPS";    
            query3+=" ('"+dFechaInicio.ToShortDateString()+"'::date,'"+dFechaFin.ToShortDateString()+"'::date)";
            // tipoUso is quoted with any single quote doubled, so a value such as O'X stays one
            // literal. A null value becomes an empty string and matches only an empty tipo.
            query3 += " AND uso.tipo = '" + (tipoUso ?? "").Replace("'", "''") + "'";

            /*Section select NO facturadas*/
            query3+=" AND rel_concesion_uso.id_factura is null";
            //group by
            string query5="uso.id_usuario_agua, uso.tipo, tipo_agua.id, tipo_agua.nombre, precio_agua.precio, precio_agua.tipo_uso";
            //order
            string query6=" id_usuario_agua";
    
            // The result is grouped on user, use type, water type and price and sorted by
            // id_usuario_agua, so all rows of one user come together. A user with two prices or
            // water types gets several consecutive rows.
            lp.SetSelect(query1);//select
            lp.SetFrom(query2,"","");
            lp.SetWhere(query3);
            lp.SetGroupBy(query5);
            lp.SetOrderBy(query6);
    
            // GenerarListaArray returns ListItemHash entries. Each is a list of DataItem pairs
            // whose getClave and getValor give the column key and the value as text.
            System.Collections.ArrayList result=lp.GenerarListaArray();
            _logger.Debug("Recuperada la lista de Concesiones del tipo de uso Agrupado por usuario");
            //recorremos las concesiones recuperadas agrupadas por usuario para facturar
            int idFactura=0;
            // idFactura stays 0 unless a new invoice is created. The method returns the number
            // given to the last invoice it created, not that invoice's database id.
            int idUsuario=0;
            for(int i=0;i<result.Count;i++)
            {
                //get id_usuario
                ListItemHash lhash = (ListItemHash) result[i];
                // The first pass only picks up the user id and stops at the first id_usuario_agua
                // item. Int32.Parse throws if the value is empty or not an integer, which ends the
                // run at that row.
                foreach(DataItem di in lhash.GetLista())
                {
                    if(di.getClave().Equals("id_usuario_agua")) 
                    {
                        _logger.Debug("DataItem id_usuario_agua " + di.getValor());
                        idUsuario=Int32.Parse(di.getValor());
                        break;
                    }
                }
            
                Factura f=new Factura();
                _logger.Debug("Busco factura Usuario");
                // Each row reloads the user's invoice for this facturación. A second row for the
                // same user therefore finds the invoice saved by the first and keeps adding to its
                // totals.
                bool haspasado=f.LoadFactura(idUsuario,idFacturacion);
                if(!haspasado)
                {
                    _logger.Debug("El usuario no tiene factura");
                    f.SetUsuario(idUsuario);
                    f.SetFacturacion(idFacturacion);
                    f.SetImporteGasto(0);
                    f.SetTotalFactura(0);
                    f.SetNumero(numFactura);
                    f.SetConsumoTotal(0);
                    f.SetImporteConsumo(0);
                    idFactura=numFactura;
    
                    _logger.Debug("Guardo la Factura Provisional para tener idFactura");
                    f.SaveFactura();//syncronizado generacion idfactura por secuencia
                    _logger.Debug("Factura con ID " + f.GetId());
                }
    
                _logger.Debug("Recorrer cada Concesion agrupada recuperada");
                // The totals start from the invoice's stored values; for a new invoice these are
                // the zeros just set.
                double totalfactura=f.GetTotalFactura().Value;
                double importeconsumo=f.GetImporteConsumo().Value;
                double consumototal=f.GetConsumoTotal().Value;
                // suma and precio restart at 0 for each row, so a row lacking the sum or the price
                // item adds nothing to the totals.
                double suma=0;
                double precio=0;
                FacturacionConcesiones fc=new FacturacionConcesiones();
                //consultar
        
                _logger.Debug("Recorriendo resultado query de concesiones agrupadas indice "+i);
                // The second pass copies each known key onto fc. id is the water-type id and
                // nombre its name; precio_agua.tipo_uso is selected but no key reads it.
                foreach(DataItem di in lhash.GetLista())
                {
                    if(di.getClave().Equals("id_usuario_agua"))
                    {
                        _logger.Debug("DataItem id_usuario_agua " + di.getValor());
                        fc.SetIdUsuarioAgua(Int32.Parse(di.getValor()));
                    }
                    if(di.getClave().Equals("tipo"))
                    {
                        _logger.Debug("DataItem tipo " + di.getValor());
                        fc.SetTipoUso(di.getValor());
                    }
                    if(di.getClave().Equals("nombre"))
                    {
                        _logger.Debug("DataItem nombre " + di.getValor());
                        fc.SetPrecioNombre(di.getValor());
                    }
                    if(di.getClave().Equals("id"))
                    {
                        _logger.Debug("DataItem id " + di.getValor());
                        fc.SetIdTipoPrecio(Int32.Parse(di.getValor()));
                    }
                    if(di.getClave().Equals("sum_rel_concesion_uso_consumo_total"))
                    {
                        _logger.Debug("DataItem sum_rel_concesion_uso_consumo_total " + di.getValor());
                        suma=Double.Parse(di.getValor());
                        fc.SetConsumo(suma);
                    }
                    if(di.getClave().Equals("precio"))
                    {
                        _logger.Debug("DataItem precio " + di.getValor());
                        precio=Double.Parse(di.getValor());
                        fc.SetPrecio(precio);
                    }
                }//fin padre leer campos

                //suma consumo
                consumototal=consumototal+suma;
                // Each row adds volume times price to both the consumption amount and the total.
                // For example, an invoice at total 50 that receives 200 units at 0.1 ends at 70,
                // and its consumo_total rises by 200.
                importeconsumo=importeconsumo+(suma*precio);
                totalfactura=totalfactura+(suma*precio);

                //insertar en la bbdd
                //añadir fechaInicio y fechaFin de la facturacion
                fc.SetFechaInicio(dFechaInicio);
                fc.SetFechaFin(dFechaFin);
                // fc is tied to the invoice by the invoice's id and by its transaction number, the
                // same number later passed to EjecutaTransaccion.
                fc.SetIdFactura(f.GetId().Value);
                fc.SetNumTransaccion(f.GetNumTransaccion());
                // The insert and the relation step report only through the log. A false result
                // from either does not stop the invoice update below.
                if(fc.InsertConcesionesFactura())
                    _logger.Debug("Bien insertado concesiones agrupadas factura");
        
                if(fc.SetRelationConcesionesFactura())
                {
                    _logger.Debug("Bien relacionadas las concesiones con su agrupacion factura");
                }
                else 
                    _logger.Debug("No se ha podido insertar concesiones agrupadas factura del usuario ");

                _logger.Debug("actualizar factura");
                // The invoice is saved after every row, so its stored totals already include this
                // row when the next row of the same user reloads it.
                f.SetConsumoTotal(consumototal);
                f.SetImporteConsumo(importeconsumo);
                f.SetTotalFactura(totalfactura);
                _logger.Debug("grabo la factura antes de finalizar");
                // Only a successful save with a transaction number runs EjecutaTransaccion and
                // moves numFactura on. The counter also advances when the invoice was loaded
                // rather than created.
                if(f.SaveFactura())
                {
                    if(f.GetNumTransaccion()!=null)
                    {
                        f.EjecutaTransaccion(f.GetNumTransaccion());
                        numFactura++;
                    }
                    _logger.Debug("Actualizo la lista de concesiones a marcar");
                }
            }
            // Returns 0 when there were no rows or every user already had an invoice.
            return idFactura;
        }

        /// <summary>
        /// Genera Facturas groupando las Concesiones por Hidrante
        /// </summary>
        /// <param name="idHidrante"></param>
        /// <param name="idFacturacion"></param>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <param name="numFactura"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/SetFacturaConcesionesHidrante")]
        public int SetFacturaConcesionesHidrante(int idHidrante, int idFacturacion, string fechaInicio, string fechaFin, int numFactura)
        {
            // Bills every user's not yet invoiced concession volume at one hydrant whose use
            // period overlaps the range. The steps match SetFacturaConcesionesTipoUso, with a
            // hydrant filter in place of the use-type filter.
            _logger.Info("Entro en SetFacturaConcesionesHidrante");
            ListaPadre lp = new ListaPadre();

            // Both dates are parsed with Utilidades.String2DateTime and the es-ES culture.
            DateTime dFechaInicio = Utilidades.String2DateTime("es-ES", fechaInicio);
            DateTime dFechaFin = Utilidades.String2DateTime("es-ES", fechaFin);


            _logger.Info("Hidante recupero la lista de concesiones de un hidrante agrupadas por usuarios para facturar");
            //select
            string query1 = "distinct uso.id_usuario_agua, uso.tipo, sum(rel_concesion_uso.consumo_total), tipo_agua.nombre, tipo_agua.id, precio_agua.precio, precio_agua.tipo_uso";
            //from
            string query2 = "concesion, rel_concesion_uso, rel_hidrante_parcela, uso, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua";

            string query3 = "concesion.id = rel_concesion_uso.id_concesion AND";
            query3 += " rel_concesion_uso.id_uso = uso.id AND";
            query3 += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
            query3 += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
            query3 += " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
            query3 += " secundario_linea.id = secundario_toma.id_secundario_linea AND";
            query3 += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
            query3 += " linea_hidraulica.id_unidad_gestion = unidad_gestion.id AND";
            query3 += " unidad_gestion.id_tipo_agua = tipo_agua.id AND";
            query3 += " tipo_agua.id = precio_agua.id_tipo_agua AND";
            query3 += " precio_agua.tipo_uso = uso.tipo AND";
            query3 += " (concesion.fecha_inicio_uso, concesion.fecha_fin_uso) OVERLAPS";    
            // The overlap bounds are written with ToShortDateString and cast with ::date, as in
            // the use-type version.
            query3+=" ('"+dFechaInicio.ToShortDateString()+"'::date,'"+dFechaFin.ToShortDateString()+"'::date)";
            // The hydrant id is written as its int text and compared with punto_hidrante.id, the
            // row reached through rel_hidrante_parcela.
            query3 += " AND punto_hidrante.id = " + idHidrante;

            /*Section select NO facturadas*/
            query3+=" AND rel_concesion_uso.id_factura is null";
            //group by
            string query5="uso.id_usuario_agua, uso.tipo, tipo_agua.id, tipo_agua.nombre, precio_agua.precio, precio_agua.tipo_uso";
            //order
            string query6=" id_usuario_agua";
    
            lp.SetSelect(query1);//select
            lp.SetFrom(query2,"","");
            lp.SetWhere(query3);
            lp.SetGroupBy(query5);
            lp.SetOrderBy(query6);
    
            // The rows are grouped and sorted by user, exactly as in the use-type version, so a
            // user's rows at this hydrant come together.
            System.Collections.ArrayList result=lp.GenerarListaArray();
            _logger.Debug("Recuperada la lista de Concesiones del hidrante Agrupado por usuario");
            //recorremos las concesiones recuperadas agrupadas por usuario para facturar
            int idFactura=0;
            int idUsuario=0;
            for(int i=0;i<result.Count;i++)
            {
                //get id_usuario
                ListItemHash lhash = (ListItemHash) result[i];
                // Only the user id is read in this pass; the loop stops at its first match.
                foreach(DataItem di in lhash.GetLista())
                {
                    if(di.getClave().Equals("id_usuario_agua")) 
                    {
                        _logger.Debug("DataItem id_usuario_agua " + di.getValor());
                        idUsuario=Int32.Parse(di.getValor());
                        break;
                    }
                }
            
                Factura f=new Factura();
                _logger.Debug("Busco factura Usuario");
                // The user's invoice for this facturación is reloaded for each row, so several
                // rows of one user accumulate on the same invoice.
                bool haspasado=f.LoadFactura(idUsuario,idFacturacion);
                if(!haspasado)
                {
                    _logger.Debug("El usuario no tiene factura");
                    f.SetUsuario(idUsuario);
                    f.SetFacturacion(idFacturacion);
                    f.SetImporteGasto(0);
                    f.SetTotalFactura(0);
                    f.SetNumero(numFactura);
                    f.SetConsumoTotal(0);
                    f.SetImporteConsumo(0);
                    idFactura=numFactura;
    
                    _logger.Debug("Guardo la Factura Provisional para tener idFactura");
                    f.SaveFactura();//syncronizado generacion idfactura por secuencia
                    _logger.Debug("Factura con ID " + f.GetId());
                }
    
                _logger.Debug("Recorrer cada Concesion agrupada recuperada");
                // The totals start from the stored invoice values, and this row's volume and price
                // are added below.
                double totalfactura=f.GetTotalFactura().Value;
                double importeconsumo=f.GetImporteConsumo().Value;
                double consumototal=f.GetConsumoTotal().Value;
                double suma=0;
                double precio=0;
                // A fresh fc for each row, so the fields of one group never carry into the next.
                FacturacionConcesiones fc=new FacturacionConcesiones();
                //consultar
        
                _logger.Debug("Recorriendo resultado query de concesiones agrupadas indice "+i);
                foreach(DataItem di in lhash.GetLista())
                {
                    if(di.getClave().Equals("id_usuario_agua"))
                    {
                        _logger.Debug("DataItem id_usuario_agua " + di.getValor());
                        fc.SetIdUsuarioAgua(Int32.Parse(di.getValor()));
                    }
                    if(di.getClave().Equals("tipo"))
                    {
                        _logger.Debug("DataItem tipo " + di.getValor());
                        fc.SetTipoUso(di.getValor());
                    }
                    if(di.getClave().Equals("nombre"))
                    {
                        _logger.Debug("DataItem nombre " + di.getValor());
                        fc.SetPrecioNombre(di.getValor());
                    }
                    if(di.getClave().Equals("id"))
                    {
                        _logger.Debug("DataItem id " + di.getValor());
                        fc.SetIdTipoPrecio(Int32.Parse(di.getValor()));
                    }
                    if(di.getClave().Equals("sum_rel_concesion_uso_consumo_total"))
                    {
                        _logger.Debug("DataItem sum_rel_concesion_uso_consumo_total " + di.getValor());
                        suma=Double.Parse(di.getValor());
                        fc.SetConsumo(suma);
                    }
                    if(di.getClave().Equals("precio"))
                    {
                        _logger.Debug("DataItem precio " + di.getValor());
                        precio=Double.Parse(di.getValor());
                        fc.SetPrecio(precio);
                    }
                }//fin padre leer campos

                //suma consumo
                consumototal=consumototal+suma;
                // The amount added is volume times price, the same figure used for the total.
                importeconsumo=importeconsumo+(suma*precio);
                totalfactura=totalfactura+(suma*precio);

                //insertar en la bbdd
                //añadir fechaInicio y fechaFin de la facturacion
                fc.SetFechaInicio(dFechaInicio);
                fc.SetFechaFin(dFechaFin);
                fc.SetIdFactura(f.GetId().Value);
                fc.SetNumTransaccion(f.GetNumTransaccion());
                // Unlike the use-type version, the line also records the hydrant it was billed
                // for.
                fc.SetIdHidrante(idHidrante);
                if(fc.InsertConcesionesFactura())
                    _logger.Debug("Bien insertado concesiones agrupadas factura");
        
                // The outcome of the relation step is only logged; the invoice update goes ahead
                // either way.
                if(fc.SetRelationConcesionesFactura())
                {
                    _logger.Debug("Bien relacionadas las concesiones con su agrupacion factura");
                }
                else 
                    _logger.Debug("No se ha podido insertar concesiones agrupadas factura del usuario ");

                _logger.Debug("actualizar factura");
                f.SetConsumoTotal(consumototal);
                f.SetImporteConsumo(importeconsumo);
                f.SetTotalFactura(totalfactura);
                _logger.Debug("grabo la factura antes de finalizar");
                // After a successful save with a transaction number, EjecutaTransaccion runs and
                // numFactura moves on, even for an invoice that was loaded.
                if(f.SaveFactura())
                {
                    if(f.GetNumTransaccion()!=null)
                    {
                        f.EjecutaTransaccion(f.GetNumTransaccion());
                        numFactura++;
                    }
                    _logger.Debug("Actualizo la lista de concesiones a marcar");
                }
            }
            // As in the use-type version, this is the number of the last invoice created, or 0.
            return idFactura;
        }

        /// <summary>
        /// Genera Factura groupando las Concesiones por Usuario
        /// </summary>
        /// <param name="idUsuario"></param>
        /// <param name="idFacturacion"></param>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <param name="numFactura"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/SetFacturaConcesionesUsuario")]
        public int SetFacturaConcesionesUsuario(int idUsuario, int idFacturacion, string fechaInicio, string fechaFin, int numFactura)
        {
            // Bills one user's not yet invoiced concession volume whose use period overlaps the
            // range, across every use type, on a single invoice of the facturación.
            _logger.Info("Entro en SetFacturaConcesionesUsuario");
            ListaPadre lp = new ListaPadre();

            // Both dates are parsed with Utilidades.String2DateTime and the es-ES culture.
            DateTime dFechaInicio = Utilidades.String2DateTime("es-ES", fechaInicio);
            DateTime dFechaFin = Utilidades.String2DateTime("es-ES", fechaFin);

            _logger.Info("USUARIO recupero la lista de concesiones agrupadas de un usuario para facturar");
            //select
            string query1 = "distinct uso.id_usuario_agua, uso.tipo, sum(rel_concesion_uso.consumo_total), tipo_agua.nombre, tipo_agua.id, precio_agua.precio, precio_agua.tipo_uso";
            //from
            string query2 = "concesion, rel_concesion_uso, rel_hidrante_parcela, uso, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua";

            string query3 = "concesion.id = rel_concesion_uso.id_concesion AND";
            query3 += " rel_concesion_uso.id_uso = uso.id AND";
            query3 += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
            query3 += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
            query3 += " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
            query3 += " secundario_linea.id = secundario_toma.id_secundario_linea AND";
            query3 += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
            query3 += " linea_hidraulica.id_unidad_gestion = unidad_gestion.id AND";
            query3 += " unidad_gestion.id_tipo_agua = tipo_agua.id AND";
            query3 += " tipo_agua.id = precio_agua.id_tipo_agua AND";
            query3 += " precio_agua.tipo_uso = uso.tipo AND";
            query3 += " (concesion.fecha_inicio_uso, concesion.fecha_fin_uso) OVERLAPS";
            query3 += " ('" + dFechaInicio.ToShortDateString() + "'::date,'" + dFechaFin.ToShortDateString() + "'::date)";
            // The user filter replaces the use-type or hydrant filter of the other concession
            // variants; the grouping still separates the user's rows by use type, water type and
            // price.
            query3 += " AND uso.id_usuario_agua = " + idUsuario;
            
            //Section select NO facturadas
            query3 += " AND rel_concesion_uso.id_factura is null";
            //group by
            string query5 = "uso.id_usuario_agua, uso.tipo, tipo_agua.id, tipo_agua.nombre, precio_agua.precio, precio_agua.tipo_uso";
            //order
            string query6 = " id_usuario_agua";


            lp.SetSelect(query1);//select
            lp.SetFrom(query2, "", "");
            lp.SetWhere(query3);
            lp.SetGroupBy(query5);
            lp.SetOrderBy(query6);
            
            System.Collections.ArrayList result = lp.GenerarListaArray();
            _logger.Debug("Recuperada la lista de Concesiones Agrupado del usuario");
            //recorremos las concesiones recuperadas agrupadas por usuario para facturar
            int idFactura = 0;
            // One invoice serves every row. It is loaded or created once before the loop, so here
            // the totals build up in memory rather than through a reload on each row.
            Factura f = new Factura();
            _logger.Debug("Busco factura Usuario");

            // If no invoice exists for the user and facturación, a new one numbered numFactura is
            // saved at once to obtain its id.
            if (!f.LoadFactura(idUsuario, idFacturacion))
            {
                _logger.Debug("El usuario no tiene factura");
                f.SetUsuario(idUsuario);
                f.SetFacturacion(idFacturacion);
                f.SetImporteGasto(0);
                f.SetTotalFactura(0);
                f.SetNumero(numFactura);
                f.SetConsumoTotal(0);
                f.SetImporteConsumo(0);
                idFactura = numFactura;

                _logger.Debug("Guardo la Factura Provisional para tener idFactura");
                f.SaveFactura();//syncronizado generacion idfactura por secuencia
                _logger.Debug("Factura con ID " + f.GetId());
            }

            _logger.Debug("Recorrer cada Concesion agrupada recuperada");
            double totalfactura = f.GetTotalFactura().Value;
            double importeconsumo = f.GetImporteConsumo().Value;
            double consumototal = f.GetConsumoTotal().Value;
            // suma and precio are declared outside the loop, so a row without the sum or price
            // item reuses the previous row's value.
            double suma = 0;
            double precio = 0;
            FacturacionConcesiones fc = null;

            //recorremo las concesiones agrupadas
            for (int i = 0; i < result.Count; i++)
            {
                ListItemHash lhash = (ListItemHash)result[i];
                // A new fc for each grouped row. Each row becomes its own line on the same
                // invoice.
                fc=new FacturacionConcesiones();
                _logger.Debug("Recorriendo resultado query de concesiones agrupadas indice " + i);

                // An explicit enumerator inside using walks the items just as foreach would and
                // disposes the enumerator when it is done.
                using (List<DataItem>.Enumerator en = lhash.GetLista().GetEnumerator())
                {
                    while (en.MoveNext())
                    {
                        DataItem di = en.Current;

                        if (di.getClave().Equals("id_usuario_agua"))
                        {
                            _logger.Debug("DataItem id_usuario_agua " + di.getValor());
                            fc.SetIdUsuarioAgua(Int32.Parse(di.getValor()));
                        }
                        if (di.getClave().Equals("tipo"))
                        {
                            _logger.Debug("DataItem tipo " + di.getValor());
                            fc.SetTipoUso(di.getValor());
                        }
                        if (di.getClave().Equals("nombre"))
                        {
                            _logger.Debug("DataItem nombre " + di.getValor());
                            fc.SetPrecioNombre(di.getValor());
                        }
                        if (di.getClave().Equals("id"))
                        {
                            _logger.Debug("DataItem id " + di.getValor());
                            fc.SetIdTipoPrecio(Int32.Parse(di.getValor()));
                        }
                        if (di.getClave().Equals("sum_rel_concesion_uso_consumo_total"))
                        {
                            _logger.Debug("DataItem sum_rel_concesion_uso_consumo_total " + di.getValor());
                            suma = Double.Parse(di.getValor());
                            fc.SetConsumo(suma);
                        }
                        if (di.getClave().Equals("precio"))
                        {
                            _logger.Debug("DataItem precio " + di.getValor());
                            precio = Double.Parse(di.getValor());
                            fc.SetPrecio(precio);
                        }
                    }//fin While
                }

                //suma consumo
                consumototal = consumototal + suma;
                // The totals build up across all rows; for example, 100 units at 0.2 and then 50
                // units at 0.4 add 40 to both amounts and 150 to consumo_total.
                importeconsumo = importeconsumo + (suma * precio);
                totalfactura = totalfactura + (suma * precio);

                //insertar en la bbdd
                //añadir fechaInicio y fechaFin de la facturacion
                fc.SetFechaInicio(dFechaInicio);
                fc.SetFechaFin(dFechaFin);
                fc.SetIdFactura(f.GetId().Value);
                fc.SetNumTransaccion(f.GetNumTransaccion());
                // Each line carries the invoice id and its transaction number. A false result from
                // the insert or the relation step is only logged.
                if (fc.InsertConcesionesFactura())
                    _logger.Debug("Bien insertado concesiones agrupadas factura");

                if (fc.SetRelationConcesionesFactura())
                {
                    _logger.Debug("Bien relacionadas las concesiones con su agrupacion factura");
                }
                else
                    _logger.Debug("No se ha podido insertar concesiones agrupadas factura del usuario ");
            }//fin FOR
    
            //FIN recorremo las concesiones agrupadas
            //actualizar factura
            _logger.Debug("actualizar factura");
            // The totals are written and saved once, after every row has been added.
            f.SetConsumoTotal(consumototal);
            f.SetImporteConsumo(importeconsumo);
            f.SetTotalFactura(totalfactura);
            _logger.Debug("grabo la factura antes de finalizar");
            // Returns idFactura (numFactura when an invoice was created, otherwise 0) after a
            // successful save, and -1 when the final save fails. numFactura is not advanced, since
            // at most one invoice is created.
            if (f.SaveFactura())
            {
                if (f.GetNumTransaccion() != null)
                {
                    f.EjecutaTransaccion(f.GetNumTransaccion());
                }
                _logger.Debug("Actualizo la lista de concesiones a marcar");
                return idFactura;
            }
            return -1;
        }



        /// <summary>
        /// Genera Factura groupando las Consumos asignados Contadores por Usuario
        /// </summary>
        /// <param name="idUsuario"></param>
        /// <param name="idFacturacion"></param>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <param name="numFactura"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/SetFacturaContadoresUsuario")]
        public int SetFacturaContadoresUsuario(int idUsuario, int idFacturacion, string fechaInicio, string fechaFin, int numFactura)
        {
            // Bills one user's unbilled meter consumption on a single invoice. The structure
            // follows SetFacturaConcesionesUsuario, with consumo_uso_contador volumes in place of
            // concession totals.
            _logger.Info("Entro en SetFacturaContadoresUsuario");
            ListaPadre lp = new ListaPadre();

            // Both dates are parsed with Utilidades.String2DateTime and the es-ES culture.
            DateTime dFechaInicio = Utilidades.String2DateTime("es-ES", fechaInicio);
            DateTime dFechaFin = Utilidades.String2DateTime("es-ES", fechaFin);

            _logger.Info("recupero la lista de concesiones agrupadas de un usuario para facturar");
            //select
            string query1 = "distinct uso.id_usuario_agua, uso.tipo, sum(consumo_uso_contador.volumen_consumo), tipo_agua.nombre, tipo_agua.id, precio_agua.precio, precio_agua.tipo_uso";
            //from
            string query2 = "consumo_total_lecturas_contador, consumo_uso_contador, rel_hidrante_parcela, uso, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua";

            // Consumption is joined to its consumo_total_lecturas_contador, and the period of that
            // total, not the line's own dates, must overlap the range.
            string query3 = "consumo_total_lecturas_contador.id = consumo_uso_contador.id_consumo_total_lecturas_contador AND";
            query3 += " consumo_uso_contador.id_uso = uso.id AND";
            query3 += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
            query3 += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
            query3 += " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
            query3 += " secundario_linea.id = secundario_toma.id_secundario_linea AND";
            query3 += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
            query3 += " linea_hidraulica.id_unidad_gestion = unidad_gestion.id AND";
            query3 += " unidad_gestion.id_tipo_agua = tipo_agua.id AND";
            query3 += " tipo_agua.id = precio_agua.id_tipo_agua AND";
            query3 += " precio_agua.tipo_uso = uso.tipo AND";
            query3 += " (consumo_total_lecturas_contador.fecha_inicio, consumo_total_lecturas_contador.fecha_fin) OVERLAPS";
            // The bounds are written with ToShortDateString in the thread's current culture and
            // cast with ::date on the server.
            query3 += " ('" + dFechaInicio.ToShortDateString() + "'::date,'" + dFechaFin.ToShortDateString() + "'::date)";
            // The user filter is written as int text; the grouping still splits the user's volume
            // by use type, water type and price.
            query3 += " AND uso.id_usuario_agua = " + idUsuario;

            //Section select NO facturadas
            query3 += " AND consumo_uso_contador.id_factura is null";
            //group by
            string query5 = "uso.id_usuario_agua, uso.tipo, tipo_agua.id, tipo_agua.nombre, precio_agua.precio, precio_agua.tipo_uso";
            //order
            string query6 = " id_usuario_agua";


            lp.SetSelect(query1);//select
            lp.SetFrom(query2, "", "");
            lp.SetWhere(query3);
            lp.SetGroupBy(query5);
            lp.SetOrderBy(query6);

            System.Collections.ArrayList result = lp.GenerarListaArray();
            _logger.Debug("Recuperada la lista de Concesiones Agrupado del usuario");
            //recorremos las concesiones recuperadas agrupadas por usuario para facturar
            int idFactura = 0;
            // One invoice is loaded or created before the loop, and all rows add to it.
            Factura f = new Factura();
            _logger.Debug("Busco factura Usuario");

            if (!f.LoadFactura(idUsuario, idFacturacion))
            {
                _logger.Debug("El usuario no tiene factura");
                f.SetUsuario(idUsuario);
                f.SetFacturacion(idFacturacion);
                f.SetImporteGasto(0);
                f.SetTotalFactura(0);
                f.SetNumero(numFactura);
                f.SetConsumoTotal(0);
                f.SetImporteConsumo(0);
                idFactura = numFactura;

                _logger.Debug("Guardo la Factura Provisional para tener idFactura");
                f.SaveFactura();//syncronizado generacion idfactura por secuencia
                _logger.Debug("Factura con ID " + f.GetId());
            }

            _logger.Debug("Recorrer cada Concesion agrupada recuperada");
            double totalfactura = f.GetTotalFactura().Value;
            double importeconsumo = f.GetImporteConsumo().Value;
            double consumototal = f.GetConsumoTotal().Value;
            // Declared outside the loop: a row that lacks the sum or price item keeps the previous
            // row's value.
            double suma = 0;
            double precio = 0;
            FacturacionContadores fc = null;

            //recorremo las concesiones agrupadas
            for (int i = 0; i < result.Count; i++)
            {
                ListItemHash lhash = (ListItemHash)result[i];
                // A new FacturacionContadores for each grouped row, so each group becomes its own
                // line on the invoice.
                fc = new FacturacionContadores();
                _logger.Debug("Recorriendo resultado query de concesiones agrupadas indice " + i);

                using (List<DataItem>.Enumerator en = lhash.GetLista().GetEnumerator())
                {
                    while (en.MoveNext())
                    {
                        DataItem di = en.Current;

                        if (di.getClave().Equals("id_usuario_agua"))
                        {
                            _logger.Debug("DataItem id_usuario_agua " + di.getValor());
                            fc.SetIdUsuarioAgua(Int32.Parse(di.getValor()));
                        }
                        if (di.getClave().Equals("tipo"))
                        {
                            _logger.Debug("DataItem tipo " + di.getValor());
                            fc.SetTipoUso(di.getValor());
                        }
                        if (di.getClave().Equals("nombre"))
                        {
                            _logger.Debug("DataItem nombre " + di.getValor());
                            fc.SetPrecioNombre(di.getValor());
                        }
                        if (di.getClave().Equals("id"))
                        {
                            _logger.Debug("DataItem id " + di.getValor());
                            fc.SetIdTipoPrecio(Int32.Parse(di.getValor()));
                        }
                        // The summed meter volume arrives under this key, and it sets both the
                        // line's consumption and the amount added to the totals.
                        if (di.getClave().Equals("sum_consumo_uso_contador_volumen_consumo"))
                        {
                            _logger.Debug("DataItem sum_consumo_uso_contador_volumen_consumo " + di.getValor());
                            suma = Double.Parse(di.getValor());
                            fc.SetConsumo(suma);
                        }
                        if (di.getClave().Equals("precio"))
                        {
                            _logger.Debug("DataItem precio " + di.getValor());
                            precio = Double.Parse(di.getValor());
                            fc.SetPrecio(precio);
                        }
                    }//fin While
                }

                //suma consumo
                consumototal = consumototal + suma;
                // For example, 300 units at 0.05 add 15 to both the consumption amount and the
                // total.
                importeconsumo = importeconsumo + (suma * precio);
                totalfactura = totalfactura + (suma * precio);

                //insertar en la bbdd
                //añadir fechaInicio y fechaFin de la facturacion
                fc.SetFechaInicio(dFechaInicio);
                fc.SetFechaFin(dFechaFin);
                fc.SetIdFactura(f.GetId().Value);
                fc.SetNumTransaccion(f.GetNumTransaccion());
                // The insert and the relation call only affect the log; a false result from either
                // does not stop the loop.
                if (fc.InsertConsumoContadorFactura())
                    _logger.Debug("Bien insertado consumo contador agrupadas factura");

                if (fc.SetRelationConsumoContadorFactura())
                {
                    _logger.Debug("Bien relacionadas los consumos contador con su agrupacion factura");
                }
                else
                    _logger.Debug("No se ha podido insertar consumo contador agrupado factura del usuario ");
            }//fin FOR

            //FIN recorremo las concesiones agrupadas
            //actualizar factura
            _logger.Debug("actualizar factura");
            // The totals are written once, after all rows.
            f.SetConsumoTotal(consumototal);
            f.SetImporteConsumo(importeconsumo);
            f.SetTotalFactura(totalfactura);
            _logger.Debug("grabo la factura antes de finalizar");
            // Returns idFactura after a successful save (the new number, or 0 if the invoice
            // already existed) and -1 if the save fails.
            if (f.SaveFactura())
            {
                if (f.GetNumTransaccion() != null)
                {
                    f.EjecutaTransaccion(f.GetNumTransaccion());
                }
                _logger.Debug("Actualizo la lista de consumo contador a marcar");
                return idFactura;
            }
            return -1;
        }


        /// <summary>
        /// Genera Factura groupando las Consumos Contador asignados por Tipo de Uso
        /// </summary>
        /// <param name="tipoUso"></param>
        /// <param name="idFacturacion"></param>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <param name="numFactura"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/SetFacturaContadoresTipoUso")]
        public int SetFacturaContadoresTipoUso(string tipoUso, int idFacturacion, string fechaInicio, string fechaFin, int numFactura)
        {
            // For one use type, bills each user's unbilled meter consumption. The structure
            // follows SetFacturaConcesionesTipoUso, with the invoice reloaded and saved per row.
            _logger.Info("Entro en SetFacturaContadoresTipoUso");
            ListaPadre lp = new ListaPadre();

            // Both dates are parsed with Utilidades.String2DateTime and the es-ES culture.
            DateTime dFechaInicio = Utilidades.String2DateTime("es-ES", fechaInicio);
            DateTime dFechaFin = Utilidades.String2DateTime("es-ES", fechaFin);

            _logger.Info("recupero la lista de concesiones agrupadas de un usuario para facturar");
            //select
            string query1 = "distinct uso.id_usuario_agua, uso.tipo, sum(consumo_uso_contador.volumen_consumo), tipo_agua.nombre, tipo_agua.id, precio_agua.precio, precio_agua.tipo_uso";
            //from
            string query2 = "consumo_total_lecturas_contador, consumo_uso_contador, rel_hidrante_parcela, uso, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua";

            string query3 = "consumo_total_lecturas_contador.id = consumo_uso_contador.id_consumo_total_lecturas_contador AND";
            query3 += " consumo_uso_contador.id_uso = uso.id AND";
            query3 += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
            query3 += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
            query3 += " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
            query3 += " secundario_linea.id = secundario_toma.id_secundario_linea AND";
            query3 += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
            query3 += " linea_hidraulica.id_unidad_gestion = unidad_gestion.id AND";
            query3 += " unidad_gestion.id_tipo_agua = tipo_agua.id AND";
            query3 += " tipo_agua.id = precio_agua.id_tipo_agua AND";
            query3 += " precio_agua.tipo_uso = uso.tipo AND";
            // The period of the consumption total must overlap the range; the bounds are written
            // in the thread's current culture and cast with ::date.
            query3 += " (consumo_total_lecturas_contador.fecha_inicio, consumo_total_lecturas_contador.fecha_fin) OVERLAPS";
            query3 += " ('" + dFechaInicio.ToShortDateString() + "'::date,'" + dFechaFin.ToShortDateString() + "'::date)";
            // tipoUso is quoted with any single quote doubled; null becomes an empty string and
            // matches only an empty tipo.
            query3 += " AND uso.tipo = '" + (tipoUso ?? "").Replace("'", "''") + "'";

            //Section select NO facturadas
            query3 += " AND consumo_uso_contador.id_factura is null";
            //group by
            string query5 = "uso.id_usuario_agua, uso.tipo, tipo_agua.id, tipo_agua.nombre, precio_agua.precio, precio_agua.tipo_uso";
            //order
            string query6 = " id_usuario_agua";


            lp.SetSelect(query1);//select
            lp.SetFrom(query2, "", "");
            lp.SetWhere(query3);
            lp.SetGroupBy(query5);
            lp.SetOrderBy(query6);

            System.Collections.ArrayList result = lp.GenerarListaArray();
            _logger.Debug("Recuperada la lista de Contadores por tipo de uso");
            //recorremos las concesiones recuperadas agrupadas por usuario para facturar
            int idFactura = 0;
            int idUsuario = 0;
            // The rows arrive sorted by user, and each one is billed to its user's invoice, which
            // is reloaded so that totals saved by earlier rows are kept.
            for (int i = 0; i < result.Count; i++)
            {
                //get id_usuario
                ListItemHash lhash = (ListItemHash)result[i];
                // Only the user id is read here, and the loop stops at the first match.
                foreach (DataItem di in lhash.GetLista())
                {
                    if (di.getClave().Equals("id_usuario_agua"))
                    {
                        _logger.Debug("DataItem id_usuario_agua " + di.getValor());
                        idUsuario = Int32.Parse(di.getValor());
                        break;
                    }
                }

                Factura f = new Factura();
                _logger.Debug("Busco factura Usuario");
                // A user with no invoice in this facturación gets one numbered numFactura, saved
                // at once for its id.
                bool haspasado = f.LoadFactura(idUsuario, idFacturacion);
                if (!haspasado)
                {
                    _logger.Debug("El usuario no tiene factura");
                    f.SetUsuario(idUsuario);
                    f.SetFacturacion(idFacturacion);
                    f.SetImporteGasto(0);
                    f.SetTotalFactura(0);
                    f.SetNumero(numFactura);
                    f.SetConsumoTotal(0);
                    f.SetImporteConsumo(0);
                    idFactura = numFactura;

                    _logger.Debug("Guardo la Factura Provisional para tener idFactura");
                    f.SaveFactura();//syncronizado generacion idfactura por secuencia
                    _logger.Debug("Factura con ID " + f.GetId());
                }

                _logger.Debug("Recorrer cada Concesion agrupada recuperada");
                // The totals start from the stored invoice, so each row adds to what earlier rows
                // of the same user saved.
                double totalfactura = f.GetTotalFactura().Value;
                double importeconsumo = f.GetImporteConsumo().Value;
                double consumototal = f.GetConsumoTotal().Value;
                double suma = 0;
                double precio = 0;
                // A fresh line object for each row, with suma and precio reset to 0 just above.
                FacturacionContadores fc = new FacturacionContadores();
                //consultar

                _logger.Debug("Recorriendo resultado query de concesiones agrupadas indice " + i);
                foreach (DataItem di in lhash.GetLista())
                {
                    if (di.getClave().Equals("id_usuario_agua"))
                    {
                        _logger.Debug("DataItem id_usuario_agua " + di.getValor());
                        fc.SetIdUsuarioAgua(Int32.Parse(di.getValor()));
                    }
                    if (di.getClave().Equals("tipo"))
                    {
                        _logger.Debug("DataItem tipo " + di.getValor());
                        fc.SetTipoUso(di.getValor());
                    }
                    if (di.getClave().Equals("nombre"))
                    {
                        _logger.Debug("DataItem nombre " + di.getValor());
                        fc.SetPrecioNombre(di.getValor());
                    }
                    if (di.getClave().Equals("id"))
                    {
                        _logger.Debug("DataItem id " + di.getValor());
                        fc.SetIdTipoPrecio(Int32.Parse(di.getValor()));
                    }
                    if (di.getClave().Equals("sum_consumo_uso_contador_volumen_consumo"))
                    {
                        _logger.Debug("DataItem sum_consumo_uso_contador_volumen_consumo " + di.getValor());
                        suma = Double.Parse(di.getValor());
                        fc.SetConsumo(suma);
                    }
                    if (di.getClave().Equals("precio"))
                    {
                        _logger.Debug("DataItem precio " + di.getValor());
                        precio = Double.Parse(di.getValor());
                        fc.SetPrecio(precio);
                    }
                }//fin padre leer campos

                //suma consumo
                consumototal = consumototal + suma;
                // Each row adds volume times price to both amounts and its volume to
                // consumo_total.
                importeconsumo = importeconsumo + (suma * precio);
                totalfactura = totalfactura + (suma * precio);

                //insertar en la bbdd
                //añadir fechaInicio y fechaFin de la facturacion
                fc.SetFechaInicio(dFechaInicio);
                fc.SetFechaFin(dFechaFin);
                fc.SetIdFactura(f.GetId().Value);
                fc.SetNumTransaccion(f.GetNumTransaccion());
                // The line is tied to the invoice by its id and transaction number. Insert and
                // relation results are only logged.
                if (fc.InsertConsumoContadorFactura())
                    _logger.Debug("Bien insertado consumo contador agrupadas factura");

                if (fc.SetRelationConsumoContadorFactura())
                {
                    _logger.Debug("Bien relacionadas los consumos contador con su agrupacion factura");
                }
                else
                    _logger.Debug("No se ha podido insertar consumo contador agrupado factura del usuario ");

                _logger.Debug("actualizar factura");
                f.SetConsumoTotal(consumototal);
                f.SetImporteConsumo(importeconsumo);
                f.SetTotalFactura(totalfactura);
                _logger.Debug("grabo la factura antes de finalizar");
                // A successful save with a transaction number runs EjecutaTransaccion and advances
                // numFactura, whether the invoice was created or loaded.
                if (f.SaveFactura())
                {
                    if (f.GetNumTransaccion() != null)
                    {
                        f.EjecutaTransaccion(f.GetNumTransaccion());
                        numFactura++;
                    }
                    _logger.Debug("Actualizo la lista de consumo contador a marcar");
                }
            }
            // The number of the last invoice created, or 0.
            return idFactura;
        }


        /// <summary>
        /// Genera Factura groupando las Consumos Contadores por Hidrante
        /// </summary>
        /// <param name="idHidrante"></param>
        /// <param name="idFacturacion"></param>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <param name="numFactura"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:FacturacionConsumoManager/SetFacturaContadoresHidrante")]
        public int SetFacturaContadoresHidrante(int idHidrante, int idFacturacion, string fechaInicio, string fechaFin, int numFactura)
        {
            // Bills each user's unbilled meter consumption at one hydrant. The structure follows
            // SetFacturaConcesionesHidrante, with consumo_uso_contador volumes.
            _logger.Info("Entro en SetFacturaContadoresUsuario");
            ListaPadre lp = new ListaPadre();

            // Both dates are parsed with Utilidades.String2DateTime and the es-ES culture.
            DateTime dFechaInicio = Utilidades.String2DateTime("es-ES", fechaInicio);
            DateTime dFechaFin = Utilidades.String2DateTime("es-ES", fechaFin);

            _logger.Info("recupero la lista de concesiones agrupadas de un usuario para facturar");
            //select
            string query1 = "distinct uso.id_usuario_agua, uso.tipo, sum(consumo_uso_contador.volumen_consumo), tipo_agua.nombre, tipo_agua.id, precio_agua.precio, precio_agua.tipo_uso";
            //from
            string query2 = "consumo_total_lecturas_contador, consumo_uso_contador, rel_hidrante_parcela, uso, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua";

            string query3 = "consumo_total_lecturas_contador.id = consumo_uso_contador.id_consumo_total_lecturas_contador AND";
            query3 += " consumo_uso_contador.id_uso = uso.id AND";
            query3 += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
            query3 += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
            query3 += " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
            query3 += " secundario_linea.id = secundario_toma.id_secundario_linea AND";
            query3 += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
            query3 += " linea_hidraulica.id_unidad_gestion = unidad_gestion.id AND";
            query3 += " unidad_gestion.id_tipo_agua = tipo_agua.id AND";
            query3 += " tipo_agua.id = precio_agua.id_tipo_agua AND";
            query3 += " precio_agua.tipo_uso = uso.tipo AND";
            // The period of the consumption total must overlap the range; ::date casts the
            // culture-formatted bounds on the server.
            query3 += " (consumo_total_lecturas_contador.fecha_inicio, consumo_total_lecturas_contador.fecha_fin) OVERLAPS";
            query3 += " ('" + dFechaInicio.ToShortDateString() + "'::date,'" + dFechaFin.ToShortDateString() + "'::date)";
            // Only consumption whose use reaches this hydrant through rel_hidrante_parcela is
            // billed.
            query3 += " AND punto_hidrante.id = " + idHidrante;

            //Section select NO facturadas
            query3 += " AND consumo_uso_contador.id_factura is null";
            //group by
            string query5 = "uso.id_usuario_agua, uso.tipo, tipo_agua.id, tipo_agua.nombre, precio_agua.precio, precio_agua.tipo_uso";
            //order
            string query6 = " id_usuario_agua";


            lp.SetSelect(query1);//select
            lp.SetFrom(query2, "", "");
            lp.SetWhere(query3);
            lp.SetGroupBy(query5);
            lp.SetOrderBy(query6);

            System.Collections.ArrayList result = lp.GenerarListaArray();
            _logger.Debug("Recuperada la lista de Contadores por tipo de uso");
            //recorremos las concesiones recuperadas agrupadas por usuario para facturar
            int idFactura = 0;
            int idUsuario = 0;
            // Rows are sorted by user, and each reloads that user's invoice, so totals pile up
            // across a user's rows.
            for (int i = 0; i < result.Count; i++)
            {
                //get id_usuario
                ListItemHash lhash = (ListItemHash)result[i];
                foreach (DataItem di in lhash.GetLista())
                {
                    if (di.getClave().Equals("id_usuario_agua"))
                    {
                        _logger.Debug("DataItem id_usuario_agua " + di.getValor());
                        idUsuario = Int32.Parse(di.getValor());
                        break;
                    }
                }

                Factura f = new Factura();
                _logger.Debug("Busco factura Usuario");
                // If the user has no invoice in this facturación, one numbered numFactura is
                // created and saved at once to get its id.
                if (!f.LoadFactura(idUsuario, idFacturacion))
                {
                    _logger.Debug("El usuario no tiene factura");
                    f.SetUsuario(idUsuario);
                    f.SetFacturacion(idFacturacion);
                    f.SetImporteGasto(0);
                    f.SetTotalFactura(0);
                    f.SetNumero(numFactura);
                    f.SetConsumoTotal(0);
                    f.SetImporteConsumo(0);
                    idFactura = numFactura;

                    _logger.Debug("Guardo la Factura Provisional para tener idFactura");
                    f.SaveFactura();//syncronizado generacion idfactura por secuencia
                    _logger.Debug("Factura con ID " + f.GetId());
                }

                _logger.Debug("Recorrer cada Concesion agrupada recuperada");
                // The stored totals are the base, and this row's volume and amount are added
                // below.
                double totalfactura = f.GetTotalFactura().Value;
                double importeconsumo = f.GetImporteConsumo().Value;
                double consumototal = f.GetConsumoTotal().Value;
                double suma = 0;
                double precio = 0;
                FacturacionContadores fc = new FacturacionContadores();
                //consultar

                _logger.Debug("Recorriendo resultado query de concesiones agrupadas indice " + i);
                foreach (DataItem di in lhash.GetLista())
                {
                    if (di.getClave().Equals("id_usuario_agua"))
                    {
                        _logger.Debug("DataItem id_usuario_agua " + di.getValor());
                        fc.SetIdUsuarioAgua(Int32.Parse(di.getValor()));
                    }
                    if (di.getClave().Equals("tipo"))
                    {
                        _logger.Debug("DataItem tipo " + di.getValor());
                        fc.SetTipoUso(di.getValor());
                    }
                    if (di.getClave().Equals("nombre"))
                    {
                        _logger.Debug("DataItem nombre " + di.getValor());
                        fc.SetPrecioNombre(di.getValor());
                    }
                    if (di.getClave().Equals("id"))
                    {
                        _logger.Debug("DataItem id " + di.getValor());
                        fc.SetIdTipoPrecio(Int32.Parse(di.getValor()));
                    }
                    if (di.getClave().Equals("sum_consumo_uso_contador_volumen_consumo"))
                    {
                        _logger.Debug("DataItem sum_consumo_uso_contador_volumen_consumo " + di.getValor());
                        suma = Double.Parse(di.getValor());
                        fc.SetConsumo(suma);
                    }
                    if (di.getClave().Equals("precio"))
                    {
                        _logger.Debug("DataItem precio " + di.getValor());
                        precio = Double.Parse(di.getValor());
                        fc.SetPrecio(precio);
                    }
                }//fin padre leer campos

                //suma consumo
                consumototal = consumototal + suma;
                // For example, 80 units at 0.25 add 20 to both amounts and 80 to consumo_total.
                importeconsumo = importeconsumo + (suma * precio);
                totalfactura = totalfactura + (suma * precio);

                //insertar en la bbdd
                //añadir fechaInicio y fechaFin de la facturacion
                fc.SetFechaInicio(dFechaInicio);
                fc.SetFechaFin(dFechaFin);
                fc.SetIdFactura(f.GetId().Value);
                fc.SetNumTransaccion(f.GetNumTransaccion());
                // The line also records the hydrant it was billed for, as in the concession
                // version.
                fc.SetIdHidrante(idHidrante);
                if (fc.InsertConsumoContadorFactura())
                    _logger.Debug("Bien insertado consumo contador agrupadas factura");

                if (fc.SetRelationConsumoContadorFactura())
                {
                    _logger.Debug("Bien relacionadas los consumos contador con su agrupacion factura");
                }
                else
                    _logger.Debug("No se ha podido insertar consumo contador agrupado factura del usuario ");

                _logger.Debug("actualizar factura");
                f.SetConsumoTotal(consumototal);
                f.SetImporteConsumo(importeconsumo);
                f.SetTotalFactura(totalfactura);
                _logger.Debug("grabo la factura antes de finalizar");
                // After a successful save with a transaction number, EjecutaTransaccion runs and
                // numFactura moves on.
                if (f.SaveFactura())
                {
                    if (f.GetNumTransaccion() != null)
                    {
                        f.EjecutaTransaccion(f.GetNumTransaccion());
                        numFactura++;
                    }
                    _logger.Debug("Actualizo la lista de concesiones a marcar");
                }
            }
            // Returns the number of the last invoice created, or 0 when none was created.
            return idFactura;
        }
    }
}
