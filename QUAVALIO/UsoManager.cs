/*
 * Publishes create, read, update, delete and query operations for uso records as SOAP methods over
 * .NET Remoting. Single-record calls build a Uso object, fill it through chained setters or
 * LoadUso, and return either that object or whatever its GetError reports, so clients receive a
 * plain object and must check its type. List calls assemble SQL select, from, where and order
 * fragments by string concatenation. They hand these to ListaUsos, to CapaNegocioBase.database, or
 * to Uso's GenerarAllUsos* helpers. Private helpers return clauses starting with " AND" so they
 * can be chained onto a base where. Each call creates its own helper objects; the only shared
 * member is the static logger.
 */
using System;
using System.Collections;
using log4net;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
    /// <summary>
    /// MarshalByRefObject lets Remoting clients call instances through a proxy by reference, and
    /// SoapType together with each SoapMethod attribute fixes the XML namespace and SOAPAction
    /// under which every method is published.
    /// </summary>
    [SoapType(XmlNamespace = "uri:UsoManager")]
    public class UsoManager : MarshalByRefObject
    {
        /// <summary>
        /// Constructor de la clase UsoManager
        /// </summary>
        public UsoManager()
        {
        }

        #region Metodos SOAP

        /// <summary>
		/// Devuelve un uso a partir de su identificador.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/LoadUso")]        
		public object LoadUso(int? id)
		{
            // A new Uso is created per call, so no state from earlier requests can leak into the
            // result.
            Uso usoAux = new Uso();
            // LoadUso reports success as a bool; on success the same instance, now filled, is
            // returned to the caller.
            if (usoAux.LoadUso(id))
            {
							return usoAux;
            }
            else
            {
                // On failure the caller gets GetError's result instead of a Uso, which is why the
                // method's return type is object.
                return usoAux.GetError();
            }
		}

        /// <summary>
        /// Crea un nuevo uso
        /// </summary>
        /// <param name="idFinca"></param>
        /// <param name="idParcela"></param>
        /// <param name="idPuntoHidrante"></param>
        /// <param name="idUsuarioAgua"></param>
        /// <param name="idUsuarioArrendatario"></param>
        /// <param name="idUsuarioGastos"></param>
        /// <param name="tipo"></param>		
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/SaveUso")]
        public object SaveUso(int? idFinca, int? idParcela, int? idPuntoHidrante, int? idUsuarioAgua,  int? idUsuarioArrendatario,
                   int? idUsuarioGastos, string tipo)
        {
			Uso usoAux = new Uso();
			// The && chain short-circuits: the first setter that returns false stops the rest,
			// leaving later fields unset, and SaveUso is never attempted, so GetError describes
			// that setter's failure.
			if (usoAux.SetFinca(idFinca) && usoAux.SetParcela(idParcela) && usoAux.SetPuntoHidrante(idPuntoHidrante) && usoAux.SetUsuarioAgua(idUsuarioAgua) &&
            		  usoAux.SetUsuarioArrendatario(idUsuarioArrendatario) && usoAux.SetUsuarioGastos(idUsuarioGastos) && usoAux.SetTipo(tipo)){
                // SaveUso runs only once every setter has accepted its value.
                if (usoAux.SaveUso())
                {
					return usoAux;
				}
            }      
			// Reached both when a setter rejected its input and when SaveUso failed, so the error
			// object covers either case.
			return usoAux.GetError();
        }

        /// <summary>
        /// Actualiza/modifica un uso a partir de los parametros que contiene su clase
        /// </summary>
        /// <param name="idUso"></param>
        /// <param name="idFinca"></param>
        /// <param name="idParcela"></param>
        /// <param name="idPuntoHidrante"></param>
        /// <param name="idUsuarioAgua"></param>
        /// <param name="idUsuarioArrendatario"></param>
        /// <param name="idUsuarioGastos"></param>
        /// <param name="tipo"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/UpdateUso")]
        public object UpdateUso(int? idUso, int? idFinca, int? idParcela, int? idPuntoHidrante, int? idUsuarioAgua, int? idUsuarioArrendatario,
                   int? idUsuarioGastos, string tipo)
        {
			Uso usoAux = new Uso();
			// Same flow as SaveUso, but SetId goes first so the Uso carries the existing
			// identifier before the other fields are set and SaveUso is called.
			if (usoAux.SetId(idUso) && usoAux.SetFinca(idFinca) && usoAux.SetParcela(idParcela) && usoAux.SetPuntoHidrante(idPuntoHidrante) && 
				usoAux.SetUsuarioAgua(idUsuarioAgua) && usoAux.SetUsuarioArrendatario(idUsuarioArrendatario) && usoAux.SetUsuarioGastos(idUsuarioGastos) && 
				usoAux.SetTipo(tipo)) 	{

				if (usoAux.SaveUso())
				{
					return usoAux;
				}
			}
			return usoAux.GetError();
		}        

        /// <summary>
        /// Elimina un uso a partir de su identificador
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/DeleteUso")] 
		public object DeleteUso(int? id)
		{
            // The record is loaded first, so an unknown id returns GetError's result and nothing
            // is deleted.
            Uso usoAux = new Uso();
            if (usoAux.LoadUso(id))
            {
                // The order matters: DeleteUso is called before the transaction number is read,
                // and that number is then passed to EjecutaTransaccion. Once loading succeeds, the
                // loaded object is returned whatever these calls report.
                usoAux.DeleteUso();
                int? numTransaccion = usoAux.GetNumTransaccion();
                usoAux.EjecutaTransaccion(numTransaccion);
				return usoAux;
            }
            else
            {
                return usoAux.GetError();
            }
		}

        /// <summary>
        /// Devuelve una lista con todos usos cuyos atributos cumplan las consultas del filtro o campo ¨where¨
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetLista")] 
		public object GetLista(string where)
		{
			// The where text is passed to ListaUsos unchanged, so it must be a valid SQL condition
			// on the list's default tables.
			ListaUsos listaUsosAux = new ListaUsos();
			listaUsosAux.SetWhere(where);
			
			if (listaUsosAux.EjecutaSelect())
			{
				// LoadUso turns the selected rows into a Uso array, which is returned in place of
				// an error object.
				Uso[] listaUsos = listaUsosAux.LoadUso();
				return listaUsos;
			}
			else
			{
				return listaUsosAux.GetError();
			}
		}

        /// <summary>
        /// Para consultas avanzadas de usos, devuelve una lista de los usos que cumplan todas las condiciones referente a cada tabla involucrada
        /// </summary>
        /// <param name="from"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        private object GetListaByWhere(string from, string where)
        {
            // Shared by the list methods below. An empty from or where leaves ListaUsos' own
            // defaults in place, so callers pass "" to skip either part.
            ListaUsos listaUsosAux = new ListaUsos();
            // The select list is fixed and qualified with the table name uso, so joins added
            // through from cannot change the columns LoadUso maps.
            listaUsosAux.SetSelect("uso.id, uso.id_parcela, uso.id_punto_hidrante, uso.id_usuario_agua, uso.id_usuario_arrendatario, uso.id_usuario_gastos, uso.tipo, uso.fecha_alta, uso.fecha_baja");
            if (from.Length > 0)
            {
                // The two extra empty arguments are passed as-is to SetFrom, which receives only
                // the table list.
                listaUsosAux.SetFrom(from, "", "");
            }
            if (where.Length > 0)
            {
                listaUsosAux.SetWhere(where);
            }

            if (listaUsosAux.EjecutaSelect())
            {
                Uso[] listaUsos = listaUsosAux.LoadUso();
                return listaUsos;
            }
            else
                return listaUsosAux.GetError();
        }

        /// <summary>
        /// Devuelve una lista de usos que cumplan las consultas del campo ¨where¨
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetListaByMultiple")] 
		public object GetListaByMultiple(string where)
		{
            // An empty from keeps the default tables, so where may refer only to columns those
            // tables provide.
            return GetListaByWhere("", where);

		}

        /// <summary>
        /// Devuelve una lista de usos cuyos usuarios arrendatarios (id) cumplan las consultas
        /// </summary>
        /// <param name="id_usuario"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetListaByUsuarioArrendatario")]
        public object GetListaByUsuarioArrendatario(int id_usuario)
        {
            // The int is concatenated directly; for example, id_usuario 7 gives the condition
            // "id_usuario_arrendatario = 7".
            return GetListaByWhere("", "id_usuario_arrendatario = " + id_usuario);
        }

        /// <summary>
        /// Devuelve una lista de usos cuyos usuarios de agua (id) cumplan las consultas
        /// </summary>
        /// <param name="id_usuario"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetListaByUsuarioAgua")]
        public object GetListaByUsuarioAgua(int id_usuario)
        {
            return GetListaByWhere("", "id_usuario_agua = " + id_usuario);
        }

        /// <summary>
        /// Joins uso through rel_hidrante_parcela, punto_hidrante, secundario_toma and
        /// secundario_linea down to one hydraulic line. usuario is appended after a space, so it
        /// must be empty or start with AND. For example, idLinea 3 with "AND uso.id_usuario_agua =
        /// 5" ends the where with "id_linea_hidraulica = 3 AND uso.id_usuario_agua = 5".
        /// </summary>
        private object GetListaByLineaHidraulicaWithUsuario(int idLinea, string usuario)
        {
            String from = "secundario_toma, secundario_linea, punto_hidrante, uso, rel_hidrante_parcela";
            String where = "uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela and rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea"
                + " and secundario_toma.id_secundario_linea = secundario_linea.id and secundario_linea.id_linea_hidraulica = " + idLinea + " " + usuario;
            return GetListaByWhere(from, where);
        }

        /// <summary>
        /// Devuelve una lista de Usos en peticiones.
        /// </summary>
        /// <param name="tipo_usuario">TEL</param>
        /// <param name="IdUsuario"></param>
        /// <param name="IdUnidadGestion"></param>
        /// <param name="IdLineaHidraulica"></param>
        /// <param name="IdCultivo"></param>
        /// <returns>ArrayList con todos los usos. Los elementos del array son Hashtable con los siguientes elementos: 
        /// id, id_catastro, tipo, sup_ag, sup_ga, sup_in, sup_ur, cultivo 
        /// </returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosPeticion")]
        public object GetUsosPeticion(string tipo_usuario, Int32 IdUsuario, Int32 IdUnidadGestion, Int32 IdLineaHidraulica, Int32 IdCultivo) 
        {
            // The base join keeps only usos that have a uso_activo row and a matching parcela. The
            // trailing space lets user clauses beginning with "AND" be appended directly.
            string from = "uso, parcela, uso_activo";
            string from_temp = "";
            string from_cultivo = "";
            string from2 = "";
            string where = "uso.id_parcela = parcela.id and uso.id=uso_activo.id_uso ";
            string where_usuario = "";
            string where_usuario2 = "";
            string where_2 = "";
            string where_cultivo = "";

            System.Collections.ArrayList listaUsos;

            // Logs the call at Info level through the class's static logger.
            _logger.Info("entro en GetUsosPeticion");

            // Any other tipo_usuario, including null, leaves where_usuario empty, so no user
            // filter is applied and usos of every user are returned.
            switch (tipo_usuario)
            {
                case "usuario_agua":
                    where_usuario = "AND uso.id_usuario_agua = " + IdUsuario; 
                    break;
                case "usuario_arrendatario":
                    where_usuario = "AND uso.id_usuario_arrendatario = " + IdUsuario; 
                    break;
                case "usuario_gastos":
                    where_usuario = "AND uso.id_usuario_gastos = " + IdUsuario;  
                    break;
            }

            // Joins the hydrant chain up to linea_hidraulica so the uso can be filtered by the
            // management unit that owns the line.
            if (IdUnidadGestion > 0)
            {
                from_temp = ",secundario_toma, secundario_linea, punto_hidrante, linea_hidraulica, rel_hidrante_parcela";
                where_2 = " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id_unidad_gestion = " + IdUnidadGestion;
            }
            // Same join chain as for the management unit, but it filters on one specific hydraulic
            // line instead.
            if (IdLineaHidraulica > 0)
            {
                from2 = from2 + ",secundario_toma, secundario_linea, punto_hidrante, linea_hidraulica,rel_hidrante_parcela";
                where_usuario2 = where_usuario2 + " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id = " + IdLineaHidraulica;
            }
            // Reaches the crop through uso_cultivo and rel_estacion_cultivo, matching
            // uso_cultivo.id_uso_agricola against uso.id.
            if (IdCultivo > 0)
            {
                from_cultivo = from_cultivo + ",cultivo, uso_cultivo, rel_estacion_cultivo";
                where_cultivo = where_cultivo + " AND uso_cultivo.id_uso_agricola = uso.id AND uso_cultivo.id_rel_estacion_cultivo = rel_estacion_cultivo.id AND cultivo.id = rel_estacion_cultivo.id_cultivo and cultivo.id = " + IdCultivo; 
            }

            CapaNegocioBase usoAux = new CapaNegocioBase();
            // Only one geographic filter is used, in this order of precedence: crop, then line,
            // then management unit. For example, IdUnidadGestion 2 with IdLineaHidraulica 5 and
            // IdCultivo 0 takes the line branch and drops the unit filter. When IdCultivo is
            // positive, the unit filter is not applied either.
            if (IdCultivo > 0)      //el caso más exigente es el de cultivo, ya que precisa de from, from2 y from_cultivo
            {
                where = where + where_usuario + where_usuario2 + where_cultivo;
                from = from + from2 + from_cultivo;

                // The crop branch queries only agricultural usos: ganadero, industrial and urbano
                // surfaces are fixed at 0, and no cultivo column is selected. The raw select
                // result is returned directly rather than going through GenerarUsosAux.
                usoAux.database.SetSelect("uso.id, parcela.id_catastro, uso.tipo, uso_agricola.superficie as sup_ag, 0 as sup_ga, 0 as sup_in, 0 as sup_ur");                
                usoAux.database.SetFrom(from + ",uso_agricola", "", "");
                usoAux.database.SetWhere(where + " AND uso.id = uso_agricola.id_uso");
				listaUsos = usoAux.database.EjecutaSelect();
				return listaUsos;

			}
			else
			{
				if (IdLineaHidraulica > 0)      
				{
					where = where + where_usuario + where_usuario2;
					from = from + from2;
				}
				else
				{
					if (IdUnidadGestion > 0)
					{
						where = where + where_usuario + where_2;
						from = from + from_temp;
					}
					else        //si no hay ninguna unidad de gestion, línea hidráulica ni cultivo, solo se precisa 'from' y 'where'
					{ 
						where = where + where_usuario; 
					}
				}
				// Without a crop filter, GenerarUsosAux runs one query per uso subtype and merges
				// the rows.
				return GenerarUsosAux(from, where);
			}
		}

		/// <summary>
		/// Runs five selects over the same from and where, joined in turn to uso_agricola,
		/// uso_precario, uso_ganadero, uso_industrial and uso_urbano. Each query puts its surface
		/// in its own column and 0 in the others, so all rows share the same keys. Agrícola and
		/// precario both report into sup_ag. A uso with rows in several subtype tables appears once
		/// per table.
		/// </summary>
		private object GenerarUsosAux(string from, string where)
		{
			// One database helper is reused for all five selects. Select, from and where are all
			// reset before each EjecutaSelect, so a setting from the previous query cannot carry
			// over.
			CapaNegocioBase usoAux = new CapaNegocioBase();
			UsoCultivoManager usoCultivoAux = new UsoCultivoManager();
			// The empty cultivo column reserves the key in every row so it can be overwritten per
			// row below.
			usoAux.database.SetSelect("uso.id, parcela.id_catastro, uso.tipo, uso_agricola.superficie as sup_ag, 0 as sup_ga, 0 as sup_in, 0 as sup_ur, '' as cultivo");
			usoAux.database.SetFrom(from + ",uso_agricola", "", "");
			usoAux.database.SetWhere(where + " AND uso.id = uso_agricola.id_uso");

			Hashtable hash;

			ArrayList listaUsos1 = usoAux.database.EjecutaSelect();

			for (int i = 0; i < listaUsos1.Count; i++)
			{
				hash = (Hashtable)listaUsos1[i];
				// Each agricultural row costs one extra GetStringCultivosUso lookup, keyed by the
				// uso id as a string and the "Agrícola" label.
				hash["cultivo"] = usoCultivoAux.GetStringCultivosUso(hash["id"].ToString(), "Agrícola");
			}

			usoAux.database.SetSelect("uso.id, parcela.id_catastro, uso.tipo, uso_precario.superficie as sup_ag, 0 as sup_ga, 0 as sup_in, 0 as sup_ur, '' as cultivo");
			usoAux.database.SetFrom(from + ",uso_precario", "", "");
			usoAux.database.SetWhere(where + " AND uso.id = uso_precario.id_uso");

			System.Collections.ArrayList listaUsos2 = usoAux.database.EjecutaSelect();

			for (int i = 0; i < listaUsos2.Count; i++)
			{
				hash = (Hashtable)listaUsos2[i];
				// Precario rows get their crop text the same way, but with the "Precario" label.
				hash["cultivo"] = usoCultivoAux.GetStringCultivosUso(hash["id"].ToString(), "Precario");
			}

			// Ganadero, industrial and urbano rows report hect_equiparadas rather than superficie,
			// and their cultivo stays as the empty placeholder.
			usoAux.database.SetSelect("uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, uso_ganadero.hect_equiparadas as sup_ga, 0 as sup_in, 0 as sup_ur, '' as cultivo");
			usoAux.database.SetFrom(from + ",uso_ganadero", "", "");
			usoAux.database.SetWhere(where + " AND uso.id = uso_ganadero.id_uso");

			System.Collections.ArrayList listaUsos3 = usoAux.database.EjecutaSelect();

			usoAux.database.SetSelect("uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, 0 as sup_ga, uso_industrial.hect_equiparadas as sup_in, 0 as sup_ur, '' as cultivo");
			usoAux.database.SetFrom(from + ",uso_industrial", "", "");
			usoAux.database.SetWhere(where + " AND uso.id = uso_industrial.id_uso");

			System.Collections.ArrayList listaUsos4 = usoAux.database.EjecutaSelect();

			usoAux.database.SetSelect("uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, 0 as sup_ga, 0 as sup_in, uso_urbano.hect_equiparadas as sup_ur, '' as cultivo");
			usoAux.database.SetFrom(from + ",uso_urbano", "", "");
			usoAux.database.SetWhere(where + " AND uso.id = uso_urbano.id_uso");

			System.Collections.ArrayList listaUsos5 = usoAux.database.EjecutaSelect();

			System.Collections.ArrayList listaUsos = new System.Collections.ArrayList();

			// The merged list keeps the subtype order agrícola, precario, ganadero, industrial,
			// urbano, with each query's own row order inside each block.
			listaUsos.AddRange(listaUsos1);
			listaUsos.AddRange(listaUsos2);
			listaUsos.AddRange(listaUsos3);
			listaUsos.AddRange(listaUsos4);
			listaUsos.AddRange(listaUsos5);

			return listaUsos;
		}

        /// <summary>
        /// Devuelve una lista de usos con el filtro agregado. El filtro es implementado por el mismo método, al no disponer de él en la clase usoManager.
        /// </summary>
        /// <param name="tipo_usuario"></param>
        /// <param name="IdUsuario"></param>
        /// <param name="IdUnidadGestion"></param>
        /// <param name="IdLineaHidraulica"></param>
        /// <param name="IdCultivo"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosPeticionWithFilter")]
		public object GetUsosPeticionWithFilter(string tipo_usuario, Int32 IdUsuario, Int32 IdUnidadGestion, Int32 IdLineaHidraulica, Int32 IdCultivo, string filter) 
		{
            // Every path of GetUsosPeticion returns an ArrayList of Hashtables, which the cast
            // relies on.
            System.Collections.ArrayList listaUsos = (System.Collections.ArrayList)GetUsosPeticion(tipo_usuario, IdUsuario, IdUnidadGestion, IdLineaHidraulica, IdCultivo);
            // filter is a comma-separated list of ids compared as exact strings against each row's
            // id. "3,4" keeps usos 3 and 4, while "3, 4" keeps only 3 because " 4" still has its
            // space.
            string[] aux = filter.Split(',');
            System.Collections.ArrayList aux2 = new System.Collections.ArrayList(aux);
            System.Collections.ArrayList listaFiltrada = new System.Collections.ArrayList();

            for (int i = 0; i < listaUsos.Count; i++)
            {
                // ArrayList.Contains scans the whole filter list for every row, so the cost grows
                // with rows times filter entries.
                if (aux2.Contains(((Hashtable)listaUsos[i])["id"].ToString()))
                {
                    listaFiltrada.Add((Hashtable)listaUsos[i]);
                }
            }
            return listaFiltrada;
        }

        /// <summary>
        /// Devuelve una lista con todos los usos de cada punto hidrante
        /// </summary>
        /// <param name="IdPuntoHidrante"></param>
        /// <param name="tipo_usuario"></param>
        /// <param name="IdUsuario"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosPeticionByPuntoHidrante")]
        public object GetUsosPeticionByPuntoHidrante(Int32 IdPuntoHidrante, string tipo_usuario, Int32 IdUsuario) 
		{
            // The from text starts with a space and the where has no trailing space. Each appended
            // clause therefore supplies its own leading space, or relies on where_2 ending with
            // one.
            string from = " parcela, uso, uso_activo, rel_hidrante_parcela";
            string from2 = "";
            string where = "uso.id_parcela = parcela.id and uso_activo.id_uso = uso.id and uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            string where_usuario = "";
            string where_2 = "";
            if (IdPuntoHidrante > 0)
            {
                where_2 = where_2 + " AND rel_hidrante_parcela.idpuntohidrante = " + IdPuntoHidrante + " ";
            }

            // Only the three long user-type names are recognised here; any other value leaves
            // where_usuario empty.
            switch (tipo_usuario)
            {
                case "usuario_agua":
                    where_usuario = "AND uso.id_usuario_agua = " + IdUsuario;
                    from2 = "";
                    break;
                case "usuario_arrendatario":
                    where_usuario = "AND uso.id_usuario_arrendatario = " + IdUsuario;
                    from2 = "";
                    break;
                case "usuario_gastos":
                    where_usuario = "AND uso.id_usuario_gastos = " + IdUsuario;
                    from2 = "";
                    break;
            }

            // The user clause is added only when a hydrant is given and IdUsuario is positive. For
            // example, IdPuntoHidrante 12 with usuario_agua 4 appends " AND
            // rel_hidrante_parcela.idpuntohidrante = 12 AND uso.id_usuario_agua = 4". With
            // IdPuntoHidrante 0, every active uso is returned regardless of the user.
            if (IdPuntoHidrante > 0)
            {
                where = where + where_2;
                if (IdUsuario > 0)
                {
                    where = where + where_usuario;
                }
            }

            Uso usoManager = new Uso();
            // Uses the two-argument overload of GenerarAllUsosQuery, passing only from and where.
            return usoManager.GenerarAllUsosQuery(from + from2, where);

        }

        /// <summary>
        /// Lista de usos con el punto hidrante asociado
        /// </summary>
        /// <param name="lstIdHidrantes"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosPeticionByPuntoHidranteWithoutUser")]
        public object GetUsosPeticionByPuntoHidranteWithoutUser(string lstIdHidrantes)
        {
            // usuario is joined on id_usuario_agua, so only usos whose water user row exists
            // appear, and the helper can return that user's data next to the hydrant name.
            string from = " parcela, uso, uso_activo, rel_hidrante_parcela, usuario, punto_hidrante";
            string where = "uso.id_parcela = parcela.id AND uso_activo.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where += " AND uso.id_usuario_agua = usuario.id";
            string where_2 = "";

            Uso usoManager = new Uso();

            // An empty list adds no hydrant filter, so every active uso with a water user is
            // returned.
            if (lstIdHidrantes.Length > 0)
            {
                // FiltrarEnteros keeps only the entries that parse as integers. For example, "4,
                // x,9" becomes "4,9", giving "idpuntohidrante in (4,9)".
                where_2 = where_2 + " AND rel_hidrante_parcela.idpuntohidrante in (" + FiltrarEnteros(lstIdHidrantes) + ")";
                where += where_2;
            }
            return usoManager.GenerarAllUsosQueryWithNameUserNameHidrante(from , where);
        }

        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosPeticionByLineaWithoutUser")]
        public object GetUsosPeticionByLineaWithoutUser(int IdLinea)
        {
            // Extends the hydrant join through secundario_toma and secundario_linea so usos can be
            // selected by hydraulic line, while still joining usuario through the water user.
            string from = " parcela, uso, uso_activo, rel_hidrante_parcela, usuario, punto_hidrante, secundario_toma, secundario_linea";
            string where = "uso.id_parcela = parcela.id AND uso_activo.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where += " AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id";
            where += " AND uso.id_usuario_agua = usuario.id";
            where = where + " AND secundario_linea.id_linea_hidraulica = " + IdLinea;

            Uso usoManager = new Uso();           
            // Uses the same result builder as the hydrant-list query, so both return rows with the
            // user and hydrant names.
            return usoManager.GenerarAllUsosQueryWithNameUserNameHidrante(from , where);
        }

        /// <summary>
        /// Obtiene los usos a peticiones a partir del nombre del hidrante asociado y del código de usuario (en caso de precisarse)
        /// </summary>
        /// <param name="NombrePuntoHidrante"></param>
        /// <param name="tipo_usuario"></param>
        /// <param name="CodigoUsuario"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosPeticionByNombrePuntoHidranteAndCodigoUsuario")]
        public object GetUsosPeticionByNombrePuntoHidranteAndCodigoUsuario(string NombrePuntoHidrante, string tipo_usuario, Int32 CodigoUsuario)
        {
            // Matches the hydrant by name rather than id, and the user by codigo_usuario rather
            // than internal id.
            string from = " parcela, uso, uso_activo, rel_hidrante_parcela, punto_hidrante";
            string from2 = "";
            string where = "uso.id_parcela = parcela.id and uso_activo.id_uso = uso.id and uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            string where_usuario = "";
            string where_2 = "";

            if (NombrePuntoHidrante.Length > 0)
            {
                // Single quotes in the name are doubled, as SQL literal syntax requires. For
                // example, O'Neil becomes 'O''Neil'.
                where_2 = where_2 + " AND punto_hidrante.nombre = '" + NombrePuntoHidrante.Replace("'", "''") + "' ";
            }
            switch (tipo_usuario)
            {
                case "usuario_agua":
                    // These clauses refer to the usuario table, which is added to from only when
                    // the user clause is actually used.
                    where_usuario = "AND uso.id_usuario_agua = usuario.id AND usuario.codigo_usuario = " + CodigoUsuario;
                    from2 = "";
                    break;
                case "usuario_arrendatario":
                    where_usuario = "AND uso.id_usuario_arrendatario = usuario.id AND usuario.codigo_usuario = " + CodigoUsuario;
                    from2 = "";
                    break;
                case "usuario_gastos":
                    where_usuario = "AND uso.id_usuario_gastos = usuario.id AND usuario.codigo_usuario = " + CodigoUsuario;
                    from2 = "";
                    break;
            }

            // As in the id-based variant, the user filter applies only when a hydrant name is
            // given and CodigoUsuario is positive.
            if (NombrePuntoHidrante.Length > 0)
            {
                where = where + where_2;
                if (CodigoUsuario > 0)
                {
                    where = where + where_usuario;
                    // usuario joins from only when where_usuario is non-empty, so from never lists
                    // usuario without the where clause that links it, and vice versa.
                    from = from + (where_usuario.Length > 0 ? ", usuario" : "");
                }
            }

            Uso usoManager = new Uso();
            return usoManager.GenerarAllUsosQuery(from + from2, where);
        }

        /// <summary>
        /// Lista de usos con sus superficies implicadas
        /// </summary>
        /// <param name="IdFinca"></param>
        /// <param name="IdLineaHidraulica"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosPeticionByFinca")]
        public object GetUsosPeticionByFinca(string IdFinca, string IdLineaHidraulica) 
		{
            // Both ids arrive as strings and pass through FiltrarEnteros, so only their integer
            // entries reach the SQL.
            string from = "uso, parcela";
            string from2 = "";
            string where = "uso.id_parcela = parcela.id ";
            string where2 = "";
            string where_usuario2 = "";


            if (IdFinca.Length > 0)
            {
                where2 = where2 + " AND uso.id_finca = " + FiltrarEnteros(IdFinca) + " ";
            }
            if (IdLineaHidraulica.Length > 0)
            {
                where_usuario2 = where_usuario2 + " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = " + FiltrarEnteros(IdLineaHidraulica);
                from2 = from2 + ",rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea";
            }

			
            // The line filter applies only when a finca is also given. For example, IdFinca ""
            // with IdLineaHidraulica "3" returns usos of every finca and line.
            if (IdFinca.Length > 0)
            {
                where = where + where2;
                if (IdLineaHidraulica.Length > 0)
                {
                    where = where + where_usuario2;
                    from = from + from2;

				}
            }

            // Goes through GenerarUsosAux, so rows carry per-subtype surfaces and crop text. The
            // base where has no uso_activo join, so inactive usos can appear.
            return GenerarUsosAux(from, where);
        }

        /// <summary>
        /// Lista de usos asociados a un id de Contador de Punto hidrante
        /// </summary>
        /// <param name="IdContadorPuntoHidrante"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosByContadorPuntoHidrante")]
        public object GetUsosByContadorPuntoHidrante(Int32 IdContadorPuntoHidrante)
        {
            // Joins the counter table through punto_hidrante, so only usos whose hydrant has at
            // least one counter row appear.
            string from = " parcela, uso, uso_activo, rel_hidrante_parcela, punto_hidrante,contador_punto_hidrante";

            string where = "uso.id_parcela = parcela.id AND";
            where += " uso_activo.id_uso = uso.id AND";
            where += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
            where += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
            where += " punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante";

            string where_2 = "";

            Uso usoManager = new Uso();

            // With IdContadorPuntoHidrante 0 or less, usos of every counter are returned.
            if (IdContadorPuntoHidrante > 0)
            {
                where_2 = where_2 + " AND contador_punto_hidrante.id = " + IdContadorPuntoHidrante + " ";
            }

            if (IdContadorPuntoHidrante > 0)
            {
                where = where + where_2;
            }
            
            // GenerarAllUsosUsuariosQuery takes only from and where and builds the select itself.
            return usoManager.GenerarAllUsosUsuariosQuery(from, where);
        }

        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosByPuntoHidranteAsignarConsumoContadores")]
        public object GetUsosByPuntoHidranteAsignarConsumoContadores(Int32 IdPuntoHidrante)
        {
            // Like the counter query, but it filters by hydrant and keeps only counters marked
            // activo = true.
            string from = " parcela, uso, uso_activo, rel_hidrante_parcela, punto_hidrante, contador_punto_hidrante";

            string where = "uso.id_parcela = parcela.id AND";
            where += " uso_activo.id_uso = uso.id AND";
            where += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
            where += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
            where += " punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante";
            where += " AND contador_punto_hidrante.activo = true";

            string where_2 = "";

            Uso usoManager = new Uso();

            if (IdPuntoHidrante > 0)
            {
                where_2 = where_2 + " AND punto_hidrante.id = " + IdPuntoHidrante + " ";
            }

            if (IdPuntoHidrante > 0)
            {
                where = where + where_2;
            }

            return usoManager.GenerarAllUsosUsuariosQuery(from, where);
        }

		/// <summary>
		/// Lists active usos of a management unit that are not yet linked to the given special
		/// expense. The NOT IN subquery removes every uso that already has a gasto_aplicacion row
		/// for idGastoEspecial.
		/// </summary>
		[SoapMethod(SoapAction = "uri:UsoManager/GetUsosGastoByUnidad")]
		public object GetUsosGastoByUnidad(Int32 IdUnidadGestion, string tipo_uso, Int32 idGastoEspecial)
		{
			string select = "uso.id as id, unidad_gestion.nombre as unidad, linea_hidraulica.nombre as linea, punto_hidrante.nombre as hidrante,parcela.id_catastro as idcatastro, uso.tipo as tipo";
			string from = " parcela, uso, uso_activo, secundario_toma, secundario_linea, punto_hidrante, linea_hidraulica, rel_hidrante_parcela, unidad_gestion";
			string where = "uso.id_parcela = parcela.id and uso_activo.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id_unidad_gestion = unidad_gestion.id";

			string where_tipo = "";
			string where_unidad = "";
			string where_2 = " AND uso.id NOT IN (SELECT gasto_aplicacion.id_uso FROM gasto_aplicacion WHERE gasto_aplicacion.id_gasto_especial =" + idGastoEspecial + ")";

			Uso usoManager = new Uso();
			if (IdUnidadGestion > 0)
			{
				where_unidad = " AND linea_hidraulica.id_unidad_gestion = " + IdUnidadGestion;
			}
			where_tipo = GetWhereTipoUso(tipo_uso);
			where = where + where_unidad + where_tipo + where_2;

			string order = "unidad_gestion.nombre,linea_hidraulica.nombre,punto_hidrante.nombre,parcela.id_catastro";
            // The four-argument overload uses the given select aliases and orders by unit, line,
            // hydrant and catastro id.
            return usoManager.GenerarAllUsosQuery(select, from, where, order);
		}

        /// <summary>
        /// Same as the unit query, but filtered by hydraulic line, without the unit table or
        /// column.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosGastoByLinea")]
        public object GetUsosGastoByLinea(Int32 IdLinea, string tipo_uso, Int32 idGastoEspecial)
        {
            string select = "uso.id as id, linea_hidraulica.nombre as linea, punto_hidrante.nombre as hidrante,parcela.id_catastro as idcatastro,uso.tipo as tipo";
            string from = " parcela, uso, uso_activo, secundario_toma, secundario_linea, punto_hidrante, linea_hidraulica, rel_hidrante_parcela";
            string where = "uso.id_parcela = parcela.id and uso_activo.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";

            string where_tipo = "";
            string where_unidad = "";
            string where_2 = " AND uso.id NOT IN (SELECT gasto_aplicacion.id_uso FROM gasto_aplicacion WHERE gasto_aplicacion.id_gasto_especial =" + idGastoEspecial + ")";

            Uso usoManager = new Uso();
            if (IdLinea > 0)
            {
                where_unidad = " AND linea_hidraulica.id = " + IdLinea;
            }
            where_tipo = GetWhereTipoUso(tipo_uso);
            where = where + where_unidad + where_tipo + where_2;

            string order = "linea_hidraulica.nombre,punto_hidrante.nombre,parcela.id_catastro";
            return usoManager.GenerarAllUsosQuery(select, from, where, order);
        }

		[SoapMethod(SoapAction = "uri:UsoManager/GetUsosGastoByParcela")]
		public object GetUsosGastoByParcela(Int32 IdPropietario, string tipo_uso, Int32 idGastoEspecial)
		{
			// Lists active usos by parcel owner that are not yet linked to the given special
			// expense.
			string select = "uso.id as id, punto_hidrante.nombre as hidrante,parcela.id_catastro as idcatastro, uso.tipo";

            // The hydrant tables are LEFT JOINed, so usos with no hydrant link still appear, with
            // an empty hidrante. The parentheses nest each join onto the previous one.
            string from = "(((uso left join rel_hidrante_parcela on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela)";
            from += " left join punto_hidrante on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id)";
            from += " inner join uso_activo on uso.id = uso_activo.id_uso)";
            from += " inner join parcela on uso.id_parcela = parcela.id";
			
			// " 1=1" gives every optional clause a condition to follow, so each one can start with
			// " AND".
			string where = " 1=1";

			string where_tipo = "";
			string where_propietario = "";
			string where_2 = " AND uso.id NOT IN (SELECT gasto_aplicacion.id_uso FROM gasto_aplicacion WHERE gasto_aplicacion.id_gasto_especial =" + idGastoEspecial + ")";

			Uso usoManager = new Uso();
			if (IdPropietario > 0)
			{
				where_propietario = " AND parcela.id_usuario_propietario = " + IdPropietario;
			}
			where_tipo = GetWhereTipoUso(tipo_uso);
			where = where + where_propietario + where_tipo + where_2;

			string order = "punto_hidrante.nombre,parcela.id_catastro";
			return usoManager.GenerarAllUsosQuery(select, from, where, order);
		}

		/// <summary>
		/// Filters by one user role, chosen by tipoUsuario through GetWhereTipoUsuario, rather than
		/// by parcel owner.
		/// </summary>
		[SoapMethod(SoapAction = "uri:UsoManager/GetUsosGastoByUsuario")]
		public object GetUsosGastoByUsuario(Int32 IdUsuario, string tipo_uso, string tipoUsuario, Int32 idGastoEspecial)
		{
			string select = "uso.id as id, punto_hidrante.nombre as hidrante,parcela.id_catastro as idcatastro, uso.tipo as tipo";

            string from = "(((uso left join rel_hidrante_parcela on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela)";
            from += " left join punto_hidrante on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id)";
            from += " inner join uso_activo on uso.id = uso_activo.id_uso)";
            from += " inner join parcela on uso.id_parcela = parcela.id";

			string where = " 1=1";

			string where_tipo = "";
			string where_usuario = "";
			string where_id_unidad = "";
			string where_2 = " AND uso.id NOT IN (SELECT gasto_aplicacion.id_uso FROM gasto_aplicacion WHERE gasto_aplicacion.id_gasto_especial =" + idGastoEspecial + ")";

			Uso usoManager = new Uso();
			where_tipo = GetWhereTipoUso(tipo_uso);
			if (IdUsuario > 0)
			{
				// With IdUsuario 0 or less no user clause is added, so every user's usos are
				// included.
				where_usuario = GetWhereTipoUsuario(tipoUsuario, IdUsuario);
			}
			where = where + where_id_unidad + where_tipo + where_usuario + where_2;

			string order = "punto_hidrante.nombre, parcela.id_catastro";
            return usoManager.GenerarAllUsosQuery(select, from, where, order);
		}

		/// <summary>
		/// Adds an optional crop filter to the owner query.
		/// </summary>
		[SoapMethod(SoapAction = "uri:UsoManager/GetUsosGastoByPropietarioCultivo")]
		public object GetUsosGastoByPropietarioCultivo(Int32 IdPropietario, Int32 IdCultivo, string tipo_uso, Int32 idGastoEspecial)
		{
			string select = "uso.id as id, punto_hidrante.nombre as hidrante,parcela.id_catastro as idcatastro, uso.tipo as tipo";
            string from = "(((uso left join rel_hidrante_parcela on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela)";
            from += " left join punto_hidrante on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id)";
            from += " inner join uso_activo on uso.id = uso_activo.id_uso)";
            from += " inner join parcela on uso.id_parcela = parcela.id";

			string where = " 1=1";

			string where_tipo = "";
			string where_propietario = "";
			string where_cultivo = "";
			string where_id_unidad = "";
			string where_2 = " AND uso.id NOT IN (SELECT gasto_aplicacion.id_uso FROM gasto_aplicacion WHERE gasto_aplicacion.id_gasto_especial =" + idGastoEspecial + ")";

			string from_cultivo = "";

			Uso usoManager = new Uso();
			where_tipo = GetWhereTipoUso(tipo_uso);
			if (IdPropietario > 0)
			{
				where_propietario = " AND parcela.id_usuario_propietario = " + IdPropietario;
			}
			if (IdCultivo > 0)
			{
				where_cultivo = GetWhereCultivo(tipo_uso, IdCultivo);
				from_cultivo = GetFromCultivo(tipo_uso);
			}
			where = where + where_propietario + where_tipo + where_id_unidad + where_2 + where_cultivo;
			// from_cultivo holds LEFT JOIN clauses that refer to uso, so it must come after the
			// existing join chain, not before it.
			from = from + from_cultivo;

			string order = "punto_hidrante.nombre, parcela.id_catastro";
            return usoManager.GenerarAllUsosQuery(select, from, where, order);
		}

		/// <summary>
		/// Adds paraje, sector and an optional sowing year to the user query.
		/// </summary>
		[SoapMethod(SoapAction = "uri:UsoManager/GetUsosGastoByUsuarioParajeSiembra")]
		public object GetUsosGastoByUsuarioParajeSiembra(Int32 IdUsuario, Int32 IdParaje, string tipo_uso, string tipoUsuario, Int32 idGastoEspecial, int anyo, int idSector)
		{
			// distinct keeps one row per combination of the selected columns.
			string select = "distinct uso.id as id, punto_hidrante.nombre as hidrante,parcela.id_catastro as idcatastro, uso.tipo as tipo";
            string from = "(((uso left join rel_hidrante_parcela on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela)";
            from += " left join punto_hidrante on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id)";
            from += " inner join uso_activo on uso.id = uso_activo.id_uso)";
            from += " inner join parcela on uso.id_parcela = parcela.id";

			string where = " 1=1";

			string where_tipo = "";
			string where_usuario = "";
			string where_paraje = "";
			string where_sector = "";
			string where_sector2 = "";
			string where_2 = " AND uso.id NOT IN (SELECT gasto_aplicacion.id_uso FROM gasto_aplicacion WHERE gasto_aplicacion.id_gasto_especial =" + idGastoEspecial + ")";

			Uso usoManager = new Uso();
			where_tipo = GetWhereTipoUso(tipo_uso);
			if (IdUsuario > 0)
			{
				where_usuario = GetWhereTipoUsuario(tipoUsuario, IdUsuario);
			}
			if (IdParaje > 0)
			{
				where_paraje = " AND parcela.id_paraje = " + IdParaje;
			}
			if (idSector > 0)
			{
				where_sector = " AND parcela.id_sector = " + idSector;
			}
			where = where + where_sector2 + where_tipo + where_usuario + where_paraje + where_sector + where_2;

            string order = "punto_hidrante.nombre, parcela.id_catastro";

            // A positive anyo switches to GenerarAllUsosQueryWithSiembra and passes the year on;
            // otherwise it runs the same query as the other expense lists.
            if (anyo > 0)
            {
                return usoManager.GenerarAllUsosQueryWithSiembra(select, from, where, order, anyo);
            }
            else
            {
                return usoManager.GenerarAllUsosQuery(select, from, where, order);
            }
        }

        /// <summary>
        /// Same as the sowing variant, but without sector or year handling.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosGastoByUsuarioParaje")]
		public object GetUsosGastoByUsuarioParaje(Int32 IdUsuario, Int32 IdParaje, string tipo_uso, string tipoUsuario, Int32 idGastoEspecial)
		{
			string select = "uso.id as id, punto_hidrante.nombre as hidrante,parcela.id_catastro as idcatastro, uso.tipo as tipo";

            string from = "(((uso left join rel_hidrante_parcela on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela)";
            from += " left join punto_hidrante on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id)";
            from += " inner join uso_activo on uso.id = uso_activo.id_uso)";
            from += " inner join parcela on uso.id_parcela = parcela.id";

            string where = " 1=1";

			string where_tipo = "";
			string where_usuario = "";
			string where_paraje = "";
			string where_2 = " AND uso.id NOT IN (SELECT gasto_aplicacion.id_uso FROM gasto_aplicacion WHERE gasto_aplicacion.id_gasto_especial =" + idGastoEspecial + ")";

			Uso usoManager = new Uso();
			where_tipo = GetWhereTipoUso(tipo_uso);
			if (IdUsuario > 0)
			{
				where_usuario = GetWhereTipoUsuario(tipoUsuario, IdUsuario);
			}
			if (IdParaje > 0)
			{
				where_paraje = " AND parcela.id_paraje = " + IdParaje;
			}
			where = where + where_tipo + where_usuario + where_paraje + where_2;

			string order = "punto_hidrante.nombre, parcela.id_catastro";
            return usoManager.GenerarAllUsosQuery(select, from, where, order);
		}

		private string GetFromCultivo(string tipo_uso)
		{
			String from_cultivo = "";

			switch (tipo_uso)
			{
				case "Todos":
					from_cultivo = " LEFT JOIN uso_cultivo ON uso_cultivo.id_uso_agricola = uso.id LEFT JOIN uso_cultivo_precario ON uso_cultivo_precario.id_uso_precario = uso.id";
					break;
				case "Agrícola":
					from_cultivo = " LEFT JOIN uso_cultivo ON uso_cultivo.id_uso_agricola = uso.id";
					break;
				case "Precario":
					from_cultivo = " LEFT JOIN uso_cultivo_precario ON uso_cultivo_precario.id_uso_precario = uso.id";
					break;
				default:
					from_cultivo = "";
					break;
			}
			return from_cultivo;
		}

		private string GetWhereCultivo(string tipo_uso, Int32 idCultivo)
		{
			String where_cultivo = "";

			switch (tipo_uso)
			{
				case "Todos":
					where_cultivo = " AND (( uso_cultivo.id_cultivo = " + idCultivo + ") OR ( uso_cultivo_precario.id_cultivo = " + idCultivo + "))";
					break;
				case "Agrícola":
					where_cultivo = " AND uso_cultivo.id_cultivo = " + idCultivo;
					break;
				case "Precario":
					where_cultivo = " AND uso_cultivo_precario.id_cultivo = " + idCultivo;
					break;
				default:
					where_cultivo = "";
					break;
			}
			return where_cultivo;
		}

		private string GetWhereTipoUso(string tipo_uso)
		{
			String where_tipo_uso = "";
			switch (tipo_uso)
			{
				case "Todos":
					where_tipo_uso = "";
					break;
				default:
					where_tipo_uso = " AND uso.tipo ='" + (tipo_uso ?? "").Replace("'", "''") + "'";
					break;
			}
			return where_tipo_uso;
		}

		/// <summary>
		/// Accepts both the long and short role names. For example, ("gastos", 9) gives " AND
		/// uso.id_usuario_gastos = 9". An unknown or null role falls back to the water user.
		/// </summary>
		private string GetWhereTipoUsuario(string tipo, Int32 IdUsuario)
		{
			string where_tipo_usuario = "";

			switch (tipo)
			{
				case "usuario_agua":
				case "agua":
					where_tipo_usuario = " AND uso.id_usuario_agua = " + IdUsuario;
					break;
				case "usuario_arrendatario":
				case "arrendatario":
					where_tipo_usuario = " AND uso.id_usuario_arrendatario = " + IdUsuario;
					break;
				case "usuario_gastos":
				case "gastos":
					where_tipo_usuario = " AND uso.id_usuario_gastos = " + IdUsuario;
					break;
				default:
					where_tipo_usuario = " AND uso.id_usuario_agua = " + IdUsuario;
					break;
			}
			return where_tipo_usuario;
		}

		/// <summary>
		/// Splits on commas, trims each piece and keeps only pieces that int.TryParse accepts,
		/// re-emitted through ToString. For example, " 3, a ,007" becomes "3,7". A null list
		/// returns an empty string.
		/// </summary>
		private string FiltrarEnteros(string lista)
		{
			if (lista == null)
				return "";
			ArrayList enteros = new ArrayList();
			foreach (string valor in lista.Split(','))
			{
				int numero;
				if (int.TryParse(valor.Trim(), out numero))
					enteros.Add(numero.ToString());
			}
			// The ArrayList is converted to a typed string array because string.Join needs one
			// here.
			return string.Join(",", (string[])enteros.ToArray(typeof(string)));
		}

        /// <summary>
        /// Lista de usos implicados en las unidades de gestion de riego
        /// </summary>
        /// <param name="idUnidadGestion"></param>
        /// <param name="tipoUso"></param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:UsoManager/GetUsosByUnidadGestion")]
        public object GetUsosByUnidadGestion(int idUnidadGestion, string tipoUso)
        {
            // Lists usos with their unit, line, hydrant and catastro id. usuario is joined through
            // parcela.id_usuario_propietario, so only parcels with an existing owner row appear,
            // and there is no uso_activo join.
            CapaNegocioBase db = new CapaNegocioBase();
            string selectQuery = "unidad_gestion.nombre as unidadGestion, linea_hidraulica.nombre as lineaHidraulica, punto_hidrante.nombre as PuntoHidrante, parcela.id_catastro as parcela, uso.id ";
            string fromQuery = "unidad_gestion , linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, uso, parcela, usuario";
            string whereQuery = "unidad_gestion.id = linea_hidraulica.id_unidad_gestion and linea_hidraulica.id = secundario_linea.id_linea_hidraulica and secundario_toma.id_secundario_linea = secundario_linea.id and  punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea and uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela and rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id and uso.id_parcela = parcela.id and parcela.id_usuario_propietario = usuario.id  ";
            
            // A unit id of 0 or less returns usos of every unit.
            if (idUnidadGestion > 0)
            {
                whereQuery = whereQuery + " and unidad_gestion.id = " + idUnidadGestion;
            }

            switch (tipoUso)
            {
                case "Agrícola":
                    selectQuery = selectQuery + ", uso_agricola.superficie as superficie";
                    fromQuery = fromQuery + ", uso_agricola";
                    whereQuery = whereQuery + " and uso_agricola.id_uso = uso.id";
                    break;
                case "Ganadero":
                    selectQuery = selectQuery + ", uso_ganadero.hect_equiparadas as equiparadas";
                    fromQuery = fromQuery + ", uso_ganadero";
                    whereQuery = whereQuery + " and uso_ganadero.id_uso = uso.id";
                    break;
                case "Industrial":
                    selectQuery = selectQuery + ", uso_industrial.hect_equiparadas as equiparadas";
                    fromQuery = fromQuery + ", uso_industrial";
                    whereQuery = whereQuery + " and uso_industrial.id_uso = uso.id";
                    break;
                case "Urbano":
                    selectQuery = selectQuery + ", uso_urbano.hect_equiparadas as equiparadas";
                    fromQuery = fromQuery + ", uso_urbano";
                    whereQuery = whereQuery + " and uso_urbano.id_uso = uso.id";
                    break;
                case "":
                    selectQuery = selectQuery + ", parcela.sup_riego as superficie";
                    break;
            }

            db.database.SetSelect(selectQuery);
            db.database.SetFrom(fromQuery, "", "");
            db.database.SetWhere(whereQuery);
            System.Collections.ArrayList listaUsos = db.database.EjecutaSelect();
            return listaUsos;
        }

        /// <summary>
        /// Returns true only when the select succeeds and finds at least one gasto_aplicacion row
        /// for the uso. A failed select also returns false, so false does not tell apart "none"
        /// from "error". It has no SoapMethod attribute.
        /// </summary>
        public bool TengoDerramasUso(int idUso)
        {
            ListaGastosAplicacion auxLista = new ListaGastosAplicacion();
            auxLista.SetWhere("id_uso =" + idUso);
            if (auxLista.EjecutaSelect())
            {
                GastoAplicacion[] listaGastosApl = auxLista.LoadGastoAplicacion();
                if (listaGastosApl != null && listaGastosApl.Length > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when at least one concession relation row exists for the uso. A failed
        /// select returns false, as in TengoDerramasUso.
        /// </summary>
        public bool TengoConcesionesUso(int idUso)
        {
            ListaRelConcesionesUso auxLista = new ListaRelConcesionesUso();
            auxLista.SetWhere("id_uso = " + idUso);

            if (auxLista.EjecutaSelect())
            {
                RelConcesionUso[] listaRelConcesiones = auxLista.LoadRelConcesionUso();
                if (listaRelConcesiones != null && listaRelConcesiones.Length > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns true when the uso has at least one counter consumption row. A failed select
        /// returns false.
        /// </summary>
        public bool TengoContadoresUso(int idUso)
        {
            ListaConsumoUsoContador auxLista = new ListaConsumoUsoContador();
            auxLista.SetWhere("id_uso = " + idUso);
            if (auxLista.EjecutaSelect())
            {
                ConsumoUsoContador[] listaConsumoUsoContador = auxLista.LoadConsumoUsoContador();
                if (listaConsumoUsoContador != null && listaConsumoUsoContador.Length > 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }
        #endregion
        /// <summary>
        /// The static logger is shared by all instances and written to by GetUsosPeticion under the
        /// logger name "UsosManager".
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("UsosManager");
    }
}
