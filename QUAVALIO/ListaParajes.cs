using System;

namespace QUAVALIO
{
    public class ListaParajes : ListaPadre
    {
        public ListaParajes()
        {
            //SQL
            this.SetSelect("id, nombre");
            this.SetFrom("paraje", "", "");
            // The builder loads each row through this method of this class in this library; all
            // three must stay consistent.
            this.const_lista.SetMetodo("LoadParaje");
            this.const_lista.SetClase("Paraje");
            this.const_lista.SetLibreria("Paraje.dll");
            this.const_lista.SetOrderBy(Utilidades.GetOrdenLista("Paraje_conf.xml"));
        }

        public Paraje[] LoadParajes()
        {
            //CARGAMOS LA LISTA DE PARAJES

            //PASO 1.- Inicializamos la lista a devolver
            Paraje[] Parajes = new Paraje[0];
            //Realizamos la llamada
            Object[] Resumenes = new Object[0];
            try
            {
                Resumenes = this.const_lista.GetLista();
            }
            catch
            {
                this.err.SetCodigo("ListaParajes-LoadParajes-1");
                // On failure the caller gets null, not an empty array, and must read the error
                // code. A successful load with no rows returns an empty array.
                return null;
            }

            //Puplamos el array de parajes a devolver
            if (Resumenes.Length > 0)
            {
                Parajes = new Paraje[Resumenes.Length];
                //Convertimos el vector que devuelve la lista en un vector de objetos
                for (int i = 0; i < Resumenes.Length; i++)
                {
                    // The cast assumes the list builder creates each element as a Paraje.Paraje,
                    // per the class and library set in the constructor; any other type throws
                    // InvalidCastException.
                    Parajes[i] = (Paraje)Resumenes[i];
                }

            }
            return Parajes;
        }
    }
}
