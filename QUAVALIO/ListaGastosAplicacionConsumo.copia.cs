namespace QUAVALIO{

			public class ListaGastosAplicacionConsumo : ListaPadre{

				public ListaGastosAplicacionConsumo(){
					//Por cada atributo de la clase GastoAplicacionConsumo
					this.SetSelect("id, concepto, descripcion, consumo, total, id_factura, id_usuario, id_tramo_consumo_derrama, hectareas, hectareas_totales_m3");

					//Del mapeo de la clase en la base de datos
					this.SetFrom("gasto_aplicacion_consumo", "" ,"");

					//Con los metodos de cada clase
					this.const_lista.SetMetodo("LoadGastoAplicacionConsumo");
					this.const_lista.SetClase("GastoAplicacionConsumo");

					//Y su libreria
					this.const_lista.SetLibreria("GastoAplicacionConsumo.dll");
				}//Constructor

				public GastoAplicacionConsumo[] LoadGastoAplicacionConsumo(){

					GastoAplicacionConsumo [] mi_gasto = new GastoAplicacionConsumo[0];
					object[] objetos = new object[0];

					try{
						// GetLista may throw; any exception becomes error code -1 and a null
						// return, so callers must check for null and read the error code to learn
						// why.
						objetos = this.const_lista.GetLista();
					}catch (System.Exception e){
						this.err.SetCodigo("ListaGastosAplicacionConsumo-LoadGastoAplicacionConsumo-1");
						return null;
					}//Try - Catch

					// An empty result is also reported as null with code -2, never as an empty
					// array, so null alone cannot distinguish a failure from no rows.
					if(objetos.Length > 0){
						mi_gasto = new GastoAplicacionConsumo[objetos.Length];
						for(int i=0; i< objetos.Length; i++){
							// Each element is cast individually; an element of another type throws
							// InvalidCastException here, outside the try.
							mi_gasto[i] = (GastoAplicacionConsumo)objetos[i];
						}
						return mi_gasto;
					}//if
					else{
						this.err.SetCodigo("ListaGastosAplicacionConsumo-LoadGastoAplicacionConsumo-2");
						return null;
					}//else
				}//LoadGastoAplicacionConsumo

			}//ListaGastos.

}//namespace
