using log4net;
using log4net.Config;

namespace QUAVALIO
{
	/// <summary>
	/// Lista de facturas
	/// </summary>
	public class ListaFacturacion:ListaPadre
	{
		private static readonly ILog _logger = LogManager.GetLogger("ListaFacturacion");


		/// <summary>
		/// El Constructor de la lista prepara la consulta de facturaciones y
		/// configura el metodo, la clase y la libreria con que se construye la lista
		/// </summary>
		public ListaFacturacion():base()
		{
			_logger.Info("Entro en constructor ListaFacturacion");

			// count(factura.electronica or null) counts only rows where electronica is true,
			// because "false or null" yields null and COUNT skips nulls. The sums and counts are
			// per run because of the group by facturacion.id.
			this.SetSelect("facturacion.id, enviada_contabilidad, fecha_emision, fecha_vencimiento, fecha_inicio, fecha_fin, nombre, norma_19, recibos, sum(factura.importe_gasto), sum(factura.importe_consumo), sum(factura.total_factura), count(factura.electronica or null), coniva, fecha_segundo_vencimiento, enviar_por_email, completo_email");
			this.SetFrom("facturacion, factura", "", "");
			// This is an inner join, so a run with no factura rows never appears in the list.
			this.SetWhere("facturacion.id = factura.id_facturacion");
			this.SetOrderBy("facturacion.id desc");
			this.SetGroupBy("facturacion.id");

			_logger.Debug("Set del Metodo LoadFacturacion");
			// GetLista uses this method, class and library to build each element, which is why
			// LoadFacturacion casts every element to Facturacion.
			const_lista.SetMetodo("LoadFacturacion");
			_logger.Debug("Set de la Clase Facturacion");
			const_lista.SetClase("Facturacion");
			_logger.Debug("Set de la libreria Facturacion");
			const_lista.SetLibreria("Facturacion.dll");
		}


		/// <summary>
		/// carga un vector con todas las factura preparadas  y lo devuele a la capa de
		/// presentacion. Lo primero es crear el vector de retorno
		/// </summary>
		/// <returns>Facturacion[]</returns>
		public Facturacion[] LoadFacturacion()
		{
			object[] listaFacturacion;

			int i;
			
			_logger.Info("Entro en LoadFacturacion de ListaFacturacion");	
			
			Facturacion[] vect_devolver;
			
			vect_devolver = new Facturacion[0];

			listaFacturacion = new object[0];
			
			try			
			{
				_logger.Debug("creo el vector que guardara el resultado");
				listaFacturacion=this.const_lista.GetLista();
			}
			catch
			{
				_logger.Debug("Error ListaFacturacion-LoadFacturacion-1");
				this.err.SetCodigo("ListaFacturacion-LoadFacturacion-1");
				// Callers get null, not an empty array, on failure; the error code tells failure
				// apart from an empty result.
				return null;
			}
			
			if (listaFacturacion.Length>0)
			  {
				_logger.Debug("Hay datos la consulta ha devuelto valores");
				vect_devolver =new Facturacion[listaFacturacion.Length];
				_logger.Debug("Voy a iniciar el bucle que recupera los resultados para devolverlos");
				for ( i=0;i<listaFacturacion.Length;i++)
				  {
					_logger.Debug("Dentro del bucle que recorre los resultados de la lista de facturacion");
					vect_devolver[i]=(Facturacion)listaFacturacion[i];
				  }
				_logger.Debug("Devuelvo el vector facturacion");
				return vect_devolver;					
			  }
			else
			  {
				// An empty result also returns null, with a different code than a failed load.
				this.err.SetCodigo("ListaFacturacion-LoadFacturacion-2");
				return null;
			 }
		}
	}
}
