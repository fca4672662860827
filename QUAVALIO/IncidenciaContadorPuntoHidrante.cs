/**
 *  \file IncidenciaContadorPuntoHidrante.cs
 *
 *  \class IncidenciaContadorPuntoHidrante
 *
 *  Ofrece funcionalidad para la clase IncidenciaContadorPuntoHidrante
 *
 *  Este fichero ha sido generado automáticamente. No debe ser editado.
 */

using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    [Serializable()]
    public class IncidenciaContadorPuntoHidrante : Incidencia, ISerializable
    {

        // Atributos
        private Nullable<int> A_IdContador;

        // Metodos Set y Get

        /** 
         *     Metodo SetContadorPuntoHidrante
        /**
         * \brief Asigna valores a los atributos de la clase
         * \param Nullable<int> p_IdContador
         * \return Devuelve booleano que indica si se ha realizado correctamente la asignacion o no
         */
        public Boolean SetContadorPuntoHidrante( Nullable<int> p_IdContador )
        {
            // A null argument is rejected and the current A_IdContador is left unchanged.
            if ( (p_IdContador != null) )
            {
                this.A_IdContador = p_IdContador ;
                return true;
            } else {
                err.SetCodigo("IncidenciaContadorPuntoHidrante-SetContadorPuntoHidrante-1");
                return false;
            }
        }
        // Fin metodo SetContadorPuntoHidrante

        /** 
         *     Metodo GetContadorPuntoHidrante
        /**
         * \brief Devuelve el valor del atributo que se le pida
         * \param
         * \return Nullable<int> con el valor del atributo
         */
        public Nullable<int> GetContadorPuntoHidrante()
        {
            // A null result also records an error code, which separates "never set" from a value
            // that was read.
            if ( A_IdContador != null ) {
                return A_IdContador;
            } else {
                err.SetCodigo("IncidenciaContadorPuntoHidrante-GetContadorPuntoHidrante-1");
                return null;
            }
        }
        // Fin metodo GetContadorPuntoHidrante
        // Fin Metodos Set y Get
        
        /** 
         *     Metodo LoadIncidenciaContadorPuntoHidrante
        /**
         * \brief Asigna en los atributos los valores del objeto que se encuentra en la BD con ese id
         * \param Nullable<int> id_Incidencia el identificador del objeto que queremos cargar
         * \return Booleano indicando si la operacion se ha realizado o no
         */
        public Boolean LoadIncidenciaContadorPuntoHidrante( Nullable<int> id_Incidencia )
        {
            // Checking existence first gives a missing or null id its own error code instead of
            // running a load that returns true.
            if ( ExisteIncidenciaContadorPuntoHidrante( id_Incidencia ) )
            {
                return LoadIncidenciaContadorPuntoHidranteByWhere("id = " + id_Incidencia );
            } else {
                err.SetCodigo("IncidenciaContadorPuntoHidrante-LoadIncidenciaContadorPuntoHidrante-1");
                return false;
            }
        }


        /** 
         *     Metodo LoadIncidenciaContadorPuntoHidranteByWhere
        /**
         * \brief Asigna en los atributos el objeto que cumpla la condicion del Where
         * \param String where la condicion where
         * \return Booleano indicando si la operacion se ha realizado o no
         */
        public Boolean LoadIncidenciaContadorPuntoHidranteByWhere( String where )
        {
            database.SetSelect("descripcion, fecha, id, id_contador_punto_hidrante, nombre");
            database.SetFrom("incidencia_contador_punto_hidrante", "", "");
            database.SetWhere( where );
            LoadIncidenciaContadorPuntoHidrante(Utilidades.LeerArray( database.EjecutaSelect() ) );
            // Database errors are copied after the load on purpose, because the load clears err
            // and would otherwise drop them.
            err.AddListaErrores( database.GetError().GetLista() );
            // Returns true whatever the select produced, so callers must inspect the error list to
            // detect a failed or empty query.
            return true;
        }
        // Fin metodo LoadIncidenciaContadorPuntoHidranteByWhere
        
        /** 
         *     Metodo LoadIncidenciaContadorPuntoHidrante
        /**
         * \brief Asigna en los atributos los datos de la tabla hash
         * \param Hashtable datos con los valores del objeto
         * \return Booleano indicando si la operacion se ha realizado o no
         */
        public Boolean LoadIncidenciaContadorPuntoHidrante( Hashtable datos )
        {
            // Clearing first means any field skipped below (empty fecha or
            // id_contador_punto_hidrante) ends up null rather than keeping a value from an earlier
            // load. It also empties err, so errors recorded before this call are lost.
            CleanIncidenciaContadorPuntoHidrante();
            // id must be present and numeric. A missing key throws NullReferenceException and a
            // non-numeric value makes int.Parse throw.
            A_Id = int.Parse(datos["id"].ToString());
            A_Descripcion = datos["descripcion"].ToString();
            A_Nombre = datos["nombre"].ToString();
            // An empty value leaves A_Fecha null from the clear. A non-empty value must already be
            // a boxed DateTime, or the cast throws InvalidCastException.
            if ( datos["fecha"].ToString().Length > 0 )
            {
                A_Fecha = (DateTime)(datos["fecha"]);
            }
            // Same rule as fecha: an empty id_contador_punto_hidrante leaves A_IdContador null.
            if ( datos["id_contador_punto_hidrante"].ToString().Length > 0 )
            {
                A_IdContador = int.Parse(datos["id_contador_punto_hidrante"].ToString());
            }
            return true;
        }
        // Fin metodo LoadIncidenciaContadorPuntoHidrante
        
        /** 
         *     Metodo ExisteIncidenciaContadorPuntoHidranteByWhere
        /**
         * \brief Indica si existe o no un objeto que cumple la condición where
         * \param String where la condicion where requerida
         * \return Booleano indicando si existe o no el objeto de la condicion where
         */
        private Boolean ExisteIncidenciaContadorPuntoHidranteByWhere( String where )
        {
            Boolean existe;
            database.SetSelect("id");
            database.SetFrom("incidencia_contador_punto_hidrante", "", "");
            database.SetWhere(where);
            existe = Utilidades.TieneElementos(database.EjecutaSelect());
            err.AddListaErrores(database.GetError().GetLista());
            return existe;
        }
        // Fin metodo ExisteIncidenciaContadorPuntoHidranteByWhere
        
        /** 
         *     Metodo ExisteIncidenciaContadorPuntoHidrante
        /**
         * \brief Indica si existe o no un objeto con esos datos en la BD
         * \param Nullable<int> id la clave primaria
         * \return Booleano indicando si existe o no el objeto
         */
        private Boolean ExisteIncidenciaContadorPuntoHidrante( Nullable<int> id )
        {
            if (id != null)
            {
                return ExisteIncidenciaContadorPuntoHidranteByWhere("id = '" + id + "'");
            }
            return false;
        }
        // Fin metodo ExisteIncidenciaContadorPuntoHidrante
        
        /** 
         *     Metodo CleanIncidenciaContadorPuntoHidrante
        /**
         * \brief Inicializa todos los atributos del objeto IncidenciaContadorPuntoHidrante
         * \param
         * \return
         */
        public void CleanIncidenciaContadorPuntoHidrante()
        {
            A_Id = null;
            A_Descripcion = "";
            A_Nombre = "";
            A_Fecha = null;
            A_IdContador = null;
            err.Clean();
        }
        // Fin metodo CleanIncidenciaContadorPuntoHidrante

        /** 
         *     Metodo SaveIncidenciaContadorPuntoHidrante
        /**
         * \brief Guarda en la BD en los atributos en el objeto se encuentra
         * \param
         * \return Booleano indicando si la operación se ha realizado o no
         */
        public Boolean SaveIncidenciaContadorPuntoHidrante()
        {
            // All four fields are required. For example, an object with nombre "" or no fecha is
            // rejected with an error code and nothing reaches the database.
            if (A_Descripcion.Length > 0 && A_Nombre.Length > 0 && A_Fecha != null && A_IdContador != null)
            {
                // A null A_Id means the row has never been stored, so it is inserted and receives
                // its generated id. Otherwise the existing row is updated.
                if (A_Id == null)
                {
                    database.SetInsert("incidencia_contador_punto_hidrante");
                    database.SetInsertCampos("descripcion, fecha, id_contador_punto_hidrante,nombre");
                    database.SetInsertValores(Utilidades.ComprobarNulo(A_Descripcion) + "," + Utilidades.DateTimeToDB(A_Fecha) + "," + Utilidades.ComprobarClaveAjena(A_IdContador) + "," + Utilidades.ComprobarNulo(A_Nombre));
                    A_Id = database.EjecutaInsert();
                    // -1 marks a failed insert. A_Id is set back to null so the object stays
                    // unsaved and the next Save tries an insert again instead of updating row -1.
                    if ( A_Id == -1 )
                    {
                        err.AddListaErrores( database.GetError().GetLista() );
                        A_Id = null;
                        return false;
                    }
                }
                else
                {
                    database.SetUpdate("incidencia_contador_punto_hidrante");
                    database.SetModificaciones("descripcion = " + Utilidades.ComprobarNulo(A_Descripcion) + ", fecha = " + Utilidades.DateTimeToDB(A_Fecha) + ", id_contador_punto_hidrante = " + Utilidades.ComprobarClaveAjena(A_IdContador) + ", nombre = " + Utilidades.ComprobarNulo(A_Nombre));
                    database.SetWhere("id = " + A_Id);
                    if( database.EjecutaUpdate() == -1 )
                    {
                            err.AddListaErrores( database.GetError().GetLista() );
                            return false;
                    }
                }
                return true;
            } else {
                err.SetCodigo("ContadorPuntoHidrante-SaveContadorPuntoHidrante-1");
                return false;
            }
        }
        // Fin metodo SaveIncidenciaContadorPuntoHidrante

        // Constructor

        public IncidenciaContadorPuntoHidrante() : base()
        {
            InitParameters();
        }
        // Fin del Constructor
        // Constructor de la clase para que sea serializable
        protected IncidenciaContadorPuntoHidrante( SerializationInfo info, StreamingContext context )
        {
        }
        // Fin del Constructor

        public virtual void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            info.AddValue("Descripcion", A_Descripcion);
            info.AddValue("Fecha", A_Fecha);
            info.AddValue("Nombre", A_Nombre);
            // These key names make up the serialized form, so renaming one changes what any reader
            // of that data must look for.
            info.AddValue("ContadorPuntoHidrante", A_IdContador);
            // Info de la clase padre
            info.AddValue("Id", A_Id);
            // Info de la clase error
            info.AddValue("Error", err);
        }

        /** 
         *     Metodo DeleteIncidenciaContadorPuntoHidrante
        /**
         * \brief Elimina de la BD el objeto
         * \param
         * \return Booleano indicando si la operación se ha realizado o no
         */
        public Boolean DeleteIncidenciaContadorPuntoHidrante()
        {
            // Deletion requires both a stored id and a matching row. Otherwise the error code is
            // set and nothing is deleted.
            if (A_Id != null && ExisteIncidenciaContadorPuntoHidrante(A_Id))
            {
                database.SetDelete("incidencia_contador_punto_hidrante");
                database.SetWhere("id = " + A_Id);
                if ( database.EjecutaDelete() == -1 )
                {
                    err.AddListaErrores( database.GetError().GetLista() );
                    return false;
                } else {
                    // After a successful delete the object is cleared, including A_Id, so a later
                    // Save inserts a new row.
                    CleanIncidenciaContadorPuntoHidrante();
                    return true;
                }
            } else {
                err.SetCodigo("IncidenciaContadorPuntoHidrante-DeleteIncidenciaContadorPuntoHidrante-1");
                return false;
            }
        }
        // Fin metodo DeleteIncidenciaContadorPuntoHidrante
    }
    // Fin de la clase IncidenciaContadorPuntoHidrante
}
