/*
 * Exposes irrigation-by-drip records (RiegoGoteo) for create, update, load and delete through .NET
 * Remoting with SOAP actions. Each call works on a new RiegoGoteo instance. Save and update pass
 * the caller's string fields through InsertarSet, which parses them into typed values, before the
 * entity persists itself. Calls return the entity on success and otherwise the entity's error
 * object, except that delete returns booleans in some cases.
 */
using System;
using System.Globalization;
using System.Runtime.Remoting;
using log4net;
using System.Runtime.Remoting.Metadata;


namespace QUAVALIO
{
    [SoapType(XmlNamespace = "uri:RiegoGoteoManager")]
    public class RiegoGoteoManager : MarshalByRefObject
    {
        private static readonly ILog _logger = LogManager.GetLogger("RiegoGoteoManager");
        public RiegoGoteoManager() {
        }

        /// <summary>
        /// Empty strings set caudal, eficiencia and goteros to null, leave parcela at its current
        /// value, and set presión to 3. Doubles are parsed with the invariant culture, so "2.5"
        /// gives 2.5 in any locale. Integers are parsed with the current culture. A null string
        /// throws on Length.
        /// </summary>
        public RiegoGoteo InsertarSet(RiegoGoteo riego, Boolean Bombeo, String CaudalNominal, String Descripcion, String Eficiencia, String GoterosHectarea, 
            String Parcela, String PresionNominal){
            riego.SetBombeo(Bombeo);
            if (CaudalNominal.Length > 0) { riego.SetCaudalNominal(Convert.ToDouble(CaudalNominal, CultureInfo.InvariantCulture)); } else { riego.SetCaudalNominal(null); }
            riego.SetDescripcion(Descripcion);
            if (Eficiencia.Length > 0) { riego.SetEficiencia(Int32.Parse(Eficiencia)); } else { riego.SetEficiencia(null); }
            if (GoterosHectarea.Length > 0) { riego.SetGoterosHectarea(Int32.Parse(GoterosHectarea)); } else { riego.SetGoterosHectarea(null); }
            if (Parcela.Length > 0) { riego.SetParcela(Int32.Parse(Parcela)); }
            if (PresionNominal.Length > 0) { riego.SetPresionNominal(Convert.ToDouble(PresionNominal, CultureInfo.InvariantCulture)); }else { riego.SetPresionNominal(3); };
            
            return riego;
        }

        [SoapMethod(SoapAction = "uri:RiegoGoteoManager/SaveRiegoGoteo")]
        public Object SaveRiegoGoteo(Boolean Bombeo, String CaudalNominal, String Descripcion, String Eficiencia, String GoterosHectarea, 
            String Parcela, String PresionNominal)
        {
            RiegoGoteo riego = new RiegoGoteo();
            this.InsertarSet(riego, Bombeo, CaudalNominal, Descripcion, Eficiencia, GoterosHectarea, Parcela, PresionNominal);
            // On failure the caller gets the error object instead of the entity.
            if (riego.SaveRiegoGoteo())
            {
                return riego;
            }
            return riego.GetError();
        }

        [SoapMethod(SoapAction = "uri:RiegoGoteoManager/UpdateRiegoGoteo")]
        public Object UpdateRiegoGoteo(String id, Boolean Bombeo, String CaudalNominal, String Descripcion, String Eficiencia, 
            String GoterosHectarea, String Parcela, String PresionNominal)
        {
            RiegoGoteo riego = new RiegoGoteo();
            // The record is loaded first, so a blank Parcela keeps its stored value. If the load
            // fails, no fields are applied and the load error is returned.
            if (riego.LoadRiegoGoteo(Int32.Parse(id)))
            {
                this.InsertarSet(riego, Bombeo, CaudalNominal, Descripcion, Eficiencia, GoterosHectarea, Parcela, PresionNominal);
                if (riego.SaveRiegoGoteo())
                {
                    return riego;
                }
            }
            return riego.GetError();
        }

        [SoapMethod(SoapAction = "uri:RiegoGoteoManager/LoadRiegoGoteo")]
        public Object LoadRiegoGoteo(String id){
            RiegoGoteo riego = new RiegoGoteo();
            // A non-numeric id makes Int32.Parse throw before any lookup.
            if (riego.LoadRiegoGoteo(Int32.Parse(id))) return riego;
            return riego.GetError();
       }
    
        [SoapMethod(SoapAction = "uri:RiegoGoteoManager/DeleteRiegoGoteo")]
        public Object DeleteRiegoGoteo(String id)
        {
            RiegoGoteo riego = new RiegoGoteo();
            // An empty id or a failed load returns false rather than an error object. Only a
            // failed delete returns the error.
            if (id.Length > 0) {
                if (riego.LoadRiegoGoteo(Int32.Parse(id)))
                {
                    if (riego.DeleteRiegoGoteo())
                    {
                        return true;
                    }
                    else { return riego.GetError(); }
                }
            }
            return false;
        }

    }
}
