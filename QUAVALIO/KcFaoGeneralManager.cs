/*
 * Exposes one KcFaoGeneral crop-coefficient record as SOAP-annotated remoting operations. Because
 * the class derives from MarshalByRefObject, remote callers reach it through a proxy, and all
 * state stays in this server-side instance. Each operation forwards to the wrapped object. Setters
 * return its bool result, the scalar getters turn its nullable values into strings through
 * Utilidades.NuloToString, and the Error, Cultivo, TipoCalculo and ZonaRegadio getters return its
 * objects directly. Load, save and clean act on the same wrapped instance, so values persist
 * across calls to one manager.
 */
using System;
using System.Runtime.Remoting.Metadata; 
using System.Runtime.Remoting.Metadata.W3cXsd2001;


namespace QUAVALIO
{
    [SoapType (XmlNamespace="uri:KcFaoGeneralManager")]
	public partial class KcFaoGeneralManager : System.MarshalByRefObject
    {
		/// <summary>
		/// Assigned only in the constructor and never replaced, so every operation on one manager
		/// shares this instance and its values carry over between calls.
		/// </summary>
		private KcFaoGeneral kc;
        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetError")]
        // Obtiene error
        public QUAVALIO.Error GetError()
        {
            // Returns the wrapped object's Error unchanged; unlike the scalar getters, there is no
            // string conversion.
            return kc.GetError();
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetKc1")]
        // Coeficiente de cultivo Kc1
        public bool SetKc1(double? kc1)
        {
            return kc.SetKc1(kc1);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetKc1")]
        public string GetKc1()
        {
            // The nullable result is converted here so the remote caller always receives a string;
            // the other Kc, Id and Fecha getters follow the same pattern.
            return QUAVALIO.Utilidades.NuloToString(kc.GetKc1());
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetKc2")]
        // Coeficiente de cultivo Kc2
        public bool SetKc2(double? kc2)
        {
            return kc.SetKc2(kc2);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetKc2")]
        public string GetKc2()
        {
            return QUAVALIO.Utilidades.NuloToString(kc.GetKc2());
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetKc3")]
        // Coeficiente de cultivo Kc3
        public bool SetKc3(double? kc3)
        {
            return kc.SetKc3(kc3);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetKc3")]
        public string GetKc3()
        {
            return QUAVALIO.Utilidades.NuloToString(kc.GetKc3());
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetKc4")]
        // Coeficiente de cultivo Kc4
        public bool SetKc4(double? kc4)
        {
            return kc.SetKc4(kc4);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetKc4")]
        public string GetKc4()
        {
            return QUAVALIO.Utilidades.NuloToString(kc.GetKc4());
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetKc5")]
        // Coeficiente de cultivo Kc5
        public bool SetKc5(double? kc5)
        {
            return kc.SetKc5(kc5);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetKc5")]
        public string GetKc5()
        {
            return QUAVALIO.Utilidades.NuloToString(kc.GetKc5());
        }

        public KcFaoGeneralManager()
        {
            // Every method dereferences kc, so this constructor must run before any call.
            kc = new KcFaoGeneral();
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SaveKcFaoGeneral")]
        public bool SaveKcFaoGeneral()
        {
            // Acts on the wrapped instance, which holds whatever the setters or a prior load put
            // there; the bool is its result unchanged.
            return kc.SaveKcFaoGeneral();
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/LoadKcFaoGeneral")]
        public bool LoadKcFaoGeneral(int? id)
        {
            // The id is passed on as given, including null; how a null or unknown id is handled is
            // decided by the wrapped object.
            return kc.LoadKcFaoGeneral(id);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/CleanKcFaoGeneral")]
        public void CleanKcFaoGeneral()
        {
            // Works on the same shared instance, so later getters on this manager reflect its
            // effect.
            kc.CleanKcFaoGeneral();
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetId")]
        // Identificador de la referencia
        public bool SetId(int? id)
        {
            return kc.SetId(id);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetId")]
        public string GetId()
        {
            return QUAVALIO.Utilidades.NuloToString(kc.GetId());
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetFecha1")]
        // Fecha de inicio 1
        public bool SetFecha1(int? p_fecha1)
        {
            // Fecha values travel as int? rather than a date type, so the caller's integer is
            // handed on untouched.
            return kc.SetFecha1(p_fecha1);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetFecha1")]
        public string GetFecha1()
        {
            return QUAVALIO.Utilidades.NuloToString(kc.GetFecha1());
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetFecha2")]
        // Fecha de inicio 2
        public bool SetFecha2(int? p_fecha2)
        {
            return kc.SetFecha2(p_fecha2);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetFecha2")]
        public string GetFecha2()
        {
            return QUAVALIO.Utilidades.NuloToString(kc.GetFecha2());
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetFecha3")]
        // Fecha de inicio 3
        public bool SetFecha3(int? p_fecha3)
        {
            return kc.SetFecha3(p_fecha3);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetFecha3")]
        public string GetFecha3()
        {
            return QUAVALIO.Utilidades.NuloToString(kc.GetFecha3());
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetFecha4")]
        // Fecha de inicio 4
        public bool SetFecha4(int? p_fecha4)
        {
            return kc.SetFecha4(p_fecha4);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetFecha4")]
        public string GetFecha4()
        {
            return QUAVALIO.Utilidades.NuloToString(kc.GetFecha4());
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetFecha5")]
        // Fecha de inicio 5
        public bool SetFecha5(int? p_fecha5)
        {
            return kc.SetFecha5(p_fecha5);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetFecha5")]
        public string GetFecha5()
        {
            return QUAVALIO.Utilidades.NuloToString(kc.GetFecha5());
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetCultivoById")]
        // Cultivo por id
        public bool SetCultivoById(int? id_cultivo)
        {
            // Calls the int? overload of SetCultivo, while SetCultivoByNombre reaches the string
            // overload; the two SOAP actions differ only in which overload C# picks by argument
            // type.
            return kc.SetCultivo(id_cultivo);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetCultivoByNombre")]
        // Cultivo por nombre
        public bool SetCultivoByNombre(string nombre_cultivo)
        {
            return kc.SetCultivo(nombre_cultivo);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetCultivo")]
        public Cultivo GetCultivo()
        {
            // Returns the wrapped Cultivo object as is, not a string.
            return kc.GetCultivo();
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetTipoCalculoById")]
        public bool SetTipoCalculoById(int? id_tipo)
        {
            return kc.SetTipoCalculo(id_tipo);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetTipoCalculo")]
        public TipoCalculo GetTipoCalculo()
        {
            return kc.GetTipoCalculo();
        }
        
        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetTipoCalculoByNombre")]
        public bool SetTipoCalculoByNombre(string nombre_tipo)
        {
            // As with the Cultivo setters, the id and name forms end at one overloaded
            // SetTipoCalculo, chosen by argument type.
            return kc.SetTipoCalculo(nombre_tipo);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetZonaRegadioById")]
        public bool SetZonaRegadioById(int? id_zona)
        {
            return kc.SetZonaRegadio(id_zona);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/SetZonaRegadioByNombre")]
        public bool SetZonaRegadioByNombre(string nombre_zona)
        {
            // A string argument selects the name overload of SetZonaRegadio, and an int? argument
            // selects the id overload.
            return kc.SetZonaRegadio(nombre_zona);
        }

        [SoapMethod(SoapAction = "uri:KcFaoGeneralManager/GetZonaRegadio")]
        public ZonaRegadio GetZonaRegadio()
        {
            // Returns the ZonaRegadio object held by the wrapped instance directly.
            return kc.GetZonaRegadio();
        }
    }
}
