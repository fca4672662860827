/*
 * Loads TipoDatoFormula records for remote callers: one method loads a record by id, the other
 * runs a list query with an optional filter. It derives from MarshalByRefObject, so callers in
 * another application domain reach it through a proxy.
 */
namespace QUAVALIO{
	
	/// <summary>
	/// Descripción breve de TipoDatoFormulaManager.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:TipoDatoFormulaManager")]
	public class TipoDatoFormulaManager: System.MarshalByRefObject {
		
		public TipoDatoFormulaManager(){
		}

		/// <summary>
		/// Carga un objeto TipoDatoFormula
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:TipoDatoFormulaManager/LoadTipoDatoFormula")]
		public object LoadTipoDatoFormula(int? id){
			TipoDatoFormula TipoDatoFormula = new TipoDatoFormula();
			// The caller gets either the loaded object or the result of GetError, so it must check
			// the returned type.
			if(TipoDatoFormula.LoadTipoDatoFormula(id))
				return TipoDatoFormula;
			else
				return TipoDatoFormula.GetError();
		}

		/// <summary>
		/// Obtiene múltiples TipoDatoFormula
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:TipoDatoFormulaManager/GetLista")]
		public TipoDatoFormula[] GetLista(string where){
			ListaTipoDatoFormula Lp = new ListaTipoDatoFormula();
			// An empty string skips the filter, and a null where throws here.
			if(where.Length>0){
				Lp.SetWhere(where);
			}
			Lp.EjecutaSelect();
			TipoDatoFormula[] Li = Lp.LoadTipoDatoFormula();
			return Li;
		}
	}
}
