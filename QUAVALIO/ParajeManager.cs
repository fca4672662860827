/*
 * Exposes Paraje record operations as SOAP-callable remote methods, each creating a fresh Paraje
 * or ListaParajes for the call and delegating loading and saving to it. Every method returns
 * Object: the entity or list on success, otherwise whatever GetError yields, so callers must test
 * the runtime type. No state survives between calls.
 */
using System;

namespace QUAVALIO
{
    [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:ParajeManager")]
    public class ParajeManager : MarshalByRefObject
    {
        public ParajeManager()
        {
        }
        [System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction = "uri:ParajeManager/SaveParaje")]
        public Object SaveParaje(String nombre)
        {
            Paraje paraje = new Paraje();
            paraje.SetNombre(nombre);

            // The name is set before saving, so the save works from the caller's value.
            if (paraje.SaveParaje())
            {
                return paraje;
            }
            else
            {
                return paraje.GetError();
            }
        }

        [System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction = "uri:ParajeManager/UpdateParaje")]
        public Object UpdateParaje(int id, String nombre)
        {
            Paraje paraje = new Paraje();
            if (paraje.LoadParaje(id))
            {
                // Reached only after a successful load by id; if the load fails the name is never
                // applied.
                paraje.SetNombre(nombre);

                if (paraje.SaveParaje())
                {
                    return paraje;
                }
            }
            // Both a failed load and a failed save fall through here, so callers receive the same
            // error path either way.
            return paraje.GetError();
        }


        [System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction = "uri:ParajeManager/LoadParajeByNombre")]
        public Object LoadParajeByNombre(String nombre)
        {
            Paraje paraje = new Paraje();
            if (paraje.LoadParaje(nombre))
            {
                return paraje;
            }

            return paraje.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction = "uri:ParajeManager/LoadParajeById")]
        public Object LoadParajeById(int id)
        {
            Paraje paraje = new Paraje();
            if (paraje.LoadParaje(id))
            {
                return paraje;
            }

            return paraje.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction = "uri:ParajeManager/GetLista")]
        public Object GetLista()
        {

            ListaParajes lista = new ListaParajes();

            // LoadParajes runs only after EjecutaSelect succeeds.
            if (lista.EjecutaSelect())
            {
                return lista.LoadParajes();
            }
            else
                return lista.GetError();
        }

    }
}
