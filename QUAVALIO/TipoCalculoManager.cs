/*
 * Exposes one TipoCalculo record to remote callers over .NET Remoting, with a SOAP action on each
 * method. Every public method forwards to the tipo instance built in the constructor, so setters,
 * loads, saves and cleans all act on one shared state for the life of this object. A caller sets
 * fields or loads a record, then saves, and can read GetError afterwards.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
    [SoapType(XmlNamespace = "uri:TipoCalculoManager")]
    public partial class TipoCalculoManager : MarshalByRefObject
    {
		/// <summary>
		/// Assigned in the constructor, so calls made in sequence on one manager see each other's
		/// changes.
		/// </summary>
		private TipoCalculo tipo;
        [SoapMethod(SoapAction = "uri:TipoCalculoManager/GetError")]
        public Error GetError()
        {
            return tipo.GetError();
        }

        [SoapMethod(SoapAction = "uri:TipoCalculoManager/SetId")]
        public bool SetId(int? id)
        {
            return tipo.SetId(id);
        }

        [SoapMethod(SoapAction = "uri:TipoCalculoManager/GetId")]
        public string GetId()
        {
            // The id is nullable, so Utilidades.NuloToString turns it into the string the SOAP
            // caller receives.
            return Utilidades.NuloToString(tipo.GetId());
        }

        [SoapMethod(SoapAction = "uri:TipoCalculoManager/SetDescripcion")]
        public bool SetDescripcion(string p_Descripcion)
        {
            return tipo.SetDescripcion(p_Descripcion);
        }

        [SoapMethod(SoapAction = "uri:TipoCalculoManager/GetDescripcion")]
        public string GetDescripcion()
        {
            return tipo.GetDescripcion();
        }

        [SoapMethod(SoapAction = "uri:TipoCalculoManager/SetNombre")]
        public bool SetNombre(string p_Nombre)
        {
            return tipo.SetNombre(p_Nombre);
        }

        [SoapMethod(SoapAction = "uri:TipoCalculoManager/GetNombre")]
        public string GetNombre()
        {
            return tipo.GetNombre();
        }

        public TipoCalculoManager()
        {
            tipo = new TipoCalculo();
        }

        /// <summary>
        /// Saves whatever the earlier setters or load calls left in tipo.
        /// </summary>
        [SoapMethod(SoapAction = "uri:TipoCalculoManager/SaveTipoCalculo")]
        public bool SaveTipoCalculo()
        {
            return tipo.SaveTipoCalculo();
        }

        [SoapMethod(SoapAction = "uri:TipoCalculoManager/LoadTipoCalculoByNombre")]
        public bool LoadTipoCalculoByNombre(string nombre)
        {
            // The string argument selects the by-name overload of LoadTipoCalculo, while the int?
            // argument below selects the by-id one.
            return tipo.LoadTipoCalculo(nombre);
        }

        [SoapMethod(SoapAction = "uri:TipoCalculoManager/LoadTipoCalculoById")]
        public bool LoadTipoCalculoById(int? id)
        {
            return tipo.LoadTipoCalculo(id);
        }

        [SoapMethod(SoapAction = "uri:TipoCalculoManager/CleanTipoCalculo")]
        public void CleanTipoCalculo()
        {
            tipo.CleanTipoCalculo();
        }
        
    }
}
