/*
 * Loads the top-level hydraulic lines: LoadRed asks GetRaices for the roots, wraps each in a
 * NodoLinea and calls LoadHijos on it, and GetNodos returns the resulting array.
 */
using System;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    [Serializable()]
    public class RedHidraulica : CapaNegocioBase, ISerializable
    {
        private NodoLinea[] vector_nodos;
        public bool LoadRed()
        {
            LineaHidraulica l_padre = new LineaHidraulica();
            LineaHidraulica[] vec_padres = l_padre.GetRaices();
            // The array is sized to the root count, so i fills every slot exactly once.
            vector_nodos = new NodoLinea[vec_padres.Length];
            int i = 0;
            foreach (LineaHidraulica rr in vec_padres)
            {
                NodoLinea n = new NodoLinea(rr);
                n.LoadHijos();
                vector_nodos[i] = n;
                i++;
            }
            // The result is always true.
            return true;
        }
        public NodoLinea[] GetNodos()
        {
            // This is null until LoadRed has run, and callers get the field's own array.
            return vector_nodos;
        }
        protected RedHidraulica(SerializationInfo info, StreamingContext context) {}
        public RedHidraulica() {}
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

    }
}
