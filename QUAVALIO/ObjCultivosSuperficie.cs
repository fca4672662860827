/*
 * Maps string keys to holder objects, each carrying one double that starts at zero.
 */
using System.Collections.Generic;

namespace QUAVALIO
{
    public class ObjCultivosSuperficie
    {
        /// <summary>
        /// Starts empty, so lookups with the indexer throw until a key is added.
        /// </summary>
        public Dictionary<string, ObjSupCultivo> datosCultivos = new Dictionary<string, ObjSupCultivo>();
    }

    public class ObjSupCultivo
    {
        public double superficie = 0;
    }
}
