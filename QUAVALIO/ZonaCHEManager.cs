/*
 * Exposes ZonaCHE lookups as SOAP methods, each returning either the loaded data or the object
 * from GetError when loading fails.
 */
namespace QUAVALIO {
    using System;
    using log4net;
    using System.Runtime.Remoting.Metadata;

    [SoapType(XmlNamespace = "uri:ZonaCHEManager")]
    public class ZonaCHEManager : MarshalByRefObject {

        private static readonly ILog _logger = LogManager.GetLogger("ZonaCHEManager");

        public ZonaCHEManager() {
        }

        [SoapMethod(SoapAction = "uri:ZonaCHEManager/LoadZonaCHEById")]
        public Object LoadZonaCHEById(int? id) {
            ZonaCHE obj = new ZonaCHE();
            if (obj.LoadZonaCHE(id))
                return obj;
            else
                return obj.GetError();

        }

        [SoapMethod(SoapAction = "uri:ZonaCHEManager/GetLista")]
        public Object GetLista() {
            ListaZonaCHE l = new ListaZonaCHE();


            // LoadZonaCHE builds the array only after EjecutaSelect succeeds; otherwise the list's
            // error is returned instead.
            if (l.EjecutaSelect()) {
                ZonaCHE[] lista = l.LoadZonaCHE();

                return lista;
            }
            else
                return l.GetError();
        }
    }
}
