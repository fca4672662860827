/*
 * Exposes one RelZonaRegadioCultivo instance, created in the constructor, as a remotable SOAP
 * object. Nearly every method forwards straight to that instance, so a client sets fields and then
 * saves, or loads and then reads, with GetError reporting what went wrong. All calls on a manager
 * instance share that one object's state. Nullable scalar getters are returned as strings through
 * Utilidades.NuloToString. GetKcGeneral and GetLista add logic of their own; GetLista does not
 * read the wrapped instance at all.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Runtime.Serialization.Formatters;

namespace QUAVALIO
{
	/// <summary>
	/// Summary description for RelZonaRegadioCultivo manager object
	/// </summary>
	[SoapType(XmlNamespace="uri:RelZonaRegadioCultivoManager")]
	public partial class RelZonaRegadioCultivoManager : System.MarshalByRefObject
	{
		/// <summary>
		/// The wrapped entity holds all state. The order of calls matters: fields set here are what
		/// SaveRelZonaRegadioCultivo writes, and a load overwrites them.
		/// </summary>
		private RelZonaRegadioCultivo rel;
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/GetError")]			
		public Error GetError()
		{
			return rel.GetError();
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/SetId")]			
		public bool SetId(Nullable<int> id)
		{
			return rel.SetId(id);
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/GetId")]			
		public string GetId()
		{
			// The nullable id is turned into text by Utilidades.NuloToString, so SOAP clients get
			// a string, not an int.
			return Utilidades.NuloToString(rel.GetId());
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/SetFecha1")]			
		public bool SetFecha1(Nullable<int> p_fecha1)
		{
			return rel.SetFecha1(p_fecha1);
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/GetFecha1")]			
		public string GetFecha1()
		{
			return Utilidades.NuloToString(rel.GetFecha1());
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/SetFecha2")]			
		public bool SetFecha2(Nullable<int> p_fecha2)
		{
			return rel.SetFecha2(p_fecha2);
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/GetFecha2")]			
		public string GetFecha2()
		{
			return Utilidades.NuloToString(rel.GetFecha2());
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/SetFecha3")]			
		public bool SetFecha3(Nullable<int> p_fecha3)
		{
			return rel.SetFecha3(p_fecha3);
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/GetFecha3")]			
		public string GetFecha3()
		{
			return Utilidades.NuloToString(rel.GetFecha3());
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/SetFecha4")]			
		public bool SetFecha4(Nullable<int> p_fecha4)
		{
			return rel.SetFecha4(p_fecha4);
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/GetFecha4")]			
		public string GetFecha4()
		{
			return Utilidades.NuloToString(rel.GetFecha4());
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/SetFecha5")]			
		public bool SetFecha5(Nullable<int> p_fecha5)
		{
			return rel.SetFecha5(p_fecha5);
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/GetFecha5")]			
		public string GetFecha5()
        {
            return Utilidades.NuloToString(rel.GetFecha5());
        }
        /// <summary>
        /// Both cultivo setters end in overloads of rel.SetCultivo, one by id and one by name. The
        /// separate method names give each overload its own SOAP action.
        /// </summary>
        [SoapMethod(SoapAction = "uri:RelZonaRegadioCultivoManager/SetCultivoById")]
        public bool SetCultivoById(Nullable<int> id_cultivo)
        {
            return rel.SetCultivo(id_cultivo);
        }
        [SoapMethod(SoapAction = "uri:RelZonaRegadioCultivoManager/SetCultivoByNombre")]
        public bool SetCultivoByNombre(string nombre_cultivo)
        {
            return rel.SetCultivo(nombre_cultivo);
        }
        [SoapMethod(SoapAction = "uri:RelZonaRegadioCultivoManager/GetCultivo")]
        public Cultivo GetCultivo()
        {
            return rel.GetCultivo();
        }
		/// <summary>
		/// SetTipoCalculoByNombre below routes to the same SetTipoCalculo overload set, by name
		/// instead of id.
		/// </summary>
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/SetTipoCalculoById")]			
		public bool SetTipoCalculoById(Nullable<int> id_tipo)
		{
			return rel.SetTipoCalculo(id_tipo);
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/GetTipoCalculo")]			
		public TipoCalculo GetTipoCalculo()
		{
			return rel.GetTipoCalculo();
		}
        [SoapMethod(SoapAction = "uri:RelZonaRegadioCultivoManager/SetTipoCalculoByNombre")]
        public bool SetTipoCalculoByNombre(string nombre_tipo)
        {
            return rel.SetTipoCalculo(nombre_tipo);
        }
        [SoapMethod(SoapAction = "uri:RelZonaRegadioCultivoManager/SetZonaRegadioById")]
        public bool SetZonaRegadioById(Nullable<int> id_zona)
        {
            return rel.SetZonaRegadio(id_zona);
        }
        [SoapMethod(SoapAction = "uri:RelZonaRegadioCultivoManager/SetZonaRegadioByNombre")]
        public bool SetZonaRegadioByNombre(string nombre_zona)
        {
            return rel.SetZonaRegadio(nombre_zona);
        }
        [SoapMethod(SoapAction = "uri:RelZonaRegadioCultivoManager/GetZonaRegadio")]
        public ZonaRegadio GetZonaRegadio()
        {
            return rel.GetZonaRegadio();
        }
		/// <summary>
		/// Creating rel here is required, since every forwarding method dereferences it and would
		/// throw NullReferenceException if it were null.
		/// </summary>
		public RelZonaRegadioCultivoManager()
		{
			//Incluida en el constructor la inicialización del objeto rel
			rel = new RelZonaRegadioCultivo();	
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/SaveRelZonaRegadioCultivo")]			
		public bool SaveRelZonaRegadioCultivo()
		{
			return rel.SaveRelZonaRegadioCultivo();
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/LoadRelZonaRegadioCultivo")]			
		public bool LoadRelZonaRegadioCultivo(Nullable<int> id)
		{
			return rel.LoadRelZonaRegadioCultivo(id);
		}
        /// <summary>
        /// Selects the relation by the zone and cultivo id pair instead of by the relation's own
        /// id.
        /// </summary>
        [SoapMethod(SoapAction = "uri:RelZonaRegadioCultivoManager/LoadRelZonaRegadioCultivoBy2Parameters")]
        public bool LoadRelZonaRegadioCultivoBy2Parameters(Nullable<int> id_zona, Nullable<int> id_cultivo)
        {
            return rel.LoadRelZonaRegadioCultivo(id_zona, id_cultivo);
        }
        [SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/CleanRelZonaRegadioCultivo")]			
		public void CleanRelZonaRegadioCultivo()
		{
			rel.CleanRelZonaRegadioCultivo();
		}

        [SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/GetKcGeneral")]			
		public object GetKcGeneral()
		{
			// Both candidate objects are built up front, though the FAO one is used only when the
			// monthly load fails.
			KcMesGeneral kc_mes_general=new KcMesGeneral();
			KcFaoGeneral kc_fao_general=new KcFaoGeneral();
			bool sw;
			// The load is keyed by the relation's current id, so SetId or a load must come first.
			// When both records exist, the monthly one wins.
			sw=kc_mes_general.LoadKcMesGeneral(rel.GetId());
			if (sw==true)
				return kc_mes_general;
			else
			{
				// This is the fallback. If neither load succeeds the result is null, so the caller
				// tells the outcomes apart by the runtime type of the returned object.
				sw=kc_fao_general.LoadKcFaoGeneral(rel.GetId());
				if (sw==true)
					return kc_fao_general;
				else return null;
			}
		}
		[SoapMethod(SoapAction="uri:RelZonaRegadioCultivoManager/GetLista")]			
		public object GetLista()
		{
			ListaRelZonaRegadioCultivo lista = new ListaRelZonaRegadioCultivo();
			// The FROM clause names both tables, so the query is a join of relations against
			// comunidad rows.
			lista.SetFrom("rel_zona_regadio_cultivo, comunidad","","");
			// Keeps only relation rows whose id_zona_agroclimatica matches a comunidad row. A
			// relation matching two comunidad rows yields two result rows.
			lista.SetWhere("rel_zona_regadio_cultivo.id_zona_agroclimatica = comunidad.id_zona_agroclimatica ");
			// The method returns object: a RelZonaRegadioCultivo array on success, or the list's
			// Error when the select fails. Callers must check which type came back.
			if (lista.EjecutaSelect())
			{
				RelZonaRegadioCultivo[] rel_zona_regadio_cultivo=null;
				rel_zona_regadio_cultivo = lista.LoadRelZonaRegadioCultivo();
				return rel_zona_regadio_cultivo;
			}
			else
				return lista.GetError();		
		}

	}
}
