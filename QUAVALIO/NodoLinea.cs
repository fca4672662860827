using System;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    [Serializable]
    public class NodoLinea : ISerializable
    {
        //--------Atributos--------
        private LineaHidraulica linea;

        private System.Collections.Hashtable lista_padres =
            new System.Collections.Hashtable();

        private System.Collections.Hashtable lista_hijos =
            new System.Collections.Hashtable();

        //--------Metodos--------

        //Constructor

        public NodoLinea(LineaHidraulica linea_a) { linea = linea_a; }

        //------ACCESO A PROPIEDADES-------------------

        public int? GetId() { return linea.GetId(); }
		
        public string GetTipoLinea() { return linea.GetTipoLinea();}
		
		public LineaHidraulica GetLinea()
		{
			return linea;
		}

        //------PADRES Y HIJOS--------

        private void AddPadre(NodoLinea nodo)
        {
            // Throws on a duplicate or null id, like AddHijo.
            lista_padres.Add(nodo.GetId(), nodo); //añadimos a la lista de padres

            //estamos añadiendo en el hijo como referencia el nodo padre
        }

        public NodoLinea GetPadre(int index)
        {
            // A missing id returns null instead of throwing.
            if (lista_padres.ContainsKey(index))
                return (NodoLinea)lista_padres[index];
            return null;
        }

        public NodoLinea[] GetPadres()
        {
            return GetArray(lista_padres);
        }

        private NodoLinea[] GetArray(System.Collections.Hashtable lista_aux)
        {
            // The array's order follows the Hashtable's key order, not the order the lines were
            // added.
            NodoLinea[] lista_aux2 = new NodoLinea[lista_aux.Count];
            int cont = 0;
            foreach (object key in lista_aux.Keys)
            {
                lista_aux2[cont] = (NodoLinea)lista_aux[key];
                cont++;
            }
            return lista_aux2;
        }

        private void AddHijo(NodoLinea nodo)
        {
            lista_hijos.Add(nodo.GetId(), nodo);
        }

        public NodoLinea GetHijo(int index)
        {
            if (lista_hijos.ContainsKey(index))
                return (NodoLinea)lista_hijos[index];
            return null;
        }

        public NodoLinea[] GetHijos()
        {
            return GetArray(lista_hijos);
        }

        /// <summary>
        /// Builds the subtree below this node depth-first, creating a new node for every child
        /// line. A line reached through two parents gets a separate node under each, and a cycle in
        /// the line data never ends the recursion.
        /// </summary>
        public void LoadHijos()
        {
            //Loads recursivos comienzan en raiz y bajan
            LineaHidraulica[] array_lin_aux = (this.GetLinea().GetHijos());
            if (array_lin_aux.Length > 0) //Evitar que la tabla tenga tamaño 0
            {
                foreach (LineaHidraulica aux_lin in array_lin_aux)
                {
                    NodoLinea aux_n = new NodoLinea(aux_lin);
                    // Hashtable.Add throws ArgumentException if two child lines share the same id,
                    // or if the id is null.
                    AddHijo(aux_n);
                    // Each new child gets exactly one parent, the node that created it, so
                    // GetPadres returns at most one node.
                    aux_n.AddPadre(this);
                    //el padre del hijo, es la Linea hidraulica que lo ha llamado

                    aux_n.LoadHijos();
                }
            }
        }

        /// <summary>
        /// Adds a node for each parent line of this node's line: a node made outside LoadHijos
        /// has no parents otherwise.
        /// </summary>
        public void LoadPadres()
        {
            foreach (LineaHidraulica aux_lin in this.GetLinea().GetPadres())
                AddPadre(new NodoLinea(aux_lin));
        }

        //--------ISERIALIZABLE-------------
        protected NodoLinea(SerializationInfo info, StreamingContext context)
        {
            linea = (LineaHidraulica)info.GetValue("Linea", typeof(LineaHidraulica));
        }

        /// <summary>
        /// Writes the node's id and its line, not its parents and children.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, 
                                          StreamingContext context)
        {
            info.AddValue("Id", Utilidades.NuloToString(GetId()));
            info.AddValue("Linea", linea);
        }
    }
}
