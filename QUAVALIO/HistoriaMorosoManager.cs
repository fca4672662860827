/*
 * Exposes two SOAP remoting calls: one returns a user's HistoriaMoroso records, or the list's
 * error value if the query fails; the other loads one record by id, marks it paid, and saves it.
 */
using System;

namespace QUAVALIO
{
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:HistoriaMorosoManager")]
	public class HistoriaMorosoManager : System.MarshalByRefObject
	{

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:HistoriaMorosoManager/LoadEstadoMorosoById")]
	public object LoadEstadoMorosoById(int id){

		ListaHistoriaMoroso listaHistoriaMoroso = new ListaHistoriaMoroso();
		// The filter must be set before EjecutaSelect runs.
		listaHistoriaMoroso.SetWhere("id_usuario = " + id);
		if(listaHistoriaMoroso.EjecutaSelect())
		{
			HistoriaMoroso[] arrayHistoriaMoroso = listaHistoriaMoroso.LoadHistoriaMoroso();
			return arrayHistoriaMoroso;
		}
		else
		{
			// The return type is object, so callers must check whether they got an array or an
			// error.
			return listaHistoriaMoroso.GetError();
		}
	}
    	

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:HistoriaMorosoManager/Set2PaidHistoriaMoroso")]
	public bool Set2PaidHistoriaMoroso(int id){

		HistoriaMoroso historiaMoroso = new HistoriaMoroso();
		historiaMoroso.LoadHistoriaMoroso(id);
		historiaMoroso.SetPagado(true);
		// Returns only the save's result; the load's outcome is not checked.
		return historiaMoroso.SaveHistoriaMoroso();
	}
    	

	}
}
