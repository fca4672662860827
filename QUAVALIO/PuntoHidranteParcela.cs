using System;
using System.Collections;

using System.Runtime.Serialization;
using System.Security.Permissions;


namespace QUAVALIO
{
  [Serializable]
  public class PuntoHidranteParcela: CapaNegocioBase, ISerializable
  {
    private const Int32 filas_seleccionadas = 1;

    private Nullable<int> A_idhidranteparcela = null;

    private Nullable<int> A_idparcela = null;

    private Nullable<int> A_idpuntohidrante = null;

    /// #### Constructores ####
    public PuntoHidranteParcela()
    {
    }

    public bool LoadPuntoHidranteParcela(Nullable<int> idparcela, Nullable<int> idpuntohidrante)
    {
      // Both ids are required: with either one null the method returns false and no query runs.
      // For idparcela 7 and idpuntohidrante 3, the filter becomes "idparcela = 7 and
      // idpuntohidrante=3".
      if ( idparcela != null && idpuntohidrante != null ) {
      database.SetSelect("idhidranteparcela, idpuntohidrante, idparcela");
      database.SetFrom("rel_hidrante_parcela", "", "");
      database.SetWhere("idparcela = " + idparcela.ToString() + " and idpuntohidrante=" + idpuntohidrante.ToString());

                ArrayList lista = database.EjecutaSelect();
                // Query errors are copied into err before parsing, so they are kept even when the
                // read then fails and the method returns false.
                err.AddListaErrores(database.GetError().GetLista());
                try {
                  
        Hashtable datos =  Utilidades.LeerArray(lista);
        if (EscribirAtributos(datos)) {
          return true;
        }
        else {
          return false;
        }
      }
      catch {
        return false;
      }
     
        
      }
      else
        return false;
   
    }

    /// <summary>
    /// Collects the links for one parcel by handing the parcel filter to a
    /// ListaPuntoHidranteParcela and returning the objects it builds after its select.
    /// </summary>
    public PuntoHidranteParcela[] GetLista(int idparcela){

      ListaPuntoHidranteParcela lp = new ListaPuntoHidranteParcela();
      lp.SetWhere("idparcela = "+ idparcela);
      
      lp.EjecutaSelect();

      PuntoHidranteParcela[] puntos = lp.LoadPuntosHidrantesParcela();

      return puntos;
      
    }

    /// <summary>
    /// Unlike the id-based overload, this one has no try block, so a missing key or an unparsable
    /// value throws to the caller instead of returning false.
    /// </summary>
    public bool LoadPuntoHidranteParcela(Hashtable datos)
    {
      EscribirAtributos(datos);
      return true;
    }

    /// <summary>
    /// A missing key gives a null from the Hashtable, so ToString throws. A non-numeric value makes
    /// Int32.Parse throw. All three fields are assigned in order.
    /// </summary>
    private bool EscribirAtributos(Hashtable hash_valores)
    {
      this.A_idhidranteparcela = new Nullable<Int32>( Int32.Parse(hash_valores["idhidranteparcela"].ToString()));
      this.A_idparcela = new Nullable<Int32>( Int32.Parse(hash_valores["idparcela"].ToString()));
      this.A_idpuntohidrante = new Nullable<Int32>( Int32.Parse(hash_valores["idpuntohidrante"].ToString()));

      return true;
    }
    
    public Nullable<int> GetIdHidranteParcela(){
      return A_idhidranteparcela;
    }
    
    public Nullable<int> GetIdHidrante(){
      return A_idpuntohidrante;
    }
    
    public Nullable<int> GetIdParcela(){
      return A_idparcela;
    }
    
    public bool SetIdParcela(Nullable<int> idParcela){
      A_idparcela = idParcela;
      
      return true;
    }
    
    public bool SetIdPuntoHidrante(Nullable<int> idPuntoHidrante){
      A_idpuntohidrante = idPuntoHidrante;
      
      return true;
    }

    /// <summary>
    /// Only an insert is attempted, so each successful call adds a new relation row. Both the
    /// hydrant id and the parcel id must be set first.
    /// </summary>
    public bool Save(){
      
      if ( A_idpuntohidrante != null && A_idparcela != null){
        return Insertar();
      }
      
      return false;
    }

    private bool Insertar()
    {
      database.SetInsert("rel_hidrante_parcela");
      string campos = "idpuntohidrante, idparcela";
      database.SetInsertCampos(campos);
      // For hydrant 4 and parcel 9, the values text is "4,9", in the same order as the column list
      // above.
      string valores = this.A_idpuntohidrante + "," + this.A_idparcela;
      database.SetInsertValores(valores);

      A_idhidranteparcela = database.EjecutaInsert();
      // A result of -1 marks a failed insert. In that case the database errors are kept and the id
      // is cleared, so the object is not left holding -1 as its key.
      if( (this.A_idhidranteparcela == -1)  && (this.A_idhidranteparcela != null) )
      {
        err.AddListaErrores( database.GetError().GetLista() );
        A_idhidranteparcela = null;
        return false;
      }
      return true;
    }
    
    public bool Delete()
    {      
      if ( A_idpuntohidrante != null && A_idparcela != null ) {
        return Borrar();
      }
      
      return false;
    }

    private bool Borrar()
    {
      // Before deleting, the code looks for uso rows whose id_punto_hidrante matches this link's
      // idhidranteparcela. Any match blocks the delete, and the method returns false without an
      // error code.
      string c_select = "uso.id";
      string c_from = "uso, rel_hidrante_parcela";
      
      string c_where = " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND " +
        "rel_hidrante_parcela.idparcela = " + this.A_idparcela + " AND rel_hidrante_parcela.idpuntohidrante = " + this.A_idpuntohidrante;
        
      database.SetSelect(c_select);
      database.SetFrom(c_from, "", "");
      database.SetWhere(c_where);
      
      ArrayList results = database.EjecutaSelect();
      
      if (results.Count == 0)
      {
      
        database.SetDelete("rel_hidrante_parcela");
        database.SetWhere("idparcela = " + this.A_idparcela + " AND idpuntohidrante = " + A_idpuntohidrante);

        if (database.EjecutaDelete() == -1)
        {
          err.AddListaErrores(database.GetError().GetLista());
          err.SetCodigo("PuntoHidrante-DeletePuntoHidrante-1");
          return false;
        }
        else{
          A_idpuntohidrante = null;
          A_idparcela = null;
          A_idhidranteparcela = null;
          return true;
        }
      }
      return false;
    }
    
    /// <summary>
    /// Writes the three nullable ids under fixed names. Any reader of the serialized data must use
    /// the same names.
    /// </summary>
    public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
    {
      info.AddValue ("IdHidranteParcela", this.A_idhidranteparcela);
      info.AddValue ("IdPuntoHidrante", this.A_idpuntohidrante);
      info.AddValue ("IdParcela", this.A_idparcela);
    }
  }
}
