namespace QUAVALIO
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Runtime.Serialization;


  /// <summary>
  /// Línea hidráulica de tipo embalse
  /// </summary>
  [Serializable]
  public class LineaEmbalse : LineaHidraulica, ISerializable
  {

    private Nullable<System.Double> A_Capacidad;


    // **********************************************
    // Parámetros de Capacidad.
    // **********************************************
    private static Nullable<Int32> A_Capacidad_RSuperior;
    private static bool check_init;
    private static string A_ElementoRed_Denominacion;


    private void InitParameters()
    {
      string path = "LineaEmbalse_conf.xml";
      // The limits are static and read once per process; later changes to LineaEmbalse_conf.xml
      // are not picked up until restart.
      if ( !check_init )
      {
        A_Capacidad_RSuperior = Utilidades.GetVariableXml(path, "Capacidad", "rangoSuperior");
        A_ElementoRed_Denominacion = Utilidades.GetCadenaXml(path, "ElementoRed", "Denominacion");
        check_init = true;
      }
    }


    /// <summary>
    /// Recupera el valor del campo ' Capacidad' de la clase LineaEmbalse
    /// </summary>
    /// <returns>Valor del campo Capacidad</returns>
    public Nullable<System.Double> GetCapacidad()
    {
      return A_Capacidad;
    }


    /// <summary>
    /// Establece el valor del campo 'Capacidad' de la clase 
    /// LineaEmbalse.
    /// </summary>
    /// <param name="p_Capacidad"> Valor de la capacidad </param>
    public bool SetCapacidad(Nullable<System.Double> p_Capacidad)
    {
      if ( p_Capacidad.HasValue )
      {
        Nullable<System.Double> temp_Capacidad = p_Capacidad;
        // The limit is strict: a value equal to rangoSuperior is rejected, and if the limit was
        // not found in the configuration every non-null capacity is rejected, since both HasValue
        // checks must hold.
        if ( temp_Capacidad.GetValueOrDefault() < A_Capacidad_RSuperior.GetValueOrDefault() && temp_Capacidad.HasValue && A_Capacidad_RSuperior.HasValue )
        {
          A_Capacidad = p_Capacidad;
          return true;
        }
        else
        {
          err.SetCodigo("LineaEmbalse-SetCapacidad-2");
          return false;
        }
      }
      // A null capacity is accepted without changing the stored value, so SetCapacidad(null) never
      // clears an existing capacity.
      return true;
    }


    //===================
    // CONTROL DE CAMPOS 
    //===================


    //==========
    // Métodos. 
    //==========
    /// <summary>
    /// Constructor de LineaEmbalse.
    /// </summary>
    public LineaEmbalse() : base()
    {
      InitParameters();
      // InitParameters must run first so the static denomination is loaded before it is passed to
      // SetElementoRed.
      SetElementoRed(A_ElementoRed_Denominacion);
    }


    #region SERIALIZADO Y DESERIALIZADO

    /// <summary>
    /// Constructor para serialización
    /// </summary>
    protected LineaEmbalse ( SerializationInfo info, StreamingContext context ) : base(info, context)
    {
      A_Capacidad = (Nullable<System.Double>) info.GetValue("Capacidad", typeof(Nullable<System.Double>));
    } //LineaEmbalse

    /// <summary>
    /// Only the id and the capacity are written here besides the base data.
    /// </summary>
    public override void GetObjectData ( SerializationInfo info, StreamingContext context )
    {
      base.GetObjectData(info, context);

      info.AddValue("Id_Linea", A_Id);
      info.AddValue("Capacidad", A_Capacidad);
    }

    #endregion
    #region SAVE/LOAD/CLEAN/DELETE/EXISTE


    #region LINEAEMBALSE

    public bool SaveLineaEmbalse()
    {
      if ( SaveLineaHidraulica() )
      {
        if ( A_nuevo )
        {
          // Prepara el insert
          database.SetInsert("linea_embalse");
          database.SetInsertCampos("id_linea, capacidad");
          database.SetInsertValores(
            Utilidades.ComprobarNulo(A_Id) + ","
            + Utilidades.ConvertirFloatDB(A_Capacidad)
            );

          // Ejecuta el insert
          if ( database.EjecutaInsert() == -1 )
          {
            err.AddListaErrores(database.GetError().GetLista());
            // The LineaHidraulica just inserted is removed and A_Id cleared, so a later save
            // inserts both again instead of updating a line with no linea_embalse row.
            DeleteLineaHidraulica();
            A_Id = null;
            return false;
          }
          else
          {
            // Later saves of this instance go through the update branch instead of inserting
            // again.
            A_nuevo = false;
            return true;
          }
        } // if nuevo
        else
        {
          // An existing record is updated only if its row is still present; otherwise the save
          // fails with code 1 and the base line is kept.
          if ( ExisteLineaEmbalse(A_Id) )
          {
            // Prepara el update
            database.SetUpdate("linea_embalse");
            database.SetModificaciones
                (
                "capacidad = " + Utilidades.ConvertirFloatDB(A_Capacidad)
                );
            database.SetWhere("id_linea = " + A_Id);

            // Ejecuta el update
            if ( database.EjecutaUpdate() == -1 )
            {
              err.AddListaErrores(database.GetError().GetLista());
              return false;
            }
            else
              return true;

          } //if ExisteLineaEmbalse
          else
          {
            err.SetCodigo("LineaEmbalse-SaveLineaEmbalse-1");
            return false;
          }
        } //else nuevo
      } //if SaveLineaHidraulica
      else
      {
        // A failed base save has written no line, so there is none to remove.
        err.SetCodigo("LineaEmbalse-SaveLineaEmbalse-2");
        return false;
      }
    }


    private bool LoadLineaEmbalseByWhere ( string where )
    {
      // Prepara la select
      database.SetSelect("id_linea, capacidad");
      database.SetFrom("linea_embalse", "", "");
      database.SetWhere(where);

      // Ejecuta el select y guarda los datos en el componente
      bool r = LoadLineaEmbalse(Utilidades.LeerArray(database.EjecutaSelect()));
      err.AddListaErrores(database.GetError().GetLista());
      // Returns the result of loading the row; any database errors are also added to the error
      // list.
      return r;
    } //LoadLineaEmbalseByWhere


    private bool LoadLineaEmbalse ( Hashtable datos )
    {
      CleanLineaEmbalse();

      // The base line is loaded from the same id before the reservoir fields; if that fails, the
      // fields stay cleared by CleanLineaEmbalse.
      if ( LoadLineaHidraulica((Nullable<Int32>)datos["id_linea"]) )
      {
        A_Id = (Nullable<Int32>)datos["id_linea"];

        // An empty capacity value leaves A_Capacidad null, as set by CleanLineaEmbalse.
        if ( datos["capacidad"].ToString().Length > 0 )
        {
          A_Capacidad = new Nullable<Double>(Double.Parse(datos["capacidad"].ToString()));
        }

        A_nuevo = false;
        return true;
      }
      else
      {
        err.SetCodigo("LineaEmbalse-LoadLineaEmbalse-1");
        return false;
      }
    } //LoadLineaEmbalse


    public bool LoadLineaEmbalse ( Nullable<Int32> p_id )
    {
      // Checking existence first lets a missing id fail with an error code rather than loading an
      // empty row.
      if ( ExisteLineaEmbalse(p_id) )
      {
        return LoadLineaEmbalseByWhere
            (
            "id_linea = " + p_id
            );
      }
      else
      {
        err.SetCodigo("LineaEmbalse-LoadLineaEmbalse-1");
        return false;
      }
    } //LoadLineaEmbalse


    private void CleanLineaEmbalse()
    {
      A_Id = (Nullable<Int32>)null;
      A_Capacidad = (Nullable<Double>)null;
      A_nuevo = true;
      err.Clean();
    } //CleanLineaEmbalse


    public bool DeleteLineaEmbalse()
    {
      // Si es capaz de quitar la LineaHidraulica
      if ( DeleteLineaHidraulica() )
      {
        //Prepara el delete
        database.SetDelete("linea_embalse");
        database.SetWhere("id_linea = " + A_Id);

        // Ejecuta el delete
        if ( database.EjecutaDelete() == -1 )
        {
          err.AddListaErrores(database.GetError().GetLista());
          return false;
        }
        else
          return DeleteLineaHidraulica();
      } //if DeleteLineaHidraulica
      else
      {
        err.SetCodigo("LineaEmbalse-DeleteLineaEmbalse-1");
        return false;
      }
    } //DeleteLineaEmbalse


    private bool ExisteLineaEmbalseByWhere ( string where )
    {
      // Prepara la select
      database.SetSelect("id_linea");
      database.SetFrom("linea_embalse", "", "");
      database.SetWhere(where);

      // Ejecuta el select
      bool r = Utilidades.TieneElementos(database.EjecutaSelect());
      err.AddListaErrores(database.GetError().GetLista());
      return r;
    } //ExisteLineaEmbalseByWhere


    private bool ExisteLineaEmbalse ( Nullable<Int32> id )
    {
      // A null id is treated as not existing, so no query is issued.
      if ( id.HasValue )
      {
        return ExisteLineaEmbalseByWhere(
            "id_linea = '" + id + "'");
      }
      return false;
    } //ExisteLineaEmbalse


    #endregion EMBALSE


    #endregion SAVE/LOAD/CLEAN/DELETE/EXISTE


  } // class LineaEmbalse
} // namespace QUAVALIO
