using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Data.Common;
using System.Data.SqlClient;



namespace QUAVALIO
{
  [Serializable()]
  public class ZonaCHE:CapaNegocioBase, ISerializable
  {
    /// <summary>
    /// Shared by every instance, so the configuration file is read only once per process, by the
    /// first instance created.
    /// </summary>
    private static bool check_init = false;
    /// <summary>
    /// Maximum name length from the configuration file. While it is null, the lifted comparison in
    /// SetNombre is false and every name is rejected.
    /// </summary>
    private static Nullable<int> A_nombre_tamanyo = null;

    //Parámetros
    private const int filas_seleccionadas=1;

    //Atributos
    private Nullable<int> A_id = null;
    private string A_nombre = "";
    private Nullable<DateTime> A_horaLimitePeticionCador = null;
    private Nullable<DateTime> A_horaLimiteRenunciaCador = null;
    /// <summary>
    /// Day counts start at zero rather than null, and CleanZonaCHE resets them to the same value.
    /// </summary>
    private Nullable<Int16> A_diasEntrega = ((System.Int16)(0));
    private Nullable<Int16> A_diasRenuncia = ((System.Int16)(0));

    ///<summary>
    ///<para>Parámetros generales de trabajo ZonaCHE</para>
    ///</summary>
    public ZonaCHE():base()
    {
      InitParameters();
    }

    ///<remarks>
    ///<para>Inicializa parámetros de la clase</para>
    ///</remarks>
    private void InitParameters()
    {
      string nombre_fichero_configuracion="ZonaCHE_conf.xml";
      if (check_init == false)
      {
        A_nombre_tamanyo = Utilidades.GetVariableXml(nombre_fichero_configuracion,"nombre","tamanyo");
        check_init = true;
      }
    }


    ///<summary>
    ///carga un ZonaCHE cuyo identificador coincida con el parámetro de entrada
    ///</summary>
    ///<remarks>
    ///<para>Carga un ZonaCHE cuyo identificador coincida con el parámetro de entrada</para>
    ///<code>
    ///LoadZonaCHE(2)
    ///</code>  
    ///</remarks>
    public bool LoadZonaCHE(Nullable<int> id)
    {
      // Clearing first means a failed load leaves no values from a previous zone and starts with
      // an empty error list.
      CleanZonaCHE();

      if (id != null)
      {
        // Existe runs the same query that ConsultaBD then repeats, so the row is read twice.
        if (Existe(id))
        {
          //Consulta el ZonaCHE en la BD
          ArrayList lista_query = ConsultaBD(id);
          if (SeleccionarFila(lista_query))
          {
            return true;
          }
          else
          {
            err.SetCodigo("ZonaCHE-LoadZonaCHE-int?-1");
            return false;
          }
        }
        else
        {
          err.SetCodigo("ZonaCHE-LoadZonaCHE-int?-2");
          return false;
        }
      }
      else
      {
        err.SetCodigo("ZonaCHE-LoadZonaCHE-int?-3");
        return false;
      }
    }

    ///<summary>
    ///carga un ZonaCHE a través de su hash
    ///</summary>
    ///<remarks>
    ///<para>Carga un ZonaCHE con los valores contenidos en el hash de entrada</para>
    ///</remarks>
    public bool LoadZonaCHE(Hashtable hash_valores)
    {
      // Any previously loaded values are discarded even if the new ones fail to load.
      CleanZonaCHE();
      if (EscribirAtributos(hash_valores))
      {
        return true;
      }
      else
      {
        err.SetCodigo("ZonaCHE-LoadZonaCHE-Hashtable-1");
        return false;
      }
    }





    ///<summary>
    ///Escribe los datos recogidos en la consulta en los atributos del objeto
    ///</summary>
    private bool SeleccionarFila(ArrayList lista_query)
    {
      try
      {
        // Exactly one row is required. Both no match and duplicate rows count as a failure.
        if (lista_query.Count == filas_seleccionadas)
        {
          Hashtable hash_valores = Utilidades.LeerArray(lista_query);
          if (EscribirAtributos(hash_valores))
          {
            return true;
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      catch
      {
        // Any exception from reading or parsing the row, such as a missing column or an unparsable
        // date, becomes a plain false.
        return false;
      }
    }


    ///<summary>
    ///Escribe los datos recogidos en la consulta en los atributos del objeto
    ///</summary>
    private bool EscribirAtributos(Hashtable hash_valores)
    {
      // Every key must be present and parseable. No catch covers this method itself, so when
      // called from LoadZonaCHE(Hashtable) its exceptions reach that caller.
      A_id = int.Parse(hash_valores["id"].ToString());
      A_nombre = hash_valores["nombre"].ToString();
      A_horaLimitePeticionCador = DateTime.Parse(hash_valores["hora_limite_peticion_cador"].ToString());
      A_horaLimiteRenunciaCador = DateTime.Parse(hash_valores["hora_limite_renuncia_cador"].ToString());
      A_diasEntrega = Int16.Parse(hash_valores["dias_entrega"].ToString());
      A_diasRenuncia = Int16.Parse(hash_valores["dias_renuncia"].ToString());

      // This method never returns false; a failure can only surface as an exception.
      return true;
    }



    ///<summary>
    ///Devuelve el id del ZonaCHE
    ///</summary>
    public Nullable<int> GetId()
    {
      return A_id;
    }

    ///<summary>
    ///Devuelve el nombre del ZonaCHE
    ///</summary>
    public string GetNombre()
    {
      return A_nombre;
    }
    
    public Nullable<DateTime> GetHoraLimitePeticionCador()
    {
      return A_horaLimitePeticionCador;
    }
    public Nullable<DateTime> GetHoraLimiteRenunciaCador()
    {
      return A_horaLimiteRenunciaCador;
    }
    
    ///<summary>
    ///Devuelve el valor de A_diasEntrega
    ///</summary>
    public Nullable<Int16> GetDiasEntrega()
    {
      return A_diasEntrega;
    }
    ///<summary>
    ///Devuelve el valor de A_diasRenuncia
    ///</summary>
    public Nullable<Int16> GetDiasRenuncia()
    {
      return A_diasRenuncia;
    }


    ///<summary>
    ///Establece el valor del id del ZonaCHE
    ///</summary>
    public bool SetId(Nullable<int> id)
    {
      A_id = id;
      return true;
    }

    ///<summary>
    ///Establece el valor del nombre del ZonaCHE
    ///</summary>
    public bool SetNombre(string nombre)
    {
      // A name exactly as long as the limit is accepted. With a limit of 50, a 50-character name
      // is stored and a 51-character one is refused with the error code set.
      if (nombre.Length <= A_nombre_tamanyo)
      {
        A_nombre = nombre;
        return true;
      }
      else
      {
        err.SetCodigo("TipoAgua-SetNombre-1");
        return false;
      }
    }

    ///<summary>
    ///Establece el valor de A_horaLimitePeticionCador
    ///</summary>
    public void SetHoraLimitePeticionCador(Nullable<DateTime> valor)
    {
      A_horaLimitePeticionCador = valor;
    }
    public void GetHoraLimiteRenunciaCador(Nullable<DateTime> valor)
    {
      A_horaLimiteRenunciaCador = valor;
    }


    ///<summary>
    ///Establece el valor de A_diasEntrega
    ///</summary>
    public void GetDiasEntrega(Nullable<Int16> valor)
    {
      A_diasEntrega =  valor;
    }
    ///<summary>
    ///Establece el valor de A_diasRenuncia
    ///</summary>
    public void GetDiasRenuncia(Nullable<Int16> valor)
    {
      A_diasRenuncia = valor;
    }



    #region MÉTODOS PRIVADOS

    ///<remarks>
    ///<para>comprueba si existe un registro en la tabla 'ZonaCHE' con el 'nombre' marcado como parámetro</para>
    ///</remarks>
    private bool Existe(string nombre)
    {
      rs_query = ConsultaBD(nombre);
      if (rs_query.Count > 0)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    ///<remarks>
    ///<para>comprueba si existe un registro en la tabla 'ZonaCHE' con el 'id' marcado como parámetro</para>
    ///</remarks>
    private bool Existe(Nullable<int> id)
    {
      rs_query = ConsultaBD(id);
      if (rs_query.Count > 0)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    private ArrayList ConsultaBD(Nullable<int> id)
    {
      //Se selecciona la tabla de la BD
      Seleccionar();
      // The id is an int, so the concatenated filter contains only its digits.
      database.SetWhere("id = " + id);
      ArrayList array = database.EjecutaSelect();
      // Errors from the database layer are appended to this object's list rather than replacing
      // it.
      err.AddListaErrores(database.GetError().GetLista());

      return array;
    }


    private ArrayList ConsultaBD(string nombre)
    {
      //Se selecciona la tabla de la BD
      Seleccionar();
      // Single quotes are doubled so the name stays a single literal. For example, a'b becomes
      // 'a''b'. A null name searches for an empty string.
      database.SetWhere("nombre ='" + (nombre ?? "").Replace("'", "''") + "'");
      ArrayList array = database.EjecutaSelect();
      err.AddListaErrores(database.GetError().GetLista());

      return array;
    }

    ///<remarks>
    ///<para>Indica el 'select'</para>
    ///</remarks>
    private void Seleccionar()
    {
      // Representa una sentencia select
      database.SetSelect("*");
      //Tabla de la BD
      database.SetFrom("zona_che","","");
    }
    #endregion MÉTODOS PRIVADOS

    ///<summary>
    ///Limpia los atributos de la clase
    ///</summary>
    public void CleanZonaCHE()
    {
      A_id = null;
      A_nombre = "";
      A_diasEntrega = ((System.Int16)(0));
      A_diasRenuncia = ((System.Int16)(0));
      err.Clean();
    }

    protected ZonaCHE(SerializationInfo info, StreamingContext context)
    {
    }
    virtual public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // These key names are what a reader of the serialized data must use.
      info.AddValue("Id",A_id);
      info.AddValue("Nombre",A_nombre);
      info.AddValue("HoraLimitePeticion",A_horaLimitePeticionCador);
      info.AddValue("HoraLimiteRenuncia",A_horaLimiteRenunciaCador);
      info.AddValue("DiasEntrega",A_diasEntrega);
      info.AddValue("DiasRenuncia",A_diasRenuncia);
    }
  }
}
