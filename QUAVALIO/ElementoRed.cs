/*
 * Maps one row of the elemento_red_hidraulica table to an object holding an id, a description and
 * a type, and moves it to and from the database through the inherited database and err members.
 * The first constructor call reads the maximum description and type lengths from
 * ElementoRed_conf.xml into static fields, and the setters check against them. Save, load and
 * delete each build a query by setting the select, from, where, insert or update parts on database
 * and then executing it. Database errors are added to err along the way. Rows are found by id, by
 * type, or through the linea_hidraulica row whose id_elemento_red points to them.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using QUAVALIO;

namespace QUAVALIO {
    [Serializable]
        public class ElementoRed:CapaNegocioBase,ISerializable {
          /// <summary>
          /// Null until the row is inserted or loaded; SaveElementoRed uses null to choose insert
          /// over update.
          /// </summary>
          private int? A_Id = null;
          private string A_Descripcion = "";
          private string A_Tipo = "";
          //-----------------------------------------
          // Parámetros de configuración
          //-----------------------------------------
          private static int? A_Descripcion_Tamanyo;
          private static int? A_Tipo_Tamanyo;
          /// <summary>
          /// Static, so only the first instance reads the XML file, and all later instances share
          /// the two limits it loaded.
          /// </summary>
          private static bool check_init;
          //-----------------------------------------
          // Constructores + Serialización
          //-----------------------------------------
          public ElementoRed() {
            InitParameters();
          }
          protected ElementoRed(SerializationInfo info, StreamingContext context):base() {}
          public virtual void GetObjectData(SerializationInfo info,StreamingContext context) {
            // Writes four entries, the last being the inherited error object under the name Error.
            info.AddValue("Id",(object)A_Id);
            info.AddValue("Descripcion",(object)A_Descripcion);
            info.AddValue("Tipo",(object)A_Tipo);
            info.AddValue("Error",(object)err);
          }
          //------------------------------------------
          // Función de carga de Parámetros
          //------------------------------------------
          private void InitParameters() {
            if (!check_init) {
              string _fichero = "ElementoRed_conf.xml";
              A_Descripcion_Tamanyo = Utilidades.GetVariableXml(_fichero,"Descripcion","tamanyo");
              A_Tipo_Tamanyo = Utilidades.GetVariableXml(_fichero,"Tipo","tamanyo");
              check_init=true;
            }
          }
          //------------------------------------------
          // Métodos Gets y Sets
          //------------------------------------------
          public bool SetId(int? id) {
            A_Id = id;
            return true;
          }
          public int? GetId() {
            return A_Id;
          }

          public bool SetDescripcion(string p_Descripcion) {
            // The limit is a nullable int, so if the configuration gave no value the comparison is
            // false and every text is rejected. With a limit of 50, a 50-character text is stored,
            // while a 51-character one sets the error code and keeps the old value. A null
            // argument throws on Length.
            if (p_Descripcion.Length<=A_Descripcion_Tamanyo) {
              A_Descripcion = p_Descripcion;
              return true;
            }
            else {
              err.SetCodigo("ElementoRed-SetDescripcion-1");
              return false;
            }
          }

          public string GetDescripcion() {
            return A_Descripcion;
          }

          public bool SetTipo(string p_Tipo) {
            // Same rule as SetDescripcion, against the type limit.
            if (p_Tipo.Length<=A_Tipo_Tamanyo) {
              A_Tipo = p_Tipo;
              return true;
            }
            else {
              err.SetCodigo("ElementoRed-SetTipo-1");
              return false;
            }
          }

          public string GetTipo() {
            return A_Tipo;
          }
          /// <summary>
          /// Returns whether the select on the given condition yielded any row; the database's
          /// errors are added to err in both cases.
          /// </summary>
          private bool ExisteElementoRedByWhere(string where) {
            database.SetSelect("id, descripcion, tipo");
            database.SetFrom("elemento_red_hidraulica","","");
            database.SetWhere(where);
            bool res = Utilidades.TieneElementos(database.EjecutaSelect());
            err.AddListaErrores(database.GetError().GetLista());
            return res;
          }
          private bool ExisteElementoRed(string tipo) {
            return ExisteElementoRedByWhere(Utilidades.GenerarWhereMayMin(tipo,"tipo"));
          }
          private bool ExisteElementoRed(int? id) {
            // A null id counts as not existing, without any query.
            if (id!=null) {
              return ExisteElementoRedByWhere("id = '"+id+"'");
            }
            else return false;
          }

          public bool SaveElementoRed() {
            // An empty type is refused with code -1 before any query runs.
            if (A_Tipo.Length>0) {
              // A new object is inserted only when no row has the same type. A new object whose
              // type already exists reaches the update branch with a null id, finds nothing and
              // ends with code -2.
              if (A_Id==null && !ExisteElementoRed(A_Tipo)) {
                database.SetInsert("elemento_red_hidraulica");
                database.SetInsertCampos("tipo, descripcion");
                database.SetInsertValores(Utilidades.ComprobarNulo(A_Tipo)+","+Utilidades.ComprobarNulo(A_Descripcion));
                // EjecutaInsert's result becomes the id. A result of -1 means failure, and the id
                // is reset to null so a later save tries to insert again.
                A_Id = database.EjecutaInsert();
                if (A_Id==-1) {
                  err.AddListaErrores(database.GetError().GetLista());
                  A_Id=null;
          				return false;
                }
              }
              else if (ExisteElementoRed(A_Id)) {
                database.SetUpdate("elemento_red_hidraulica");
                database.SetModificaciones("descripcion = "+Utilidades.ComprobarNulo(A_Descripcion)+", tipo = "+Utilidades.ComprobarNulo(A_Tipo));
                database.SetWhere("id = "+A_Id);
                if (database.EjecutaUpdate()==-1) {
          				err.AddListaErrores(database.GetError().GetLista());
                  return false;
                }
              }
              else {
                err.SetCodigo("ElementoRed-SaveElementoRed-2");
                return false;
              }
            }
            else {
              err.SetCodigo("ElementoRed-SaveElementoRed-1");
              return false;
            }
            return true;
          }
          private bool LoadElementoRedByWhere(string where) {
            database.SetSelect("id, tipo, descripcion");
            database.SetFrom("elemento_red_hidraulica","","");
            database.SetWhere(where);
            // LoadElementoRed(Hashtable) empties err first, so the database errors are added after
            // it. This method returns true whatever the select gave.
            LoadElementoRed(Utilidades.LeerArray(database.EjecutaSelect()));
            err.AddListaErrores(database.GetError().GetLista());
            return true;
          }
          public bool LoadElementoRedByIdLinea(int idLinea) {
            database.SetSelect("elemento_red_hidraulica.id, elemento_red_hidraulica.tipo, elemento_red_hidraulica.descripcion");
            database.SetFrom("elemento_red_hidraulica, linea_hidraulica","","");
            string where = " linea_hidraulica.id_elemento_red = elemento_red_hidraulica.id "+
			        " AND linea_hidraulica.id = "+idLinea.ToString();
            database.SetWhere(where);
            ArrayList _datos = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            // Returns false without touching the fields when no line with that id links to an
            // element.
            if (!Utilidades.TieneElementos(_datos)) return false;
            LoadElementoRed(Utilidades.LeerArray(_datos));
            return true;
          }
          public bool LoadElementoRed(string tipo) {
            // Checks existence first because LoadElementoRedByWhere returns true even when no row
            // is read.
            if (ExisteElementoRed(tipo)) {
              return LoadElementoRedByWhere(Utilidades.GenerarWhereMayMin(tipo,"tipo"));
            }
            else {
      				err.SetCodigo("ElementoRed-LoadElementoRed-string-1");
      				return false;
            }
          }
          public bool LoadElementoRed(int? id) {
            // A null id and an id with no row give different error codes, -2 and -1.
            if (id != null) {
              if (ExisteElementoRed(id)) {
                return LoadElementoRedByWhere("id = "+id);
          		}
          		else {
                err.SetCodigo("ElementoRed-LoadElementoRed-int?-1");
                return false;
          		}
            }
            else {
              err.SetCodigo("ElementoRed-LoadElementoRed-int?-2");
              return false;
            }
          }
          //
          // Método para borrar un ElementoRed
          //
          public bool DeleteElementoRed() {
            // Returns false without setting an error code when no row has this id.
            if (Existe(A_Id)) {
              ArrayList _datos = ConsultaBD(A_Id);
              database.SetDelete("elemento_red_hidraulica");
              database.SetWhere("id = "+A_Id);
              // On failure the fields are kept, so the object still describes the row it tried to
              // delete.
              if (database.EjecutaDelete()==-1) {
        				err.AddListaErrores(database.GetError().GetLista());
                err.SetCodigo("ElementoRed-DeleteElementoRed-1");
                return false;
              }
              else {
                // Cancelar todos los valores de ElementoRed
                CleanElementoRed();
                return true;
              }
            }
            else return false;
          }
          private bool Existe(int? id) {
            ArrayList _datos = ConsultaBD(id);
            // Any returned row counts as existing.
            if (_datos.Count>0) return true;
            else return false;
          }
          private void Seleccionar() {
            database.SetSelect("id, descripcion, tipo");
            database.SetFrom("elemento_red_hidraulica","","");
          }
          private ArrayList ConsultaBD(int? id) {
            Seleccionar();
            database.SetWhere("id = "+id);
            ArrayList _datos = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return _datos;
          }
          /// <summary>
          /// Expects the keys id, descripcion and tipo. A missing id gives null, while a missing
          /// descripcion or tipo throws on ToString. The lengths are not checked against the
          /// configured limits here.
          /// </summary>
          public bool LoadElementoRed(Hashtable datos) {
            CleanElementoRed();
            A_Id = (int?)datos["id"];
            A_Descripcion = datos["descripcion"].ToString();
            A_Tipo = datos["tipo"].ToString();
            return true;
          }
          /// <summary>
          /// Also empties err, so any error code or list gathered before the call is lost.
          /// </summary>
          public void CleanElementoRed() {
            A_Id=null;
            A_Descripcion = "";
            A_Tipo = "";
            err.Clean();
          }		
    	}
}
