namespace QUAVALIO{
public class ListaFactura:ListaPadre
{
	public ListaFactura()
	{
		// Selects every column of the factura table and records this class's load method, element
		// class and library on const_lista.
		SetSelect("factura.*");
		SetFrom("factura", "", "");
		const_lista.SetMetodo("LoadFactura");
		const_lista.SetClase("Factura");
		const_lista.SetLibreria("Factura.dll");
	}
	
	public Factura[] LoadFactura()
	{
		Factura[] lista=new Factura[0];
		object[] listaObjetos=new object[0];
		
		try
		{
			// Any exception from GetLista sets error code 1 and yields null.
			listaObjetos=const_lista.GetLista();
		}
		catch
		{
			err.SetCodigo("ListaFactura-LoadFactura-1");
			return null;
		}
		
		// An empty result is reported as error code 2 and returns null, not an empty array.
		if(listaObjetos.Length>0)
		{
			lista=new Factura[listaObjetos.Length];
			for(int i=0;i<listaObjetos.Length;i++)
				lista[i]=(Factura)listaObjetos[i];
			return lista;
		}
		else
		{
			err.SetCodigo("ListaFactura-LoadFactura-2");
			return null;
		}
	}
}
}
