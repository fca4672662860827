/*
 * Keeps per-crop records as a string-keyed map of surface and consumption values, both starting at
 * zero.
 */
using System.Collections.Generic;

namespace QUAVALIO
{
    public class ObjCultivos {

        /// <summary>
        /// Default comparer makes keys case-sensitive; Add throws on a duplicate key, while the
        /// indexer overwrites it.
        /// </summary>
        public Dictionary<string, ObjSupConsumo> datosCultivos = new Dictionary<string, ObjSupConsumo>();
        
        public ObjCultivos() { }
    }
    public class ObjSupConsumo {

        public double superficie = 0;
        public double consumo = 0;
        
        public ObjSupConsumo() { }
    }
}
