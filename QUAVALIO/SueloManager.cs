/*
 * Exposes soil-record operations as a remotable SOAP service: each operation creates a fresh Suelo
 * or ListaSuelos, hands loading, field setting, saving or querying to it, and returns either the
 * resulting object or that object's GetError result. Because every return type is object, callers
 * must check the runtime type to tell success from failure. No state is kept between calls.
 */
using System;

namespace QUAVALIO {
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:SueloManager")]
	public class SueloManager : System.MarshalByRefObject
	{
		public SueloManager()
		{
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:SueloManager/LoadSueloById")]
		public object LoadSueloById(int? id) {
			Suelo s = new Suelo();
			
			// On failure the error comes from the same Suelo instance that attempted the load.
			if (s.LoadSuelo(id))
				return s;
			else 
				return s.GetError();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:SueloManager/LoadSueloByNombre")]
		public object LoadSueloByNombre(string nombre) {
			Suelo s = new Suelo();
			
			if (s.LoadSuelo(nombre))
				return s;
			else 
				return s.GetError();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:SueloManager/SaveSuelo")]
		public object SaveSuelo(string unidad, string capacidad, string nombre,
					string puntoMarchitez, string profundidad, string roAparente,
					string salinidad, string volElemGruesos, double? crad
					) {
			Suelo s = new Suelo();

			
			// The && chain short-circuits, so the first setter returning false skips the remaining
			// setters and the save.
			if( s.SetUnidad(unidad) && 
				s.SetCapacidad(capacidad) && 	
				s.SetNombre(nombre)	&&
				s.SetPuntoMarchitez(puntoMarchitez) &&
				s.SetProfundidad(profundidad) &&
				s.SetRoAparente(roAparente) &&
				s.SetSalinidad(salinidad) &&
				s.SetVolElemGruesos(volElemGruesos) &&
				s.SetCrad(crad)
			)
				if (s.SaveSuelo())
					return s;
			
			// Reached both when a setter fails and when SaveSuelo returns false.
			return s.GetError();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:SueloManager/UpdateSuelo")]
		public object UpdateSuelo(int? id, string unidad, string capacidad, string nombre,
					string puntoMarchitez, string profundidad, string roAparente,
					string salinidad, string volElemGruesos, double? crad
					) {
			Suelo s = new Suelo();

			
			// Same sequence as SaveSuelo with SetId first; it still persists through SaveSuelo.
			if( s.SetId(id) && 
				s.SetUnidad(unidad) && 
				s.SetCapacidad(capacidad) && 	
				s.SetNombre(nombre)	&&
				s.SetPuntoMarchitez(puntoMarchitez) &&
				s.SetProfundidad(profundidad) &&
				s.SetRoAparente(roAparente) &&
				s.SetSalinidad(salinidad) &&
				s.SetVolElemGruesos(volElemGruesos) &&
				s.SetCrad(crad)
			)
				if (s.SaveSuelo())
					return s;
			
			return s.GetError();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:SueloManager/GetLista")]
		public object GetLista(string where) {
			ListaSuelos lsu = new ListaSuelos();

			// The caller's where text is passed on unchanged, before EjecutaSelect runs.
			lsu.SetWhere(where);
			
			if (lsu.EjecutaSelect()) {
				// LoadSuelos is called only after EjecutaSelect succeeds.
				Suelo[] ls = lsu.LoadSuelos();
				
				return ls;
			}
			else				
				return lsu.GetError();
		}
	}//fin clase
}//fin namespace
