/*
 * Exposes water-type records and their prices as SOAP remoting calls. Each call builds a fresh
 * TipoAgua or list object, so no state is shared between calls except the static logger. The load
 * and save calls return the entity on success or that instance's GetError result on failure, so
 * callers must check the returned object's type.
 */
using System;
namespace QUAVALIO
{
	using System;

	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:TipoAguaManager")]
	public class TipoAguaManager: MarshalByRefObject
	{
		public TipoAguaManager() 
		{
		}


		//////////////
		// TipoAgua //
		//////////////

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:TipoAguaManager/LoadTipoAguaById")]
		public Object LoadTipoAguaById(int? id)
		{
			TipoAgua tipoAgua= new TipoAgua();
			// LoadTipoAgua reports success as a bool, and that bool picks whether the caller gets
			// the loaded object or its error.
			if (tipoAgua.LoadTipoAgua(id))
				return tipoAgua;
			else
				return tipoAgua.GetError();
		}//LoadTipoAguaById

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:TipoAguaManager/LoadTipoAguaByNombre")]
		public Object LoadTipoAguaByNombre(string nombre)
		{
			TipoAgua tipoAgua= new TipoAgua();
			if (tipoAgua.LoadTipoAgua(nombre))
				return tipoAgua;
			else
				return tipoAgua.GetError();
		}//LoadTipoAguaByNombre

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:TipoAguaManager/SaveTipoAgua")]
		public Object SaveTipoAgua(string nombre)
		{
			TipoAgua tipoAgua= new TipoAgua();
			// With short-circuit &&, SaveTipoAgua runs only if SetNombre accepted the name, and
			// GetError comes from the same instance either way.
			if(tipoAgua.SetNombre(nombre) && tipoAgua.SaveTipoAgua()) 
				return tipoAgua;
			else
				return tipoAgua.GetError();
		}//SaveTipoAgua

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:TipoAguaManager/UpdateTipoAgua")]
		public Object UpdateTipoAgua(int? id, string nombre)
		{
			TipoAgua tipoAgua= new TipoAgua();
			// The id is set before the name and the save, and any failing step stops the rest.
			if(tipoAgua.SetId(id) && tipoAgua.SetNombre(nombre) &&
				tipoAgua.SaveTipoAgua()) 
				return tipoAgua;
			else
				return tipoAgua.GetError();
		}//UpdateTipoAgua

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:TipoAguaManager/DeleteTipoAgua")]
		public Boolean DeleteTipoAgua(int? id)
		{
			TipoAgua tipoAgua= new TipoAgua();
			// The record must load before it can be deleted, and a load failure returns plain
			// false rather than an error object.
			if (tipoAgua.LoadTipoAgua(id))
				return tipoAgua.DeleteTipoAgua();
			else
				return false;
		}//DeleteTipoAgua


		////////////////
		// PreciosAgua//
		////////////////

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:TipoAguaManager/GetPreciosAgua")]
		public PrecioAgua[] GetPreciosAgua(int idTipoAgua)
		{
			ListaPreciosAgua listaPreciosAgua = new ListaPreciosAgua ();
			_logger.Info("Generado el objeto ListaPreciosAgua");
			// The integer id is joined into the filter text, so an id of 3 gives "id_tipo_agua =
			// 3".
			listaPreciosAgua.SetWhere("id_tipo_agua = " + idTipoAgua);
			_logger.Debug("Asigno el Where de la condicion de precios Agua");
			listaPreciosAgua.SetOrderBy ("tipo_uso");
			_logger.Debug("Asigno el Orden");
			
				listaPreciosAgua.EjecutaSelect();
				_logger.Debug("Ejecuto el Select");
				_logger.Debug("Preparo el vector de precios de Agua");
				PrecioAgua[] preciosAgua = listaPreciosAgua.LoadPreciosAgua ();
    				_logger.Debug("asignado el vector de precios lo devuelvo");
				return preciosAgua;

		}//GetPreciosAgua

		///////////////
		// Aplicacion//
		///////////////

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:TipoAguaManager/GetLista")]
		public Object GetLista(string where) 
		{
			ListaTiposAgua listaTiposAgua = new ListaTiposAgua ();
			// An empty string leaves the list unfiltered, so every row is selected.
			if (where.Length > 0) 
				listaTiposAgua.SetWhere(where);
			if (listaTiposAgua.EjecutaSelect()) 
			{
				TipoAgua[] vecTiposAgua;
				vecTiposAgua=listaTiposAgua.LoadTiposAgua();
				return vecTiposAgua;
			}
			else
				return listaTiposAgua.GetError ();
		}//GetLista

		//variables de clase
		static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("TipoAguaManager");
	}
}
