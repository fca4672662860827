using System;
using System.Collections;
using System.Runtime.Serialization;
using QUAVALIO;

namespace QUAVALIO
{
/// <summary>
/// This class is for managing operations with the table 'Ejercicios' from historico schema.
/// </summary>    
    [Serializable]	
    public class Ejercicio : CapaNegocioBaseHistorico, ISerializable
    {
/********************************* Attributes **********************************************/
        private const int filas_seleccionadas = 1;
        
        private ArrayList listaFacturaciones = new ArrayList();
        
        private int? A_id = null;
        private string A_nombre = "";

        private static bool check_init = false;
        private static int? A_nombre_tamanyo = null;

/************************************ Methods **********************************************/
/***************************************************************************
* Constructor.                                            
***************************************************************************/
        public Ejercicio()
        {
            InitParameters();
        }
        
/***************************************************************************
** Method that reads from the XML file some parameters like sizes.
***************************************************************************/ 
        private void InitParameters()
        {
                        string fichero="Historico_conf.xml";

            // The size is read only on the first construction of any instance and then shared by
            // all instances, because both check_init and A_nombre_tamanyo are static; later edits
            // to the file are not seen until the process restarts.
            if(!check_init)
            {
                A_nombre_tamanyo =Utilidades.GetVariableXml(fichero, "nombre", "tamanyo");           
                check_init=true;
            }
        }
        
/***************************************************************************
** The object is loaded from the database row that the parameter id
** specifies, if exists.
***************************************************************************/
        public bool LoadEjercicio(int? id)
        {
            // CleanEjercicio empties the id, the name and the errors, so after a failed load
            // GetId returns null.
            CleanEjercicio();

            if(id!=null)
            {
                // Existe runs the same SELECT that ConsultaBD runs next, so a successful load
                // queries the database twice.
                if(Existe(id))
                {
                    ArrayList lista_query = ConsultaBD(id);

                    if(SeleccionarFila(lista_query))
                    {
                        return(true);
                    }
                    else err.SetCodigo("Historico-LoadEjercicio-int?-1");
                }
                else err.SetCodigo("Historico-LoadEjercicio-int?-2");
            }
            else err.SetCodigo("Historico-LoadEjercicio-int?-3");
            
            return(false);
        }

        public bool LoadEjercicio(string nombre)
        {
            CleanEjercicio();

            if(Existe(nombre))
            {
                ArrayList lista_query = ConsultaBD(nombre);

                if(SeleccionarFila(lista_query))
                {
                    return(true);
                }
                else err.SetCodigo("Historico-LoadEjercicio-string-1");
            }
            else err.SetCodigo("Historico-LoadEjercicio-string-2");
            
            return(false);
        }
        
/***************************************************************************
* The object is loaded from the data given by a hash. 
***************************************************************************/
        public bool LoadEjercicio(Hashtable hash_valores)
        {
            CleanEjercicio();

            if(EscribirAtributos(hash_valores))
            {
                return(true);
            }
            else err.SetCodigo("Historico-LoadEjercicio-1");
            
            return(false);
        }        
        

/************************************ Private Methods **********************************************/
/***************************************************************************
* It makes all the job of Ejercicios.LoadEjercicio.
***************************************************************************/
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {        
                // Exactly one row is required; zero rows, or more than one (possible for the name
                // lookup), counts as a failure.
                if(lista_query.Count==filas_seleccionadas)
                {    
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);
                    if(EscribirAtributos(hash_valores))
                    {
                        return(true);
                    }        
                    return(false);
                }
                return(false);
            }
            catch
            {
                return(false);
            }
        }
        
/***************************************************************************
* Method that extracts the data from the hash and loads them into attributes.                                        
***************************************************************************/
        private bool EscribirAtributos(Hashtable hash_valores)
        {
                // A missing "id" or "nombre" key throws a NullReferenceException, and a
                // non-numeric id throws a FormatException; only SeleccionarFila catches these, so
                // LoadEjercicio(Hashtable) lets them reach the caller.
                A_id = int.Parse(hash_valores["id"].ToString()); 
                A_nombre = hash_valores["nombre"].ToString(); 
                return(true);
        }

/***************************************************************************
* Method that extracts the id from object Ejercicio. Null if fails.
***************************************************************************/
        public int? GetId()
        {
            return(A_id);
        } 

        public string GetNombre()
        {
            return(A_nombre);
        } 

/***************************************************************************
* Method that stores the data o attributes in the database.                                        
***************************************************************************/
        public bool SaveEjercicio()
        {            
            // A non-null id means update: the row must already exist, otherwise the save fails
            // with code 2 and nothing is inserted. A null id always inserts.
            if(A_id!=null)
            {
                if(Existe(A_id))
                {
                    if(Actualizar())
                    {
                        return(true);
                    }            
                    else err.SetCodigo("Historico-SaveEjercicio-1");            
                }
                else err.SetCodigo("Historico-SaveEjercicio-2");            
            }
            else
            {
                if(Insertar())
                {
                    return(true);
                }            
                else err.SetCodigo("Historico-SaveEjercicio-3");            
            }
            return(false);
        }

/***************************************************************************
* Method that updates in the database the inforation contained in atts.                                         
***************************************************************************/
        private bool Actualizar()
        {
            database.SetUpdate("ejercicios");

                // Single quotes are doubled so a name such as O'Brien stays inside the SQL string
                // literal.
                string modificaciones = "nombre = '" + A_nombre.Replace("'", "''") + "'";
            database.SetModificaciones(modificaciones);
            database.SetWhere("id = "+A_id);
            
            if(database.EjecutaUpdate()==-1)
            {
                err.AddListaErrores( database.GetError().GetLista() );
                return(false);
            }    
            return(true);
        }

/***************************************************************************
* Method that stores in the database the information contained in objects atts.                                        
***************************************************************************/
        private bool Insertar()
        {
            database.SetInsert("ejercicios");

            database.SetInsertCampos( "nombre" );
	        // Quotes are doubled as in Actualizar, so the name O'Brien is stored as the literal
	        // 'O''Brien'.
	        string valores = "'" + A_nombre.Replace("'", "''") + "'";
            database.SetInsertValores(valores);
            
            // EjecutaInsert returns the new id, or -1 on failure; -1 is turned back into null so a
            // later SaveEjercicio still takes the insert path instead of trying to update a row
            // with id -1.
            A_id = database.EjecutaInsert();
            if(A_id==-1)
            {                
                err.AddListaErrores( database.GetError().GetLista() );
                A_id = null;
                return(false);
            }
            return(true);
        }


/***************************************************************************
* Methods that sets the values of the object attributes.                                        
***************************************************************************/
        public bool SetId(int? id)
        {
                A_id = id;
                return(true);
        }
        public bool SetNombre(string nombre)
        {
            // If the configured size was never loaded, A_nombre_tamanyo is null and the lifted
            // comparison is false, so every name is rejected. A null nombre throws before the
            // check.
            if( nombre.Length <= A_nombre_tamanyo)
            {
                A_nombre = nombre;
                return(true);
            }
            else err.SetCodigo("Facturacion-SetNombre-1");
            
            return(false);
        }

/************************************ Database Consult Methods **********************************************/
/***************************************************************************
* Method that checks if a row exists in the database, by an object id.                                        
***************************************************************************/
        private bool Existe(int? id)
        {
            ArrayList lista_query = ConsultaBD(id);
            
            if(lista_query.Count>0)
                return(true);
            else
                return(false);
        }

/***************************************************************************
* Method that checks if a row exists in the database, by an object name.                                        
***************************************************************************/
        private bool Existe(string nombre)
        {

            ArrayList lista_query = ConsultaBD(nombre);
            
            if(lista_query.Count>0)
                return(true);
            else
                return(false);
        }

/***************************************************************************
* Method that loads from the database a row given by an object id.                                        
***************************************************************************/
        private ArrayList ConsultaBD(int? id)
        {
            ArrayList lista_query = new ArrayList();

            Seleccionar();
            database.SetWhere("id = "+id);
            lista_query = database.EjecutaSelect();
            // Errors from the query are added to the object's error list even when the select
            // succeeds, so they accumulate until CleanEjercicio is called.
            err.AddListaErrores( database.GetError().GetLista() );
        
            return(lista_query);
        }

/***************************************************************************
* Method that loads from the database a row given by an object name.                                        
***************************************************************************/
        private ArrayList ConsultaBD(string nombre)
        {
            // The name filter is built by Utilidades.GenerarWhereMayMin rather than by plain
            // string concatenation.
            string consulta = Utilidades.GenerarWhereMayMin (nombre, "nombre");

                ArrayList lista_query = new ArrayList();


            Seleccionar();
            database.SetWhere(consulta);
            lista_query = database.EjecutaSelect();
            err.AddListaErrores( database.GetError().GetLista() );
        
            return(lista_query);
        }

/***************************************************************************
* Method that that loads the SELECT instruction to the database.                                        
***************************************************************************/
        private void Seleccionar()
        {
            database.SetSelect("id, nombre");
            // Both lookups share this column list; the columns here must match the "id" and
            // "nombre" keys that EscribirAtributos reads.
            database.SetFrom("ejercicios", "", "");
        }
        
/************************************ Other Methods **********************************************/
/***************************************************************************
* Method that leaves the object without data.                                        
***************************************************************************/
        public void CleanEjercicio()
        {
            // A_id is reset to null, so a cleaned object inserts a new row on the next
            // SaveEjercicio.
            A_id = null;
            A_nombre = "";
            err.Clean();
        }

/***************************************************************************
* Methods that implements the interface ISerializable.                                        
***************************************************************************/
        protected Ejercicio(SerializationInfo info, StreamingContext context)
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys "Id", "Nombre" and "Error" are written here but are not read back by the
            // deserialization constructor.
            info.AddValue("Id", A_id);
            info.AddValue("Nombre", A_nombre);
            info.AddValue("Error", err);
        }
    }
}
