using System;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
	/// <summary>
	/// Exposed through .NET Remoting. Each call builds its own business objects, so no state is
	/// kept between calls.
	/// </summary>
	[SoapType(XmlNamespace="uri:RecorridoManager")]
	public class RecorridoManager : MarshalByRefObject
	{
		/// <summary>
		/// Constructeur de la classe. Construit un objeto de tipo RecorridoManager
		/// </summary>
		public RecorridoManager(){}
		/// <summary>
		/// Recupera un Recorrido de la BD
		/// </summary>
		/// <param name="id">Id del recorrido</param>
		/// <returns>Devuelve el Recorrido, en caso de error un Objeto Error</returns>
		[SoapMethod(SoapAction="uri:RecorridoManager/LoadRecorridoById")]
		public object LoadRecorridoById(int id){
			// The same object is returned on success and supplies the error otherwise, so callers
			// must check the runtime type.
			Recorrido recorrido = new Recorrido();
			if(recorrido.LoadRecorrido(id)){
				return recorrido;
			}
			return recorrido.GetError();
		}
		/// <summary>
		/// Recupera un Recorrido de la BD
		/// </summary>
		/// <param name="nombre">Nombre del Recorrido</param>
		/// <returns>Devuelve el Recorrido, en caso de error un Objeto Error</returns>
		[SoapMethod(SoapAction="uri:RecorridoManager/LoadRecorridoByNombre")]
		public object LoadRecorridoByNombre(string nombre){
			Recorrido recorrido = new Recorrido();
			if(recorrido.LoadRecorrido(nombre)){
				return recorrido;
			}
			return recorrido.GetError();
		}
		/// <summary>
		/// Guarda un Recorrido en la BD
		/// </summary>
		/// <param name="nombre">Nombre del Recorrido que recibimos</param>
		/// <returns>Devuelve el Recorrido recibido, en caso de error un Objeto Error</returns>
		[SoapMethod(SoapAction="uri:RecorridoManager/SaveRecorrido")]
		public object SaveRecorrido(string nombre){
			Recorrido recorrido = new Recorrido();
			recorrido.SetNombre(nombre);
			if(recorrido.SaveRecorrido()){
				return(recorrido);
			}
			else return recorrido.GetError();
		}
		
		/// <summary>
		/// Borra un Recorrido de la BD
		/// </summary>
		/// <param name="id">Id del Recorrido a borrar</param>
		/// <returns>Devuelve true si borra y false si no</returns>
		[SoapMethod(SoapAction="uri:RecorridoManager/DeleteRecorrido")]
		public bool DeleteRecorrido(int id){
			Recorrido recorrido = new Recorrido();
			// Loading first means an unknown id returns false without attempting a delete.
			if(recorrido.LoadRecorrido(id)){
				return recorrido.DeleteRecorrido();
			}
			return false;	
		}
		/// <summary>
		/// Añade un contador a un recorrido
		/// </summary>
		/// <param name="idRecorrido">Id del recorrido al que se añade el contador</param>
		/// <param name="idContador">Id del contador a añadir</param>
		/// <param name="nOrden">Número de orden del contador a añadir</param>
		/// <returns>Devuelve True si se añadió False si no</returns>
		[SoapMethod(SoapAction="uri:RecorridoManager/AddContadorRecorrido")]
		public bool AddContadorRecorrido(int idRecorrido,int idContador, int nOrden){
			CapaNegocioBase CNB= new CapaNegocioBase();
			CNB.database.SetUpdate("rel_recorrido_hidrante");
			string modificaciones="n_orden = n_orden + 1";
			CNB.database.SetModificaciones(modificaciones);
			// Shifts every meter at position nOrden or later up by one before inserting, so the
			// new meter takes a free slot. With orders 1,2,3 and nOrden 2, the old 2 and 3 become
			// 3 and 4, and the new meter is saved as 2.
			CNB.database.SetWhere("id_recorrido = "+idRecorrido+" AND n_orden >= "+nOrden);
			// Only -1 counts as failure. Zero rows changed, as when appending past the last
			// position, still goes on to the insert.
			if(CNB.database.EjecutaUpdate()!=-1){
				RecorridoContador rc= new RecorridoContador();
				rc.SetIdRecorrido(idRecorrido);
				rc.SetIdContador(idContador);
				rc.SetOrden(nOrden);
				// If this save fails, the shift above has already run and the other meters keep
				// their raised positions.
				if(rc.Save()){
					return true;
				}
				else{
					return false;
				}
			}
			else{
				return false;
			}
		}
		/// <summary>
		/// Quitar un contador de un recorrido
		/// </summary>
		/// <param name="id">Id del contador-recorrido que queremos quitar</param>
		/// <param name="idRecorrido">Id del recorrido del que queremos quitar el contador</param>
		/// <param name="nOrden">Número de orden en el recorrido</param>
		/// <returns>Devuelve True si lo quita y False si no</returns>
		[SoapMethod(SoapAction="uri:RecorridoManager/RemoveContadorRecorrido")]
		public bool RemoveContadorRecorrido(int id,int idRecorrido,int nOrden){
			RecorridoContador rc=new RecorridoContador();
			if(rc.LoadContadorRecorrido(id)){
				// The row is deleted before the shift so the strict greater-than test never
				// touches the removed row itself.
				if(rc.Delete()){
					CapaNegocioBase CNB= new CapaNegocioBase();
					CNB.database.SetUpdate("rel_recorrido_hidrante");
					string modificaciones="n_orden = n_orden - 1";
					CNB.database.SetModificaciones(modificaciones);
					// Closes the gap left by the removed meter. The gap is taken from the caller's
					// nOrden, not from the loaded record, so both must describe the same row. With
					// orders 1,2,3,4 and nOrden 2, the old 3 and 4 become 2 and 3.
					CNB.database.SetWhere("id_recorrido = "+idRecorrido+" AND n_orden > "+nOrden);
					if(CNB.database.EjecutaUpdate()!=-1){
						return true;
					}
					else return false;
				}
				else{
					return false;
				}
			}
			else{
				return false;
			}
		}
		/// <summary>
		/// Saca la lista de Contadores pertenecientes a un Recorrido
		/// </summary>
		/// <param name="idRecorrido">Id del recorrido del que sacamos los contadores</param>
		/// <returns>Devuelve la lista de contadores-recorrido, en caso de error un Objeto Error</returns>
		[SoapMethod(SoapAction="uri:RecorridoManager/GetListaContadoresRecorrido")]
		public object GetListaContadoresRecorrido(int idRecorrido){
			ListaRecorridoContador lc = new ListaRecorridoContador();
			lc.SetWhere("id_recorrido = "+idRecorrido);
			// A failed select returns the list's error object instead of an array.
			if(lc.EjecutaSelect()){
				RecorridoContador [] contadores;
				contadores=lc.LoadContadoresRecorrido();
				return contadores;
			}
			return lc.GetError();
		}
		/// <summary>
		/// Saca la lista de Recorridos
		/// </summary>
		/// <returns>Devuelve la lista de Recorridos, en caso de error un Objeto Error</returns>
		[SoapMethod(SoapAction="uri:RecorridoManager/GetLista")]
		public object GetLista(){
			ListaRecorridos lista = new ListaRecorridos();
			// An empty filter selects every route.
			lista.SetWhere("");
			if(lista.EjecutaSelect()){
				Recorrido [] recorridos;
				recorridos = lista.LoadRecorrido();
				return recorridos;
			}
			return lista.GetError();
		}
	}
}
