/*
 * Stores a pipe line's capacity and diameter, and only accepts a capacity whose size, decimal part
 * and upper bound fit limits read from an XML file. The first constructor call loads those limits
 * into static fields shared by every instance, and SetCapacidad checks them, setting an error code
 * on err when the value is rejected.
 */
using System;

namespace QUAVALIO {
	public class LineaTuberia:LineaHidraulica {	
		protected double? A_Capacidad, A_Diametro;
		private static int? A_Capacidad_Tamanyo, A_Capacidad_PDecimal, A_Capacidad_RSuperior;
		/// <summary>
		/// Static flag, so the XML file is read once per process rather than once per instance.
		/// </summary>
		private static bool check_init = false;

		#region inicialización
		private void InitParameters() {
			if(!check_init) {
				string filename = "LineaTuberia_conf.xml";
				// Tamaños de los campos
				A_Capacidad_Tamanyo = Utilidades.GetVariableXml(filename,"Capacidad","tamanyo");
				A_Capacidad_PDecimal = Utilidades.GetVariableXml(filename,"Capacidad","parteDecimal");
				A_Capacidad_RSuperior = Utilidades.GetVariableXml(filename,"Capacidad","rangoSuperior");

				check_init = true;
			}
		}
		#endregion

		#region CONSTRUCTORES

		public LineaTuberia():base() {
			InitParameters();
		}
	
		#endregion

		#region GETS Y SETS

		public Nullable<double> GetCapacidad() {
			return A_Capacidad;
		}
		public bool SetCapacidad(Nullable<double> p_Capacidad) {
			bool formatoCorrecto;
			// A null argument leaves the stored capacity unchanged.
			if(p_Capacidad==null)// Cuando el campo está vacío devuelve 'TRUE'
				return true;
			formatoCorrecto = Utilidades.ComprobarFormatoNumerico(p_Capacidad,A_Capacidad_Tamanyo,A_Capacidad_PDecimal);
			if(formatoCorrecto) {
				// The bound is exclusive, so with a bound of 1000 a value of 1000 is rejected. If
				// the bound was not loaded (null), the lifted comparison is false and error code 2
				// is set.
				if(p_Capacidad<A_Capacidad_RSuperior) {
					A_Capacidad = p_Capacidad;
					return true;
				}
				else {

					err.SetCodigo("LineaTuberia-SetCapacidad-2");
					return false;
				}  
			}
			else {

				err.SetCodigo("LineaTuberia-SetCapacidad-1");
				return false;
			}  
		}
		
		public Nullable<double> GetDiametro() {
			return A_Diametro;
		}
		#endregion

	}
}
