/*
 * Exposes loading and updating of a tree planting record over .NET Remoting SOAP, taking every
 * argument as a string and parsing it before use. Each call builds a fresh PlantacionArbol, so no
 * state is shared between calls, and a failed step returns the result of GetError instead of the
 * object.
 */
using System;

namespace QUAVALIO
{
    [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:PlantacionArbolManager")]
    public class PlantacionArbolManager : MarshalByRefObject
    {
        ///////////////////////////////////////////////////////////////////////////////
        //LoadPlantacionArbol
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:PlantacionArbolManager/LoadPlantacionArbol")]
        public Object LoadPlantacionArbol(String id)
        {
            PlantacionArbol p = new PlantacionArbol();

            // A non-numeric id makes int.Parse throw instead of reaching GetError.
            if (p.LoadPlantacionArbol(int.Parse(id)))
                return p;

            else
                return p.GetError();
        }

        ///////////////////////////////////////////////////////////////////////////////
        //UpdatePlantacionArbol
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:PlantacionArbolManager/UpdatePlantacionArbol")]
        public Object UpdatePlantacionArbol(String id, String tipo,
            String distancia_arboles, String distancia_filas, String copa
            )
        {
           
            PlantacionArbol p = new PlantacionArbol();
            bool res;

            // res is true only when both calls fail; when loading fails but SetId succeeds, the
            // update goes on with a blank object carrying that id.
            res = !p.LoadPlantacionArbol(int.Parse(id)) && !p.SetId(int.Parse(id));
            if (!res)
            {
               
                // double.Parse uses the current culture, so the decimal separator expected depends
                // on the server's settings.
                p.SetCopa(double.Parse(copa));
                p.SetDistanciaArboles(double.Parse(distancia_arboles));
                p.SetDistanciaFilas(double.Parse(distancia_filas));
                p.SetTipo(tipo);
        
                // res is true when saving fails, which falls through to GetError.
                res = !p.SavePlantacionArbol();
                if (!res)
                {
                    return p;
                }
            }

            return p.GetError();
        }
    }
}
