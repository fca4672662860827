/*
 * Wraps a ConstructorLista so callers can build a query in steps (select, from, where, group,
 * order, having), run it, and read the rows back as an ArrayList. Each query method hands its
 * arguments straight to the ConstructorLista created in the constructor, so the setters must be
 * called before EjecutaSelect, and results are read after it. On failure, EjecutaSelect copies the
 * builder's errors into the inherited err list. Two helper methods instead build and run a query
 * on the inherited database object, separately from the builder's state.
 */
using System;
using System.Collections;
using log4net;

namespace QUAVALIO
{
    public class Excepcion_Listas : Exception
    {
        public Excepcion_Listas (string msg) : base (msg) { }
    }


    public class ListaPadre : CapaNegocioBase
    {
        /// <summary>
        /// Each ListaPadre gets its own builder from the constructor, and subclasses can reach it
        /// directly.
        /// </summary>
        protected ConstructorLista const_lista;
        private static readonly ILog _logger = LogManager.GetLogger ("ListaPadre");

        public ListaPadre ()
        {
            //carga la lista que se utiliza en todas las clases,se instancia la clase de constructor lista

            const_lista = new ConstructorLista ();
        }

        public ArrayList GetArrayListQuery ()
        {
            return (const_lista.GetArrayListQuery ());
        }

        public bool SetSelect (string cadenaSelect)
        {
            return (const_lista.SetSelect (cadenaSelect));
        }

        /// <summary>
        /// Overload that also takes a join and a field string; the single-string overload sends
        /// only the table part.
        /// </summary>
        public bool SetFrom (string cadenaFrom, string cadenaJoin, string cadenaCampo)
        {
            return (const_lista.SetFrom (cadenaFrom, cadenaJoin, cadenaCampo));
        }

        public bool SetFrom (string cadenaFrom)
        {
            return (const_lista.SetFrom (cadenaFrom));
        }

        public bool SetWhere (string cadenaWhere)
        {
            return (const_lista.SetWhere (cadenaWhere));
        }

        public string GetWhere ()
        {
            return (const_lista.GetWhere ());
        }

        // si el select da algun error se pasan a la lista de errores
        public bool EjecutaSelect ()
        {
            _logger.Debug ("Entro en Ejecuta Select para ejecutar el select");
            if (const_lista.EjecutaSelect ())
            {
                return true;
            }
            else
            {
                err.AddListaErrores (const_lista.GetError ().GetLista ());
                return false;
            }
        }

        public void SetGroupBy (string group)
        {
            const_lista.SetGroupBy (group);
        }

        public void SetOrderBy (string order)
        {
            const_lista.SetOrderBy (order);
        }

        public void SetHaving (string having)
        {
            const_lista.SetHaving (having);
        }

        public ArrayList GenerarArrayDesplegable (string cadenaSelect, string cadenaFrom, string where, string orden)
        {
            // Uses database, not const_lista, so these clauses do not affect the builder's query;
            // join and field are passed as empty strings.
            database.SetSelect (cadenaSelect);
            database.SetFrom (cadenaFrom, "", "");
            database.SetWhere (where);
            database.SetOrderBy (orden);
            ArrayList a = database.EjecutaSelect ();
            return (a);

        }

        public ArrayList GenerarListaArray (string cadenaSelect, string cadenaFrom, string where, string orden)
        {
            database.SetSelect (cadenaSelect);
            database.SetFrom (cadenaFrom, "", "");
            database.SetWhere (where);
            database.SetOrderBy (orden);
            ArrayList a = database.EjecutaSelect ();
            // Same query steps as GenerarArrayDesplegable, but the rows are converted through
            // GetListaArray before being returned.
            return (GetListaArray (a));

        }

        public ArrayList GenerarListaArray ()
        {
            // Stays null when the select fails, and that null is what gets passed on to
            // GetListaArray.
            ArrayList lista_query = null;
            if (EjecutaSelect ())
            {
                lista_query = const_lista.GetArrayListQuery ();
            }
            return (GetListaArray (lista_query));

        }

        //XX-Esta completamente desvinculado de la tecnologia de base de datos
        public ArrayList GetListaArray (ArrayList lista_query)
        {
            ArrayList lista_aux = new ArrayList ();
            // Replaces the ArrayList created on the line above with the one Utilidades returns.
            lista_aux = Utilidades.GetListaArray (lista_query);
            return (lista_aux);
        }

        public ArrayList GetListaArray ()
        {
            ArrayList result = new ArrayList ();
            // Reads the builder's current result without running the select, so EjecutaSelect must
            // already have been called.
            ArrayList lista = const_lista.GetArrayListQuery ();
            result = Utilidades.GetListaArray (lista);
            return (result);
        }

        public void ConexionBD (string baseDatos)
        {
            const_lista.ConexionBD (baseDatos);
        }


    }
}
