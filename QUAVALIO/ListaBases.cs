
namespace QUAVALIO
{
	//Lista de bases de las comunidades
	public class ListaBases:ListaPadre
	{
		//constructor
		public ListaBases()
		{
	     	//ejecutamos la conexión
			base.ConexionBD("bases");
			//estalecemos la base de datos activa
			base.SetBaseDatosActiva("bases");
			//realizamos el select con los campos deseados
			base.SetSelect("bases_comunidad.id, bases_comunidad.id_comunidad, bases_comunidad.ejercicio, bases_comunidad.descripcion, bases_comunidad.nombrebd, comunidad.nombre");
			//realizamos el from con la tabla deseada
			base.SetFrom("bases_comunidad, comunidad","bases_comunidad.id_comunidad=comunidad.id","");
			//establecemos los parámetros del constructor de la lista de bases
			const_lista.SetMetodo("LoadBase");
			// The loader builds each entry by calling LoadBase on class Base from Base.dll, so all
			// three names must match that library or GetLista cannot produce Base objects.
			const_lista.SetClase("Base");
			const_lista.SetLibreria("Base.dll");
		}
		
		//Método para que devuelva todas las bases
		public Base[] LoadBases()
		{
			//iniciamos un array de bases
			Base[] bas = new Base[0];
			//este variable sirve para almacenar las bases de la lista
			object[] obj;
			// An empty result skips the copy and returns the zero-length array created above.
			try
			{
				//almacenamos las bases de la lista
				obj = base.const_lista.GetLista();
			}
			catch
			{
				// Any load failure returns null rather than an empty array, so callers must tell
				// null (error, code in err) from a zero-length array (no bases registered).
				err.SetCodigo("ListaBases-LoadBases-1");
				//error
				return null;
			}
			//comprobamos que se han cargado bases
			if(obj.Length>0)
			{
				//redimensionamos el array de bases
				bas = new Base[obj.Length];
				//bucle para insertar en cada posición las bases que ya han sido
				//cargadas
				for(int i=0;i<obj.Length;i++)
					//insertamos la base cargada en el array
					bas[i] = (Base) obj[i];
			}
			//devolvemos las bases
			return bas;
		}		
	}
}
