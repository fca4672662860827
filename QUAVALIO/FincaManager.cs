/*
 * Exposes Finca and Uso records as a remotable object with SOAP attributes. It loads, saves,
 * renames and deletes Finca records, attaches or detaches Uso records, and lists usos with their
 * parcela data. The first constructor call loads five use-type names from XML files into static
 * fields, and GetSuperficieUso compares a uso's tipo against them to pick the table it reads. Most
 * methods return object: the loaded entity on success, otherwise whatever GetError returns, so
 * callers must check the runtime type.
 */
using System;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Collections;
namespace QUAVALIO
{
	[SoapType(XmlNamespace="uri:FincaManager")]
	public class FincaManager : MarshalByRefObject
	{
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("FincaManager");
		/// <summary>
		/// Each holds the denomination read from its *_conf.xml file. Each stays empty until the
		/// first FincaManager is constructed.
		/// </summary>
		private static string tipo_uso_agricola="";
		private static string tipo_uso_ganadero="";
		private static string tipo_uso_industrial="";
		private static string tipo_uso_urbano="";
		private static string tipo_uso_precario="";
		/// <summary>
		/// Set only after all five names are read, so later constructors skip the XML reads.
		/// </summary>
		private static bool check_init=false;
		private static void SetNombresTiposUsos()
		{
			tipo_uso_agricola=Utilidades.GetCadenaXml("UsoAgricola_conf.xml","tipo","denominacion"); 
			tipo_uso_ganadero=Utilidades.GetCadenaXml("UsoGanadero_conf.xml","tipo","denominacion"); 
			tipo_uso_industrial=Utilidades.GetCadenaXml("UsoIndustrial_conf.xml","tipo","denominacion"); 
			tipo_uso_urbano=Utilidades.GetCadenaXml("UsoUrbano_conf.xml","tipo","denominacion"); 
			tipo_uso_precario=Utilidades.GetCadenaXml("UsoPrecario_conf.xml","tipo","denominacion"); 
			check_init=true;
		}
		public FincaManager()
		{
			if(check_init==false)
			{
				SetNombresTiposUsos();
			}
		}	
		
		/// <summary>
		/// A fresh Finca is filled by LoadFinca. On failure its GetError result is sent back
		/// instead of the entity.
		/// </summary>
		[SoapMethod(SoapAction = "uri:FincaManager/LoadFincaById")]
		public object LoadFincaById(int id )	
		{
			Finca f= new Finca();
			if(f.LoadFinca(id))
				return f;
			else
				return f.GetError();
		}
		/// <summary>
		/// Loading first means an unknown id returns the error instead of attempting a delete. On
		/// success the caller gets DeleteFinca's own result.
		/// </summary>
		[SoapMethod(SoapAction = "uri:FincaManager/DeleteFinca")]
		public object DeleteFinca(int id )	
		{
			Finca f= new Finca();
			if(f.LoadFinca(id))
				return f.DeleteFinca();
			else
				return f.GetError();
		}
		[SoapMethod(SoapAction = "uri:FincaManager/LoadFincaByNombre")]
		public object LoadFincaByNombre(string nombre)	
		{
			Finca f= new Finca();
			if(f.LoadFinca(nombre))
				return f;
			else
				return f.GetError();
		}
		/// <summary>
		/// Builds a new Finca with only its name set before saving it.
		/// </summary>
		[SoapMethod(SoapAction = "uri:FincaManager/SaveFinca")]
		public object SaveFinca(string nombre )	
		{
			Finca f= new Finca();
			f.SetNombre(nombre);
			if(f.SaveFinca())
				return f;
			else
				return f.GetError();
		}
		/// <summary>
		/// Returns false with no error detail if either the finca or the uso fails to load.
		/// Otherwise it links the uso to the loaded finca's id and returns SaveUso's result.
		/// </summary>
		[SoapMethod(SoapAction = "uri:FincaManager/AddUsoFinca")]
		public bool AddUsoFinca(int id_uso, int id_finca)	
		{
			Finca f= new Finca();
			if(f.LoadFinca(id_finca))
			{
				Uso u=new Uso();
				if(u.LoadUso(id_uso))
				{
					u.SetFinca(f.GetId());
					return u.SaveUso();

				}
				
			}
			return false;
		}
		[SoapMethod(SoapAction = "uri:FincaManager/DeleteUsoFinca")]
		public object DeleteUsoFinca(int id_uso)	
		{
			Uso u=new Uso();
			if(u.LoadUso(id_uso))
			{
				// Passing null clears the link to a finca. GetUsosWithParcelasSinAsignar selects
				// usos whose id_finca is null.
				u.SetFinca(null);
				if(u.SaveUso())
				{
					return true;

				}

			}
			// Reached when the load or the save fails. Success returns a boxed true, so the return
			// type varies.
			return u.GetError();
		}
		[SoapMethod(SoapAction = "uri:FincaManager/UpdateFinca")]
		public object UpdateFinca(int id, string nombre)	
		{
			Finca f= new Finca();
			// The name is changed only on a record that loaded. A failed load or save both end in
			// GetError.
			if(f.LoadFinca(id))
			{
				f.SetNombre(nombre);
				if(f.SaveFinca())
				{
					return f;

				}
				
			}
			return f.GetError();
		}
		/// <summary>
		/// Agricola and precario types read the superficie column, and the other three read
		/// hect_equiparadas. All matching is by string equality against the configured names, and a
		/// tipo matching none returns "". Only the first row is used. If the query returns no rows,
		/// the ArrayList indexer throws ArgumentOutOfRangeException.
		/// </summary>
		private string GetSuperficieUso(string id, string tipo)
		{
			Configuracion conf=Configuracion.Instance;
			AccesoDB acceso=conf.conexion();
			if(tipo==tipo_uso_agricola)
			{
				acceso.SetSelect("uso_agricola.superficie ");
				acceso.SetFrom("uso_agricola","","");
				acceso.SetWhere("uso_agricola.id_uso = "+ id);
				ArrayList listaRes=acceso.EjecutaSelect();
				Hashtable res=(Hashtable)listaRes[0];
				return res["superficie"].ToString();
		
			}
			else
				if(tipo==tipo_uso_ganadero)
			{
				acceso.SetSelect("uso_ganadero.hect_equiparadas ");
				acceso.SetFrom("uso_ganadero","","");
				acceso.SetWhere("uso_ganadero.id_uso = "+ id);
				ArrayList listaRes=acceso.EjecutaSelect();
				Hashtable res=(Hashtable)listaRes[0];
				return res["hect_equiparadas"].ToString();
			}
			else
				if(tipo==tipo_uso_industrial)
			{
				acceso.SetSelect("uso_industrial.hect_equiparadas ");
				acceso.SetFrom("uso_industrial","","");
				acceso.SetWhere("uso_industrial.id_uso = "+ id);
				ArrayList listaRes=acceso.EjecutaSelect();
				Hashtable res=(Hashtable)listaRes[0];
				return res["hect_equiparadas"].ToString();
			}
			else
				if(tipo==tipo_uso_urbano)
			{
				acceso.SetSelect("uso_urbano.hect_equiparadas ");
				acceso.SetFrom("uso_urbano","","");
				acceso.SetWhere("uso_urbano.id_uso = "+ id);
				ArrayList listaRes=acceso.EjecutaSelect();
				Hashtable res=(Hashtable)listaRes[0];
				return res["hect_equiparadas"].ToString();
			}	
			else
				if(tipo==tipo_uso_precario)
			{
				acceso.SetSelect("uso_precario.superficie ");
				acceso.SetFrom("uso_precario","","");
				acceso.SetWhere("uso_precario.id_uso = "+ id);
				ArrayList listaRes=acceso.EjecutaSelect();
				Hashtable res=(Hashtable)listaRes[0];
				return res["superficie"].ToString();
			}
		
			return "";
		}
		[SoapMethod(SoapAction = "uri:FincaManager/GetUsosWithParcelas")]
		public System.Collections.Hashtable[] GetUsosWithParcelas(int id)	
		{
			Finca f=new Finca();
			// Returned when the finca does not load, so callers get an empty array rather than
			// null.
			Hashtable []vaux= new Hashtable[0]; 
			if(f.LoadFinca(id))
			{
				Configuracion conf=Configuracion.Instance;
				AccesoDB acceso=conf.conexion();
				acceso.SetSelect("distinct uso.id, uso.tipo, parcela.parcela, parcela.poligono, parcela.subparcela, municipio.codigo_catastral as cod_mun, provincia.codigo_catastral as cod");

				acceso.SetFrom("uso, parcela, finca, municipio, provincia","","");
				// Joins each uso to its parcela, the parcela's municipio and that municipio's
				// provincia, restricted to the loaded finca.
				acceso.SetWhere("uso.id_finca = "+ f.GetId()+ " AND provincia.id = municipio.id_provincia AND finca.id = uso.id_finca AND uso.id_parcela = parcela.id and municipio.id = parcela.id_municipio " );
				acceso.SetOrderBy("uso.id");
				ArrayList usosp=acceso.EjecutaSelect();
				Hashtable []usos= new Hashtable[usosp.Count]; 
				for(int i=0;i<usosp.Count;i++)
				{
					Hashtable ht=(Hashtable)usosp[i];
					Hashtable uso=new Hashtable();
					
					uso["id"]= ht["id"];
					uso["tipo"]= ht["tipo"];
					// The province code and municipio code are joined directly, then poligono,
					// parcela and subparcela follow, separated by hyphens. For example, cod "28",
					// cod_mun "079", poligono 5, parcela 12 and subparcela "a" give
					// "28079-5-12-a". The key is spelled cod_castratal, and clients must use that
					// spelling.
					uso["cod_castratal"]= ht["cod"].ToString()+ht["cod_mun"]+"-"+ht["poligono"]+"-"+ht["parcela"]+"-"+ht["subparcela"];
					// Each row triggers one more query to fetch its surface value.
					uso["superficie"]=GetSuperficieUso(ht["id"].ToString(),ht["tipo"].ToString());
					usos[i]=uso;
				}
				return usos;
			}
			return vaux;
			
		}	
		[SoapMethod(SoapAction = "uri:FincaManager/GetUsosWithParcelasSinAsignar")]
		public System.Collections.Hashtable[] GetUsosWithParcelasSinAsignar()
		{
			Hashtable []vaux= new Hashtable[0]; 
			
			Configuracion conf=Configuracion.Instance;
			AccesoDB acceso=conf.conexion();
			// This select has no distinct and does not alias the municipio code. The rows are
			// returned as EjecutaSelect builds them, with only a superficie entry added.
			acceso.SetSelect("uso.id, uso.tipo, parcela.parcela, parcela.poligono, parcela.subparcela, municipio.codigo_catastral, provincia.codigo_catastral as cod");

			acceso.SetFrom("uso, parcela,  municipio, provincia","","");
			acceso.SetWhere("uso.id_finca is null and provincia.id = municipio.id_provincia AND uso.id_parcela = parcela.id and municipio.id = parcela.id_municipio " );
			acceso.SetOrderBy("uso.id");
			ArrayList usosp=acceso.EjecutaSelect();
			Hashtable []usos= new Hashtable[usosp.Count]; 
			Hashtable ht;
			for(int i=0;i<usosp.Count;i++)
			{
				ht=(Hashtable)usosp[i];
				ht["superficie"]=GetSuperficieUso(ht["id"].ToString(),ht["tipo"].ToString());
				usos[i]=ht;
			}
			return usos;
		}			
		
		[SoapMethod(SoapAction = "uri:FincaManager/GetLista")]
		public object GetLista(string where)
		{
			// The caller's where text is logged and handed unchanged to ListaFincas as its filter.
			_logger.Info("Entro en GetLista condicio "+where);
			ListaFincas lf = new ListaFincas();
			lf.SetWhere(where);
			lf.EjecutaSelect();
			_logger.Debug("cargar en el vector las fincas ");
			Finca []lfi=lf.LoadFinca();
			// A null array from LoadFinca is treated as no matches, and the list's error is
			// returned instead.
			if(lfi!=null) 
			{
				_logger.Debug("devuelvo fincas porque existen");
				return lfi;	
			}
			else {
				_logger.Debug("No existen fincas");
				return lf.GetError();
			}
			
		}
	}
}
