namespace QUAVALIO
{
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Metadata;

///<summary>IncidenciaContadorTomaManager Master File</summary>
[SoapType(XmlNamespace="uri:IncidenciaContadorTomaManager")]
public class IncidenciaContadorTomaManager: MarshalByRefObject
{


	#region public methods
	///<summary>
	///It loads a IncidenciaContadorToma
	///</summary>
	///<returns>
	///The IncidenciaContadorToma instance if success, an error otherwise.
	///</returns>
	[SoapMethod(SoapAction="uri:IncidenciaContadorTomaManager/LoadIncidenciaContadorToma")]
	public object LoadIncidenciaContadorToma(int? id)
	{
		IncidenciaContadorToma a = new IncidenciaContadorToma();

		// The return type is object so one call can carry either the loaded instance or the error;
		// callers must check which type they received.
		return a.LoadIncidenciaContadorToma(id)?(object)a:(object)a.GetError();
	}


	///<summary>
	///It updates an IncidenciaContadorToma
	///</summary>
	///<returns>
	///The IncidenciaContadorToma instance if success, an error otherwise.
	///</returns>
	[SoapMethod(SoapAction="uri:IncidenciaContadorTomaManager/UpdateIncidenciaContadorToma")]
	public object UpdateIncidenciaContadorToma(
		int id_incidencia,
		int id_contador, String Fecha, String Nombre, String Descripcion)
	{
		IncidenciaContadorToma a = new IncidenciaContadorToma();

		// Update only writes over an incidencia that loads; a missing id returns the load error
		// and nothing is saved.
		if(a.LoadIncidenciaContadorToma(id_incidencia)) {
			a = InsertarSet(a, id_contador, Fecha, Nombre, Descripcion);
			if(a.SaveIncidenciaContadorToma()) {
				return a;
			}
		}
		return a.GetError();
	}


	///<summary>
	///It deletes an IncidenciaContadorToma
	///</summary>
	///<returns>
	///true if success, false otherwise.
	///</returns>
	[SoapMethod(SoapAction="uri:DeleteIncidenciaContadorTomaManager/DeleteIncidenciaContadorToma")]
	public bool DeleteIncidenciaContadorToma(int id)
	{
		IncidenciaContadorToma a = new IncidenciaContadorToma();
		// A failed load and a failed delete both give false, so the caller cannot tell them apart.
		return a.LoadIncidenciaContadorToma(id)?a.DeleteIncidenciaContadorToma():false;
	}


	///<summary>
	///It saves a IncidenciaContadorToma
	///</summary>
	///<returns>
	///The IncidenciaContadorToma instance if success, an error otherwise.
	///</returns>
	[SoapMethod(SoapAction="uri:IncidenciaContadorTomaManager/SaveIncidenciaContadorToma")]
	public object SaveIncidenciaContadorToma(int id_contador, String Fecha, String Nombre, String Descripcion)
	{
		IncidenciaContadorToma a = new IncidenciaContadorToma();
		// Nothing is loaded first, so every call inserts a new incidencia.
		a = InsertarSet(a, id_contador, Fecha, Nombre, Descripcion);
		
		return a.SaveIncidenciaContadorToma()?(object)a:(object)a.GetError();
	}

	///<summary>
	///It permite realizar en un método independiente el set para luego reutilizarlo en cualquier método
	///</summary>
	///<returns>
	///Devuelve un IncidenciaContadorToma
	///</returns>
	private IncidenciaContadorToma InsertarSet(IncidenciaContadorToma incidencia, int id_contador, String Fecha, String Nombre, String Descripcion)
	{

		incidencia.SetNombre(Nombre);
		incidencia.SetDescripcion(Descripcion);
		incidencia.SetContadorToma(id_contador);
		// An empty Fecha leaves the date unchanged (on update, the loaded value stays); a null
		// Fecha throws here, and a non-empty one that DateTime.Parse rejects throws
		// FormatException rather than returning an error.
		if(Fecha.Length>0){
			incidencia.SetFecha(DateTime.Parse(Fecha));
		}

		return incidencia;
	}

	#endregion
}


}
