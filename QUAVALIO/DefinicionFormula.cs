/*
 * Maps one row of the definicion_formula table onto an object holding an id, an order, a data
 * type, an operation, an optional constant, an optional variable and a parent formula. Queries go
 * through the database helper from CapaNegocioBase: a select, from and where are set, the select
 * runs, and its errors are appended to err. Loading by id runs an existence check that stores the
 * rows in the shared rs_query field, then reads that field. So the check must come first. Linked
 * type and operation objects are loaded through their own load calls.
 */
using System;
using System.Collections;

namespace QUAVALIO
{
	/// <summary>
	/// Summary description for DefinicionFormula.
	/// </summary>
	[Serializable()]
	public class DefinicionFormula : CapaNegocioBase, System.Runtime.Serialization.ISerializable
	{
		#region -- _PRIVATE
		/// <summary>
		/// Nullable fields stay null until loaded or set; A_Orden starts at 0.
		/// </summary>
		private int? A_Id = null;
		private TipoDatoFormula A_TipoDatoFormula	= null;
		private Operacion A_Operacion = null;
		private int A_Orden = 0;
		private double? A_Constante = null;
		private long? A_Variable = null;
		private Formula A_Formula = null;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public DefinicionFormula()
		{
		}
		
		#region -- Métodos de Serialización

		protected DefinicionFormula(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{}

		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			// Each field is written under a fixed key, together with the inherited err object.
			info.AddValue("Id", A_Id);
			info.AddValue("Operacion", A_Operacion);
			info.AddValue("TipoDatoFormula", A_TipoDatoFormula);
			info.AddValue("Orden", A_Orden);
			info.AddValue("Constante", A_Constante);
			info.AddValue("Variable", A_Variable);
			info.AddValue("Formula", A_Formula);
			info.AddValue("Error", this.err);
		}

		#endregion

		#region -- Métodos PRIVATE


		#region -- Sentencias SQL
		
		#region -- ExisteDefinicionFormulaByWhere
		/// <summary>
		/// The rows are kept in rs_query so a following load can reuse them. Returns true when at
		/// least one row came back, and records database errors either way.
		/// </summary>
		private bool ExisteDefinicionFormulaByWhere(string where)
		{
			database.SetSelect("id, orden, id_tipo, constante, variable, id_operacion, id_formula");
			database.SetFrom("definicion_formula", "", "");
			database.SetWhere(where);
			rs_query = database.EjecutaSelect();
			bool exito = Utilidades.TieneElementos(rs_query);
			this.err.AddListaErrores(database.GetError().GetLista());
			return exito;
		}
		
		/// <summary>
		/// Matches every entry of one formula; the value is appended to the where text as a bare
		/// number.
		/// </summary>
		private bool ExisteDefinicionFormula(Int64 IdFormula)
		{
			string where = "id_formula = "+IdFormula;
			return this.ExisteDefinicionFormulaByWhere(where);
		}
		
		/// <summary>
		/// A null id returns false without querying.
		/// </summary>
		private bool ExisteDefinicionFormula(long? id)
		{
			if(id!=null)
			{
				
				return this.ExisteDefinicionFormulaByWhere("id = '"+id+"'");
			}
			else
				return false;
		}
		#endregion
		
		#region -- LoadDefinicionFormulaByWhere
		/// <summary>
		/// The rows from LeerArray go straight to the Hashtable loader. The method returns true
		/// after that, and any query problems are only recorded in err.
		/// </summary>
		private bool LoadDefinicionFormulaByWhere(string where)
		{
			database.SetSelect("id, orden, id_tipo, constante, variable, id_operacion, id_formula");
			database.SetFrom("definicion_formula", "", "");
			database.SetWhere(where);
			this.LoadDefinicionFormula(Utilidades.LeerArray(database.EjecutaSelect()));
			this.err.AddListaErrores(database.GetError().GetLista());
			return true;
		}

		/// <summary>
		/// A null id sets code -2. A missing row sets code -1. Both return false.
		/// </summary>
		public bool LoadDefinicionFormula(long? id)
		{
			if(id!=null)
			{
				if(ExisteDefinicionFormula(id))
				{
					// Reads the rows that ExisteDefinicionFormula just stored in rs_query, so no
					// second query is made.
					return this.LoadDefinicionFormula(Utilidades.LeerArray(rs_query));
				
				}else{
					this.err.SetCodigo("DefinicionFormula-DefinicionFormula-int?-1");
					return false;
				}
			}else{
				this.err.SetCodigo("DefinicionFormula-LoadDefinicionFormula-int?-2");
				return false;
			}
		}
		#endregion

		/// <summary>
		/// Stores the rows in rs_query and reports true for a count of one or more.
		/// </summary>
		private bool Existe(int? id)
		{
			rs_query = this.ConsultaBD(id);
			if(rs_query.Count>0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// PRE: --
		/// POST: Hace un 'setselect y setfrom' de una consulta personalizada
		/// usada por funciones en este fichero.
		/// </summary>
		private void Seleccionar()
		{
			database.SetSelect("id, orden, id_tipo, constante, variable, id_operacion, id_formula");
			database.SetFrom("definicion_formula", "", "");
		}
		
		/// <summary>
		/// PRE: --
		/// POST: Manda hacer un EJECUTASELECT del id entrado como parámetro.
		/// </summary>
		/// <param name="id">Un int?, de campo si.</param>
		/// <returns>Un ArrayList con los resultados obtenidos.</returns>
		private ArrayList ConsultaBD(int? id)
		{
			// Seleccionar fixes the columns and table, and the id is appended unquoted to the
			// where clause.
			this.Seleccionar();
			database.SetWhere("id = "+id);
			ArrayList datos = database.EjecutaSelect();
			this.err.AddListaErrores(database.GetError().GetLista());
			return datos;
		}
		#endregion

		#region -- Load Métodos PRIVATE

		/// <summary>
		/// PRE: Hash en el que se supone que están los valores obtenidos de BD
		/// 	para un único id.
		/// POST: Carga en el objeto los valores del hash.
		/// </summary>
		public bool LoadDefinicionFormula(Hashtable datos)
		{
			// Clearing first leaves every column that is empty in the row at null or 0, and also
			// empties err. A_Formula is not set from the row, so it stays null after this load.
			CleanDefinicionFormula();
			
			// The id and orden columns are parsed without a check, so a missing or non-numeric
			// value throws.
			this.A_Id = int.Parse(datos["id"].ToString());
			long? idTipoDato;
			long? idOperacion;
			
			// An empty id_tipo means no type. For example, "" leaves A_TipoDatoFormula null, while
			// "3" creates a TipoDatoFormula and loads it with id 3.
			if (datos["id_tipo"].ToString().Length>0)
			{
				idTipoDato = long.Parse(datos["id_tipo"].ToString());
				A_TipoDatoFormula = new TipoDatoFormula();
				A_TipoDatoFormula.LoadTipoDatoFormula(idTipoDato);
			}
			if (datos["id_operacion"].ToString().Length>0)
			{
				idOperacion = long.Parse(datos["id_operacion"].ToString());
				A_Operacion = new Operacion();
				A_Operacion.LoadOperacion(idOperacion);
			}
			
			this.A_Orden = int.Parse(datos["orden"].ToString());
			
			if(datos["constante"].ToString().Length > 0)
			{
				// double.Parse uses the current culture, so the decimal separator of the stored
				// text must match it.
				A_Constante = double.Parse(datos["constante"].ToString());
			}
			
			if(datos["variable"].ToString().Length > 0)
			{
				A_Variable = long.Parse(datos["variable"].ToString());
			}
			return true;
		}
		#endregion

		#region -- Clean
		/// <summary>
		/// Restores the same defaults as the field initializers and also clears err.
		/// </summary>
		public void CleanDefinicionFormula()
		{
			this.A_Id					= null;
			this.A_TipoDatoFormula		= null;
			A_Operacion					= null;
			A_Orden						= 0;
			A_Constante					= null;
			A_Variable					= null;
			this.A_Formula				= null;
			this.err.Clean();
		}
		#endregion

		#endregion
		
		#region -- Métodos PUBLIC
		
		/// <summary>
		/// The setters assign without validation and always return true.
		/// </summary>
		public bool SetId(int? id)
		{
			A_Id = id;
			return true;
		}
		
		public int? GetId()
		{
			return this.A_Id;
		}
		public bool SetOperacion(Operacion ObjOperacion)
		{
			A_Operacion = ObjOperacion;
			return true;
		}

		public Operacion GetOperacion()
		{
			return this.A_Operacion;
		}

		public bool SetTipoDatoFormula(TipoDatoFormula valor)
		{
			A_TipoDatoFormula = valor;
			return true;
		}

		public TipoDatoFormula GetTipoDatoFormula()
		{
			return this.A_TipoDatoFormula;
		}
		public bool SetOrden(int valor)
		{
			A_Orden = valor;
			return true;
		}

		public int GetOrden()
		{
			return this.A_Orden;
		}
		
		public bool SetConstante(double? valor)
		{
			A_Constante = valor;
			return true;
		}

		public double? GetConstante()
		{
			return this.A_Constante;
		}
		
		public bool SetVariable(long? valor)
		{
			A_Variable = valor;
			return true;
		}
		
		public long? GetVariable()
		{
			return this.A_Variable;
		}
		
		public bool SetFormula(Formula objFormula)
		{
			A_Formula = objFormula;
			return true;
		}

		public Formula GetFormula()
		{
			return this.A_Formula;
		}
		#endregion
	}
}
