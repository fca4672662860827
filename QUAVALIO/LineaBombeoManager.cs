/*
 * Exposes one pumping line over .NET Remoting as a SOAP-described object, forwarding every call to
 * a single LineaBombeo held for the life of the manager. Because the class derives from
 * MarshalByRefObject, remote clients call it through a proxy, so values set by one call stay on
 * the server-side instance and are seen by later calls on the same manager. Setters and
 * persistence calls pass on the bool result from the wrapped object. Most getters for nullable
 * numbers go through Utilidades.NuloToString to return strings, while GetError,
 * GetMaterialElementoRed, GetElectrificado and the hierarchy queries return the wrapped object's
 * values without conversion.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace QUAVALIO
{

	/*******************
	 * REMOTING CLASSES
	 */

    [SoapType(XmlNamespace=URI)]
    public partial class LineaBombeoManager : MarshalByRefObject
    {
		/// <summary>
		/// Created once in the constructor and never reassigned here, so every remoted method on
		/// this manager reads and changes the same LineaBombeo.
		/// </summary>
		private LineaBombeo linea;
		/// <summary>
		/// Serves both as the SOAP XML namespace of the type and as the prefix of each SoapAction,
		/// so GetError is published as "uri:LineaBombeoManager/GetError".
		/// </summary>
		const string URI = "uri:LineaBombeoManager";

		public LineaBombeoManager()
		{
			linea = new LineaBombeo();
		}

		[SoapMethod(SoapAction=URI + "/GetError")]
		public Error GetError()
		{
			return linea.GetError();
		}
		[SoapMethod(SoapAction=URI + "/SetId")]
		public bool SetId(int? id)
        {
            return linea.SetId(id);
        }
		
		[SoapMethod(SoapAction=URI + "/GetId")]
        public string GetId()
		{
			// The id is held as a nullable int, and the getter hands the client a string made by
			// Utilidades.NuloToString rather than an int?.
			return Utilidades.NuloToString(linea.GetId());
		}

		[SoapMethod(SoapAction=URI + "/SetDescripcion")]
		public bool SetDescripcion(string p_Descripcion)
        {
            return linea.SetDescripcion(p_Descripcion);
        }

		[SoapMethod(SoapAction=URI + "/GetDescripcion")]
        public string GetDescripcion()
		{
			return linea.GetDescripcion();
		}

		[SoapMethod(SoapAction=URI + "/SetNombre")]
		public bool SetNombre(string p_Nombre)
        {
            return linea.SetNombre(p_Nombre);
        }

		[SoapMethod(SoapAction=URI + "/GetNombre")]
        public string GetNombre()
		{
			return linea.GetNombre();
		}

		[SoapMethod(SoapAction=URI + "/SetTipoLinea")]
		public bool SetTipoLinea(string p_TipoLinea)
        {
            return linea.SetTipoLinea(p_TipoLinea);
        }

		[SoapMethod(SoapAction=URI + "/GetTipoLinea")]
        public string GetTipoLinea()
		{
			return linea.GetTipoLinea();
		}

		[SoapMethod(SoapAction=URI + "/SetLongitud")]
		public bool SetLongitud(int? p_Longitud)
        {
            return linea.SetLongitud(p_Longitud);
        }

		[SoapMethod(SoapAction=URI + "/GetLongitud")]
        public string GetLongitud()
		{
			return Utilidades.NuloToString(linea.GetLongitud());
		}

		[SoapMethod(SoapAction=URI + "/SetPosXNodo")]
		public bool SetPosXNodo(int? p_posx)
        {
            return linea.SetPosXNodo(p_posx);
        }

		[SoapMethod(SoapAction=URI + "/GetPosXNodo")]
        public string GetPosXNodo()
		{
			return Utilidades.NuloToString(linea.GetPosXNodo());
		}

		[SoapMethod(SoapAction=URI + "/SetPosYNodo")]
		public bool SetPosYNodo(int? p_posy)
        {
            return linea.SetPosYNodo(p_posy);
        }

		[SoapMethod(SoapAction=URI + "/GetPosYNodo")]
        public string GetPosYNodo()
		{
			return Utilidades.NuloToString(linea.GetPosYNodo());
		}

		[SoapMethod(SoapAction=URI + "/SetMaterialElementoRed")]
		public bool SetMaterialElementoRed(int? p_material)
        {
            return linea.SetMaterialElementoRed(p_material);
        }

		/// <summary>
		/// The setter takes an int? while this getter returns the MaterialElementoRed object that
		/// linea gives back, so the two calls do not round-trip the same type.
		/// </summary>
		[SoapMethod(SoapAction=URI + "/GetMaterialElementoRed")]
        public MaterialElementoRed GetMaterialElementoRed()
		{
			return linea.GetMaterialElementoRed();
		}

		[SoapMethod(SoapAction=URI + "/GetUnidadGestion")]
		public bool SetUnidadGestion(int? p_UnidadGestion)
        {
            return linea.SetUnidadGestion(p_UnidadGestion);
        }

		[SoapMethod(SoapAction=URI + "/GetPresion")]
        public string GetPresion()
		{
			// Presion is a double?, but the getter returns it to the client as a string through
			// the same NuloToString conversion used for the integer values.
			return Utilidades.NuloToString(linea.GetPresion());
		}

		[SoapMethod(SoapAction=URI + "/SetPresion")]
		public bool SetPresion(double? p_Presion)
        {
            return linea.SetPresion(p_Presion);
        }

		[SoapMethod(SoapAction=URI + "/GetCaudal")]
        public string GetCaudal()
		{
			return Utilidades.NuloToString(linea.GetCaudal());
		}

		[SoapMethod(SoapAction=URI + "/SetCaudal")]
		public bool SetCaudal(double? p_Caudal)
        {
            return linea.SetCaudal(p_Caudal);
        }

		[SoapMethod(SoapAction=URI + "/GetElectrificado")]
		public bool GetElectrificado()
		{
			// The flag is a plain bool, so it is returned as is with no NuloToString conversion.
			return linea.GetElectrificado();
		}

		[SoapMethod(SoapAction=URI + "/SetElectrificado")]
		public bool SetElectrificado(bool p_Electrificado)
        {
            return linea.SetElectrificado(p_Electrificado);
        }
		
		[SoapMethod(SoapAction=URI + "/SetNumeroGrupos")]
		public bool SetNumeroGrupos(int? p_NumeroGrupos)
        {
            return linea.SetNumeroGrupos(p_NumeroGrupos);
        }

		[SoapMethod(SoapAction=URI + "/GetNumeroGrupos")]
        public string GetNumeroGrupos()
		{
			return Utilidades.NuloToString(linea.GetNumeroGrupos());
		}

		[SoapMethod(SoapAction=URI + "/SetPotencia")]
		public bool SetPotencia(int? p_Potencia)
        {
            return linea.SetPotencia(p_Potencia);
        }
			
		[SoapMethod(SoapAction=URI + "/GetPotencia")]
        public string GetPotencia()
		{
			return Utilidades.NuloToString(linea.GetPotencia());
		}

		[SoapMethod(SoapAction=URI + "/SaveLineaBombeo")]
		public bool SaveLineaBombeo()
		{
			// No arguments are passed, so what gets saved comes entirely from the values already
			// set on linea through earlier calls on this manager.
			return linea.SaveLineaBombeo();
		}

		[SoapMethod(SoapAction=URI + "/LoadLineaBombeo")]
		public bool LoadLineaBombeo(int? p_id)
		{
			// Only the id is passed; the loading itself happens inside LineaBombeo, and its bool
			// result is returned unchanged.
			return linea.LoadLineaBombeo(p_id);
		}

		[SoapMethod(SoapAction=URI + "/DeleteLineaBombeo")]
		public bool DeleteLineaBombeo()
		{
			// Like SaveLineaBombeo, this takes no id, so it works from the state linea holds at
			// the time of the call.
			return linea.DeleteLineaBombeo();
		}

	/******************************************************
	 * MÉTODOS HEREDADOS DE SU ASCENDENTE DIRECTO LineaHidraulica 
	 *
	 */
		[SoapMethod(SoapAction=URI + "/DeletePadre")]
		public bool DeletePadre(int? id_papa)
		{
			// Parent and child links are given by the id of the other line and forwarded
			// unchanged; the bool result comes from LineaBombeo.
			return linea.DeletePadre(id_papa);
		}

		[SoapMethod(SoapAction=URI + "/DeleteHijo")]
		public bool DeleteHijo(int? id_hijo)
		{
			return linea.DeleteHijo(id_hijo);
		}

		[SoapMethod(SoapAction=URI + "/SetPadre")]
		public bool SetPadre(int? id_papa)
		{
			return linea.SetPadre(id_papa);
		}

		[SoapMethod(SoapAction=URI + "/SetHijo")]
		public bool SetHijo(int? id_hijo)
		{
			return linea.SetHijo(id_hijo);
		}
		
		[SoapMethod(SoapAction=URI + "/GetPadres")]
		public LineaHidraulica[] GetPadres()
		{
			// The hierarchy queries return LineaHidraulica objects or arrays from linea directly,
			// not strings, unlike the scalar getters above.
			return linea.GetPadres();
		}
		
		[SoapMethod(SoapAction=URI + "/GetCaminoRaiz")]
		public LineaHidraulica[] GetCaminoRaiz()
		{
			return linea.GetCaminoRaiz();
		}
		
		[SoapMethod(SoapAction=URI + "/GetMyNodoRaiz")]
		public LineaHidraulica GetMyNodoRaiz()
		{
			return linea.GetMyNodoRaiz();
		}
		
		[SoapMethod(SoapAction=URI + "/GetHijos")]
		public LineaHidraulica[] GetHijos()
		{
			return linea.GetHijos();
		}
		
		[SoapMethod(SoapAction=URI + "/GetRaices")]
		public LineaHidraulica[] GetRaices()
		{
			return linea.GetRaices();
		}

	/*
	 * MÉTODOS HEREDADOS DE SU ASCENDENTE DIRECTO LineaHidraulica 
	 *
	 ******************************************************/

    }
}
