/*
 * Lists sectors: the constructor sets up the inherited query and loader settings, then
 * LoadSectores fetches the configured list and casts each returned object to Sector.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.XPath;
using System.Xml.Xsl;


namespace QUAVALIO
{
	public class ListaSectores: ListaPadre
	{
		public ListaSectores()
		{
			base.SetSelect("id, nombre");
			base.SetFrom("sector","","");
			const_lista.SetMetodo("LoadSector");
			const_lista.SetClase("Sector");
			const_lista.SetLibreria("Sector.dll");
			const_lista.SetOrderBy(Utilidades.GetOrdenLista("Sector_conf.xml"));
		}
		public Sector[] LoadSectores()
		{
			Sector [] ret=new Sector[0];
			object [] obj=new object[0];
			try
			{
				obj=const_lista.GetLista();
			}
			catch
			{
				this.err.SetCodigo("ListaSectores-LoadSectores-1");
				// A failed fetch returns null with an error code set; an empty result instead
				// returns a zero-length array.
				return null;
			}
			if(obj.Length>0)
			{
				ret=new Sector[obj.Length];
				for (int i=0;i<obj.Length;i++)
				{
					// A non-Sector element throws here, outside the try.
					ret[i]=(Sector) obj[i];
				}	
			}
			return ret;
		}
	}
}
