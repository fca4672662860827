/*
 * Reads, inserts and deletes rows of the emitido_primer_recibo table, each of which links a
 * community bank account id and a user bank account id with a date. Every database call uses the
 * inherited database object in the same order: set the clauses, execute, then copy its error list
 * into err. The Load methods fill the fields through EscribirAtributos. Save and Delete act on the
 * pair of account ids held in the fields. GetObjectData serializes those fields and adds a
 * formatted account string that it builds by loading a BancoComunidad.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	[Serializable]
	public class EmitidoPrimerRecibo : CapaNegocioBase, ISerializable
	{
		const int filas_seleccionadas = 1;
		private int? A_id = null;
		private int? A_id_banco_comunidad = null;
		private int? A_id_banco_usuario = null;
		/// <summary>
		/// Defaults to the moment the object is built, so a Save without SetFecha stores that date;
		/// both deletes reset it the same way.
		/// </summary>
		private DateTime A_fecha = DateTime.Now ;

		//CONSTRUCTOR
		public EmitidoPrimerRecibo()
		{
			
		}
		
		/// <summary>
		/// Returns false without querying unless both ids are given; otherwise it reads the row for
		/// that exact pair and returns true only if its columns parse.
		/// </summary>
		public bool  LoadEmitidoPrimerRecibo(int? idBancoUsuario, int? idBancoComunidad)
		{
			if (idBancoUsuario!=null && idBancoComunidad!=null)
			{
				
				database.SetSelect ("id, id_banco_comunidad, id_banco_usuario, fecha");
				database.SetFrom ("emitido_primer_recibo","","");
				database.SetWhere ("id_banco_usuario = "+idBancoUsuario+" and id_banco_comunidad="+idBancoComunidad);																
				ArrayList datos= database.EjecutaSelect();												
				// Errors are copied before parsing, so they stay recorded even when the method
				// then returns false.
				this.err.AddListaErrores(database.GetError().GetLista());									

				// Any exception from reading the rows or parsing them is turned into false; fields
				// assigned before the failing column keep their new values.
				try 
				{
					Hashtable valores_atributos = Utilidades.LeerArray(datos);  
					if (EscribirAtributos(valores_atributos)==true)
						return true;
					else
						return false;
				}
				catch
				{
					return false;
				}
					
			}
			else
				return false;
		}

		/// <summary>
		/// Joins the record to the active user account with the given bank code and user, and to
		/// the active community account flagged principal, so only a record between those two
		/// accounts is loaded.
		/// </summary>
		public bool  LoadEmitidoPrimerReciboBancoPrincipal(String idBanco, int idUsuario)
		{
			String where="emitido_primer_recibo.id_banco_comunidad = banco_comunidad.id AND banco_comunidad.id = banco_comunidad_activo.id_banco_comunidad AND banco_comunidad.principal = true AND" +
				" banco_usuario.id = emitido_primer_recibo.id_banco_usuario AND banco_usuario.id = banco_usuario_activo.id_banco_usuario AND banco_usuario.id_banco='"+EscaparCadena(idBanco)+"' AND banco_usuario.id_usuario="+idUsuario;
				

			database.SetSelect ("emitido_primer_recibo.id, emitido_primer_recibo.id_banco_comunidad, emitido_primer_recibo.id_banco_usuario, emitido_primer_recibo.fecha");
			database.SetFrom ("emitido_primer_recibo, banco_usuario, banco_comunidad, banco_comunidad_activo,banco_usuario_activo","","");
			database.SetWhere (where);																
			ArrayList datos= database.EjecutaSelect();												
			this.err.AddListaErrores(database.GetError().GetLista());												
			
			try 
			{
				Hashtable valores_atributos = Utilidades.LeerArray(datos);  
				if (EscribirAtributos(valores_atributos)==true)
					return true;
				else
					return false;
			}
			catch
			{
				return false;
			}
			
		}


		/// <summary>
		/// Uses the same join as the principal lookup, but chooses the community account by its
		/// bank code instead of by the principal flag.
		/// </summary>
		public bool  LoadEmitidoPrimerReciboByUserAndBancos(String idBanco, int idUsuario, String idBancoComunidad)
		{
			String where="emitido_primer_recibo.id_banco_comunidad = banco_comunidad.id AND banco_comunidad.id = banco_comunidad_activo.id_banco_comunidad AND" +
				" banco_usuario.id = emitido_primer_recibo.id_banco_usuario AND banco_usuario.id = banco_usuario_activo.id_banco_usuario AND banco_usuario.id_banco='"+EscaparCadena(idBanco)+"' AND banco_usuario.id_usuario="+idUsuario+
				" AND banco_comunidad.id_banco='"+EscaparCadena(idBancoComunidad)+"'";

			database.SetSelect ("emitido_primer_recibo.id, emitido_primer_recibo.id_banco_comunidad, emitido_primer_recibo.id_banco_usuario, emitido_primer_recibo.fecha");
			database.SetFrom ("emitido_primer_recibo, banco_usuario, banco_comunidad, banco_comunidad_activo,banco_usuario_activo","","");
			database.SetWhere (where);																
			ArrayList datos= database.EjecutaSelect();												
			this.err.AddListaErrores(database.GetError().GetLista());
			
			try 
			{
				Hashtable valores_atributos = Utilidades.LeerArray(datos);  
				if (EscribirAtributos(valores_atributos)==true)
					return true;
				else
					return false;
			}
			catch
			{
				return false;
			}			
		}

		/// <summary>
		/// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'Neil
		/// becomes O''Neil; null becomes an empty literal.
		/// </summary>
		private static string EscaparCadena(string valor)
		{
			return (valor ?? "").Replace("'", "''");
		}


		/// <summary>
		/// Unlike the query loaders, parse errors here are not caught and reach the caller; when it
		/// returns, the result is true.
		/// </summary>
		public bool  LoadEmitidoPrimerRecibo(Hashtable datos)
		{			
			EscribirAtributos(datos);						
			return true;
		}
		
		/// <summary>
		/// Expects the keys id, id_banco_usuario, id_banco_comunidad and fecha; a missing key
		/// throws on ToString and a non-numeric value throws in int.Parse, leaving earlier fields
		/// already set.
		/// </summary>
		private bool EscribirAtributos(Hashtable hash_valores)
		{ 
			this.A_id = int.Parse(hash_valores["id"].ToString());
			this.A_id_banco_usuario = int.Parse(hash_valores["id_banco_usuario"].ToString());
			this.A_id_banco_comunidad = int.Parse(hash_valores["id_banco_comunidad"].ToString());
			this.A_fecha = DateTime.Parse(hash_valores["fecha"].ToString());			

			return true;
		}

		public int? GetId()
		{
			return this.A_id;
		}	
	
		public int? GetIdBancoUsuario()
		{
			return this.A_id_banco_usuario;
		}

		public int? GetIdBancoComunidad()
		{
			return this.A_id_banco_comunidad;
		}

		
		public DateTime GetFecha()
		{
			return this.A_fecha;
		}
	
		public bool SetIdBancoUsuario(int? idBancoUsuario)
		{
			this.A_id_banco_usuario = idBancoUsuario;
			return true;
		}

		public bool SetIdBancoComunidad(int? idBancoComunidad)
		{
			this.A_id_banco_comunidad = idBancoComunidad;
			return true;
		}
		
		public bool SetFecha(DateTime valor)
		{
			this.A_fecha = valor;
			return true;
		}
		
		/// <summary>
		/// Only inserts: it needs both account ids and never updates, so saving a loaded record
		/// adds another row.
		/// </summary>
		public bool Save()
		{
			if (A_id_banco_comunidad!=null && A_id_banco_usuario!=null)
				return this.Insertar();
			else
				return false;
		}

		private bool Insertar()
		{
			database.SetInsert("emitido_primer_recibo");

			string campos="id_banco_comunidad, id_banco_usuario, fecha";
										
			database.SetInsertCampos(campos); 
			// The date is written quoted as the current culture's short date, which drops the time
			// of day.
			string valores= this.A_id_banco_comunidad+","+this.A_id_banco_usuario+",'"+this.A_fecha.ToShortDateString()+"'";	
			database.SetInsertValores(valores);
			this.A_id = database.EjecutaInsert();

			// EjecutaInsert signals failure with -1; the id is then cleared so the object does not
			// look stored.
			if (this.A_id==-1 && this.A_id!=null)
			{				
				this.err.AddListaErrores(database.GetError().GetLista());
				this.A_id = null;
				return false;
			}
			else			
				return true; 
		}
	
		/// <summary>
		/// Needs both account ids and returns false without touching the database if either is
		/// missing.
		/// </summary>
		public bool Delete()
		{
			if (A_id_banco_comunidad!=null && A_id_banco_usuario!=null)
				return this.Borrar();
			else
				return false;
		}

		/// <summary>
		/// Deletes by primary id alone, whatever the fields hold, and resets them only on success.
		/// </summary>
		public bool Delete(int id)
		{
			database.SetDelete ("emitido_primer_recibo");
			database.SetWhere ("id = "+id);

			if (database.EjecutaDelete()==-1)
			{
				this.err.AddListaErrores(database.GetError().GetLista());
				this.err.SetCodigo("EmitidoPrimerRecibo-Delete-id-1");
				return false;
			}
			else
			{
				this.A_id_banco_comunidad= null;
				this.A_id_banco_usuario=null;
				this.A_id = null;
				this.A_fecha = DateTime.Now; 
				return true;
			}

		}

		/// <summary>
		/// Removes every row for the current pair of account ids, not only the one whose id is in
		/// A_id.
		/// </summary>
		private bool Borrar()
		{
			database.SetDelete ("emitido_primer_recibo");
			database.SetWhere ("id_banco_comunidad = "+A_id_banco_comunidad+" AND id_banco_usuario = "+A_id_banco_usuario);

			if (database.EjecutaDelete()==-1)
			{
				this.err.AddListaErrores(database.GetError().GetLista());
				this.err.SetCodigo("EmitidoPrimerRecibo-Delete-1");
				return false;
			}
			else
			{
				// After a successful delete the object returns to the state of a new instance.
				this.A_id_banco_comunidad= null;
				this.A_id_banco_usuario=null;
				this.A_id = null;
				this.A_fecha = DateTime.Now; 
				return true;
			}
		}

		#region Soporte serializacion
		/// <summary>
		/// Writes the ids and the short date string, then joins the community account's IBAN,
		/// entity, branch, control digit and account number with hyphens, loading them fresh from
		/// the database.
		/// </summary>
		public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Id",this.A_id);
			info.AddValue("IdBancoComunidad",this.A_id_banco_comunidad);
			info.AddValue("IdBancoUsuario",this.A_id_banco_usuario);
			info.AddValue("Fecha",this.A_fecha.ToShortDateString());

			String cadena_cuenta="";						
			
			if (this.A_id_banco_comunidad!=null)
			{
				BancoComunidad bancoComunidad = new BancoComunidad();
				bool load_banco = bancoComunidad.LoadBancoComunidad(A_id_banco_comunidad);
				if (load_banco)
				{
					cadena_cuenta = bancoComunidad.GetIban()+"-"+bancoComunidad.GetBanco().GetEntidad()+"-"+bancoComunidad.GetSucursal()+"-"+
							bancoComunidad.GetDigitoControl()+"-"+bancoComunidad.GetCuentaCorriente();
				}
			}
			// Stays empty when there is no community id or the account cannot be loaded.
			info.AddValue ("BancoComunidad", cadena_cuenta);			
		}		
		#endregion

	}
}
