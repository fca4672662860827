/*
 * Exposes create, read, update and delete operations for TipoRiego records as SOAP actions on a
 * remotable object. Each method builds its own fresh TipoRiego, calls that object's load, save or
 * delete method, and returns the object itself on success or its GetError() result on failure.
 * Because every method is declared to return Object, callers have to check the runtime type of the
 * result.
 */
using System;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace QUAVALIO
{
    /// <summary>
    /// Deriving from MarshalByRefObject means remote callers work through a proxy, so these methods
    /// run in the domain that hosts the object.
    /// </summary>
    [SoapType(XmlNamespace="uri:TipoRiegoManager")]
    public class TipoRiegoManager : MarshalByRefObject
    {
        private TipoRiego tipo;
        public TipoRiegoManager()
        {
            this.tipo = new TipoRiego();
        }
        
        /// <summary>
        /// A nullable id is passed straight to LoadTipoRiego, so that method decides what a null id
        /// means.
        /// </summary>
        [SoapMethod(SoapAction = "uri:TipoRiegoManager/LoadTipoRiegoById")]
        public Object LoadTipoRiegoById(int? id)
        {
            TipoRiego riego = new TipoRiego();
            if (riego.LoadTipoRiego(id))
            {
                return riego;
            }
            else
                return riego.GetError();
        }
        [SoapMethod(SoapAction = "uri:TipoRiegoManager/LoadTipoRiegoByNombre")]
        public Object LoadTipoRiegoByNombre(string riego)
        {
            TipoRiego riegos = new TipoRiego();
            if (riegos.LoadTipoRiego(riego))
            {
                return riegos;
            }
            else
            {
                return riegos.GetError();
            }
        }
        [SoapMethod(SoapAction = "uri:TipoRiegoManager/SaveTipoRiego")]
        public Object SaveTipoRiego(string riego, string descripcion)
        {
            TipoRiego tipoRiego = new TipoRiego();
            // Both fields are set before SaveTipoRiego, so the save sees the values the caller
            // supplied.
            tipoRiego.SetDescripcion(descripcion);
            tipoRiego.SetRiego(riego);
            if (tipoRiego.SaveTipoRiego())
            {
                return tipoRiego;
            }
            else
            {
                return tipoRiego.GetError();
            }
        }
        [SoapMethod(SoapAction = "uri:TipoRiegoManager/UpdateTipoRiego")]
        public Object UpdateTipoRiego(int id, string riego, string descripcion)
        {
            TipoRiego tipoRiego = new TipoRiego();
            // The record must load before it is changed; if either the load or the save fails,
            // control reaches the final GetError().
            if (tipoRiego.LoadTipoRiego(id))
            {
                tipoRiego.SetDescripcion(descripcion);
                tipoRiego.SetRiego(riego);
                if (tipoRiego.SaveTipoRiego())
                {
                    return tipoRiego;
                }
            }
            return tipoRiego.GetError();
        }
        [SoapMethod(SoapAction = "uri:TipoRiegoManager/DeleteTipoRiego")]
        public Object DeleteTipoRiego(int id)
        {
            TipoRiego tipoRiego = new TipoRiego();
            if (tipoRiego.LoadTipoRiego(id))
            {
                // The caller gets whatever DeleteTipoRiego returns, not the loaded entity.
                return tipoRiego.DeleteTipoRiego();
            }
            else
                return tipoRiego.GetError();
        }
    }
}
