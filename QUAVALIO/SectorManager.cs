/*
 * Exposes sector lookup, creation, update and listing as a remotable SOAP service object. Each
 * method builds a fresh Sector or ListaSectores, calls its load, save or select method, and
 * returns either the populated object or its GetError() result. Callers therefore get an Object
 * whose runtime type distinguishes success from failure. The manager holds no fields, so no state
 * is shared between calls.
 */
using System;
using QUAVALIO;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
    [SoapType(XmlNamespace="uri:SectorManager")]
    public class SectorManager : MarshalByRefObject
    {
        [SoapMethod(SoapAction="uri:SectorManager/LoadSectorByNombre")]
        public Object LoadSectorByNombre(string nombre)
        {
            Sector sector = new Sector();
            if (sector.LoadSector(nombre))
                return sector;
            else
                return sector.GetError();
        }
        [SoapMethod(SoapAction = "uri:SectorManager/LoadSectorById")]
        public Object LoadSectorById(int? id)
        {
            Sector sector = new Sector();
            if (sector.LoadSector(id))
                return sector;
            else
                return sector.GetError();
        }
        public SectorManager()
        {
        }
        [SoapMethod(SoapAction = "uri:SectorManager/SaveSector")]
        public Object SaveSector(String nombre)
        {
            Sector sector = new Sector();
            sector.SetNombre(nombre);
            if (sector.SaveSector())
                return sector;
            else
                return sector.GetError();
        }
        [SoapMethod(SoapAction = "uri:SectorManager/UpdateSector")]
        public Object UpdateSector(int id, String nombre)
        {
            Sector sector = new Sector();
            // Same SaveSector call as in SaveSector; only setting the id first distinguishes an
            // update request from a new one.
            sector.SetId(id);
            sector.SetNombre(nombre);
            if (sector.SaveSector())
                return sector;
            else
                return sector.GetError();
        }

        /// <summary>
        /// Método que devuelve la lista de sectores
        /// </summary>
        [SoapMethod(SoapAction = "uri:SectorManager/GetSectores")]
        public Object GetSectores()
        {
            ListaSectores laboratorios = new ListaSectores();
            if (laboratorios.EjecutaSelect())
            {
                // The array is built only after EjecutaSelect reports success; on failure the
                // caller receives the error object instead of an array.
                Sector[] lista = laboratorios.LoadSectores();
                return lista;
            }
            else
            {
                return laboratorios.GetError();
            }
        }

    }
}
