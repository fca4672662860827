namespace QUAVALIO
{
	public class ListaGastosEspecialesConsumo : ListaPadre
	{
      /// <summary> 
      ///  Carga los datos de la lista de Gastos Especiales Consumo
      /// </summary>
	public ListaGastosEspecialesConsumo ()
	{
		// Columns read for each row; the table name is passed to SetFrom with two empty extra
		// arguments.
		SetSelect("id, nombre, descripcion, cuenta_contabilidad, id_facturacion");
		SetFrom("gasto_especial_consumo", "", "");
      // The method name matches this class's own LoadGastoEspecialConsumo, paired with the class
      // and library names set below.
      const_lista.SetMetodo("LoadGastoEspecialConsumo");
      const_lista.SetClase("GastoEspecialConsumo");
      const_lista.SetLibreria("GastoEspecialConsumo.dll");
	}
 
   public GastoEspecialConsumo[] LoadGastoEspecialConsumo ()
      {
   		GastoEspecialConsumo[] Glista = new GastoEspecialConsumo[0];
      	object [] listaObj = new object [0];

      	try
      	{      			
         	// Any exception from GetLista is caught, and the caller receives null with error code
         	// suffix -1.
         	listaObj=(object [])const_lista.GetLista();
      	}
      	catch
      	{
         	err.SetCodigo ("ListaGastosEspecialesConsumo-LoadGastoEspecialConsumo-1");
         	return null;
      	}

      	// An empty result also returns null, with code suffix -2, so callers check for null rather
      	// than an empty array.
      	if (listaObj.Length > 0)
      	{
         	Glista = new GastoEspecialConsumo [listaObj.Length];
         
         	// Each element is cast individually, outside the try, so an element of another type
         	// throws here.
         	for (int z = 0; z < listaObj.Length; z++)
         		Glista [z] = (GastoEspecialConsumo) listaObj [z];

         	return Glista;	
		}
		else
		{
			err.SetCodigo ("ListaGastosEspecialesConsumo-LoadGastoEspecialConsumo-2");
			return null;
		}
	}
	}
}
