using System;
using System.Collections;
using System.Runtime.Serialization;
namespace QUAVALIO
{
    [Serializable]
    public class LineaContador:LineaHidraulica, ISerializable
    {
        /// <summary>
        /// Read once from LineaContador_conf.xml and shared by every instance; check_init stops the
        /// file being read again on later constructions.
        /// </summary>
        static string A_ElementoRed_Denominacion;
        static bool check_init=false;

        private void InitParameters(){
            if (!check_init){
                string xml_path="LineaContador_conf.xml";
                LineaContador.A_ElementoRed_Denominacion= Utilidades.GetCadenaXml(xml_path,"ElementoRed","Denominacion");
                check_init=true;
            }
        }


        protected LineaContador(SerializationInfo info, StreamingContext context)
		{
		}

        /// <summary>
        /// Constructor de la clase.
        /// </summary>
        public LineaContador()
        {
            // The shared denomination must be loaded before it is passed to SetElementoRed, so
            // this order matters.
            InitParameters();
            this.SetElementoRed(A_ElementoRed_Denominacion);
        }

        /// <summary>
        /// Obtiene los datos en un formato serializable.
        /// </summary>
        /// <param name="info">Parámetros de la serialización.</param>
        /// <param name="context">Contexto en el que se realiza la serialización.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info,context);
            // Added after the base data under the key "Id_Linea", so the stored fields are the
            // base fields plus this key.
            info.AddValue("Id_Linea",A_Id);
        }

        /// <summary>
        /// Inserta o actualiza un objetoLineaContador en la BD (Si ya existe o no lo inserta).
        /// </summary>
        /// <returns>Retorna si ha trabajado correctamete o no.</returns>		
        public bool SaveLineaContador()
        {
            // The general pipe-line row is saved first. This row holds only id_linea, which has to
            // match that base record, so it cannot be written on its own.
            bool Correcto=SaveLineaHidraulica();
            if(Correcto){
                // Only a new object inserts a row. An existing one has nothing more to update,
                // because id_linea is the table's only field.
                if (A_nuevo){
                    database.SetInsert("linea_contador");
                    database.SetInsertCampos("id_linea");
                    database.SetInsertValores(Utilidades.ComprobarNulo(A_Id));
                    // EjecutaInsert returns -1 on failure. The database errors are copied into err
                    // so the caller can see them.
                    Correcto = (database.EjecutaInsert()!=-1);
                    if (!Correcto){
                        err.AddListaErrores(database.GetError().GetLista());
                        DeleteLineaHidraulica();
                        A_Id = null;
                        return false;
                    }
                    else{
                        // Later saves of this object skip the insert and return true straight
                        // after the base save.
                        A_nuevo=false;
                        return true;
                    }//insert correcto
                }else//no es nuevo...
                    return true;
            }else{
                //SaveLineaHidraulica ha fallado..
                err.SetCodigo("LineaContador-SaveLineaContador-2");
                return false;
            }
        }//SaveLineaContador

        /// <summary>
        /// Carga un objeto LineaContador con los datos de la base de datos a partir de una cláusula
        /// where 
        /// </summary>
        /// <param name="where">Cláusula where.</param>
        /// <returns></returns>
        private bool LoadLineaContadorByWhere(string where){
            database.SetSelect("id_linea");
            database.SetFrom("linea_contador", "", "");
            database.SetWhere(where);
            bool Correcto = LoadLineaContador(Utilidades.LeerArray(database.EjecutaSelect()));
            err.AddListaErrores(database.GetError().GetLista());
            return Correcto;        
        }

        /// <summary>
        /// Carga un objeto LineaContador con los datos obtenidos de la consulta.
        /// </summary>
        /// <param name="datos">Resultados de la consulta.</param>
        /// <returns></returns>        
        private bool LoadLineaContador(Hashtable datos){
            // Resets the id, marks the object as new and clears err. If the base load fails, the
            // object is left without an id and will insert on its next save.
            CleanLineaContador();
            //ninguna PK de LineaContador es de tabla base ...
            if(this.LoadLineaHidraulica((int?)datos["id_linea"])){
                A_Id = (int?)datos["id_linea"];                 
                A_nuevo = false;
                return true;
            }else{
                err.SetCodigo("LineaContador-LoadLineaContador-1");
                return false;
            }
        }

        /// <summary>
        /// Carga un objeto LineaContador de la base de datos dada su clave primaria.
        /// </summary>
        /// <param name="p_id">Clave primaria.</param>
        /// <returns></returns>
        public bool LoadLineaContador(int? p_id){
            // Checking first means a missing key fails with a specific error code instead of an
            // empty load.
            if (ExisteLineaContador(p_id))
                return LoadLineaContadorByWhere("id_linea = "+p_id);
            else{
                err.SetCodigo("LineaContador-LoadLineaContador-1");
                return false;
            }
        }

        /// <summary>
        /// Limpia los atributos de LineaContador.
        /// </summary>
        private void CleanLineaContador(){
            A_Id=null;            
            A_nuevo=true;
            err.Clean();
        }

        /// <summary>
        /// Elimina el objeto de la BD
        /// </summary>
        /// <returns>Retorna si ha trabajado correctamente o no.</returns>
        public bool DeleteLineaContador(){
            // A null id, a row that no longer exists or a line still linked in the network (the
            // base record refuses those) fails with an error code before any delete runs.
            if (A_Id!=null && ExisteLineaContador(A_Id) && GetPadres().Length == 0 && GetHijos().Length == 0){
                database.SetDelete("linea_contador");
                database.SetWhere("id_linea = "+ A_Id);
                // This row is deleted before the base record. If the delete returns -1, the base
                // record is kept.
                if (database.EjecutaDelete()!=-1){
                    //TablaBase: Borramos Abstarct principal.
                    return (DeleteLineaHidraulica());
                }else{
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }else{
                err.SetCodigo("LineaContador-DeleteLineaContador-1");
                return false;
            }
        }//DeleteLineaContador

        /// <summary>
        /// Averigua si existe un objeto LineaContador a partir de una cláusula where.
        /// </summary>
        /// <param name="where">Cláusula where.</param>
        /// <returns></returns>        
        private bool ExisteLineaContadorByWhere(string where){
            database.SetSelect("id_linea");
            database.SetFrom("linea_contador", "", "");
            database.SetWhere(where);
            // True when the select returns at least one row. Query errors are still added to err.
            bool Correcto = Utilidades.TieneElementos(database.EjecutaSelect());
            err.AddListaErrores(database.GetError().GetLista());
            return Correcto;
        }//ExisteLineaContadorByWhere

        /// <summary>
        /// Averigua si existe un objeto LineaContador dado su clave primaria.
        /// </summary>
        /// <param name="id">Clave primaria.</param>
        /// <returns></returns>
        private bool ExisteLineaContador(int? id){
            // A null id returns false without querying the database.
            if(id!=null)
                return ExisteLineaContadorByWhere("id_linea = '"+id+"'");
            else
                return false;
        }//ExisteLineaContador
      }//LineaContador
}//namespace QUAVALIO
