/*
 * Exposes SOAP remoting operations to load, update, delete and create meter incidence records at a
 * hydrant point. Every call builds a fresh IncidenciaContadorPuntoHidrante, loads it by id where
 * an id is given, copies the incoming fields onto it through InsertarSet, then saves or deletes.
 * Most operations return Object, holding either the entity or whatever GetError yields. No state
 * is kept between calls.
 */
using System;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata;
using System.Xml.Serialization;
using QUAVALIO;
namespace QUAVALIO{
    [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:IncidenciaContadorPuntoHidranteManager")]
    public class IncidenciaContadorPuntoHidranteManager : System.MarshalByRefObject {
        public IncidenciaContadorPuntoHidranteManager() {
        }
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:IncidenciaContadorPuntoHidranteManager/LoadIncidenciaContadorPuntoHidrante")]
        public Object LoadIncidenciaContadorPuntoHidrante(int? id) {
            IncidenciaContadorPuntoHidrante incidenciaContadorPuntoHidrante = new IncidenciaContadorPuntoHidrante();
            if(incidenciaContadorPuntoHidrante.LoadIncidenciaContadorPuntoHidrante(id)){
                return incidenciaContadorPuntoHidrante;
            }else{
                return incidenciaContadorPuntoHidrante.GetError();
            }
        }
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:IncidenciaContadorPuntoHidranteManager/UpdateIncidenciaContadorPuntoHidrante")]
        public Object UpdateIncidenciaContadorPuntoHidrante(int id_incidencia, int id_contador, String Fecha, String Nombre, String Descripcion) {
            IncidenciaContadorPuntoHidrante incidenciaContadorPuntoHidrante = new IncidenciaContadorPuntoHidrante();
            // Fields are applied only after a successful load, so a missing id returns the load
            // error and changes nothing.
            if (incidenciaContadorPuntoHidrante.LoadIncidenciaContadorPuntoHidrante(id_incidencia)) {
                incidenciaContadorPuntoHidrante = InsertarSet(incidenciaContadorPuntoHidrante, id_contador, Fecha, Nombre, Descripcion);
                if (incidenciaContadorPuntoHidrante.SaveIncidenciaContadorPuntoHidrante()) {
                    return incidenciaContadorPuntoHidrante;
                }              
            }
            // Reached both when the load fails and when the save fails, so the error reflects
            // whichever step failed.
            return incidenciaContadorPuntoHidrante.GetError();
        }
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:DeleteIncidenciaContadorPuntoHidranteManager/DeleteIncidenciaContadorPuntoHidrante")]
        public bool DeleteIncidenciaContadorPuntoHidrante(int id) {
            IncidenciaContadorPuntoHidrante incidenciaContadorPuntoHidrante = new IncidenciaContadorPuntoHidrante();
            if (incidenciaContadorPuntoHidrante.LoadIncidenciaContadorPuntoHidrante(id)) {
                return incidenciaContadorPuntoHidrante.DeleteIncidenciaContadorPuntoHidrante();
            }else
                return false;
        }
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:IncidenciaContadorPuntoHidranteManager/SaveIncidenciaContadorPuntoHidrante")]
        public Object SaveIncidenciaContadorPuntoHidrante(int id_contador, String Fecha, String Nombre, String Descripcion) {
            IncidenciaContadorPuntoHidrante incidenciaContadorPuntoHidrante = new IncidenciaContadorPuntoHidrante();
            // No id is set before saving, so the record starts from the entity's defaults plus the
            // given fields.
            incidenciaContadorPuntoHidrante = InsertarSet(incidenciaContadorPuntoHidrante, id_contador, Fecha, Nombre, Descripcion);
            if (incidenciaContadorPuntoHidrante.SaveIncidenciaContadorPuntoHidrante()) {
                return incidenciaContadorPuntoHidrante;
            }
                return incidenciaContadorPuntoHidrante.GetError();
        }
        /// <summary>
        /// Mutates and returns the same instance it receives. Fecha must not be null, since its
        /// Length is read.
        /// </summary>
        private IncidenciaContadorPuntoHidrante InsertarSet(IncidenciaContadorPuntoHidrante incidencia, int id_contador, String Fecha, String Nombre, String Descripcion) {
            incidencia.SetNombre(Nombre);
            incidencia.SetDescripcion(Descripcion);
            incidencia.SetContadorPuntoHidrante(id_contador);
            // An empty Fecha leaves the date as loaded or defaulted; other text goes to
            // DateTime.Parse with the current culture, which throws on text it cannot read.
            if (Fecha.Length > 0){
                incidencia.SetFecha(DateTime.Parse(Fecha));
            }
            return incidencia;
        }
    }
}
