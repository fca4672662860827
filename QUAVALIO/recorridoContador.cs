/*
 * Represents one row of rel_recorrido_hidrante, which links a route to a hydrant point with an
 * order number, plus the point's name. Every load path ends in EscribirAtributos, which parses the
 * row's columns and then fetches the name through PuntoHidranteManager. Save inserts a new row and
 * keeps the generated id, while Delete removes rows by route and point and then zeroes the ids and
 * order. Database failures are copied into err from the shared database object.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;
namespace QUAVALIO
{
    [Serializable]
    public class RecorridoContador : CapaNegocioBase, ISerializable
    {
       //para los select que solo me retornan n filas
       const int filas_seleccionadas=1;
       int A_id =0;
       int A_idRecorrido=0;
	   int A_nOrden=0;
       int A_idpuntohidrante=0;
	   string A_nombreContador="";
       public RecorridoContador()
		{
		}
		public bool LoadContadorRecorrido (int idrecorrido, int idpuntohidrante)
		{
			ArrayList array;
			Hashtable hash_valores;
			// Returns false without querying when either id is zero or negative.
			if (idrecorrido<=0 || idpuntohidrante<=0)return false;
			database.SetSelect("id, id_recorrido, id_pto_hidrante, n_orden");
			database.SetFrom("rel_recorrido_hidrante","","");
			database.SetWhere("id_recorrido = " + idrecorrido + " and id_pto_hidrante="+idpuntohidrante);
			array = database.EjecutaSelect();
			// Select errors are appended to err before parsing, whether or not a row came back.
			err.AddListaErrores(database.GetError().GetLista());
			try
			{
				
				// Any exception while reading or parsing the result, such as an empty result or a
				// missing column, makes this return false instead of propagating.
				hash_valores = Utilidades.LeerArray(array);
				if(!EscribirAtributos(hash_valores)) return false;
				return true;
			}
			catch
			{
				return false;
			}
		}
		public bool LoadContadorRecorrido (int id)
		{
			ArrayList array;
			Hashtable hash_valores;
			if (id<=0)return false;
			database.SetSelect("id, id_recorrido, id_pto_hidrante, n_orden");
			database.SetFrom("rel_recorrido_hidrante","","");
			database.SetWhere("id = " + id);
			array = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			try
			{
				
				hash_valores = Utilidades.LeerArray(array);
				if(!EscribirAtributos(hash_valores)) return false;
				return true;
			}
			catch
			{
				return false;
			}
		}
		public bool LoadContadorRecorrido (Hashtable  datos)
		{
			// Unlike the other overloads there is no try here, so a missing key or non-numeric
			// value throws, and the result is always true.
			EscribirAtributos(datos);
			return true;
		}
		private bool EscribirAtributos (Hashtable hash_valores)
		{
			// Each value goes through ToString and int.Parse, so the table needs the keys id,
			// id_recorrido, id_pto_hidrante and n_orden.
			A_id = int.Parse(hash_valores["id"].ToString());
			A_idRecorrido = int.Parse(hash_valores["id_recorrido"].ToString());
			A_idpuntohidrante= int.Parse(hash_valores["id_pto_hidrante"].ToString());
			A_nOrden=int.Parse(hash_valores["n_orden"].ToString());
            // The name lookup uses the id_pto_hidrante just parsed, so that field must be set
            // before this point.
            PuntoHidranteManager phm= new PuntoHidranteManager();
            PuntoHidrante c = (PuntoHidrante)phm.LoadPuntoHidrante(A_idpuntohidrante);
            A_nombreContador=c.GetNombre();
			return true;
		}

		public int GetIdContadorRecorrido () { return A_id; }
		public int GetIdContador () { return A_idpuntohidrante; }
		public int GetIdRecorrido () { return A_idRecorrido; }
		public int GetOrden () { return A_nOrden; }
		public string GetNombreContador() { return A_nombreContador; }
		public bool SetIdRecorrido (int idRecorrido)
		{
			A_idRecorrido = idRecorrido;
			return true;
		}
		public bool SetIdContador (int idPuntoHidrante)
		{
			A_idpuntohidrante = idPuntoHidrante;
			return true;
		}
		public bool SetIdRecorridoContador (int id)
		{
			A_id = id;
			return true;
		}
		public bool SetOrden (int orden)
		{
			A_nOrden = orden;
			return true;
		}
		public bool SetNombreContador(string value)
		{
			A_nombreContador=value;
			return true;
		}
		public bool Save()
		{
			// Save only ever inserts; for example an order of 0 returns false without touching the
			// database.
			if (A_idpuntohidrante > 0 && A_idRecorrido > 0  && A_nOrden>0){
				return Insertar ();
			}
			return false;
		}
		private bool Insertar()
		{
			database.SetInsert ("rel_recorrido_hidrante");
			string campos = "id_pto_hidrante, id_recorrido, n_orden";
			database.SetInsertCampos (campos);

			// Values follow the same order as campos.
			string valores = A_idpuntohidrante + "," + A_idRecorrido + "," + A_nOrden;
			database.SetInsertValores (valores);

			A_id = database.EjecutaInsert ();
			// A failed insert yields -1, which is reset to 0 so the object never keeps a negative
			// id.
			if (A_id == -1){
				err.AddListaErrores (database.GetError().GetLista());
				A_id = 0;
				return false;
			}
			return true;
		}
		public bool Delete()
		{
			if (A_idpuntohidrante > 0 &&  A_idRecorrido > 0){
				return Borrar();
			}
			return false;
		}
		private bool Borrar ()
		{
			database.SetDelete ("rel_recorrido_hidrante");
			// Matches on route and point rather than on id, so every row with that pair is
			// removed.
			database.SetWhere ("id_recorrido = " + A_idRecorrido + " AND id_pto_hidrante = " + A_idpuntohidrante);
			if (database.EjecutaDelete() == -1)	{
				err.AddListaErrores (database.GetError().GetLista());
				err.SetCodigo ("RecorridoContador-DeleteContadorRecorrido-1");
				return false;
			}else{
				// The name field is left as it was after a successful delete.
				A_idpuntohidrante=0;
				A_idRecorrido=0; 
				A_id=0;
				A_nOrden=0;
				return true;
			}
		}
		/// <summary>
		/// Writes the five fields under fixed names, including the point name loaded with the row.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Id", A_id);
			info.AddValue("IdPuntoHidrante", A_idpuntohidrante);
			info.AddValue("IdRecorrido",A_idRecorrido);
			info.AddValue("Orden", A_nOrden);
			info.AddValue("NombreContador", A_nombreContador);
		}
    }

}
