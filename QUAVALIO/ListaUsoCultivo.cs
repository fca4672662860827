/*
 * Loads the crop-use records of parcels, either agricultural or precarious, chosen by the
 * constructor flag. The constructor fills the base query's select, from and where parts and tells
 * const_lista which library, class and method turn each row into an object. A load method then
 * fetches those objects through const_lista and copies them into a typed array; each load method
 * casts to its own type, so it pairs with one mode.
 */
using QUAVALIO;


namespace QUAVALIO
{
    public class ListaUsoCultivo : ListaPadre
    {
      //Constructores
      public ListaUsoCultivo(bool precario):base()
      { 
		// In both modes the where clause chains crop use to its use, then to the use, then to the
		// parcel.
		if (precario==false)
		{
			 base.SetSelect("uso_cultivo.id, id_uso_agricola, id_cultivo, fecha_siembra, superficie, precipitacion, etc, nhn, nhb, fecha_nh, id_catastro");
			 base.SetFrom("uso_cultivo, uso_agricola, uso, parcela","","");
			 base.SetWhere("uso_cultivo.id_uso_agricola = uso_agricola.id_uso  " +
				"AND uso_agricola.id_uso = uso.id AND uso.id_parcela = parcela.id");
			 const_lista.SetMetodo("LoadUsoCultivoAgricola"); 
			 const_lista.SetClase("UsoCultivoAgricola"); 
			 const_lista.SetLibreria("UsoCultivoAgricola.dll");
		}
		else
		{
			 // The alias keeps the column named id, as in the agricultural query.
			 base.SetSelect("uso_cultivo_precario.id as id, id_uso_precario, id_cultivo, "+ 
				"fecha_siembra, superficie, precipitacion, etc, nhn, nhb, fecha_nh, id_catastro");
			 base.SetFrom("uso_cultivo_precario, uso_precario, uso, parcela","","");
			 base.SetWhere("uso_cultivo_precario.id_uso_precario = uso_precario.id_uso " +
					"AND uso_precario.id_uso = uso.id AND uso.id_parcela = parcela.id");
			 const_lista.SetMetodo("LoadUsoCultivoPrecario"); 
			 const_lista.SetClase("UsoCultivoPrecario"); 
			 const_lista.SetLibreria("UsoCultivoPrecario.dll");
		}
      }
      //Devuelve una lista de usos
      public UsoCultivoAgricola[] LoadUsoCultivo()
      {
          UsoCultivoAgricola[] res = new UsoCultivoAgricola[0];
          object[] lista;
          try
          {
              lista = const_lista.GetLista();
          }
          catch
          {
              // Any failure to fetch records an error code and returns null, so null means failure
              // while an empty array means no rows.
              err.SetCodigo("ListaUsoCultivo-LoadUsoCultivo-1");
              
              return null;
          }
          if (lista.Length >0 )
          {
              res = new UsoCultivoAgricola[lista.Length];
              // The cast sits outside the try, so an element of another type throws to the caller.
              for (int i=0;i<lista.Length;i++) res[i] = (UsoCultivoAgricola) lista[i];
          }
          return res;
      }

      public UsoCultivoPrecario[] LoadUsoCultivoPrecario()
      {
          UsoCultivoPrecario[] res = new UsoCultivoPrecario[0];
          object[] lista;
          try
          {
              lista = const_lista.GetLista();
          }
          catch
          {
              err.SetCodigo("ListaUsoCultivo-LoadUsoCultivo-1");
              // As above, null signals a failed fetch.
              return null;
          }
          if (lista.Length >0 )
          {
              res = new UsoCultivoPrecario[lista.Length];
              for (int i=0;i<lista.Length;i++) res[i] = (UsoCultivoPrecario) lista[i];
          }
          return res;
      }
    }
}
