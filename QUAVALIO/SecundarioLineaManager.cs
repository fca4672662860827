/*
 * A remoting service that handles the secondary elements placed on hydraulic lines: loading,
 * saving, updating, deleting, reordering and listing them for remote callers. The class has no
 * fields, and each method builds its own SecundarioLinea or subtype object, works on it and then
 * drops it, so nothing carries over between calls. Load and Delete read the common line row first
 * and use its element type string to pick the subtype class that does the work. Save and Update
 * run SetSecundarioLinea for the shared fields and then the subtype's own description and save
 * steps. Failures come back either as the object's GetError value or as false.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Channels;

namespace QUAVALIO
{
    /// <summary>
    /// SoapType gives the SOAP messages for this class their XML namespace, and deriving from
    /// MarshalByRefObject means remote clients call it through a proxy while the code runs on the
    /// server.
    /// </summary>
    [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:SecundarioLineaManager")]
    public class SecundarioLineaManager : MarshalByRefObject
    {
        /// <summary>
        /// Because the manager keeps no state, a new instance can serve any call; every method
        /// starts from objects it builds itself.
        /// </summary>
        public SecundarioLineaManager() { }


        /// <summary>
        /// The return type is object so one method can give back either result: the loaded
        /// SecundarioLinea when its load returns true, or whatever GetError returns when it does
        /// not. Callers must check the runtime type before using the value.
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/LoadSecundarioLinea")]
        public object LoadSecundarioLinea(int id)
        {
            SecundarioLinea secLinea = new SecundarioLinea();

            if (secLinea.LoadSecundarioLinea(id))
                return secLinea;
            else
                return secLinea.GetError();
        }


        /// <summary>
        /// This overload looks the element up by its name instead of by id and returns the same
        /// object-or-error result; it uses the same SoapAction as the id overload.
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/LoadSecundarioLinea")]
        public object LoadSecundarioLinea(string nombre)
        {
            SecundarioLinea secLinea = new SecundarioLinea();

            if (secLinea.LoadSecundarioLinea(nombre))
                return secLinea;
            else
                return secLinea.GetError();
        }

        /// <summary>
        /// secLinea may be any subtype, because the Save and Update methods pass their arqueta,
        /// sifon, regulador, valvula and ventosa objects here. Only a bool comes back, so the
        /// caller reads the reason for a failure from the object's GetError.
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/SetSecundarioLinea")]
        public bool SetSecundarioLinea(SecundarioLinea secLinea, int? idElementoSecundario, int? idLineaHidraulica, int? idMaterialElemento, string nombre)
        {
            // The && chain stops at the first setter that returns false, so later fields stay
            // unset on the object. SetOrdenLinea runs last, after the line has been set; an element
            // loaded from the database keeps its place while it stays on its line.
            int? lineaAnterior = secLinea.GetId() != null ? secLinea.GetLineaHidraulica() : null;
            if (secLinea.SetElementoSecundario(idElementoSecundario) && secLinea.SetLineaHidraulica(idLineaHidraulica) && secLinea.SetMaterialElementoRed(idMaterialElemento) &&
                secLinea.SetNombre(nombre) && ((lineaAnterior != null && lineaAnterior == idLineaHidraulica) || secLinea.SetOrdenLinea()))
                return true;
            else
                return false;
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/CambiarPosiciones")]
        public bool CambiarPosiciones(int? idposOriginal, int? posCambiar)
        {
            // The blank object just gives access to the instance method; nothing is loaded, so the
            // result depends only on the two arguments.
            SecundarioLinea secLinea = new SecundarioLinea();
            return secLinea.CambiarPosiciones(idposOriginal, posCambiar);

        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/SetElementoSecundario")]
        public bool SetElementoSecundario(string tipo_elemento)
        {
            // The setter runs on an unsaved object that is dropped on return, so only its bool
            // reaches the caller.
            SecundarioLinea secLinea = new SecundarioLinea();
            return secLinea.SetElementoSecundario(tipo_elemento);
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/GetElementoSecundario")]
        public ElementoSecundario GetElementoSecundario(int? idSecundarioLinea)
        {
            SecundarioLinea sl = new SecundarioLinea();
            // The load result is not checked; GetElementoSecundario then reads whatever the object
            // holds after the attempt.
            sl.LoadSecundarioLinea(idSecundarioLinea);
            return sl.GetElementoSecundario();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/GetTipoElementoSecundario")]
        public string GetTipoElementoSecundario(int? idSecundarioLinea)
        {
            // Like GetElementoSecundario, this reads the element after an unchecked load and
            // returns its type string, the same value LoadElemento and DeleteElemento use to
            // choose a subtype.
            SecundarioLinea sl = new SecundarioLinea();
            sl.LoadSecundarioLinea(idSecundarioLinea);
            return sl.GetElementoSecundario().GetTipo();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/LoadElemento")]
        public object LoadElemento(int? idSecundarioLinea)
        {
            SecundarioLinea sl = new SecundarioLinea();
            // The result of the line load is ignored here as well, so the switch runs on the type
            // of whatever the object holds.
            sl.LoadSecundarioLinea(idSecundarioLinea);
            // Only the type names below are handled; any other type string from GetTipo falls
            // through and the method returns null, so callers must treat null as an unrecognised
            // type.
            switch (sl.GetElementoSecundario().GetTipo())
            {
                case "arqueta":
                    {
                        SecundarioArqueta sa = new SecundarioArqueta();
                        // Each subtype loader is given the line row's id from sl.GetId(). The
                        // subtype's load result is not checked, and the object is returned either
                        // way.
                        sa.LoadSecundarioArqueta(sl.GetId());
                        return sa;
                    }
                // SecundarioTomaManager.SaveSecundarioToma stores its intakes with the type "hidrante".
                case "toma":
                case "hidrante":
                    {
                        SecundarioToma st = new SecundarioToma();
                        st.LoadSecundarioToma(sl.GetId());
                        return st;
                    }
                case "regulador":
                    {
                        SecundarioRegulador sr = new SecundarioRegulador();
                        sr.LoadSecundarioRegulador(sl.GetId());
                        return sr;
                    }
                case "sifon":
                    {
                        SecundarioSifon ss = new SecundarioSifon();
                        ss.LoadSecundarioSifon(sl.GetId());
                        return ss;
                    }
                case "valvula":
                    {
                        SecundarioValvula sv = new SecundarioValvula();
                        sv.LoadSecundarioValvula(sl.GetId());
                        return sv;
                    }
                case "ventosa":
                    {
                        SecundarioVentosa sv = new SecundarioVentosa();
                        sv.LoadSecundarioVentosa(sl.GetId());
                        return sv;
                    }

            }
            return null;
        }

        #region Borrar

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/DeleteElemento")]
        public bool DeleteElemento(int? idSecundarioLinea)
        {
            SecundarioLinea sl = new SecundarioLinea();
            // Deletion goes through the subtype's own Delete method, not through SecundarioLinea,
            // so the bool returned comes from that subtype.
            sl.LoadSecundarioLinea(idSecundarioLinea);
            // The type string picks which subclass loads and deletes the row.
            switch (sl.GetElementoSecundario().GetTipo())
            {
                case "arqueta":
                    {
                        SecundarioArqueta sa = new SecundarioArqueta();
                        sa.LoadSecundarioArqueta(sl.GetId());
                        // The subtype load result is ignored, so the delete runs on whatever the
                        // load left in the object.
                        return sa.DeleteSecundarioArqueta();
                    }
                case "toma":
                case "hidrante":
                    {
                        SecundarioToma st = new SecundarioToma();
                        st.LoadSecundarioToma(sl.GetId());
                        return st.DeleteSecundarioToma();
                    }

                case "regulador":
                    {
                        SecundarioRegulador sr = new SecundarioRegulador();
                        sr.LoadSecundarioRegulador(sl.GetId());
                        return sr.DeleteSecundarioRegulador();
                    }
                case "sifon":
                    {
                        SecundarioSifon ss = new SecundarioSifon();
                        ss.LoadSecundarioSifon(sl.GetId());
                        return ss.DeleteSecundarioSifon();
                    }
                case "valvula":
                    {
                        SecundarioValvula sv = new SecundarioValvula();
                        sv.LoadSecundarioValvula(sl.GetId());
                        return sv.DeleteSecundarioValvula();
                    }
                case "ventosa":
                    {
                        SecundarioVentosa sv = new SecundarioVentosa();
                        sv.LoadSecundarioVentosa(sl.GetId());
                        return sv.DeleteSecundarioVentosa();
                    }

            }
            // Reached when the type has no delete case, so false here can mean an unsupported type
            // as well as a failed delete.
            return false;
        }

        #endregion

        #region Save

        /// <summary>
        /// The new object has no id, so SetSecundarioLinea always assigns it a place with
        /// SetOrdenLinea. The other Save methods differ only in their subtype class.
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/SaveSecundarioArqueta")]
        public object SaveSecundarioArqueta(int? idElementoSecundario, int? idLineaHidraulica, int? idMaterialElemento, string nombre,
            string descripcion)
        {
            SecundarioArqueta secArq = new SecundarioArqueta();
            // The chain stops at the first step that returns false, so the save only runs when
            // every setter accepts its value. GetError then gives the reason, whether a setter or
            // the save failed.
            if (SetSecundarioLinea(secArq, idElementoSecundario, idLineaHidraulica, idMaterialElemento, nombre) && secArq.SetDescripcion(descripcion) &&
                    secArq.SaveSecundarioArqueta())
            {
                return secArq;
            }
            return secArq.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/SaveSecundarioSifon")]
        public object SaveSecundarioSifon(int? idElementoSecundario, int? idLineaHidraulica, int? idMaterialElemento, string nombre,
            string descripcion)
        {
            SecundarioSifon secSif = new SecundarioSifon();
            // Same order as the arqueta save: common fields, then description, then save, each
            // step only after the last one succeeds.
            if (SetSecundarioLinea(secSif, idElementoSecundario, idLineaHidraulica, idMaterialElemento, nombre) && secSif.SetDescripcion(descripcion) &&
                    secSif.SaveSecundarioSifon())
            {
                return secSif;
            }
            return secSif.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/SaveSecundarioRegulador")]
        public object SaveSecundarioRegulador(int? idElementoSecundario, int? idLineaHidraulica, int? idMaterialElemento, string nombre,
            string descripcion)
        {
            SecundarioRegulador secReg = new SecundarioRegulador();
            // If a setter fails, SaveSecundarioRegulador is never called and the caller gets
            // GetError instead of the object.
            if (SetSecundarioLinea(secReg, idElementoSecundario, idLineaHidraulica, idMaterialElemento, nombre) && secReg.SetDescripcion(descripcion) &&
                    secReg.SaveSecundarioRegulador())
            {
                return secReg;
            }
            return secReg.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/SaveSecundarioValvula")]
        public object SaveSecundarioValvula(int? idElementoSecundario, int? idLineaHidraulica, int? idMaterialElemento, string nombre,
            string descripcion)
        {
            SecundarioValvula secVal = new SecundarioValvula();
            // The returned SecundarioValvula is the filled, saved object, which the caller can
            // read after a successful save.
            if (SetSecundarioLinea(secVal, idElementoSecundario, idLineaHidraulica, idMaterialElemento, nombre) && secVal.SetDescripcion(descripcion) &&
                    secVal.SaveSecundarioValvula())
            {
                return secVal;
            }
            return secVal.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/SaveSecundarioVentosa")]
        public object SaveSecundarioVentosa(int? idElementoSecundario, int? idLineaHidraulica, int? idMaterialElemento, string nombre,
            string descripcion)
        {
            SecundarioVentosa secVen = new SecundarioVentosa();
            // Same chain as the other saves; the ventosa object goes back to the caller only when
            // all three steps succeed.
            if (SetSecundarioLinea(secVen, idElementoSecundario, idLineaHidraulica, idMaterialElemento, nombre) && secVen.SetDescripcion(descripcion) &&
                    secVen.SaveSecundarioVentosa())
            {
                return secVen;
            }
            return secVen.GetError();
        }

        #endregion

        #region Update

        /// <summary>
        /// Update mirrors Save with one extra step, loading the stored element by id, on the same
        /// field chain; the other Update methods follow this pattern.
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/UpdateSecundarioArqueta")]
        public object UpdateSecundarioArqueta(int? id, int? idElementoSecundario, int? idLineaHidraulica, int? idMaterialElemento, string nombre,
           string descripcion)
        {
            SecundarioArqueta secArq = new SecundarioArqueta();
            // The stored element is loaded first, so SetSecundarioLinea keeps its place on the line.
            // The same Save method as the create path then writes the row, and the loaded id is
            // what separates an update from an insert.
            if (secArq.LoadSecundarioArqueta(id) && SetSecundarioLinea(secArq, idElementoSecundario, idLineaHidraulica, idMaterialElemento, nombre) &&
                    secArq.SetDescripcion(descripcion) &&
                    secArq.SaveSecundarioArqueta())
            {
                return secArq;
            }
            return secArq.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/UpdateSecundarioSifon")]
        public object UpdateSecundarioSifon(int? id, int? idElementoSecundario, int? idLineaHidraulica, int? idMaterialElemento, string nombre,
           string descripcion)
        {
            SecundarioSifon secSif = new SecundarioSifon();
            // If LoadSecundarioSifon(id) fails, no field is set, nothing is saved and GetError is
            // returned.
            if (secSif.LoadSecundarioSifon(id) && SetSecundarioLinea(secSif, idElementoSecundario, idLineaHidraulica, idMaterialElemento, nombre) &&
                    secSif.SetDescripcion(descripcion) &&
                    secSif.SaveSecundarioSifon())
            {
                return secSif;
            }
            return secSif.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/UpdateSecundarioRegulador")]
        public object UpdateSecundarioRegulador(int? id, int? idElementoSecundario, int? idLineaHidraulica, int? idMaterialElemento, string nombre,
           string descripcion)
        {
            SecundarioRegulador secReg = new SecundarioRegulador();
            // Because the regulador is loaded before SetSecundarioLinea, keeping the same
            // idLineaHidraulica leaves its order on the line unchanged.
            if (secReg.LoadSecundarioRegulador(id) && SetSecundarioLinea(secReg, idElementoSecundario, idLineaHidraulica, idMaterialElemento, nombre) &&
                    secReg.SetDescripcion(descripcion) &&
                    secReg.SaveSecundarioRegulador())
            {
                return secReg;
            }
            return secReg.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/UpdateSecundarioValvula")]
        public object UpdateSecundarioValvula(int? id, int? idElementoSecundario, int? idLineaHidraulica, int? idMaterialElemento, string nombre,
           string descripcion)
        {
            SecundarioValvula secVal = new SecundarioValvula();
            // Moving the valve to a different idLineaHidraulica gives it a new order through
            // SetOrdenLinea before it is saved.
            if (secVal.LoadSecundarioValvula(id) && SetSecundarioLinea(secVal, idElementoSecundario, idLineaHidraulica, idMaterialElemento, nombre) &&
                    secVal.SetDescripcion(descripcion) &&
                    secVal.SaveSecundarioValvula())
            {
                return secVal;
            }
            return secVal.GetError();
        }


        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/UpdateSecundarioVentosa")]
        public object UpdateSecundarioVentosa(int? id, int? idElementoSecundario, int? idLineaHidraulica, int? idMaterialElemento, string nombre,
           string descripcion)
        {
            SecundarioVentosa secVen = new SecundarioVentosa();
            // Same load, set, describe and save chain; any step that fails sends the GetError
            // value back instead of the object.
            if (secVen.LoadSecundarioVentosa(id) && SetSecundarioLinea(secVen, idElementoSecundario, idLineaHidraulica, idMaterialElemento, nombre) &&
                    secVen.SetDescripcion(descripcion) &&
                    secVen.SaveSecundarioVentosa())
            {
                return secVen;
            }
            return secVen.GetError();
        }


        #endregion


        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/ListaSecundariosDeUnaLinea")]
        public System.Collections.ArrayList ListaSecundariosDeUnaLinea(int? id)
        {
            // The blank object only carries the query, and id is passed through unchanged.
            SecundarioLinea secLinea = new SecundarioLinea();
            return secLinea.ListaSecundariosDeUnaLinea(id);
        }

        #region Toma

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/GetListaSecundariosToma")]
        public object GetListaSecundariosToma()
        {
            ListaSecundariosLinea ldom = new ListaSecundariosLinea();
            // Listing both tables makes this a join; with the where condition below, only
            // secundario_linea rows that have a matching secundario_toma row are returned.
            ldom.SetFrom("secundario_linea, secundario_toma", "", "");
            string where = "secundario_linea.id = secundario_toma.id_secundario_linea";
            ldom.SetWhere(where);
            // The select must be run before LoadSecundarioLinea builds the result, because the
            // load step comes after the query has been executed.
            ldom.EjecutaSelect();
            return ldom.LoadSecundarioLinea();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:SecundarioLineaManager/GetListaSecundariosTomaDesplegable")]
        public object GetListaSecundariosTomaDesplegable()
        {
            ListaSecundariosLinea sl = new ListaSecundariosLinea();

            // distinct removes repeated id and nombre pairs. For example, a line row matched by
            // two secundario_toma rows would otherwise appear twice in the dropdown list.
            string select = "distinct secundario_linea.id as id,nombre";
            string from = "secundario_linea, secundario_toma";
            string where = "secundario_linea.id = secundario_toma.id_secundario_linea";
            // The select, from and where strings are passed in directly, unlike
            // GetListaSecundariosToma, which sets them on the object step by step.
            System.Collections.ArrayList lac = sl.LoadSecundarioLineaDesplegable(select, from, where);
            return lac;
        }

        #endregion
    }

}
