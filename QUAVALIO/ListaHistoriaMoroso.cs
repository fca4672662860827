

/*
 * Describes queries over the historia_moroso table and turns the rows the inherited list machinery
 * returns into HistoriaMoroso objects. The constructor and the two LoadLast methods each set the
 * select and from (and in the LoadLast methods also where and group by) on the base query state.
 * They also configure const_lista with the loader method, class, library and ordering.
 * LoadHistoriaMoroso then runs const_lista.GetLista and casts each item, so a query must be set up
 * before it is called.
 */
namespace QUAVALIO
{
	public class ListaHistoriaMoroso:ListaPadre
	{

		public ListaHistoriaMoroso ():base()
		{
			this.SetSelect("id, " +
				"id_usuario, " +
				"id_estado_moroso, " +
				"fecha, " +
				"deuda, " +
				"docgenerado, " +
				"factura, " +
				"pagado");
			this.SetFrom("historia_moroso","","");

			const_lista.SetMetodo("LoadHistoriaMoroso");
			const_lista.SetClase("HistoriaMoroso");
			const_lista.SetLibreria("HistoriaMoroso.dll");
			// Row ordering comes from HistoriaMoroso_conf.xml through Utilidades rather than being
			// fixed here.
			const_lista.SetOrderBy(Utilidades.GetOrdenLista("HistoriaMoroso_conf.xml"));
		}

		public HistoriaMoroso[] LoadHistoriaMoroso()
		{
			// Starts empty so that no rows yield a zero-length array, while a GetLista failure
			// yields null with the error code set.
			HistoriaMoroso[] result = new HistoriaMoroso[0];
			object[] lista = new object[0];
			try
			{
				lista = const_lista.GetLista();
			}
			catch
			{
				this.err.SetCodigo("ListaHistoriaMoroso-LoadHistoriaMoroso-1");
				return null;
			}
			if(lista.Length>0)
			{
				result = new HistoriaMoroso[lista.Length];
					
				for(int i=0;i<lista.Length;i++)
				{
					// Each item is expected to already be a HistoriaMoroso; any other type throws
					// InvalidCastException.
					result[i] = (HistoriaMoroso)lista[i];
				}
			}
			return result;
		}



		public void LoadLastHistoriaMoroso()
		{

		string sel = "id, max(fecha), fecha, docgenerado, id_usuario, id_estado_moroso, deuda, factura, pagado";
		string from = "historia_moroso";
		// Keeps only unpaid rows with no generated document and id_estado_moroso above 1.
		string where = "docgenerado = false AND id_estado_moroso > 1 AND pagado = false";
		string groupby = "id_usuario, id_estado_moroso, docgenerado, fecha, id, deuda, factura, pagado";

		SetSelect(sel);
		SetFrom(from,"","");
		SetWhere(where);
		SetGroupBy(groupby);

		const_lista.SetMetodo("LoadHistoriaMoroso");
		const_lista.SetClase("HistoriaMoroso");
		const_lista.SetLibreria("HistoriaMoroso.dll");
		const_lista.SetOrderBy(Utilidades.GetOrdenLista("HistoriaMoroso_conf.xml"));
		}


		public void LoadLastHistoriaMorosoByUser(int id)
		{
			string sel = "id, max(fecha), fecha, docgenerado, id_usuario, id_estado_moroso, deuda, factura, pagado";
			string from = "historia_moroso";
			// The int id is appended as digits, so 7 gives "id_usuario = 7".
			string where = "docgenerado = false AND id_estado_moroso > 1 AND pagado = false AND id_usuario = "+id.ToString();
			string groupby = "id_usuario, id_estado_moroso, docgenerado, fecha, id, deuda, factura, pagado";

			SetSelect(sel);
			SetFrom(from,"","");
			SetWhere(where);
			SetGroupBy(groupby);

			const_lista.SetMetodo("LoadHistoriaMoroso");
			const_lista.SetClase("HistoriaMoroso");
			const_lista.SetLibreria("HistoriaMoroso.dll");
			const_lista.SetOrderBy(Utilidades.GetOrdenLista("HistoriaMoroso_conf.xml"));
		}
	}
}
