/*
 * Serves SOAP remoting calls that load or update a PlantacionExtensivo record. Each call builds a
 * fresh object from an id read with int.Parse and returns either that object or its GetError
 * result.
 */
using System;
using System.Runtime.Remoting;
using QUAVALIO;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO {
    [SoapType(XmlNamespace="uri:PlantacionExtensivoManager")]
    public class PlantacionExtensivoManager : System.MarshalByRefObject {
        [SoapMethodAttribute(SoapAction="uri:PlantacionExtensivoManager/LoadPlantacionExtensivo")]
        public object LoadPlantacionExtensivo(string id) {
            PlantacionExtensivo obj = new PlantacionExtensivo();
            if (obj.LoadPlantacionExtensivo(int.Parse(id)))
                return obj;
            else
                return obj.GetError();
        }
        [SoapMethodAttribute(SoapAction="uri:PlantacionExtensivoManager/UpdatePlantacionExtensivo")]
            public object UpdatePlantacionExtensivo(string id, string altura) {
            PlantacionExtensivo obj = new PlantacionExtensivo();
            // Short-circuit: SetId runs only when loading fails, so an id with no stored row is
            // still assigned before saving.
            if (obj.LoadPlantacionExtensivo(int.Parse(id)) || obj.SetId(int.Parse(id))) {
                // An empty string clears the height to null; otherwise double.Parse reads it under
                // the current culture.
                if (altura.Length > 0) {
                    obj.SetAltura(double.Parse(altura));
                }
                else
                    obj.SetAltura(null);
                // The error object is returned when the save fails; a use with no row yet gets one inserted.
                if (obj.SavePlantacionExtensivo())
                    return obj;
            }
            // Reached when both the load and SetId fail, or when the save fails.
            return obj.GetError();
        }
    }
}
