/*
 * Maps a regulator secondary element to the secundario_regulador table, keyed by
 * id_secundario_linea, and adds a nominal pressure to the fields kept by its base classes. Loading
 * goes through the base line load, an existence check, a select and a copy of exactly one row into
 * the fields. Saving writes the base line record before this table's row, and deleting removes
 * this table's row before the base line record. Each failure returns false and leaves a code in
 * err. The pressure's size and decimal limits come from an XML file and are shared by all
 * instances.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	[Serializable]
  public class SecundarioRegulador : SecundarioGeneral, ISerializable
  {
    /// <summary>
    /// A load succeeds only when the select returns exactly this many rows.
    /// </summary>
    private const int filas_seleccionadas = 1;

    #region atributos
    /// <summary>
    /// Static, so the XML limits are read by the first constructed instance only and reused by
    /// every later one.
    /// </summary>
    private static bool check_init = false;
    private static int? A_presionNominal_tamanyo;
    private static int? A_presionNominal_pDecimal;

    /// <summary>
    /// Null means no pressure is set, and it is written to the database that way.
    /// </summary>
    private double? A_presionNominal = null;
    #endregion

    #region constructores
    public SecundarioRegulador() : base()
    {
			InitParameters();
    }
    #endregion


    #region métodos
    private void InitParameters()
		{
			String config_filename = "SecundarioRegulador_conf.xml";

			// The element name is read from the XML file on every construction, unlike the limits
			// below.
			SetElementoSecundario( Utilidades.GetCadenaXml(config_filename,"elemento_secundario","denominacion") );
			if ( !check_init )
			{
				A_presionNominal_tamanyo 	= Utilidades.GetVariableXml( config_filename, "presion_nominal", "tamanyo" );
				A_presionNominal_pDecimal = Utilidades.GetVariableXml( config_filename, "presion_nominal", "parteDecimal" );

				check_init = true;
			}
		}


		/// <summary>
		/// Método de carga de un objeto SecundarioRegulador de la Base de Datos.
		/// </summary>
		/// <returns>Valor booleano denotando si la carga se ha realizado con
		/// éxito. En caso contrario, sería recomendable consultar la propiedad
		/// GetCodigo() de la clase Errores</returns>
		public bool LoadSecundarioRegulador( int? id )
    {
			// Clearing first means a failed load leaves the object empty rather than holding a
			// previous record's values.
			this.CleanSecundarioRegulador();


      if (id != null)
      {
        // The error code suffix tells which step failed: -4 for a null id, -1 for the base line
        // load, -3 for a missing row, -2 for the row copy.
        if (this.LoadSecundarioLinea(id))
        {
          if (this.Existe(id))
          {
						ArrayList array = this.ConsultaBD(id) ;

						if ( this.SeleccionarFila(array) )
							return true;
						else
						{
							err.SetCodigo("SecundarioRegulador-LoadSecundarioRegulador-int?-2");
							return false;
						}
          }
          else
          {
            err.SetCodigo("SecundarioRegulador-LoadSecundarioRegulador-int?-3");
            return false;
          }
        }
        else
        {
          err.SetCodigo("SecundarioRegulador-LoadSecundarioRegulador-int?-1");
          return false;
        }
      }
      else
      {
        err.SetCodigo("SecundarioRegulador-LoadSecundarioRegulador-int?-4");
        return false;
      }
		}

		public bool LoadSecundarioRegulador( Hashtable hash_valores )
		{
			this.CleanSecundarioRegulador();

			// This overload has no try block, so a missing key or an unparsable value in the
			// hashtable raises an exception to the caller instead of returning false.
			if ( this.EscribirAtributos(hash_valores) )
				return true;
			else
			{
				err.SetCodigo("SecundarioRegulador-LoadSecundarioRegulador-Hashtable-1");
				return false;	
			}
		}

		private bool SeleccionarFila( ArrayList lista_query )
		{
			// Any exception from reading the rows or parsing the values is turned into a false
			// result.
			try
			{
				if (lista_query.Count == filas_seleccionadas)
				{
					Hashtable 			hash_valores 		= Utilidades.LeerArray(lista_query);

					if ( this.EscribirAtributos(hash_valores) )
						return true;
					else
						return false;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Every key read here must be present, or ToString on a null entry throws. An empty
		/// presion_nominal string leaves the pressure as it was, which is null after a clean.
		/// </summary>
		private bool EscribirAtributos( Hashtable hash_valores )
		{
			//ID_SECUND_REGULADOR
			this.A_Id 							= int.Parse(hash_valores["id_secundario_linea"].ToString());

			//DESCRIPCION
			this.A_descripcion 			= hash_valores["descripcion"].ToString();
			
			//PRESION_NOMINAL
			if ( hash_valores["presion_nominal"].ToString().Length > 0)
				this.A_presionNominal	= double.Parse(hash_valores["presion_nominal"].ToString());

			return true;
		}

    public bool SaveSecundarioRegulador()
    {
      // With an id the row must already exist and is updated. Without one the base line is saved
      // first and then a new row is inserted with whatever A_Id holds at that point.
      if (A_Id != null)
      {
        if (this.Existe(A_Id))
        {
          if (base.SaveSecundarioLinea())
          {
            if (this.Actualizar())
              return true;
            else
            {
              err.SetCodigo("SecundarioRegulador-SaveSecundarioRegulador-1");
              return false;
            }
          }
          else
          {
            err.SetCodigo("SecundarioRegulador-SaveSecundarioRegulador-2");
            return false;
          }
        }
        else
        {
          err.SetCodigo("SecundarioRegulador-SaveSecundarioRegulador-3");
          return false;
        }
      }
      else
      {
        if(base.SaveSecundarioLinea())
        {
          if (this.Insertar())
            return true;
          else
          {
            err.SetCodigo("SecundarioRegulador-SaveSecundarioRegulador-4");
            return false;
          }
        }
        else
        {
          err.SetCodigo("SecundarioRegulador-SaveSecundarioRegulador-5");
          return false;
        }        

      }
    }
   
    private bool Actualizar()
    {
      database.SetUpdate("secundario_regulador");

      // Only the description and pressure are updated, and the id stays as the key in the where
      // clause.
      string modificaciones = "descripcion = '" + EscaparCadena(A_descripcion) + "', "
												+ "presion_nominal = "	+ database.DoubleToNumeric(A_presionNominal);

      database.SetModificaciones(modificaciones);
      database.SetWhere("id_secundario_linea = " + A_Id);

      if (database.EjecutaUpdate() == -1)
      {
        err.AddListaErrores(database.GetError().GetLista());
        return false;
      }
      else
        return true;
    }

    private bool Insertar()
    {
      database.SetInsert("secundario_regulador");

      string campos = "id_secundario_linea, "
                  + "descripcion, "
                  + "presion_nominal";

      database.SetInsertCampos(campos);

      // Values are written in the same order as the column list above: id, quoted description,
      // then the numeric pressure.
      string valores = A_Id 
                  + ",'" + EscaparCadena(A_descripcion) + "'"
									+ "," + database.DoubleToNumeric(this.A_presionNominal);

      database.SetInsertValores(valores);

      if (database.EjecutaInsert() == -1)
      {
        err.AddListaErrores(database.GetError().GetLista());
        return false;
      }
      else
        return true;
    }

    private static string EscaparCadena( string valor )
    {
      // Null becomes an empty string, and each single quote is doubled so the value stays inside
      // the SQL literal, so a'b becomes a''b.
      return (valor ?? "").Replace("'", "''");
    }

		
    public bool DeleteSecundarioRegulador()						
    {
      if (this.Existe(A_Id))
      {
        ArrayList array = this.ConsultaBD(A_Id);

        // This table's row is removed before the base line record, and the object is cleared only
        // when both deletes succeed.
        database.SetDelete("secundario_regulador");
        database.SetWhere("id_secundario_linea = " + A_Id);

        if (database.EjecutaDelete() == -1)
        {
          err.AddListaErrores(database.GetError().GetLista());
          err.SetCodigo("SecundarioRegulador-DeleteSecundarioRegulador-2");
          return false;
        }
        else
        {
          if (base.DeleteSecundarioLinea())
          {
						this.CleanSecundarioRegulador();
            return true;
          }
          else
          {
            err.SetCodigo("SecundarioRegulador-DeleteSecundarioRegulador-1");
            return false;
          }
        }
      }
      else
      {
        err.SetCodigo("SecundarioRegulador-DeleteSecundarioRegulador-3");
        return false;
      }
    }
   
		/// <summary>
		/// Método que modifica el atributo PresionNominal por el
		/// proporcionado en el argumento.
		/// </summary>
		/// <param name="presionNominal">Valor numérico conteniendo
		/// la nueva presionNominal.</param>
		/// <returns>Valor booleano denotando si la modificación se ha realizado con
		/// éxito. En caso contrario, sería recomendable consultar la propiedad
		/// GetCodigo() de la clase Errores</returns>
    public bool SetPresionNominal( double? presionNominal )
    {
      // A null argument is accepted and returns true but leaves the current pressure unchanged.
      if (presionNominal != null)
      {
        // The value is checked against the size and decimal limits read from the XML file in
        // InitParameters.
        if (Utilidades.ComprobarFormatoNumerico(presionNominal, A_presionNominal_tamanyo, A_presionNominal_pDecimal))
        {
          A_presionNominal = presionNominal;
          return true;
        }
        else
        {
          err.SetCodigo("SecundarioRegulador-SetPresionNominal-1");
          return false;
        }
      }
      else
      {
        return true;
      }
    }

		/// <summary>
		/// Método que devuelve el atributo Presión Nominal.
		/// </summary>
    public double? GetPresionNominal()
    {
      return A_presionNominal;
    }
   
    private bool Existe( int? id )
    {
      ArrayList array = this.ConsultaBD( id );

      // Any row count above zero counts as existing, while SeleccionarFila later needs exactly one
      // row.
      if ( array.Count > 0 )
        return true;
      else
        return false;
    }

    private ArrayList ConsultaBD(int? id)
    {
      this.Seleccionar();
      database.SetWhere("id_secundario_linea = " + id);
      ArrayList array = database.EjecutaSelect();

      // The database errors are added to err on every query, including successful ones.
      err.AddListaErrores(database.GetError().GetLista());

      return array;
    }

    private void Seleccionar()
    {
      string campos_seleccion = "id_secundario_linea, descripcion, presion_nominal";
      database.SetSelect(campos_seleccion);
      database.SetFrom("secundario_regulador", "", "");
    }


    /// <summary>
    /// Resets the general and line parts of the base classes as well as the pressure, and clears
    /// any recorded error codes.
    /// </summary>
    public void CleanSecundarioRegulador()
    {
      this.CleanSecundarioGeneral();
      this.CleanSecundarioLinea();
      this.A_presionNominal = null;
      this.err.Clean();
    }			
    #endregion


    #region serialization
		protected SecundarioRegulador(SerializationInfo info, StreamingContext context)
    {    }
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {    
			base.GetObjectData(info, context);
      info.AddValue("Descripcion", A_descripcion);
      // Only the description and pressure are added here, on top of whatever the base
      // GetObjectData writes.
      info.AddValue("PresionNominal", A_presionNominal);
    }
		#endregion
  }
}
