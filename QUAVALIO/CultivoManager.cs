using System;
using System.Collections;

namespace QUAVALIO
{
	/// <summary>
	/// Servicio remoto para la gestion de cultivos.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:CultivoManager")]
		public class CultivoManager : MarshalByRefObject
	{
		/// <summary>
		/// Constructor de la clase
		/// </summary>
		public CultivoManager()
		{
		}

		/// <summary>
		/// Funcion para buscar un cultivo con determinado ID
		/// </summary>
		/// <param name="idCultivo">id del cultivo</param>
		/// <returns>Objeto cultivo o ArrayList de error</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CultivoManager/LoadCultivoById")]
			public object LoadCultivoById(int idCultivo)
		{			
			Cultivo cultivo=new Cultivo();
			if (cultivo.LoadCultivo(idCultivo))
				return cultivo;
			else
				return cultivo.GetError();
		}
	
		/// <summary>
		/// Funcion para buscar un cultivo con un determinado nombre
		/// </summary>
		/// <param name="nombre">nombre del cultivo</param>
		/// <returns>Objeto cultivo o Arraylist de error</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CultivoManager/LoadCultivoByNombre")]
			public object LoadCultivoByNombre(string nombre)
		{			
			Cultivo cultivo=new Cultivo();
			if (cultivo.LoadCultivo(nombre))
				return cultivo;
			return cultivo.GetError();		
		}

		/// <summary>
		/// Funcion para guardar un cultivo
		/// </summary>
		/// <param name="nombre">nombre del tipo de cultivo</param>
		/// <param name="descripcion">descripcion del cultivo</param>
		/// <param name="idPac">id de los PAC del cultivo</param>
		/// <returns>Objeto cultivo o Arraylist de error</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CultivoManager/SaveCultivo")]
			public object SaveCultivo(string nombre, string descripcion, string idPac) 
		{
			Cultivo cultivo=new Cultivo();
			if (cultivo.SetNombre(nombre) && cultivo.SetDescripcion(descripcion) 
				&& cultivo.SetIdPac(idPac))
				if (cultivo.SaveCultivo())
					return cultivo;
			return cultivo.GetError();
		}
		
		/// <summary>
		/// Funcion para actualizar un cultivo
		/// </summary>
		/// <param name="id">id del cultivo</param>
		/// <param name="nombre">nombre del tipo de cultivo</param>
		/// <param name="descripcion">descripcion del cultivo</param>
		/// <param name="idPac">id de los PAC del cultivo</param>
		/// <returns>Objeto cultivo o Arraylist de error</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CultivoManager/UpdateCultivo")]
			public object UpdateCultivo(int id, string nombre, string descripcion, string idPac) 
		{
			Cultivo cultivo=new Cultivo();
			if (cultivo.SetId(id) && cultivo.SetNombre(nombre) && cultivo.SetDescripcion(descripcion) 
				&& cultivo.SetIdPac(idPac))
				if (cultivo.SaveCultivo())
					return cultivo;
			return cultivo.GetError();
		}
		
		/// <summary>
		/// Elimina el Cultivo de la base de datos
		/// </summary>
		/// <param name="id">id del cultivo</param>
		/// <returns>true si se elimina correctamente</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CultivoManager/DeleteCultivo")]
			public bool DeleteCultivo(int id)
		{
			Cultivo cultivo=new Cultivo();
			if(cultivo.LoadCultivo(id))
				return cultivo.DeleteCultivo();
			return false;
		}
		
		/// <summary>
		/// CUltivos que existen en una estacion
		/// </summary>
		/// <returns>Array de resultado o array de error</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CultivoManager/GetCultivosByEstacionComunidad")]
		public object GetCultivosByEstacionComunidad()
		{
			CapaNegocioBase capa=new CapaNegocioBase();
			capa.database.SetSelect("rel_estacion_cultivo.id_estacion, rel_estacion_cultivo.id_cultivo, cultivo.nombre");
			string aux="rel_estacion_cultivo, cultivo, estacion, comunidad";
			capa.database.SetFrom(aux, "", "");
			string aux2="rel_estacion_cultivo.id_cultivo = cultivo.id ";
			aux2+=" and estacion.id = rel_estacion_cultivo.id_estacion ";
            aux2+=" and comunidad.id_estacion = estacion.id ";
			capa.database.SetWhere(aux2);
			ArrayList lista=capa.database.EjecutaSelect();
			return lista;
		}

		/// <summary>
		/// Obtiene una lista de Kcs de un cultivo
		/// </summary>
		/// <param name="idCultivo">id del cultivo</param>
		/// <returns>array de resultados o de error</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CultivoManager/GetKcsCultivoByEstacionComunidad")]
		public object	GetKcsCultivoByEstacionComunidad(int idCultivo)
		{
			CapaNegocioBase capa=new CapaNegocioBase();
			ArrayList lista=new ArrayList();
			string aux="rel_estacion_cultivo.id_estacion, rel_estacion_cultivo.id_cultivo, ";
			aux+="rel_estacion_cultivo.fecha1, rel_estacion_cultivo.fecha2, ";
			aux+="rel_estacion_cultivo.fecha3, rel_estacion_cultivo.fecha4, ";
			aux+="rel_estacion_cultivo.fecha5, rel_estacion_cultivo.fecha6, ";
			aux+="rel_estacion_cultivo.kc_i, rel_estacion_cultivo.kc_m, ";
			aux+="rel_estacion_cultivo.krd_ma, rel_estacion_cultivo.krd_mb, ";
			aux+="rel_estacion_cultivo.krd_f, rel_estacion_cultivo.kc_f ";
			capa.database.SetSelect(aux);
			string aux2="rel_estacion_cultivo, cultivo, estacion, comunidad";
			capa.database.SetFrom(aux2, "", "");
			string aux3="rel_estacion_cultivo.id_cultivo = cultivo.id ";
			aux3+=" and estacion.id = rel_estacion_cultivo.id_estacion ";
			aux3+=" and comunidad.id_estacion = estacion.id ";
			aux3+=" and rel_estacion_cultivo.id_cultivo = "+idCultivo;
			capa.database.SetWhere(aux3);
			lista=capa.database.EjecutaSelect();
			return lista;
		}

		/// <summary>
		/// Obtiene una lista de cultivos
		/// </summary>
		/// <param name="where">condiciones de la lista</param>
		/// <returns>Lista de cultivos</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CultivoManager/GetLista")]
			public Cultivo[] GetLista(string where)
		{
			ListaCultivos lista=new ListaCultivos();
			if(where.Length>0)
				lista.SetWhere(where);
			lista.EjecutaSelect();
			return lista.LoadCultivo();
		}

		/// <summary>
		/// Transaccion para CultivoManager
		/// </summary>
		/// <param name="idCultivo">id del cultivo</param>
		/// <param name="numTransaccion">numero de la transaccion</param>
		/// <returns>true o false</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CultivoManager/EjecutaTransaccion")]
			public bool EjecutaTransaccion(int idCultivo, int numTransaccion)
		{
			Cultivo cultivo=new Cultivo();
			cultivo.LoadCultivo(idCultivo);
			return cultivo.EjecutaTransaccion(numTransaccion);
		}
	}
}
