/*
 * Represents a formula row from the "formula" table, optionally linked to a hydrant, and the
 * ordered definition terms that make up its expression. Queries are built as SQL text through the
 * inherited database object. Errors are gathered into the inherited err object, and the last
 * result set is kept in rs_query. Loading fills the fields from a row Hashtable, reads the
 * definitions through ListaDefinicionFormula and flattens them into strDefFormula. GetObjectData
 * serializes that text rather than the definition array. A new formula must be saved first,
 * because saving sets A_Id, and the definition rows and hydrant relation both write A_Id as their
 * formula id.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;
using log4net.Config;

namespace QUAVALIO
{
	// MODELADO_NEGOCIO
	[Serializable]
	public class Formula: CapaNegocioBase, ISerializable
	{
		/// <summary>
		/// The logger is named "Formula" and traces serialization and the insert steps.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("Formula");
        // PROPIEDADES

		#region ----> PROPIEDADES <----

		// PROPIEDADES
		#region ----> ATRIBUTOS GET/SET <----

        public bool SetId(long? id)
        {
            A_Id = id;
            return true;
        }
        public long? GetId()
        {
            return A_Id;
        }
        public bool SetDescripcion(String valor)
        {
            A_Descripcion = valor;
            return true;
        }
        public string GetDescripcion()
        {
            return A_Descripcion;
        }

        /// <summary>
        /// Returns the text built by CreateStringDefinicionFormula. It is empty until a load reads
        /// definitions, and SetDefinicionFormula does not rebuild it.
        /// </summary>
        public String GetStringFormula()
        {
            return strDefFormula;
        }
        public bool SetDefinicionFormula(DefinicionFormula[] lstDefFormula)
        {
            A_DefFormula = lstDefFormula;
            return true;
        }
        public DefinicionFormula[] GetDefinicionFormula()
        {
            return A_DefFormula;
        }



		#endregion
		#endregion // PROPIEDADES BACKEND 

		#region ----> VARIABLES <----
        /// <summary>
        /// A null id means nothing has been loaded or saved, and GetObjectData branches on it.
        /// </summary>
        private long? A_Id = null;
        private string A_Descripcion = "";
        /// <summary>
        /// LoadFormula(Hashtable) queries definitions only while this is null, so CleanFormula
        /// nulls it to force a fresh read on each load.
        /// </summary>
        DefinicionFormula[] A_DefFormula = null;
        /// <summary>
        /// CleanFormula does not reset this, so it keeps the previous text until
        /// CreateStringDefinicionFormula runs again.
        /// </summary>
        String strDefFormula = "";

        /// <summary>
        /// These are filled only from rows that carry an "idhidrante" key, which only the
        /// SeleccionarWithHidrante join produces.
        /// </summary>
        private int A_IdHidrante = 0;
        private String A_Hidrante = "";
		#endregion

		#region ----> CONSTRUCTORES <----  
        public Formula()
        {
            
        }
		/// <summary>
		/// Reads nothing from info, so a deserialized instance keeps the field initializers: null
		/// id, empty strings and no definitions.
		/// </summary>
		protected Formula(SerializationInfo info, StreamingContext context)
		{
		}
		#region ----> OPERACIONES MPI SERIALIZAR DESERALIZAR <----
		/// <summary>
		/// With an id, the id, description and formula text are written. Without one, all three are
		/// written as empty strings. IdHidrante, Hidrante and Error are written in both cases.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
            if (A_Id.HasValue)
            {

                info.AddValue("Id", A_Id);
                info.AddValue("Descripcion", A_Descripcion);
                info.AddValue("FormulaDescripcion", strDefFormula);
                _logger.Debug("Hidrante; " + A_IdHidrante + "; " + A_Hidrante + "; " + strDefFormula);
            }
            else
            {
                info.AddValue("Id", "");
                info.AddValue("Descripcion", "");
                info.AddValue("FormulaDescripcion", "");
                _logger.Debug("Hidrante; " + A_IdHidrante + "; " + A_Hidrante + "; " );
            }
            info.AddValue("IdHidrante", A_IdHidrante);
            info.AddValue("Hidrante", A_Hidrante);
			info.AddValue("Error", err);
		}
        #endregion
		#endregion // CONSTRUCTORES

		#region ----> OPERADORES BASE DE DATOS AREAEXPERIMENTAL <----
		/// <summary>
		/// The result stays in rs_query so a caller can read the matched row after the existence
		/// check.
		/// </summary>
		private bool ExisteFormulaByWhere(string where)
		{
			database.SetSelect("id, descripcion");
			database.SetFrom("formula", "", "");
			database.SetWhere(where);
			rs_query = database.EjecutaSelect();
			bool existe = Utilidades.TieneElementos(rs_query);
			err.AddListaErrores(database.GetError().GetLista());
			return existe;
		}
		/// <summary>
		/// A null id returns false without querying. Otherwise the id is compared as a quoted
		/// literal, e.g. id = '5'.
		/// </summary>
		private bool ExisteFormula(long? id)
		{
		    if (id.HasValue)
				return ExisteFormulaByWhere("id = '" + id + "'");
		    return false;
		}
        /// <summary>
        /// Returns true whatever the load or query outcome is. Failures show only in err.
        /// </summary>
        private bool LoadFormulaByWhere(string where)
		{
			database.SetSelect("id, descripcion");
			database.SetFrom("formula", "", "");
			database.SetWhere(where);
			LoadFormula(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
            return true;
		}
		/// <summary>
		/// Depends on ExisteFormula leaving the matched rows in rs_query, which are then read
		/// without a second query. Separate error codes mark "not found" and "null id".
		/// </summary>
		public bool LoadFormula(long? id)
		{
		    if(id.HasValue)
		    {
		        if (ExisteFormula(id))
					return LoadFormula(Utilidades.LeerArray(rs_query));
			
               	err.SetCodigo("Formula-Formula-int?-1");
                return false;
		    }
		    err.SetCodigo("Formula-LoadFormula-int?-2");
			return false;
		}
		
        /// <summary>
        /// For idHidrante 7 the join condition ends in "rel_hidrante_formula.id_hidrante = 7".
        /// Returns true even when no row matches. Only err reflects database failures.
        /// </summary>
        public bool LoadFormulaByHidrante(long idHidrante)
        {
            this.SeleccionarWithHidrante();
            database.SetWhere("punto_hidrante.id = rel_hidrante_formula.id_hidrante AND formula.id = rel_hidrante_formula.id_formula AND rel_hidrante_formula.id_hidrante = " + idHidrante);
            rs_query = database.EjecutaSelect();
            if (rs_query.Count > 0)
            {
				LoadFormula(Utilidades.LeerArray(rs_query));
				// cargar la definicion de la formula
				ListaDefinicionFormula listaDefFormula = new ListaDefinicionFormula();
				// A_Id was just set by LoadFormula, provided the row's id was non-empty. Value
				// would throw otherwise.
				listaDefFormula.SetWhere("id_formula = " + A_Id.Value.ToString());
				listaDefFormula.EjecutaSelect();
				A_DefFormula = listaDefFormula.LoadDefinicionFormula();
				CreateStringDefinicionFormula();

            }
            err.AddListaErrores(database.GetError().GetLista());
            return true;
        }
		
        /// <summary>
        /// Like ExisteFormula, this leaves the queried rows in rs_query.
        /// </summary>
        private bool Existe(long? id)
        {
            rs_query = ConsultaBD(id);
            if (rs_query.Count > 0)
                return true;
            return false;
        }
        private void Seleccionar()
        {
            database.SetSelect("id, descripcion");
            database.SetFrom("formula", "", "");
        }
        /// <summary>
        /// The aliases make the row keys match what LoadFormula(Hashtable) reads: id, descripcion,
        /// idhidrante and hidrante.
        /// </summary>
        private void SeleccionarWithHidrante()
        {
            database.SetSelect("punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante, formula.id as id, formula.descripcion as descripcion");
            database.SetFrom("punto_hidrante, formula,rel_hidrante_formula", "", "");
        }
        private ArrayList ConsultaBD(long? id)
        {
            Seleccionar();
            database.SetWhere("id = " + id);
            ArrayList lista = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista;
        }
        /// <summary>
        /// Starts from a cleared state, so no earlier id, definitions or errors survive. An empty
        /// "id" skips the formula part and only the hydrant keys are read. The id goes through
        /// int.Parse, so values beyond the int range throw. For "42", A_Id becomes 42 and
        /// definitions are read with "id_formula = 42".
        /// </summary>
        public bool LoadFormula(Hashtable datos)
        {
            CleanFormula();
            if (datos["id"].ToString().Length > 0)
            {
                A_Id = (long)int.Parse(datos["id"].ToString());
                A_Descripcion = datos["descripcion"].ToString();
                if (A_DefFormula == null)
                {
                    // cargar la definicion de la formula
                    ListaDefinicionFormula listaDefFormula = new ListaDefinicionFormula();
                    listaDefFormula.SetWhere("id_formula = " + A_Id.Value.ToString());
                    listaDefFormula.EjecutaSelect();
                    A_DefFormula = listaDefFormula.LoadDefinicionFormula();
                    CreateStringDefinicionFormula();
                }

            }
            // The hydrant fields are not cleared by CleanFormula, so without this key they keep
            // their earlier values.
            if (datos.ContainsKey("idhidrante"))
            {
                A_IdHidrante = int.Parse(datos["idhidrante"].ToString());
                A_Hidrante = datos["hidrante"].ToString();
            }
            return true;
        }
        /// <summary>
        /// Resets the identity, description, definitions and collected errors.
        /// </summary>
        public void CleanFormula()
        {
            A_Id = null;
            A_Descripcion = "";
            A_DefFormula = null;
            err.Clean();
        }
        /// <summary>
        /// Returns false with code -2 and no database call when the description is empty. Otherwise
        /// the description is cut to its first 50 characters and single quotes are doubled, so
        /// O'Brien becomes 'O''Brien'.
        /// </summary>
        public bool SaveFormula()
        {
            _logger.Info("Entro en save formula");
            int iRetVal;
            if (A_Descripcion.Length > 0)
            {
                _logger.Debug("Descripcion > 0 " + A_Descripcion.Length);
                if (A_Descripcion.Length > 50)
                {
                    _logger.Debug("Descripcion >50 ");
                    A_Descripcion = A_Descripcion.Substring(0, 50);
                }

				_logger.Debug("voy a insertar la formula nueva");
                database.SetInsert("formula");
                database.SetInsertCampos("descripcion");
                database.SetInsertValores("'" + A_Descripcion.Replace("'", "''") + "'");

				// The insert's return value is taken as the new row id. -1 means failure.
				iRetVal = database.EjecutaInsert();
				_logger.Debug("Resultado de la insercion " + iRetVal);
				if (iRetVal == -1)
				{
				    err.AddListaErrores(database.GetError().GetLista());
				    err.SetCodigo("Formula-SaveFormula-1");
					_logger.Debug("Error al insertar Formula-SaveFormula-1");
				    return false;
				
				}
				else
				{
                    A_Id = (long)iRetVal;
					_logger.Debug("Insertado correctamente Formula-SaveFormula-OK");
					return true;
				}

            }
            else
            {
                err.SetCodigo("Formula-SaveFormula-2");
				_logger.Debug("Error al insertar Formula-SaveFormula-2");
                return false;
            }
        }
        /// <summary>
        /// If the hydrant already has a relation, the formula row it points to is deleted first.
        /// The delete result is not checked. A new relation row is then inserted with A_Id and
        /// today's short date string. Only the insert's -1 result makes this return false.
        /// </summary>
        public bool RelacionarFormulaHidrante(int idHidrante)
        {
            database.SetSelect("id_hidrante,id_formula,fecha_alta");
            database.SetFrom("rel_hidrante_formula", "", "");
            database.SetWhere("id_hidrante = " + idHidrante);
            ArrayList rs2 = database.EjecutaSelect();
            if (rs2.Count > 0)
            {
                Hashtable dato2 = Utilidades.LeerArray(rs2);
				int iIdFormula = int.Parse(dato2["id_formula"].ToString());
				database.SetDelete("formula");
				database.SetWhere("id = " + iIdFormula);
				int iRet = database.EjecutaDelete();
            }
            database.SetInsert("rel_hidrante_formula");
            database.SetInsertCampos("id_hidrante,id_formula,fecha_alta");
            database.SetInsertValores(idHidrante + "," + A_Id + ",'" + System.DateTime.Now.ToShortDateString() + "'");
            int iCuantos = database.EjecutaInsert();
            if (iCuantos == -1)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes the formula that the hydrant's relation points to, but not the relation row
        /// itself. With no relation it returns true without deleting anything.
        /// </summary>
        public bool BorrarFormulaHidrante(int idHidrante)
        {
            database.SetSelect("id_hidrante,id_formula,fecha_alta");
            database.SetFrom("rel_hidrante_formula", "", "");
            database.SetWhere("id_hidrante = " + idHidrante);
            ArrayList rs2 = database.EjecutaSelect();
            int iRet = 0;
            if (rs2.Count > 0)
            {
                Hashtable dato2 = Utilidades.LeerArray(rs2);
                int iIdFormula = int.Parse(dato2["id_formula"].ToString());
                database.SetDelete("formula");
                database.SetWhere("id = " + iIdFormula);
                iRet = database.EjecutaDelete();
            }
            if (iRet == -1)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// A_Id must already be set by SaveFormula or a load, since it fills id_formula. When
        /// idOperacion is zero or negative, the id_operacion column is left out of the insert. The
        /// constant is formatted through Utilidades.ConvertirFloatDB.
        /// </summary>
        public bool InsertarDefinicionFormula(string tipoDatoFormula,long idTipoDatoFormula, double constante, long variable, long idOperacion, int orden)
		{
			_logger.Info("Entro en InsertarDefinicionFormula");
		        
		    database.SetInsert("definicion_formula");
		    int iRetVal;
			if(idOperacion > 0)
			{
			    database.SetInsertCampos("orden,id_tipo,constante,variable,id_operacion,id_formula");
			    database.SetInsertValores(orden + "," + idTipoDatoFormula + "," + Utilidades.ConvertirFloatDB(constante) + "," + variable + "," + idOperacion + "," +  A_Id);
			}
			else
			{
			    database.SetInsertCampos("orden,id_tipo,constante,variable,id_formula");
			    database.SetInsertValores(orden + "," + idTipoDatoFormula + "," + Utilidades.ConvertirFloatDB(constante) + "," + variable + "," + A_Id);
			}
		    _logger.Debug("voy a insertar una fila de definicion formula");

		    iRetVal = database.EjecutaInsert();
		    _logger.Debug("Resultado de la insercion " + iRetVal);
		    if (iRetVal == -1)
		    {
		        err.AddListaErrores(database.GetError().GetLista());
		        err.SetCodigo("Formula-InsertarDefinicionFormula-1");
		        _logger.Debug("Error al insertar Formula-InsertarDefinicionFormula-1");
		        return false;
		
		    }
		    else
		    {
		        _logger.Debug("Insertado correctamente Formula-InsertarDefinicionFormula-OK");
		        return true;
		    }
		}

		/// <summary>
		/// Needs A_DefFormula to be non-null. Terms are concatenated in array order with no
		/// separators. Operations add GetOperacion's text, constants add the value's ToString, and
		/// both VARIABLE and SEÑAL add "NIVEL". Any other type adds nothing. For example, a
		/// constant 2, then an operation whose text is "*", then a variable gives "2*NIVEL".
		/// </summary>
		private void CreateStringDefinicionFormula()
		{
			strDefFormula = "";
			for(int i = 0; i < A_DefFormula.Length; i++)
			{
				DefinicionFormula defFormula = A_DefFormula[i];

			    string valor = "";
			    switch (defFormula.GetTipoDatoFormula().GetTipo())
			    {
			        case "OPERACIÓN":
			            valor = defFormula.GetOperacion().GetOperacion();
			            break;
			        case "CONSTANTE":
			            // Value throws if a CONSTANTE term has no constant. ToString uses the
			            // current culture's decimal separator.
			            valor = defFormula.GetConstante().Value.ToString();
			            break;
			        case "VARIABLE":
			            valor = "NIVEL";
			            break;
			        case "SEÑAL":
			            valor = "NIVEL";
			            break;
			    }
			    strDefFormula += valor;
			}
		}
        
		#endregion
		// FIN OPERADORES BASEDATOS
	}
}
