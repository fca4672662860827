/*
 * Exposes one LineaEmbalse object to remote callers over .NET Remoting with SOAP metadata, so each
 * call on a client proxy runs in the hosting process. Every public method forwards to the private
 * linea instance and returns its result unchanged, so all calls through one manager instance read
 * and change the same object state. Getters over nullable integers pass them through
 * Utilidades.NuloToString and return strings, while the other getters return the wrapped object's
 * own types.
 */
using System;
using System.Runtime.Remoting.Metadata;
using QUAVALIO;

namespace QUAVALIO
{
	// Objeto que se publica. Sirve de interfaz con LineaEmbalse (alias Embalse)
	[SoapType(XmlNamespace="uri:LineaEmbalseManager")]
	public partial class LineaEmbalseManager : MarshalByRefObject
	{
		/// <summary>
		/// Created once in the constructor and never replaced, so its state lasts as long as this
		/// remote object lives on the server.
		/// </summary>
		private LineaEmbalse linea;
		public LineaEmbalseManager() {
			linea = new LineaEmbalse();
		}

		/// <summary>
		/// The SoapAction value identifies this method in SOAP messages. Every method below follows
		/// the same uri:LineaEmbalseManager/MethodName pattern, so an added or renamed method needs
		/// its own distinct action string.
		/// </summary>
		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetError")]
		public Error GetError() {
			return linea.GetError();
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SetId")]		
		public bool SetId(int? id) {
			return linea.SetId(id);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetId")]
		public string GetId() {
			// Remote clients receive the id as a string here, even though SetId takes an int?.
			return Utilidades.NuloToString(linea.GetId());
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SetDescripcion")]
		public bool SetDescripcion(string p_Descripcion) {
			return linea.SetDescripcion(p_Descripcion);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetDescripcion")]
		public string GetDescripcion() {
			return linea.GetDescripcion();
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SetNombre")]
		public bool SetNombre(string p_Nombre) {
			return linea.SetNombre(p_Nombre);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetNombre")]
		public string GetNombre() {
			return linea.GetNombre();
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SetTipoLinea")]
		public bool SetTipoLinea(string p_TipoLinea) {
			return linea.SetTipoLinea(p_TipoLinea);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetTipoLinea")]
		public string GetTipoLinea() {
			return linea.GetTipoLinea();
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SetLongitud")]
		public bool SetLongitud(int? p_Longitud) {
			return linea.SetLongitud(p_Longitud);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetLongitud")]
		public string GetLongitud() {
			return Utilidades.NuloToString(linea.GetLongitud());
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SetPosXNodo")]
		public bool SetPosXNodo(int? p_posx) {
			return linea.SetPosXNodo(p_posx);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetPosXNodo")]
		public string GetPosXNodo() {
			return Utilidades.NuloToString(linea.GetPosXNodo());
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SetPosYNodo")]
		public bool SetPosYNodo(int? p_posy) {
			return linea.SetPosYNodo(p_posy);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetPosYNodo")]
		public string GetPosYNodo() {
			return Utilidades.NuloToString(linea.GetPosYNodo());
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetElementoRed")]
		public ElementoRed GetElementoRed() {
			return linea.GetElementoRed();
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SetMaterialElementoRed")]
		public bool SetMaterialElementoRed(int? p_material) {
			return linea.SetMaterialElementoRed(p_material);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetMaterialElementoRed")]
		public MaterialElementoRed GetMaterialElementoRed() {
			return linea.GetMaterialElementoRed();
		}
		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SetUnidadGestion")]
		public bool SetUnidadGestion(int? p_UnidadGestion) {
			return linea.SetUnidadGestion(p_UnidadGestion);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetUnidadGestion")]
		public int? GetUnidadGestion() {
			// Unlike GetId, GetLongitud and the position getters, this returns the int? directly,
			// without going through Utilidades.NuloToString.
			return linea.GetUnidadGestion();
		}

		/// <summary>
		/// Acts on whatever state earlier setter or load calls through this same manager instance
		/// left in linea. The boolean result comes straight from LineaEmbalse.
		/// </summary>
		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SaveLineaEmbalse")]
		public bool SaveLineaEmbalse() {
			return linea.SaveLineaEmbalse();
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/LoadLineaEmbalse")]
		public bool LoadLineaEmbalse(int? p_id) {
			return linea.LoadLineaEmbalse(p_id);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/DeleteLineaEmbalse")]
		public bool DeleteLineaEmbalse() {
			return linea.DeleteLineaEmbalse();
		}

		/// <summary>
		/// Parent and child links are passed as nullable ids. DeletePadre, DeleteHijo, SetPadre and
		/// SetHijo only relay the id and the boolean result, and LineaEmbalse does all the work.
		/// </summary>
		[SoapMethod(SoapAction="uri:LineaEmbalseManager/DeletePadre")]
		public bool DeletePadre(int? id_papa) {
			return linea.DeletePadre(id_papa);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/DeleteHijo")]
		public bool DeleteHijo(int? id_hijo) {
			return linea.DeleteHijo(id_hijo);
		}
		
		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SetPadre")]
		public bool SetPadre(int? id_papa) {
			return linea.SetPadre(id_papa);
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/SetHijo")]
		public bool SetHijo(int? id_hijo) {
			return linea.SetHijo(id_hijo);
		}
	
		/// <summary>
		/// These hierarchy queries return LineaHidraulica objects or arrays exactly as LineaEmbalse
		/// produces them, so a null or empty result reaches the remote caller unchanged.
		/// </summary>
		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetPadres")]
		public LineaHidraulica[] GetPadres() {
			return linea.GetPadres();
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetCaminoRaiz")]
		public LineaHidraulica[] GetCaminoRaiz() {
			return linea.GetCaminoRaiz();
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetMyNodoRaiz")]
		public LineaHidraulica GetMyNodoRaiz() {
			return linea.GetMyNodoRaiz();
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetHijos")]
		public LineaHidraulica[] GetHijos() {
			return linea.GetHijos();
		}

		[SoapMethod(SoapAction="uri:LineaEmbalseManager/GetRaices")]
		public LineaHidraulica[] GetRaices() {
			return linea.GetRaices();
		}

	}
}
