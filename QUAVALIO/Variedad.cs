using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO{
  [Serializable]
  public class Variedad:CapaNegocioBase,ISerializable{
    //Declaraci?n de factores min?sculas
    private int? A_id=null;
    private string A_idPac="";
    private string A_nombre="";
    /// <summary>
    /// A lookup must return this many rows to be accepted.
    /// </summary>
    private const int filas_seleccionadas=1;
    /// <summary>
    /// This is the maximum length of the agricultural-aid code.
    /// </summary>
    private const int idPac_longitud=4;

    public Variedad(){
    }

    // Inicio de funciones propias de la clase instanciable

    public bool LoadVariedad(int? id){
      // Fields are cleared first, so a failed load leaves the object empty instead of holding the
      // previous variety.
      CleanVariedad();
      if (id!=null){
        if (Existe(id)){
          ArrayList al=ConsultaBD(id);
          if (SeleccionarFila(al)){
            return true;
          }else{              // Fin if SeleccionarFila
            err.SetCodigo("Variedad-LoadVariedad-int?-1");
            return false;
          }
        }else{              // Fin if existe
          err.SetCodigo("Variedad-LoadVariedad-int?-2");
          return false;
        }
      }else{              // Fin if nulo
        err.SetCodigo("Variedad-LoadVariedad-int?-3");
        return false;
      }
    }  // Fin de funci?n LoadVariedad
    
    public bool LoadVariedad(string nombre){
      CleanVariedad();
      if (Existe(nombre)){
        ArrayList al=ConsultaBD(nombre);
        if (SeleccionarFila(al)){
          return true;
        }else{              // Fin if SeleccionarFila
          err.SetCodigo("Variedad-LoadVariedad-string-1");
          return false;
        }
      }else{              // Fin if existe
        err.SetCodigo("Variedad-LoadVariedad-string-2");
        return false;
      }
    }  // Fin de funci?n LoadVariedad

    public bool LoadVariedad(Hashtable hash_valores){
      CleanVariedad();
      if (EscribirAtributos(hash_valores)){
        return true;
      }else{              // Fin if EscribirAtributos
        err.SetCodigo("Variedad-LoadVariedad-Hashtable-1");
        return false;
      }
    }  // Fin de funci?n LoadVariedad

    private bool SeleccionarFila(ArrayList lista_query){
      try{
        // Si el tama?o del array lista_query, corresponde a una fila, se realiza
        if (lista_query.Count==filas_seleccionadas){
          Hashtable hash_valores=Utilidades.LeerArray(lista_query);
          if (EscribirAtributos(hash_valores)){
            return true;
          }
          return false;
        }
        return false;
      } catch{
        return false;
      }
    }  // Fin de funci?n SeleccionarFila

    private bool EscribirAtributos(Hashtable hash_valores){
      // This path has no try block. A missing key or a non-numeric id throws to the caller of
      // LoadVariedad(Hashtable) rather than returning false.
      A_id=Int32.Parse(hash_valores["id"].ToString());
      A_idPac=hash_valores["id_pac"].ToString();
      A_nombre=hash_valores["nombre"].ToString();
      return true;
    }  // Fin de funci?n EscribirAtributos
    
    
    public int? GetId(){
      return A_id;
    } // Fin de funci?n getId

    public string GetIdPac(){
      return A_idPac;
    } // Fin de funci?n getidPac

    public string GetNombre(){
      return A_nombre;
    } // Fin de funci?n getnombre
  

    public bool SaveVariedad(){
      //Todos los campos not null deben tener valor
      if ((A_nombre.Length>0)&&(A_idPac.Length>0)){
        // A null id means the row is new and gets inserted. A non-null id must already exist, or
        // the save fails with code 2 instead of inserting.
        if (A_id!=null){
          if (Existe(A_id)){
            if (Actualizar()){
              return true;
            }else{          // Fin if Actualizar()
              err.SetCodigo("Variedad-SaveVariedad-1");
              return false;
            }
          }else{          // Fin if Existe(A_id)
              err.SetCodigo("Variedad-SaveVariedad-2");
              return false;
          }
        }else{          // Fin if null
          if (Insertar()){
            return true;
          }else{          // Fin if Insertar()
            err.SetCodigo("Variedad-SaveVariedad-3");
            return false;            
          }
        }
      }else{          // Fin if not null
        err.SetCodigo("Variedad-SaveVariedad-4");
        return false;
      }
    }  // Fin de funci?n SaveVariedad


    private bool Actualizar(){
      database.SetUpdate("variedad");
      // Single quotes are doubled so a name like O'Neil is sent as 'O''Neil' and stays inside the
      // SQL string literal.
      string modificaciones="nombre = '"+A_nombre.Replace("'","''")+"', id_pac = '"+A_idPac.Replace("'","''")+"'";
      database.SetModificaciones(modificaciones);
      database.SetWhere("id = "+A_id);
      int resultado=database.EjecutaUpdate();
      // Only -1 counts as failure. An update that touches zero rows still returns true, and any
      // database messages are copied into err.
      if (resultado!=-1){
        err.AddListaErrores(database.GetError().GetLista());
        return true;
      }else{
        return false;
      }
    }  // Fin de funci?n Actualizar
    
    private bool Insertar(){
      database.SetInsert("variedad");
      string campos="id_pac, nombre";
      database.SetInsertCampos(campos);
      string valores="'"+A_idPac.Replace("'","''")+"', '"+A_nombre.Replace("'","''")+"'";
      Console.WriteLine("valores: "+valores);
      database.SetInsertValores(valores);
      // EjecutaInsert yields the new row id, or -1 when the insert fails.
      A_id=database.EjecutaInsert();
      if (A_id==-1){
        err.AddListaErrores(database.GetError().GetLista());
        // Resetting the id to null keeps the object marked as unsaved, so a later SaveVariedad
        // tries an insert again rather than an update.
        A_id=null;
        return false;
      }
      return true;
    }  // Fin de funci?n Insertar

    public bool DeleteVariedad(){
      // Se accede a la BD
      if (Existe(A_id)){
        ArrayList al=ConsultaBD(A_id);
        database.SetDelete("variedad");
        database.SetWhere("id = "+A_id);
        if (database.EjecutaDelete()==-1){
          err.AddListaErrores(database.GetError().GetLista());
          err.SetCodigo("Variedad-DeleteVariedad-1");
          return false;
        }else{
          // After a delete the object is emptied, so a later save inserts a new row instead of
          // updating the removed id.
          CleanVariedad();
          return true;
        }      
      }else{
        err.SetCodigo("Variedad-DeleteVariedad-2");
        return false;
      }
    }  // Fin de funci?n DeleteVariedad



    // Los Set no comprueban existencias ni guardan nada en BD, s?lo cambian el atributo
    public bool SetId(int? id){
      A_id=id;
      return true;
    } // Fin de funci?n setId
    
    public bool SetIdPac(string idPac){
      // idPac may be at most 4 characters. "ABCDE" is rejected and the previous value is kept.
      if (idPac.Length<=idPac_longitud){
        A_idPac=idPac;
        return true;
      }else{           // Fin if longitud <= maximo
        err.SetCodigo("Variedad-SetIdPac-1");
        return false;
      }
    } // Fin de funci?n setidPac
    
    public bool SetNombre(string nombre){
      A_nombre=nombre;
      return true;
    } // Fin de funci?n setnombre
  
    
    /// <summary>
    /// The existence check runs the same query as the load, so any matching row counts, and
    /// database messages are added to err.
    /// </summary>
    private bool Existe(int? id){
      ArrayList al=ConsultaBD(id);
      if (al.Count>0) return true;
      else return false;
    }  // Fin de la funci?n Existe
    
    private bool Existe(string nombre){
      ArrayList al=ConsultaBD(nombre);
      if (al.Count>0) return true;
      else return false;
    }  // Fin de la funci?n Existe

    private ArrayList ConsultaBD(int? id){
      Seleccionar();
      database.SetWhere("id = "+id);
      ArrayList al=database.EjecutaSelect();
      err.AddListaErrores(database.GetError().GetLista());
      return al;
    }  // Fin de la funci?n ConsultaBD con input int?

    private ArrayList ConsultaBD(string nombre){
      // Se consultan todas las referencias posibles sin tener en
      // cuenta may?sculas o min?sculas
      string where=Utilidades.GenerarWhereMayMin(nombre, "nombre");
      
      Seleccionar();
      database.SetWhere(where);
      
      ArrayList al=database.EjecutaSelect();
      err.AddListaErrores(database.GetError().GetLista());
      return al;
    }  // Fin de la funci?n ConsultaBD con input string

    /// <summary>
    /// The column list and table are set before each query, because the where clause is added
    /// afterwards by the caller.
    /// </summary>
    private void Seleccionar(){
      string valores="id, id_pac, nombre";  
      database.SetSelect(valores);
      database.SetFrom("variedad", "", "");
    }  // Fin de la funci?n Seleccionar

    public void CleanVariedad(){
      A_id=null;
      A_idPac="";
      A_nombre="";
    }  // Fin de la funci?n CleanVariedad    
    
    //Funciones necesarias para la serialización y des.
    
    protected Variedad(SerializationInfo info,StreamingContext context){
    }
    
    public virtual void GetObjectData(SerializationInfo info, StreamingContext
      context){
      // These key names are the ones the stored data is written under, together with the error
      // object.
      info.AddValue("Id", A_id);
      info.AddValue("IdPac", A_idPac);
      info.AddValue("Nombre", A_nombre);
      info.AddValue("Error",this.err);  
    }
    //Fin Funciones necesarias para la serializacion
  }  // Fin de la clase Variedad

}
