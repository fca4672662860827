/*
 * Queries rel_consumo_contador_factura and returns the results as an array of
 * FacturacionContadores. The constructor sets the columns, table, loader method, class and library
 * on the base list. LoadFacturacionContadores then fetches objects through const_lista.GetLista
 * and casts each one.
 */
namespace QUAVALIO{

	public class ListaFacturacionContadores:ListaPadre{

		public ListaFacturacionContadores():base(){
			base.SetSelect("distinct id,tipo_agua,tipo_uso,consumo,precio_agua,id_factura,importe");
			base.SetFrom("rel_consumo_contador_factura","","");
			const_lista.SetMetodo("LoadFacturacionContadores");
			const_lista.SetClase("FacturacionContadores");
			const_lista.SetLibreria("FacturacionContadores.dll");
		}
		
		public FacturacionContadores[] LoadFacturacionContadores() {
			FacturacionContadores[] lcontador=new FacturacionContadores[0];
			object[] obj=new object[0];
			try{
				obj=const_lista.GetLista();
			}catch{
				err.SetCodigo("ListaFacturacionContadores-LoadFacturacionContadores-1");				
				return null;
			}
			
			// Both a failed fetch and an empty result return null. The error code ending in 1 or 2
			// tells the two cases apart.
			if(obj.Length>0){
				lcontador=new FacturacionContadores[obj.Length];
				for(int i=0;i<obj.Length;i++){
					lcontador[i]=(FacturacionContadores)obj[i];
				}			
				return lcontador; 
			}else{
				err.SetCodigo("ListaFacturacionContadores-LoadFacturacionContadores-2");
				return null;
			}
		}
	}
}
