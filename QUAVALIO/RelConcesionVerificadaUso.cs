/*
 * Maps one row of the rel_concesion_verificada_uso table to an object built on
 * RelPeticionUsoGeneral, holding usage figures, a verified concession id, a Uso object and an
 * optional invoice id. It can be loaded from the database by id or from a hashtable, then saved or
 * deleted. Every path goes through EscribirAtributos to fill fields and through this.database to
 * build and run queries. A failing public method returns false and records an error code in
 * this.err. When a transaction number is set, saving queues the insert or update in that
 * transaction instead of running it at once.
 */
namespace QUAVALIO
{
	using System;
	using System.Collections;
	using System.Runtime.Serialization;
	
	
	[Serializable]
	public class RelConcesionVerificadaUso: RelPeticionUsoGeneral, ISerializable
	{	
		/// <summary>
		/// A select by id must return exactly this many rows before SeleccionarFila copies it, so
		/// both 0 rows and 2 rows are rejected.
		/// </summary>
		private const int filas_seleccionadas = 1;
						
		private int? A_idConcesionVerificada = null;
		
		private int? A_idFactura = null;
		
		private int? A_numTransaccion = null;
			
		public RelConcesionVerificadaUso()
		{
		}	
			
		/// <summary>
		/// Clears the state first. Existe runs one select, then ConsultaBD runs a second, identical
		/// select whose rows are copied. A null id gives code -3, a missing row gives -2, and a row
		/// count other than one or a parse failure gives -1.
		/// </summary>
		public bool LoadRelConcesionVerificadaUso(int? id)
		{	
			CleanRelConcesionVerificadaUso();
			
			if(id != null)
			{
				if(Existe(id))
				{
					ArrayList lista_query = ConsultaBD(id);
	
					if(SeleccionarFila(lista_query))
					{
						return true;
						
					}else{
						this.err.SetCodigo("RelConcesionVerificadUso-LoadRelConcesionVerificadaUso-int?-1");
						return false;
					}
				}else{
					this.err.SetCodigo("RelConcesionVerificadUso-LoadRelConcesionVerificadaUso-int?-2");
					return false;
				}
				
		       	}else{
				this.err.SetCodigo("RelConcesionVerificadUso-LoadRelConcesionVerificadaUso-int?-3");
				return false;
			}	
		}

		/// <summary>
		/// No try surrounds this call, unlike SeleccionarFila, so a missing "id" key or an
		/// unparsable value throws out of this method instead of returning false.
		/// </summary>
		public bool LoadRelConcesionVerificadaUso(Hashtable hash_valores)
		{
			CleanRelConcesionVerificadaUso();	
			
			if(EscribirAtributos(hash_valores))
			{
				return true;
			}else{
				this.err.SetCodigo("RelConcesionVerificadUso-LoadRelConcesionVerificadaUso-Hashtable-1");
				return false;
			}	

		}
		
				
		/// <summary>
		/// Any exception from Utilidades.LeerArray or from parsing is swallowed and reported as
		/// false, which the id overload of Load turns into code -1.
		/// </summary>
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try{
				
				if(lista_query.Count == filas_seleccionadas)
				{
					Hashtable hash_valores = Utilidades.LeerArray(lista_query);
					
					if(EscribirAtributos(hash_valores))
					{
						return true;
					}else{
						return false;
					}				
				
				}else{
					return false;
				}
									
			}catch{
				return false;
			}
		}
		
		/// <summary>
		/// An empty string leaves a field at its prior value, which is null after a Clean. For
		/// example, consumo_total "12.5" sets 12.5, while "" leaves it null. "id" has no emptiness
		/// check, so it must be present and numeric.
		/// </summary>
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			int? tmp_idUso = null;
			
			A_id = int.Parse(hash_valores["id"].ToString());
			
			if(hash_valores["consumo_total"].ToString().Length > 0)
			{
				A_consumoTotal = double.Parse(hash_valores["consumo_total"].ToString());
			}
			
			if(hash_valores["horas_uso"].ToString().Length > 0)
			{
				A_horasUso = double.Parse(hash_valores["horas_uso"].ToString());
			}
			
			if(hash_valores["dias_uso"].ToString().Length > 0)
			{
				A_diasUso = int.Parse(hash_valores["dias_uso"].ToString());
			}
			
			if(hash_valores["id_concesion_verificada"].ToString().Length > 0)
			{
				A_idConcesionVerificada = int.Parse(hash_valores["id_concesion_verificada"].ToString());
			}
			
			// The uso id is not stored as a number; it loads A_obj_uso, and Save later reads the
			// id back through GetId.
			if(hash_valores["id_uso"].ToString().Length > 0)
			{
				tmp_idUso = int.Parse(hash_valores["id_uso"].ToString());
				
				A_obj_uso.LoadUso(tmp_idUso);
			}
			
			if(hash_valores["id_factura"].ToString().Length > 0)
			{
				A_idFactura = int.Parse(hash_valores["id_factura"].ToString());
			}			
			
			return true;
		}
		
		public int? GetConcesionVerificada()
		{
			return A_idConcesionVerificada;
		}		
		
		public int? GetFactura()
		{
			return A_idFactura;
		}
		
		public int? GetNumTransaccion()
		{
			return A_numTransaccion;
		}
		
		/// <summary>
		/// Days, consumption, hours, the uso id and the concession id must all be set, but the
		/// invoice is optional. A null A_id means insert. Otherwise the row must exist before it is
		/// updated. Failures give codes 4, 2, 1 and 3 in the order checked.
		/// </summary>
		public bool SaveRelConcesionVerificadaUso()
		{
			int? tmp_idUso = A_obj_uso.GetId();
			
			if(A_diasUso != null && A_consumoTotal != null && A_horasUso != null && tmp_idUso != null && A_idConcesionVerificada != null)
			{
				if (A_id != null)
				{
					if(Existe(A_id))
					{
						if(Actualizar())
						{
							return true;
						}else{
							this.err.SetCodigo("RelConcesionVerificadaUso-SaveRelConcesionVerificadaUso-1");
							return false;
						}
					}else{
						this.err.SetCodigo("RelConcesionVerificadaUso-SaveRelConcesionVerificadaUso-2");
						return false;
					}
				}else{
					if(Insertar())
					{
						return true;
					}else{
						this.err.SetCodigo("RelConcesionVerificadaUso-SaveRelConcesionVerificadaUso-3");
						return false;
					}
					
				}		
			}else{
				this.err.SetCodigo("RelConcesionVerificadaUso-SaveRelConcesionVerificadaUso-4");
				return false;
			}
		}
		
		private bool Actualizar()
		{
			int? tmp_idUso = A_obj_uso.GetId();				
		
			this.database.SetUpdate("rel_concesion_verificada_uso");

			this.database.SetModificaciones(	"horas_uso = " + this.database.DoubleToNumeric(A_horasUso) + 
												", consumo_total = " + this.database.DoubleToNumeric(A_consumoTotal) + 
												", dias_uso = " + Utilidades.ComprobarNulo(A_diasUso) + 
												", id_concesion_verificada = " + Utilidades.ComprobarClaveAjena(A_idConcesionVerificada) + 
												", id_uso = " + Utilidades.ComprobarClaveAjena(tmp_idUso) +
												", id_factura = " + Utilidades.ComprobarClaveAjena(A_idFactura));		
			
			this.database.SetWhere("id = " + A_id);
			
			// With a transaction number, the query joins that transaction and a returned -1
			// signals failure. Otherwise the update runs immediately.
			if(A_numTransaccion != null)
			{
				object ret = this.database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				
				if(int.Parse(ret.ToString()) == -1)
				{
					this.err.AddListaErrores(this.database.GetError().GetLista());
					return false;
				}
			}else{				
				if(this.database.EjecutaUpdate() == -1)
				{
					this.err.AddListaErrores(this.database.GetError().GetLista());
					return false;
				}
			}
			
			return true;
		}
		
		private bool Insertar()
		{	
			int? tmp_idUso = A_obj_uso.GetId();				
					
			this.database.SetInsert("rel_concesion_verificada_uso");
			this.database.SetInsertCampos("horas_uso, consumo_total, dias_uso, id_concesion_verificada, id_uso, id_factura");
			
			this.database.SetInsertValores(	this.database.DoubleToNumeric(A_horasUso) + "," + 
											this.database.DoubleToNumeric(A_consumoTotal) + "," + 
											Utilidades.ComprobarNulo(A_diasUso) + "," + 
											Utilidades.ComprobarClaveAjena(A_idConcesionVerificada) + "," + 
											Utilidades.ComprobarClaveAjena(tmp_idUso) + "," + 
											Utilidades.ComprobarClaveAjena(A_idFactura));
			
			if(A_numTransaccion != null)
			{
				object ret = this.database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				
				// In transaction mode, the value returned by AddQueryToTransaccion becomes the new
				// id.
				A_id = int.Parse(ret.ToString());
			}else{			
				A_id = this.database.EjecutaInsert();
			}
			
			// Resetting the id to null on failure makes the next Save attempt an insert again
			// rather than an update.
			if(A_id == -1)
			{				
				this.err.AddListaErrores(this.database.GetError().GetLista());
				
				A_id = null;
				
				return false;	
			}
			
			return true;		
		}
		
		/// <summary>
		/// Works on the currently held A_id. On success, the fields are cleared so the object no
		/// longer refers to the deleted row.
		/// </summary>
		public bool DeleteRelConcesionVerificadaUso()
		{		
			if(Existe(A_id))
			{
				ArrayList lista_query = ConsultaBD(A_id);
								
				this.database.SetDelete("rel_concesion_verificada_uso");
				this.database.SetWhere("id = " + A_id);
	
				if(this.database.EjecutaDelete() == -1)
				{
					this.err.AddListaErrores(this.database.GetError().GetLista());
					this.err.SetCodigo("RelConcesionVerificadaUso-DeleteRelConcesionVerificadaUso-1");
					return false;
				}else{	
					CleanRelConcesionVerificadaUso();
					
					return true;	
				}
			}else{
				this.err.SetCodigo("RelConcesionVerificadaUso-DeleteRelConcesionVerificadaUso-2");
				return false;
			}		
		}
		
		public bool SetConcesionVerificada(int? idConcesionVerificada)
		{
			A_idConcesionVerificada = idConcesionVerificada;
			
			return true;
		}
		
		public bool SetFactura(int? idFactura)
		{
			// Unlike SetConcesionVerificada, this rejects null with an error code and keeps the
			// previous invoice id.
			if(idFactura != null)
			{
				A_idFactura = idFactura;
			
				return true;
			}else{
				this.err.SetCodigo("RelConcesionVerificadaUso-SetFactura-1");
				return false;
			}
		}
		
		/// <summary>
		/// CleanRelConcesionVerificadaUso does not reset this value, so the number stays in effect
		/// across later loads and saves.
		/// </summary>
		public bool SetNumTransaccion(int? numTransaccion)
		{
			A_numTransaccion = numTransaccion;
			
			return true;
		}
		
		private bool Existe(int? id)
		{
			ArrayList lista_query = ConsultaBD(id);
					
			if(lista_query.Count > 0)
			{				
				return true;
			}else{				
				return false;
			}
		}		
		
		/// <summary>
		/// The database error list is appended to err after every select, so callers see those
		/// errors beside their own code.
		/// </summary>
		private ArrayList ConsultaBD(int? id)
		{
			// The select and from parts must be set before SetWhere so the query is complete when
			// EjecutaSelect runs.
			Seleccionar();
				
			this.database.SetWhere("id = " + id);

			ArrayList lista_query = this.database.EjecutaSelect();
			
			this.err.AddListaErrores(this.database.GetError().GetLista());
			
			return lista_query;
		}
		
		private void Seleccionar()
		{
			this.database.SetSelect("id, id_concesion_verificada, id_uso, dias_uso, horas_uso, consumo_total, id_factura");
			
			this.database.SetFrom("rel_concesion_verificada_uso", "", "");
		}
		
		public void CleanRelConcesionVerificadaUso()
		{
			A_consumoTotal = null;
			A_diasUso = null;
			A_horasUso = null;
			A_id = null;
			A_idConcesionVerificada = null;
			A_idFactura = null;
			
			this.err.Clean();
		}

		protected RelConcesionVerificadaUso(SerializationInfo info, StreamingContext context)
		{
		}
		
		/// <summary>
		/// Only the two ids are added here, on top of what the base class writes.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
	
			info.AddValue("ConcesionVerificada", A_idConcesionVerificada);
			info.AddValue("IdFactura", A_idFactura);	
		}

	}
}
