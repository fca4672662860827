/*
 * Exposes CRUD and lookup operations for management units (unidad_gestion) as SOAP remoting calls.
 * Every method builds a fresh UnidadGestion, ListaUnidadesGestion or ListaLineaHidraulica, feeds
 * it parameters or SQL fragments, runs it, and returns either the loaded object or array or
 * whatever that object's GetError yields. Callers therefore receive Object and must check the
 * runtime type. The lookups join units to lines, secondaries, hydrants, parcels and uses so that
 * units or lines can be found by user, hydrant or concession. Apart from the static logger, no
 * state is kept between calls.
 */
using System;
using log4net;

namespace QUAVALIO
{
    /// <summary>
    /// Deriving from MarshalByRefObject makes remoting clients call this instance through a proxy
    /// rather than a copy, and the SoapType namespace prefixes every SoapAction declared below.
    /// </summary>
    [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:UnidadGestionManager")]
	public class UnidadGestionManager : System.MarshalByRefObject 
    {
        #region privados
        /// <summary>
        /// Static and shared by all instances and calls; the methods only read it.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger("UnidadGestionManager");
        #endregion

        #region publicos
        #region Constructor
        public UnidadGestionManager()
        {
        }
        #endregion

        #region Métodos

        [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/LoadUnidadGestionById")]
        public Object LoadUnidadGestionById(int id)
        {
            // A new entity per call, so a load here never sees state left by an earlier request.
            UnidadGestion unidadGestion = new UnidadGestion();

            // Returns the populated entity on success; on failure the same object is asked for its
            // error, so both outcomes arrive as Object.
            if (unidadGestion.LoadUnidadGestion(id))
                return unidadGestion;
            else
                return unidadGestion.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/LoadUnidadGestionByNombre")]
        public Object LoadUnidadGestionByNombre(string nombre)
        {
            UnidadGestion unidadGestion = new UnidadGestion();

            // Same flow as LoadUnidadGestionById, but the UnidadGestion overload taking a string
            // is chosen.
            if (unidadGestion.LoadUnidadGestion(nombre))
                return unidadGestion;
            else
                return unidadGestion.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/SaveUnidadGestion")]
        public Object SaveUnidadGestion(string nombre, string tipo, double caudalMaximo, string horaComienzo, int horasServicio, int nivelesContadores, int tipoAgua, int idZonaCHE, string horaComienzoCHE)
        {
            _logger.Info("Dentro de SaveUnidadGestion");
            UnidadGestion unidadGestion = new UnidadGestion();
            // es-ES is fixed so that day/month order and separators do not depend on the server's
            // culture; the second argument lets the culture's user overrides apply.
            System.IFormatProvider format = new System.Globalization.CultureInfo("es-ES", true);
            // NoCurrentDateDefault makes a time-only string such as "08:30" parse to 01/01/0001
            // 08:30 instead of today's date. An unparsable or null string throws here, before any
            // setter runs, so no error object is returned in that case.
            DateTime dateHoraCom = DateTime.Parse(horaComienzo, format, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            DateTime dateHoraComCHE = DateTime.Parse(horaComienzoCHE, format, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            // The setters are chained with &&, so the first one that returns false stops the rest
            // and leaves the entity partly filled. For example, if SetNombre fails, SetTipo,
            // SetTipoAgua, SetIdZonaCHE and SetHoraInicioCHE are never called.
            if (unidadGestion.SetCaudalMax(caudalMaximo)
                && unidadGestion.SetHorasServicio(horasServicio)
                && unidadGestion.SetHoraComienzo(dateHoraCom)
                && unidadGestion.SetNivelesContadores(nivelesContadores)
                && unidadGestion.SetNombre(nombre)
                && unidadGestion.SetTipo(tipo)
                && unidadGestion.SetTipoAgua(tipoAgua)
                && unidadGestion.SetIdZonaCHE(idZonaCHE)
                && unidadGestion.SetHoraInicioCHE(dateHoraComCHE))
            {
                // The numbered debug messages tell the stages apart: "- 2" means a setter rejected
                // a value and "- 3" means the save itself failed.
                _logger.Debug("Se puede graba la Unidad de gestion");
                if (unidadGestion.SaveUnidadGestion())
                {
                    _logger.Debug("Unidad de Gestion bien grabada");
                    return unidadGestion;
                }
                else
                {
                    _logger.Debug("Error al grabar unidad de gestion - 3 ");
                }
            }
            else
            {
                _logger.Debug("Error al grabar unidad de gestion - 2 ");
            }
            // Reached after either failure stage. The error comes from the same entity that
            // rejected the value or the save.
            return unidadGestion.GetError();
        }
		
        [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/UpdateUnidadGestion")]
        public Object UpdateUnidadGestion(int id, string nombre, string tipo, double caudalMaximo, string horaComienzo, int horasServicio, int nivelesContadores, int tipoAgua, int idZonaCHE, string horaComienzoCHE)
        {
            // Unlike SaveUnidadGestion, this existing unit is loaded first and its fields are then
            // overwritten.
            UnidadGestion unidadGestion = new UnidadGestion();
             System.IFormatProvider format = new System.Globalization.CultureInfo("es-ES", true);
            // Both times are parsed before the load, so a malformed time throws even when the id
            // does not exist.
            DateTime dateHoraCom = DateTime.Parse(horaComienzo, format, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
           DateTime dateHoraComCHE = DateTime.Parse(horaComienzoCHE, format, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            _logger.Info("Dentro de UpdateUnidadGestion");
            // A failed load skips every setter and logs "- 1"; the error returned is then whatever
            // the load left on the entity.
            if (unidadGestion.LoadUnidadGestion(id))
            {
                // Same short-circuit chain as in SaveUnidadGestion, with SetHoraComienzo called
                // before SetHorasServicio. Each value replaces the loaded one, so the caller must
                // resend unchanged fields as well.
                if (unidadGestion.SetCaudalMax(caudalMaximo)
                    && unidadGestion.SetHoraComienzo(dateHoraCom)
                    && unidadGestion.SetHorasServicio(horasServicio)
                    && unidadGestion.SetNivelesContadores(nivelesContadores)
                    && unidadGestion.SetNombre(nombre)
                    && unidadGestion.SetTipo(tipo)
                    && unidadGestion.SetTipoAgua(tipoAgua)
                    && unidadGestion.SetIdZonaCHE(idZonaCHE)
                    && unidadGestion.SetHoraInicioCHE(dateHoraComCHE))
                {
                    _logger.Debug("Se puede graba la Unidad de gestion");
                    if (unidadGestion.SaveUnidadGestion())
                    {
                        _logger.Debug("Unidad de Gestion bien grabada");
                        return unidadGestion;
                    }
                    else
                    {
                        _logger.Debug("Error al grabar unidad de gestion - 3 ");
                    }
                }
                else
                {
                    _logger.Debug("Error al grabar unidad de gestion - 2 ");
                }
            }
            else
            {
                // Stage "- 1" exists only in updates, because the save path never loads.
                _logger.Debug("Error al grabar la Unidad de gestion - 1");
            }
            return unidadGestion.GetError();
        }
		
        [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/DeleteUnidadGestion")]
        public Object DeleteUnidadGestion(int idUnidadGestion) 
        {
            // The unit must load before it can be deleted; a missing id goes straight to GetError
            // without calling DeleteUnidadGestion.
            UnidadGestion unidadGestion = new UnidadGestion();

            if (unidadGestion.LoadUnidadGestion(idUnidadGestion))
            {
                if (unidadGestion.DeleteUnidadGestion())
                {
                    // Success is a boxed true rather than the entity, so callers test for bool
                    // here but for UnidadGestion in the other write methods.
                    return true;
                }
            }
            return unidadGestion.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/GetLineasHidraulicas")]
        public Object GetLineasHidraulicas(int idUnidadGestion)
        {
            _logger.Info("Entro en GetLineasHidraulicas");
            ListaLineaHidraulica listaLineaHidraulica= new ListaLineaHidraulica();
            _logger.Info("Nueva lista Lineas Hidraulicas");
            // The two empty strings are passed unchanged to SetFrom; only the comma-joined table
            // list is filled.
            listaLineaHidraulica.SetFrom("linea_hidraulica, elemento_red_hidraulica", "", "");
            // The int id is concatenated as decimal text, so 5 gives
            // "linea_hidraulica.id_unidad_gestion = 5 and ...". Only lines whose network element
            // has tipo canal, tuberiabaja or tuberiaalta match.
            listaLineaHidraulica.SetWhere("linea_hidraulica.id_unidad_gestion = " + idUnidadGestion + " and " +
                "(linea_hidraulica.id_elemento_red = elemento_red_hidraulica.id) and " +
                "((elemento_red_hidraulica.tipo = 'canal') or (elemento_red_hidraulica.tipo = 'tuberiabaja') or (elemento_red_hidraulica.tipo = 'tuberiaalta'))");

            _logger.Info("Setfrom y setWhere asignados");
            if (listaLineaHidraulica.EjecutaSelect())
            {
                _logger.Info("Bien ejecutaSelect");
                // The array is built from the rows the select just produced, so it must come after
                // a successful EjecutaSelect.
                LineaHidraulica[] devolverLineasUnidadGestion = listaLineaHidraulica.LoadLineaHidraulica();

                _logger.Info("antes de devolver vector_LineaHidraulica");
                return devolverLineasUnidadGestion;
            }
            else
            {
                _logger.Info("Va camino del Error");
                return listaLineaHidraulica.GetError();
            }
        }

         [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/GetLista")]
        public Object GetLista(string where)
        {
            ListaUnidadesGestion listaUnidadesGestion = new ListaUnidadesGestion();

            // A null where throws NullReferenceException here. An empty string skips SetWhere, so
            // this method adds no filter of its own.
            if (where.Length > 0)
            {
                listaUnidadesGestion.SetWhere(where);
            }

            if (listaUnidadesGestion.EjecutaSelect())
            {
                UnidadGestion[] listaDevolver = listaUnidadesGestion.LoadUnidadesGestion();                
                return listaDevolver;
            }
            else
            {         
                return listaUnidadesGestion.GetError();
            }
        }

         [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/GetListaDesplegable")]
        public Object GetListaDesplegable()
        {
            // Same as GetLista with no filter; no select, from or where is set by this method.
            ListaUnidadesGestion listaUnidadesGestion = new ListaUnidadesGestion();


            if (listaUnidadesGestion.EjecutaSelect())
            {
                UnidadGestion[] listaDevolver = listaUnidadesGestion.LoadUnidadesGestion();
                return listaDevolver;
            }
            else
            {
                return listaUnidadesGestion.GetError();
            }
        }

        [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/GetUnidadByUsuario")]
        public Object GetUnidadByUsuario(int idUsuario, string tipo)
        {
            // The default column is id_usuario_agua. Any tipo other than the two strings tested
            // below, including null, keeps it.
            string whereUsuario = "uso.id_usuario_agua=";
            // Joining through lines, secondaries, hydrants, parcels and uses links a unit to
            // users. uso_activo restricts the match to uses listed there.
            string fromBase = "unidad_gestion,linea_hidraulica,secundario_linea,punto_hidrante,secundario_toma,rel_hidrante_parcela,uso,uso_activo";
            string fromExtra = "";
           
            
            string where = "linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
            where += " AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
            where += " AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
            where += " AND secundario_toma.id_secundario_linea = secundario_linea.id";
            where += " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            where += " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where += " AND uso.id = uso_activo.id_uso";

            ListaUnidadesGestion listaUnidadesGestion = new ListaUnidadesGestion();
            // One unit can reach a user through many hydrants or uses, so distinct collapses the
            // repeated unit rows.
            listaUnidadesGestion.SetSelect("distinct unidad_gestion.*");
            
            if (tipo == "usuario_arrendatario")
            {
                whereUsuario = "uso.id_usuario_arrendatario=";
                fromExtra = "";
            }
            else if (tipo == "usuario_gastos")
            {
                // The added uso.id = uso_activo.id_uso is already part of where, so this branch
                // differs from the others only in the user column.
                whereUsuario = "uso.id = uso_activo.id_uso and uso.id_usuario_gastos=";
                fromExtra = "";
            }

            where += " AND " + whereUsuario + idUsuario;

            // fromExtra is empty in every branch, so the table list is always fromBase.
            listaUnidadesGestion.SetFrom(fromBase + fromExtra, "", "");
            listaUnidadesGestion.SetWhere(where);

            if (listaUnidadesGestion.EjecutaSelect())
            {
                UnidadGestion[] listaDevolver = listaUnidadesGestion.LoadUnidadesGestion();
                return listaDevolver;
            }
            else
            {
                return listaUnidadesGestion.GetError();
            }
        }

        [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/GetUnidadByPuntoHidrante")]
        public Object GetUnidadByPuntoHidrante(int idHidrante)
        {
            string from = "unidad_gestion,linea_hidraulica,secundario_linea,punto_hidrante,secundario_toma";
            // A hydrant is tied to its secondary line through secondario_toma.id_secundario_linea,
            // which links it both to punto_hidrante and to secundario_linea.
            string where = "linea_hidraulica.id_unidad_gestion = unidad_gestion.id and " +
                " secundario_linea.id_linea_hidraulica = linea_hidraulica.id and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea and secundario_toma.id_secundario_linea = secundario_linea.id and punto_hidrante.id=" + idHidrante;
            

            ListaUnidadesGestion listaUnidadesGestion = new ListaUnidadesGestion();
            listaUnidadesGestion.SetSelect("distinct unidad_gestion.*");

            listaUnidadesGestion.SetFrom(from, "", "");
            listaUnidadesGestion.SetWhere(where);

            if (listaUnidadesGestion.EjecutaSelect())
            {
                UnidadGestion[] listaDevolver = listaUnidadesGestion.LoadUnidadesGestion();
                // Only the first unit is returned even if the joins give several. An empty result
                // returns GetError after a successful select.
                if (listaDevolver.Length > 0)
                    return listaDevolver[0];
                return listaUnidadesGestion.GetError();
            }
            else
            {
               return listaUnidadesGestion.GetError();
            }
        }


        [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/GetUnidadByConcesion")]
        public Object GetUnidadByConcesion(int idConcesion)
        {
            // Here the path runs from the concession through rel_concesion_uso to the use and then
            // back up to the unit. There is no uso_activo table, so inactive uses also count.
            string select = "distinct unidad_gestion.*";
            string from = "unidad_gestion, linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, uso, rel_concesion_uso";
            string where = "unidad_gestion.id = linea_hidraulica.id_unidad_gestion";
            where += " AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica ";
            where += " AND secundario_linea.id = secundario_toma.id_secundario_linea";
            where += " AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma";
            where += " AND  rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where += " AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante";
            where += " AND uso.id = rel_concesion_uso.id_uso AND rel_concesion_uso.id_concesion = " + idConcesion.ToString();

            ListaUnidadesGestion listaUnidadesGestion = new ListaUnidadesGestion();
            listaUnidadesGestion.SetSelect(select);
            listaUnidadesGestion.SetFrom(from, "", "");
            listaUnidadesGestion.SetWhere(where);

            if (listaUnidadesGestion.EjecutaSelect())
            {
                UnidadGestion[] listaDevolver = listaUnidadesGestion.LoadUnidadesGestion();
                // As in GetUnidadByPuntoHidrante, the caller gets a single UnidadGestion or the
                // list's error, never an array.
                if (listaDevolver.Length > 0)
                    return listaDevolver[0];
                return listaUnidadesGestion.GetError();
            }
            else
            {
                return listaUnidadesGestion.GetError();
            }
        }


        [System.Runtime.Remoting.Metadata.SoapMethodAttribute
        (SoapAction = "uri:UnidadGestionManager/GetLineasHidraulicasUsuarioUnidad")]
        public Object GetLineasHidraulicasUsuarioUnidad(int idUnidadGestion, int idUsuario, string tipo)
        {
            // The user column is chosen the same way as in GetUnidadByUsuario, but the result is
            // the lines of one unit and not units.
            string whereUsuario = "uso.id_usuario_agua=";
            string fromBase = "linea_hidraulica, secundario_linea,punto_hidrante,secundario_toma,rel_hidrante_parcela,uso,uso_activo";
            string fromExtra = "";
            string where = "secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
            where += " AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
            where += " AND secundario_toma.id_secundario_linea = secundario_linea.id";
            where += " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            where += " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where += " AND uso.id = uso_activo.id_uso";
            where += " AND linea_hidraulica.id_unidad_gestion = " + idUnidadGestion;

            // SetSelect is never called, so the list's own column list is used. No distinct is
            // requested here.
            ListaLineaHidraulica listaLineaHidraulica = new ListaLineaHidraulica();

            if (tipo == "usuario_arrendatario")
            {
                whereUsuario = "uso.id_usuario_arrendatario=";
                fromExtra = "";
            }
            else if (tipo == "usuario_gastos")
            {
                // No extra uso_activo condition is needed in this branch, because where already
                // joins uso to uso_activo for every tipo.
                whereUsuario = "uso.id_usuario_gastos=";
                fromExtra = "";
            }

         
            listaLineaHidraulica.SetFrom(fromBase + fromExtra, "", "");
            where += " AND " + whereUsuario + idUsuario;
            listaLineaHidraulica.SetWhere(where);
            if (listaLineaHidraulica.EjecutaSelect())
            {
                LineaHidraulica[] listaDevolver = listaLineaHidraulica.LoadLineaHidraulica();
                return listaDevolver;
            }
            else
            {
                return listaLineaHidraulica.GetError();
            }
            
        }

    
        #endregion
        #endregion
    }
}
