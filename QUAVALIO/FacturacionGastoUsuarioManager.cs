using System;
using System.Collections;
using log4net;

//importar clases

namespace QUAVALIO{
	/// <summary>
	/// Gestion de la facturacion de los gastos especiales de usuario.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:FacturacionGastoUsuarioManager")]
  	public class FacturacionGastoUsuarioManager:MarshalByRefObject
	{

		/// <summary>
		/// Remote clients call this class by reference through .NET Remoting. The only state it
		/// holds is the static logger, and each method builds its own CapaNegocioBase, so calls
		/// share no query state.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("FacturacionGastoUsuarioManager");

		public FacturacionGastoUsuarioManager()
		{
		}
		
		/// <summary>
		/// Metodo para devolver los gastos especiales de usuario que todavia no se han facturado
		/// </summary>
		/// <returns>Id, Nombre, Descripcion y cuenta de contabilidad de los gastos especiales de usuario sin facturacion</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionGastoUsuarioManager/GetGastosEspecialesUsuarioSinFacturar")]
		public ArrayList GetGastosEspecialesUsuarioSinFacturar()
		{

			CapaNegocioBase entCapaNegocioBase;
			ArrayList coleccionGasto;
			
			entCapaNegocioBase = new CapaNegocioBase();

			entCapaNegocioBase.database.SetSelect("id, nombre, descripcion, cuenta_contabilidad");
			entCapaNegocioBase.database.SetFrom("gasto_especial_usuario","", "");
			// A special expense counts as unbilled while no billing run is assigned to it.
			entCapaNegocioBase.database.SetWhere("id_facturacion is null");
			coleccionGasto=entCapaNegocioBase.database.EjecutaSelect();

			return coleccionGasto;
		}
		
		/// <summary>
		/// Método para devolver la suma de los gastos especiales de un usuario en una facturacion
		/// </summary>
		/// <param name="idFacturacion">Id de la facturacion</param>
		/// <param name="idUsuario">Id de Usuario</param>
		/// <returns>suma del importe</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionGastoUsuarioManager/GetGastosEspecialesUsuario")]
		public ArrayList GetGastosEspecialesUsuario(int idFacturacion, int idUsuario)
		{
			CapaNegocioBase entCapaNegocioBase;
			ArrayList coleccionGasto;
			string strSelect;
			string strQFrom;
			string strQWhere;

			entCapaNegocioBase=new CapaNegocioBase();
			// The whole join is wrapped in a derived table so the outer query can sum importe
			// across every applied expense the user has in this billing run. The result is a
			// single row holding that sum.
			strSelect = "sum(importe) ";
			// This FROM text opens a parenthesis that only closes in the WHERE text. SetFrom and
			// SetWhere must keep concatenating in that order, or the SQL is malformed.
			strQFrom="( select gasto_especial_usuario.nombre, gasto_especial_usuario.id as id_gasto_especial, ";
			strQFrom+="facturacion.id, facturacion.nombre as facturacion, gasto_aplicacion_usuario.id_usuario, ";
			strQFrom+="gasto_aplicacion_usuario.total as importe from gasto_especial_usuario, facturacion, gasto_aplicacion_usuario ";
			strQWhere="gasto_especial_usuario.id_facturacion = facturacion.id ";
			strQWhere+="and gasto_aplicacion_usuario.id_gasto_especial_usuario = gasto_especial_usuario.id ";

			if(idFacturacion.ToString().Length>0)
				strQWhere+="and gasto_especial_usuario.id_facturacion = " + idFacturacion;
			else return null;

			if (idUsuario.ToString().Length>0)
				strQWhere+=" and gasto_aplicacion_usuario.id_usuario = "+idUsuario;
			else return null;
			// This closes the derived table opened in strQFrom and aliases it as resul. Both user
			// and billing filters therefore apply inside the subquery, before the sum.
			strQWhere+= " ) as resul";

			entCapaNegocioBase.database.SetSelect(strSelect);
			entCapaNegocioBase.database.SetFrom(strQFrom, "", "");
			entCapaNegocioBase.database.SetWhere(strQWhere);
			coleccionGasto=entCapaNegocioBase.database.EjecutaSelect();

			return coleccionGasto;
		}

		/// <summary>
		/// Metodo para obtener la lista de los gastos de aplicacion de usuario aplicados en una facturacion ordenados 
		/// por gasto especial de usuario.
		/// </summary>
		/// <param name="idFacturacion">Id de la facturacion</param>
		/// <param name="idUsuario">Id de Usuario que es el cliente de la facturacion</param>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionGastoUsuarioManager/GetGastosAplicacionPorGastoEspecialUsuario")]
		public ArrayList GetGastosAplicacionPorGastoEspecialUsuario(int idFacturacion, int idUsuario)
		{
			CapaNegocioBase entCapaNegocioBase;
			ArrayList arrayGastosAplicacionUsuario;
			string strSelect;
			string strQFrom;
			string strQWhere;

			entCapaNegocioBase=new CapaNegocioBase();
			strSelect = "gasto_especial_usuario.id as gasto_especial_usuario_id, gasto_aplicacion_usuario.id as gasto_aplicacion_usuario_id, ";
			strSelect+=" gasto_aplicacion_usuario.cantidad as gasto_aplicacion_usuario_cantidad, gasto_aplicacion_usuario.precio as gasto_aplicacion_usuario_precio, gasto_aplicacion_usuario.total as gasto_aplicacion_usuario_total, ";
			strSelect+=" gasto_aplicacion_usuario.id_usuario as gasto_aplicacion_usuario_id_usuario, gasto_aplicacion_usuario.concepto as gasto_aplicacion_usuario_concepto";
			strQFrom="gasto_especial_usuario, gasto_aplicacion_usuario";
			strQWhere="gasto_especial_usuario.id = gasto_aplicacion_usuario.id_gasto_especial_usuario and";
			strQWhere+=" gasto_especial_usuario.id_facturacion = " + idFacturacion;
			strQWhere+=" and gasto_aplicacion_usuario.id_usuario = "+idUsuario;

			entCapaNegocioBase.database.SetSelect(strSelect);
			entCapaNegocioBase.database.SetFrom(strQFrom, "", "");
			entCapaNegocioBase.database.SetWhere(strQWhere);
			// Sorting by special expense first and then by applied expense groups each expense's
			// lines together, with a stable order inside each group.
			entCapaNegocioBase.database.SetOrderBy("gasto_especial_usuario.id, gasto_aplicacion_usuario.id");

			arrayGastosAplicacionUsuario=entCapaNegocioBase.database.EjecutaSelect();

			return arrayGastosAplicacionUsuario;
		}

		/// <summary>
		/// Metodo para devolver los gastos especiales de usuario de una facturacion
		/// </summary>
		/// <param name="idFacturacion">Id de la facturacion</param>
		/// <returns>nombre, id_gasto_especial, id, facturacion, id_usuario, importe, descripcion</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionGastoUsuarioManager/GetGastosEspecialesFacturacion")]
		public ArrayList GetGastosEspecialesFacturacion(int idFacturacion)
		{
			CapaNegocioBase entCapaNegocioBase;
			ArrayList coleccionGasto;
			string strSelect;
			string strQFrom;
			string strQWhere;

			entCapaNegocioBase=new CapaNegocioBase();
			strSelect = "gasto_especial_usuario.nombre, gasto_especial_usuario.id as id_gasto_especial, ";
			// facturacion.id is returned without an alias, so callers read the billing id under
			// the column name id.
			strSelect+="facturacion.id, facturacion.nombre as facturacion, gasto_aplicacion_usuario.id_usuario, ";
			strSelect+="gasto_aplicacion_usuario.total as importe ";
			strSelect+=", gasto_especial_usuario.descripcion ";
			strQFrom="gasto_especial_usuario, facturacion, gasto_aplicacion_usuario ";
			strQWhere="gasto_especial_usuario.id_facturacion = facturacion.id ";
			strQWhere+="and gasto_aplicacion_usuario.id_gasto_especial_usuario = gasto_especial_usuario.id ";

			if(idFacturacion.ToString().Length>0)
				strQWhere+="and gasto_especial_usuario.id_facturacion = " + idFacturacion;
			else return null;

			entCapaNegocioBase.database.SetSelect(strSelect);
			entCapaNegocioBase.database.SetFrom(strQFrom, "", "");
			entCapaNegocioBase.database.SetWhere(strQWhere);
			coleccionGasto=entCapaNegocioBase.database.EjecutaSelect();

			return coleccionGasto;
		}


		/// <summary>
		/// Método para actualizar factura con un gasto especial
		/// </summary>
		/// <param name="idUsuario">Id de usuario que es el cliente de la facturación</param> 
		/// <param name="idGastoAplicacion">Id de gasto aplicacion usuario que se va a facturar</param>
		/// <param name="idFacturacion">Id de facturacion </param>
		/// <param name="numFactura">Numero de factura a aplicar si no existe</param>
		/// <returns>número de factura del usuario, -1 si error</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionGastoUsuarioManager/SetFacturaGastoEspecialUsuario")]
		public int SetFacturaGastoEspecialUsuario(int idUsuario, int idGastoAplicacion, int idFacturacion, int numFactura)
		{
	
			GastoAplicacionUsuario objGastoAplicacion;
			Factura entFacturaUsuario;
			// This stays 0 unless the invoice is created here. When the user already has an
			// invoice for this billing run, the method returns 0 rather than that invoice's
			// number.
			int numeroFactura= 0;
			_logger.Info("Entro en SetFacturaGastoEspecialUsuario");
			_logger.Debug("Voy a cargar el gasto aplicacion usuario con id " + idGastoAplicacion.ToString());
			objGastoAplicacion=new GastoAplicacionUsuario();
			objGastoAplicacion.LoadGastoAplicacionUsuario(idGastoAplicacion);
			_logger.Debug("Recuperado el registro a facturar de gasto especial de usuario");
			entFacturaUsuario=new Factura();

			//comprobamos que exista factura
			_logger.Debug("Busco factura Usuario");
			// There is at most one invoice per user and billing run. An invoice is created here
			// only when none loads.
			if (!entFacturaUsuario.LoadFactura(idUsuario, idFacturacion))
			{
				//creamos factura
				_logger.Debug("El usuario no tiene factura");
				entFacturaUsuario.SetUsuario(idUsuario);
				entFacturaUsuario.SetFacturacion(idFacturacion);
				entFacturaUsuario.SetImporteGasto(0);
				entFacturaUsuario.SetTotalFactura(0);
				entFacturaUsuario.SetNumero(numFactura);
				entFacturaUsuario.SetConsumoTotal(0);
				entFacturaUsuario.SetImporteConsumo(0);
				numeroFactura = numFactura;
				_logger.Debug("Guardo la Factura Provisional para tener idFactura");
				// The invoice is saved before the expense so that it has an id, which SetIdFactura
				// needs further down. Totals start at 0 so the additions below apply the same way
				// to a new invoice and an existing one.
				entFacturaUsuario.SaveFactura();
				_logger.Debug("Factura con ID " + entFacturaUsuario.GetId());
			}
	

				double totalNuevo, gastoFactura;
				_logger.Debug("Recorrer cada Gasto Especial Aplicado");
				totalNuevo=entFacturaUsuario.GetTotalFactura().Value;
				gastoFactura = entFacturaUsuario.GetImporteGasto().Value;

				_logger.Debug("Gasto usuario Factura "+idUsuario+" "+totalNuevo.ToString()+"  "+gastoFactura.ToString());
				// The expense total is added to both the invoice total and the expense amount. For
				// example, an invoice with total 100 and expense amount 40, billed an expense of
				// 25, becomes 125 and 65.
				totalNuevo+=objGastoAplicacion.GetTotal().Value;
				gastoFactura+=objGastoAplicacion.GetTotal().Value;
				_logger.Debug("Actualizo el gasto aplicacion IdFactura");
				// This links the applied expense to the invoice. It relies on the invoice having
				// an id, either loaded or just saved.
				objGastoAplicacion.SetIdFactura(entFacturaUsuario.GetId());
				//preparamos la transaccion
				_logger.Debug("Grabo el gasto aplicacion de usuario");
				// When the invoice carries a transaction number, the expense save joins that
				// transaction. The expense change then commits or stays pending together with the
				// invoice update.
				if (entFacturaUsuario.GetNumTransaccion()!=null)
				     objGastoAplicacion.SetNumTransaccion(entFacturaUsuario.GetNumTransaccion());
				objGastoAplicacion.SaveGastoAplicacionUsuario();


			_logger.Debug("actualizar factura"+idUsuario.ToString());
			// Only the expense amount and the total change. Consumption fields keep their loaded
			// values, or 0 on a new invoice.
			entFacturaUsuario.SetImporteGasto(gastoFactura);
			entFacturaUsuario.SetTotalFactura(totalNuevo);
			_logger.Debug("grabo la factura antes de finalizar");
			// The transaction is committed only after the invoice save reports success. If the
			// save fails, the method returns -1 and does not commit.
			if (entFacturaUsuario.SaveFactura())
			{
				//hacemos el commit si la transaccion es nuevamente creada
				if (entFacturaUsuario.GetNumTransaccion()!=null)
					entFacturaUsuario.EjecutaTransaccion(entFacturaUsuario.GetNumTransaccion());
				return numeroFactura;
			}
			else
				return -1;
		}
		
		/// <summary>
		/// Método para actualizar factura con un gasto especial de consumo
		/// </summary>
		/// <param name="idUsuario">Id de usuario que es el cliente de la facturación</param> 
		/// <param name="idGastoAplicacionConsumo">Id de gasto aplicacion consumo que se va a facturar</param>
		/// <param name="idFacturacion">Id de facturacion </param>
		/// <param name="numFactura">Numero de factura a aplicar si no existe</param>
		/// <returns>número de factura del usuario, -1 si error</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionGastoUsuarioManager/SetFacturaGastoEspecialConsumoUsuario")]
		public int SetFacturaGastoEspecialConsumoUsuario(int idUsuario, int idGastoAplicacionConsumo, int idFacturacion, int numFactura)
		{
	
			// This method follows the same steps as SetFacturaGastoEspecialUsuario, but bills a
			// consumption expense. Its total is still added to the invoice's expense amount, not
			// to the consumption fields.
			GastoAplicacionConsumo objGastoAplicacion;
			_logger.Info("Entro en SetFacturaGastoEspecialConsumoUsuario");
			Factura entFacturaUsuario; 
			int numeroFactura= 0;
			_logger.Debug("Voy a cargar el gasto aplicacion usuario con id " + idGastoAplicacionConsumo.ToString());
			objGastoAplicacion=new GastoAplicacionConsumo();
			objGastoAplicacion.LoadGastoAplicacionConsumo(idGastoAplicacionConsumo);
			_logger.Debug("Recuperado el registro a facturar de gasto especial de consumo");

			entFacturaUsuario=new Factura();

			//comprobamos que exista factura
			_logger.Debug("Busco factura Usuario");
			if (!entFacturaUsuario.LoadFactura(idUsuario, idFacturacion))
			{
				//creamos factura
				_logger.Debug("El usuario no tiene factura");
				entFacturaUsuario.SetUsuario(idUsuario);
				entFacturaUsuario.SetFacturacion(idFacturacion);
				entFacturaUsuario.SetImporteGasto(0);
				entFacturaUsuario.SetTotalFactura(0);
				entFacturaUsuario.SetNumero(numFactura);
				entFacturaUsuario.SetConsumoTotal(0);
				entFacturaUsuario.SetImporteConsumo(0);
				// This stays 0 unless the invoice is created here, so an existing invoice yields
				// 0, not its number.
				numeroFactura = numFactura;
				_logger.Debug("Guardo la Factura Provisional para tener idFactura");
				// The invoice is saved first so that it has an id before the consumption expense
				// is linked to it.
				entFacturaUsuario.SaveFactura();
				_logger.Debug("Factura con ID " + entFacturaUsuario.GetId());


			}

			double totalNuevo, gastoFactura;
			_logger.Debug("Recorrer cada Gasto Especial Aplicado");
			totalNuevo=entFacturaUsuario.GetTotalFactura().Value;
			gastoFactura = entFacturaUsuario.GetImporteGasto().Value;
			// The consumption expense total is added to both the invoice total and the expense
			// amount. For example, a total of 50 and an expense amount of 10, plus a consumption
			// expense of 5, become 55 and 15.
			totalNuevo+=objGastoAplicacion.GetTotal().Value;
			gastoFactura+=objGastoAplicacion.GetTotal().Value;
			_logger.Debug("Actualizo el gasto aplicacion IdFactura");
			objGastoAplicacion.SetIdFactura(entFacturaUsuario.GetId());
			//preparamos la transaccion
			_logger.Debug("Grabo el gasto aplicacion de usuario");
			// The consumption expense save shares the invoice's transaction when one exists, so
			// both rows commit together.
			if (entFacturaUsuario.GetNumTransaccion()!=null)
				objGastoAplicacion.SetNumTransaccion(entFacturaUsuario.GetNumTransaccion());

			objGastoAplicacion.SaveGastoAplicacionConsumo();


			_logger.Debug("actualizar factura");
			entFacturaUsuario.SetImporteGasto(gastoFactura);
			entFacturaUsuario.SetTotalFactura(totalNuevo);
			_logger.Debug("grabo la factura antes de finalizar");
			// A commit happens only when the invoice save succeeds and a transaction number
			// exists. Otherwise the method returns -1.
			if (entFacturaUsuario.SaveFactura())
			{
				//hacemos el commit si la transaccion es nuevamente creada
				if (entFacturaUsuario.GetNumTransaccion()!=null)
					entFacturaUsuario.EjecutaTransaccion(entFacturaUsuario.GetNumTransaccion());
				return numeroFactura;
			}
			else
				return -1;
		}
		

	}
}
