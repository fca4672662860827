namespace QUAVALIO{
	public class ListaBancosUsuario:ListaPadre{
		public ListaBancosUsuario(){

		     //Campos de consulta
		     string campos="banco_usuario.* ";
		     //Tablas de consulta
		     string tablas="banco_usuario";

			//Asignacion de campos y tablas de la sentencia SQL
			const_lista.SetSelect(campos);
			const_lista.SetFrom(tablas,"","");

			//Asignacion de metodo, clase y libreria
			const_lista.SetMetodo("LoadBancoUsuario");
			const_lista.SetClase("BancoUsuario");
			const_lista.SetLibreria("BancoUsuario.dll");
		}

		public BancoUsuario[] LoadBancosUsuario(){
			BancoUsuario[] listado=new BancoUsuario[0];
			object[] lista=new object[0];

			try{
			  lista = const_lista.GetLista();
			}catch{
			  // Catch-all failure returns null with an error code.
			  err.SetCodigo("ListaBancosUsuario-LoadBancosUsuario-1");
			  return null;
			}

		    // An empty result gives an empty array rather than null, so callers can tell "no
		    // records" from a failed load.
		    if (lista.Length>0){
				listado=new BancoUsuario[lista.Length];
				for (int i=0;i<lista.Length;i++){
				    // Direct cast throws if the list holds any other type.
				    listado[i]=(BancoUsuario)lista[i];
				}
			}
			return listado;
		}
	}
}
