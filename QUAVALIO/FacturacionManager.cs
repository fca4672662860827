using System;
using System.Collections;
using System.Xml;
using System.IO;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using log4net;
using log4net.Config;

namespace QUAVALIO
{
	/// <summary>
	/// Descripción breve de FacturacionManager
	/// </summary>
	/// 

	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:FacturacionManager")]
	public class FacturacionManager : System.MarshalByRefObject
	{
		/// <summary>
		/// Clase que agrupa los métodos de acceso a el objeto Facturacion
		/// </summary>

        private static readonly ILog _logger = LogManager.GetLogger("FacturacionManager");

        #region Variables
        double consumoConcVerificada = 0;
        double consumoContador = 0;
        double importeConsumoConcVerificada = 0;
        double importeConsumoContador = 0;
        double importeGastoUso = 0;
        double importeGastoUsuario = 0;
        double importeGastoConsumo = 0;
        #endregion

        #region Constructor
        public FacturacionManager()
		{
		}
		#endregion

		#region Métodos Disponibles desde el Servicio
		///<summary>
		///FacturacionManager - LoadFacturacion()
		///Obtiene el atributo id, enviadaContabilidad, norma19, recibos, nombre, fechaEmision, fechaVencimiento, fechaInicio, fechaFin, conIva, conSegundoVencimiento, fechaSegundoVencimiento de la facturación
		///</summary>
		///<param name='id'>Identificador de la Facturacion</param>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionManager/LoadFacturacion")]
		public object LoadFacturacion(int id)
		{
			Facturacion Facturacion = new Facturacion();
			if(Facturacion.LoadFacturacion(id))
			{
				return Facturacion;
			}
			else
			{
				return Facturacion.GetError();
			}
		}

		///<summary>
	    ///FacturacionManager - SaveFacturacion()
	    ///Guarda el atributo id, enviadaContabilidad, norma19, recibos, nombre, fechaEmision, fechaVencimiento, fechaInicio, fechaFin, conIva, conSegundoVencimiento, fechaSegundoVencimiento de la facturación
	    ///</summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionManager/SaveFacturacion")]
		public object SaveFacturacion(bool enviadaContabilidad, bool norma19, bool recibos, string nombre, string fechaEmision, string fechaVencimiento, string fechaInicio, string fechaFin, bool conIva, bool conSegundoVencimiento, string fechaSegundoVencimiento)
		{
		    Facturacion Facturacion= new Facturacion();
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("es-ES", true);
            DateTime fechaEmisionDate;                                                                        
            DateTime fechaVencimientoDate;
            DateTime fechaInicioDate;                                                                        
            DateTime fechaFinDate;
            DateTime fechaSegundoVencimientoDate;                                                            
            
            fechaEmisionDate = DateTime.Parse(fechaEmision, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);          
	        fechaVencimientoDate  = DateTime.Parse(fechaVencimiento,culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);  
	        fechaInicioDate = DateTime.Parse(fechaInicio, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);           
	        fechaFinDate = DateTime.Parse(fechaFin,culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);                  
	     
	 	    if (Facturacion.SetEnviadaContabilidad( enviadaContabilidad ) && Facturacion.SetNorma19( norma19 ) && Facturacion.SetRecibos( recibos ) && Facturacion.SetNombre( nombre ) && Facturacion.SetFechaEmision( fechaEmisionDate ) && Facturacion.SetFechaVencimiento( fechaVencimientoDate ) && Facturacion.SetFechaInicio( fechaInicioDate ) && Facturacion.SetFechaFin( fechaFinDate ) && Facturacion.SetConIva( conIva ))
                { 
                    if(conSegundoVencimiento)
                    {
                        fechaSegundoVencimientoDate = DateTime.Parse(fechaSegundoVencimiento, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                        Facturacion.SetFechaSegundoVencimiento(fechaSegundoVencimientoDate);
                    }
                    if (Facturacion.SaveFacturacion())
                    {
                    
                        return Facturacion;
                    }
                }
	        
		       return Facturacion.GetError();

		}


        ///<summary>
		///FacturacionManager - EjecutaTransaccion
		///Ejecuta la transacción con número pasado por parametro
		///</summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionManager/EjecutaTransaccion")]
		public bool EjecutaTransaccion(int idFacturacion, int numTransaccion)
		{
			Facturacion Facturacion = new Facturacion();
			Facturacion.LoadFacturacion(idFacturacion);
			return Facturacion.EjecutaTransaccion(numTransaccion);
		}


		
		///<summary>
	    ///FacturacionManager - UpdateFacturacion()
	    ///Guarda el atributo id, enviadaContabilidad, norma19, recibos, nombre, fechaEmision, fechaVencimiento, fechaInicio, fechaFin, conIva, conSegundoVencimiento, fechaSegundoVencimiento ya que es el único que puede ser modificado. Utiliza transacciones.
	    ///</summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionManager/UpdateFacturacion")]
		public object UpdateFacturacion(int id, bool enviadaContabilidad, bool norma19, bool recibos, string nombre, string fechaEmision, string fechaVencimiento, string fechaInicio, string fechaFin, bool conIva, bool conSegundoVencimiento, string fechaSegundoVencimiento, int numTransaccion)
		{
		    Facturacion Facturacion= new Facturacion();
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("es-ES", true);
            DateTime fechaEmisionDate;                                                                        
            DateTime fechaVencimientoDate;
            DateTime fechaInicioDate;                                                                        
            DateTime fechaFinDate;
            DateTime fechaSegundoVencimientoDate;
            
            fechaEmisionDate = DateTime.Parse(fechaEmision, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);          
	        fechaVencimientoDate  = DateTime.Parse(fechaVencimiento,culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);  
	        fechaInicioDate = DateTime.Parse(fechaInicio, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);           
	        fechaFinDate = DateTime.Parse(fechaFin,culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);                  
	     	 
            Facturacion.SetNumTransaccion( numTransaccion );
	 	    if (Facturacion.SetId( id ) && Facturacion.SetEnviadaContabilidad( enviadaContabilidad ) && Facturacion.SetNorma19( norma19 ) && Facturacion.SetRecibos( recibos ) && Facturacion.SetNombre( nombre ) && Facturacion.SetFechaEmision( fechaEmisionDate ) && Facturacion.SetFechaVencimiento( fechaVencimientoDate ) && Facturacion.SetFechaInicio( fechaInicioDate ) && Facturacion.SetFechaFin( fechaFinDate ) && Facturacion.SetConIva( conIva))
                {
                    if(conSegundoVencimiento)
                    {
                        fechaSegundoVencimientoDate = DateTime.Parse(fechaSegundoVencimiento, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                        Facturacion.SetFechaSegundoVencimiento(fechaSegundoVencimientoDate);
                    }
                    if (Facturacion.SaveFacturacion())
                    {
                
                        return Facturacion;
                    }
                }
                return Facturacion.GetError();

		}

		///<summary>
	    ///FacturacionManager - DeleteFacturacion()
	    ///Borra el Facturacion con el id pasado por parámetro
	    ///</summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionManager/DeleteFacturacion")]
		public bool DeleteFacturacion(int id)
		{
			Facturacion Facturacion = new Facturacion();
			if(Facturacion.LoadFacturacion(id))
			{
	   			return Facturacion.DeleteFacturacion();
			}
			else
			{
				return false;
			}
		}
		///<summary>
		///FacturacionManager - GetLista()
		///Devuelve un vector con los objetos del tipo Facturacion que cumplen la restricción impuesta por el parámetro where.
		///</summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionManager/GetLista")]
		public object GetLista(string where)
		{
           _logger.Info("Entro en GetLista de FacturacionManager");
			ListaFacturacion lista_facturacion = new ListaFacturacion();
            _logger.Debug("Ya he creado el objeto ListaFacturacion");
			Facturacion[] Facturacion;

            if( where.Length > 0 )
            { 
                _logger.Debug("Asigno el where al objeto lista_facturacion");
				lista_facturacion.SetWhere( where );
            }
            _logger.Debug("Llamo a Ejecutar Select para recuperar los datos");
            if (lista_facturacion.EjecutaSelect()==true)
			{   
                _logger.Debug("El select se ejecuta bien recupero los datos y los cargo al vector");
                 
				Facturacion = lista_facturacion.LoadFacturacion();
                _logger.Debug("devuelvo el vector con los datos");
				return Facturacion;
			}
			else
			{
                _logger.Debug("Devuelve error GetLista FacturacionManager");
				return lista_facturacion.GetError();
			}
		}

		///<summary>
		///FacturacionManager - GetListaNoExportadas()
		///Devuelve un vector con los id, nombre y fechas de las facturaciones no facturadas 
		///</summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionManager/GetListaNoExportadas")]
		public object GetListaNoExportadas(string where)
		{
			CapaNegocioBase cNegocio = new CapaNegocioBase();
			
			cNegocio.database.SetSelect("id, nombre, fecha_inicio, fecha_fin, fecha_emision");
			cNegocio.database.SetFrom( "facturacion" , "" , "");
            cNegocio.database.SetWhere( where );
			ArrayList infoFacturacion = cNegocio.database.EjecutaSelect();

			return infoFacturacion;
			
		}

        ///<summary>
        ///FacturacionManager - GetConsumosConcesionesVerificadas
        ///devuelve un array con los importes y cantidades de consumo de concesiones verificadas
        ///</summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GetConsumosConcesionesVerificadas")]

        public object GetConsumosConcesionesVerificadas(string fechaInicio, string fechaFin)
        {
            CapaNegocioBase cNegocio = new CapaNegocioBase();

            // Una vez sacadas las fechas se convierte al formato Date de .net
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("es-ES", true);

            DateTime fechaInicioFac = DateTime.Parse(fechaInicio, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            DateTime fechaFinFac = DateTime.Parse(fechaFin, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);

            string select;
            select = "rel_concesion_verificada_uso.consumo_total as consumo, uso.tipo, ";
            select += "uso.id_punto_hidrante, punto_hidrante.id_secundario_toma, secundario_linea.id_linea_hidraulica, ";
            select += "linea_hidraulica.id_unidad_gestion, unidad_gestion.id_tipo_agua, precio_agua.precio as precio, uso.id_usuario_agua, ";
            select += "precio_agua.precio * rel_concesion_verificada_uso.consumo_total as importe ";
        
            string from;
            from = "concesion_verificada, rel_concesion_verificada_uso, uso, punto_hidrante, secundario_toma, ";
            from += "secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua ";

            string where;
            //condicion para que la fecha de la concesion verificada sea desde el primero del mes hasta el ultimo dia del mes
            where = "concesion_verificada.fecha_inicio_uso >= ' " + fechaInicioFac + "' and ";
            where += "concesion_verificada.fecha_fin_uso  <=  '" + fechaFinFac + "' ";
            //final parte condicion fechas

            where += "and concesion_verificada.id = rel_concesion_verificada_uso.id_concesion_verificada ";
            where += "and rel_concesion_verificada_uso.id_uso = uso.id ";
            where += "and uso.id_punto_hidrante = punto_hidrante.id ";
            where += "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
            where += "and secundario_toma.id_secundario_linea = secundario_linea.id ";
            where += "and secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";
            where += "and linea_hidraulica.id_unidad_gestion = unidad_gestion.id ";
            where += "and unidad_gestion.id_tipo_agua = tipo_agua.id ";
            where += "and tipo_agua.id = precio_agua.id_tipo_agua ";
            where += "and precio_agua.tipo_uso = uso.tipo";

            cNegocio.database.SetSelect(select);
            cNegocio.database.SetFrom(from, "", "");
            cNegocio.database.SetWhere(where);
          
            ArrayList infoVerificadasUso = cNegocio.database.EjecutaSelect();

            return infoVerificadasUso;
        }
	   

        ///<summary>
	    ///FacturacionManager - ComenzarTransaccion
	    ///Metodo para COMENZAR una transacción
	    ///</summary>
	    [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionManager/ComenzarTransaccion")]  
        public int ComenzarTransaccion() 
        {
            CapaNegocioBase cNegocio = new CapaNegocioBase();
            return cNegocio.database.AddTransaccion();
        }


        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GetUsuariosConGastos")]
        public ArrayList GetUsuariosConGastos()
        {
            CapaNegocioBase cNegocio = new CapaNegocioBase();
            string select = "usuario.id as usuario_id, usuario.nombre";
            string from = "usuario";
            string where = "usuario.id in (select gasto_aplicacion_usuario.id_usuario from gasto_aplicacion_usuario)"; 

            cNegocio.database.SetSelect(select);
            cNegocio.database.SetFrom(from, "", "");
            cNegocio.database.SetWhere(where);
            ArrayList usuarios = cNegocio.database.EjecutaSelect();
            return usuarios;
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/SaveFacturaPorFacturacion")]
        public int SaveFacturaPorFacturacion(int idUsuario, int idFacturacion , int numTransaccion)
        {
            FacturaManager facturamanager = new FacturaManager();
           
            Factura factura=(Factura)facturamanager.SaveFactura(100,100,100,100,1,idUsuario,idFacturacion);
            return int.Parse(factura.GetId().ToString());
        }

        

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GetGastosAplicacionPorGastoEspecialUsuario")]
        public bool GetGastosAplicacionPorGastoEspecialUsuario(int idFacturacion, int idUsuario, int idFactura,int numTransaccion)
        {
            int idGastoAplicacion = 0;
            int idGastoEspecialUsuario = 0;
            double cantidad = 0;
            double precio = 0;
            double total = 0;
            string concepto = "";

            CapaNegocioBase cNegocio = new CapaNegocioBase();
            string select = "gasto_especial_usuario.id as gasto_especial_usuario_id, gasto_aplicacion_usuario.id as gasto_aplicacion_usuario_id, ";
            select += " gasto_aplicacion_usuario.cantidad as gasto_aplicacion_usuario_cantidad, gasto_aplicacion_usuario.precio as gasto_aplicacion_usuario_precio, gasto_aplicacion_usuario.total as gasto_aplicacion_usuario_total, ";
            select += " gasto_aplicacion_usuario.id_usuario as gasto_aplicacion_usuario_id_usuario, gasto_aplicacion_usuario.concepto as gasto_aplicacion_usuario_concepto";
            string from = "gasto_especial_usuario, gasto_aplicacion_usuario";
            string where = "gasto_especial_usuario.id = gasto_aplicacion_usuario.id_gasto_especial_usuario and";
            where += " gasto_especial_usuario.id_facturacion = " + idFacturacion;
            where += " and gasto_aplicacion_usuario.id_usuario = " + idUsuario;

            cNegocio.database.SetSelect(select);
            cNegocio.database.SetFrom(from, "", "");
            cNegocio.database.SetWhere(where);
            ArrayList gastos = cNegocio.database.EjecutaSelect();
            GastoEspecialUsuarioManager gastosEspecialesmanager = new GastoEspecialUsuarioManager();

            foreach (Hashtable hash in gastos)
            {
                if (hash["gasto_especial_usuario_id"].ToString().Length > 0)
                {
                    idGastoEspecialUsuario = int.Parse(hash["gasto_especial_usuario_id"].ToString());
                }
                
                if (hash["gasto_aplicacion_usuario_id"].ToString().Length > 0)
                {
                    idGastoAplicacion = int.Parse(hash["gasto_aplicacion_usuario_id"].ToString());
                }
                if (hash["gasto_aplicacion_usuario_cantidad"].ToString().Length > 0)
                {
                    cantidad = double.Parse(hash["gasto_aplicacion_usuario_cantidad"].ToString());
                }
                if (hash["gasto_aplicacion_usuario_precio"].ToString().Length > 0)
                {
                    precio = double.Parse(hash["gasto_aplicacion_usuario_precio"].ToString());
                }
                if (hash["gasto_aplicacion_usuario_total"].ToString().Length > 0)
                {
                    total = double.Parse(hash["gasto_aplicacion_usuario_total"].ToString());
                } 
                concepto = hash["gasto_aplicacion_usuario_concepto"].ToString();
               
                gastosEspecialesmanager.UpdateGastoAplicacionUsuarioPorEspecial(idGastoAplicacion, idGastoEspecialUsuario, cantidad, precio, total, idUsuario, concepto, true, idFactura, numTransaccion);
            }
            return true;
        }


        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/TratarFacturaPorFacturacion")]
        public bool TratarFacturaPorFacturacion(int idFacturacion)
        {
            int idUsuario=0;
            int factura=0;

            ArrayList usuarios = GetUsuariosConGastos();
            
            foreach (Hashtable hash in usuarios)
            {
                int numTransaccion = ComenzarTransaccion();

                if (hash["usuario_id"].ToString().Length > 0)
                {
                   idUsuario = int.Parse( hash["usuario_id"].ToString());

                    factura = SaveFacturaPorFacturacion(idUsuario, idFacturacion, numTransaccion);

                    GetGastosAplicacionPorGastoEspecialUsuario(idFacturacion, idUsuario, factura, numTransaccion);

                   //Ejecuta transaccion
                   EjecutaTransaccion(idFacturacion, numTransaccion);

                }
            }
            return true;
        }


        /// <summary>
        /// FacturacionManager - GenerarFacturacion
        /// Genera una facturacion con los atributos pasados como parámetro.
        /// Guarda todas las facturas generadas de todos los usuarios en una transacción.
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GenerarFacturacion")]
        public void GenerarFacturacion(string fechaInicio, string fechaFin, int idFacturacion, bool facturarConsumos, bool facturarGastos, int numFactura)
        {
            int id = 0;

            UsuarioManager usuarioManager = new UsuarioManager();
            // Se recuperan todos los usuarios de la base de datos
            Usuario[] usuarios = (Usuario[])usuarioManager.GetLista("");


            for (int k = 0; k < usuarios.Length; k++)
            {
                id = (int)usuarios[k].GetId();
                
                clearAtributos(); 

                // ***** facturación de consumos *****
                if (facturarConsumos)
                {
                    // Se recupera toda la información de la base de datos por usuario y no el valor
                    getImporteConsumosConcesionesVerificadas(fechaInicio, fechaFin, id, idFacturacion);

                }

                // ***** facturación de gastos *****
                if (facturarGastos)
                {
                    // Se recupera toda la información de la base de datos por usuario y no el valor
                    getImporteGastosEspecialesUsuario(id, idFacturacion);

                    getImporteGastosUsos(id, idFacturacion);

                    getImporteGastosDerramaConsumo(id, idFacturacion);
                }

                // Se guarda la factura en la base de datos
                if (saveFactura(id, idFacturacion, numFactura))
                    numFactura++;

            }

        }


        /// <summary>
        /// FacturacionManager - getImporteConsumosConcesionesVerificadas()
        /// Devuelve el importe y consumo de las concesiones y usos verificadaos dentro del rango de fecha de la faturacion
        /// </summary>
        public void getImporteConsumosConcesionesVerificadas(string fechaInicio, string fechaFin, int idUsuario, int idFacturacion)
        {
            FacturacionConsumo facturacionconsumo = new FacturacionConsumo();

            // Se recupera toda la información de la base de datos por usuario y no el valor
            ArrayList consumosInfo = facturacionconsumo.GetImporteConsumosConcesionesVerificadas(fechaInicio, fechaFin, idUsuario);

            foreach (Hashtable hash in consumosInfo)
            {
                // Se acumulan todos los consumos de las concesiones verificadas dentro del rango de facturacion
                if (hash["sum_consumo"].ToString().Length > 0)
                {
                    // Se guarda en un atributo ya que el objeto de RelacionGastoAplicacion no guarda este dato
                    importeConsumoConcVerificada = double.Parse(hash["sum_importe"].ToString());

                    // Se guarda en un atributo mas el consumo ya que tampoco se guarda en el objeto de RelacionGastoAplicacion
                    consumoConcVerificada = double.Parse(hash["sum_consumo"].ToString());

                }
            }
        }


        /// <summary>
        /// FacturacionManager - getImporteConsumosUsosContador()
        /// Devuelve el importe y consumo de los contadores de las concesiones y usos verificadaos dentro del rango de fecha de la faturacion
        /// </summary>
        public void getImporteConsumosUsosContador(string fechaInicio, string fechaFin, int idUsuario, int idFacturacion)
        {
            FacturacionConsumoManager facturacionconsumomanager = new FacturacionConsumoManager();

            // Se recupera toda la información de la base de datos por usuario y no el valor
            ArrayList consumosInfo = facturacionconsumomanager.GetImporteConsumosUsosContador(fechaInicio, fechaFin, idUsuario);

            foreach (Hashtable hash in consumosInfo)
            {
                // Se acumulan todos los consumos de las concesiones verificadas dentro del rango de facturacion
                if (hash["sum_consumo"].ToString().Length > 0)
                {
                    // Se guarda en un atributo ya que el objeto de RelacionGastoAplicacion no guarda este dato
                    importeConsumoContador = double.Parse(hash["sum_importe"].ToString());

                    // Se guarda en un atributo mas el consumo ya que tampoco se guarda en el objeto de RelacionGastoAplicacion
                    consumoContador = double.Parse(hash["sum_consumo"].ToString());

                }
            }
        }

        
        /// <summary>
        /// FacturacionManager - getImporteGastosEspecialesUsuario()
        /// Devuelve el importe de los gastos del especial usuario para un +usuario dentro de un rango de fechas
        /// </summary>
        public void getImporteGastosEspecialesUsuario(int idUsuario, int idFacturacion)
        {
            FacturacionGastoUsuarioManager facturaciongastousuario = new FacturacionGastoUsuarioManager();

            // Se recupera toda la información de la base de datos por usuario y no el valor
            ArrayList gastosInfo = facturaciongastousuario.GetGastosEspecialesUsuario(idFacturacion, idUsuario); 

            foreach (Hashtable hash in gastosInfo)
            {
                // Se acumulan todos los consumos de las concesiones verificadas dentro del rango de facturacion
                if (hash["sum_importe"].ToString().Length > 0)
                {
                    // Se guarda en un atributo ya que el objeto de RelacionGastoAplicacion no guarda este dato
                    importeGastoUsuario = double.Parse(hash["sum_importe"].ToString());

                }
            }
        }


        /// <summary>
        /// FacturacionManager - getImporteGastosUsos()
        /// Devuelve el importe de los gastos de los usos de un usuario dentro de un rango de fechas
        /// </summary>
        public void getImporteGastosUsos(int idUsuario, int idFacturacion)
        {
            FacturacionGastoUsoManager facturaciongastouso = new FacturacionGastoUsoManager();

            // Se recupera toda la información de la base de datos por usuario y no el valor
            ArrayList gastosInfo = facturaciongastouso.GetGastosEspecialesUsos(idFacturacion, idUsuario);

            foreach (Hashtable hash in gastosInfo)
            {
                // Se acumulan todos los consumos de las concesiones verificadas dentro del rango de facturacion
                if (hash["sum_importe"].ToString().Length > 0)
                {
                    // Se guarda en un atributo ya que el objeto de RelacionGastoAplicacion no guarda este dato
                    importeGastoUso = double.Parse(hash["sum_importe"].ToString());
                }
            }
        }


        /// <summary>
        /// FacturacionManager - getImporteGastosDerramaConsumo()
        /// Devuelve el importe de los gastos en base a los consumos de gastos de derrama de un usuario durante un rango de fechas
        /// </summary>
        public void getImporteGastosDerramaConsumo(int idUsuario, int idFacturacion)
        {
            FacturacionGastoDerramaManager facturaciongastoderrama = new FacturacionGastoDerramaManager();

            // Se recupera toda la información de la base de datos por usuario y no el valor
            ArrayList gastosInfo = facturaciongastoderrama.GetGastosEspecialesDerramaConsumo(idFacturacion, idUsuario);

            foreach (Hashtable hash in gastosInfo)
            {
                // Se acumulan todos los consumos de las concesiones verificadas dentro del rango de facturacion
                if (hash["sum_importe"].ToString().Length > 0)
                {
                    // Se guarda en un atributo ya que el objeto de RelacionGastoAplicacion no guarda este dato
                    importeGastoConsumo = double.Parse(hash["sum_importe"].ToString());
                }
            }
        }

  
        /// <summary>
        /// FacturacionManager - saveFactura()
        /// Guarda la factura en la base de datos para un usuario y una facturación dada
        /// </summary>
        public bool saveFactura(int idUsuario, int idFacturacion, int numFactura)
        {
            FacturaManager facturamanager = new FacturaManager();
            double importeConsumos = importeConsumoConcVerificada + importeConsumoContador;
            double consumosTotal = consumoConcVerificada + consumoContador;
            double importeGastos = importeGastoUsuario + importeGastoUso + importeGastoConsumo;
            double totalFactura = importeConsumos + importeGastos;

       
            // Solo si existen consumos o gastos se realiza la factura
            if ((importeConsumos > 0) ||( consumosTotal >0)||(importeGastos > 0))
            {
                Factura factura = (Factura)facturamanager.SaveFactura(importeConsumos, consumosTotal, importeGastos, totalFactura, numFactura, idUsuario, idFacturacion);
                int numTransaccion = (int)factura.GetNumTransaccion();
                int idFactura = (int)factura.GetId();
                return (facturamanager.EjecutaTransaccion(idFactura, numTransaccion));
            }
            else
                return false;
        }


        /// <summary>
        /// FacturacionManager - GetFacturasByFacturacion()
        /// Devuelve un array con las facturas de una facturacion
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GetFacturasByFacturacion")]
        public ArrayList GetFacturasByFacturacion(int idFacturacion, string orderby)
        {
            CapaNegocioBase cNegocio = new CapaNegocioBase();

            // monta el select
            string select;
            select = "factura.id as id_factura, factura.numero, factura.id_usuario, factura.importe_consumo, factura.importe_gasto, factura.total_factura, factura.iva, factura.porcentaje, ";
            select += "(usuario.apellido1 || ' ' ||coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario, ";
            select += "usuario.nif, usuario.calle_numero, usuario.codigo_postal, usuario.id_contable, usuario.codigo_usuario, usuario.administracion, municipio.nombre as nombre_municipio,";
            select += "provincia.nombre as nombre_provincia, ";
            select += "facturacion.fecha_inicio, facturacion.fecha_fin, facturacion.fecha_emision, facturacion.fecha_vencimiento, facturacion.fecha_segundo_vencimiento ";
            select += ", factura.consumo_total, factura.electronica ";
            cNegocio.database.SetSelect(select);

            // monta el from
            cNegocio.database.SetFrom("factura, facturacion, usuario, municipio, provincia", "", "");

             // monta el where
            string where;
            where = "facturacion.id = factura.id_facturacion ";
            where += "and usuario.id = factura.id_usuario ";
            // para sacar tambien las provincias y los municipios
            where += "and municipio.id = usuario.id_municipio ";
            where += "and municipio.id_provincia = provincia.id ";
            where += "and factura.id_facturacion = " + idFacturacion;
            cNegocio.database.SetWhere(where);

            // monta el orderby
            cNegocio.database.SetOrderBy(orderby);
            ArrayList facturas = cNegocio.database.EjecutaSelect();
            return facturas;
        }

        /// <summary>
        /// FacturacionManager - GetFacturasByFacturacionAndSelUsers()
        /// Devuelve un array con las facturas de una facturacion y del listado de ids de usuarios
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GetFacturasByFacturacionAndSelUsers")]
        public ArrayList GetFacturasByFacturacionAndSelUsers(int idFacturacion, string orderby, string listaUsuarios)
        {
            CapaNegocioBase cNegocio = new CapaNegocioBase();

            // monta el select
            string select;
            select = "factura.id as id_factura, factura.numero, factura.id_usuario, factura.importe_consumo, factura.importe_gasto, factura.total_factura, factura.iva, factura.porcentaje, ";
            select += "(usuario.apellido1 || ' ' ||coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario, ";
            select += "usuario.nif, usuario.calle_numero, usuario.codigo_postal, usuario.id_contable, usuario.codigo_usuario, usuario.administracion, municipio.nombre as nombre_municipio, ";
            select += "provincia.nombre as nombre_provincia, ";
            select += "facturacion.fecha_inicio, facturacion.fecha_fin, facturacion.fecha_emision, facturacion.fecha_vencimiento, facturacion.fecha_segundo_vencimiento ";
            select += ", factura.consumo_total, factura.electronica ";
            cNegocio.database.SetSelect(select);

            // monta el from
            cNegocio.database.SetFrom("factura, facturacion, usuario, municipio, provincia", "", "");

            // monta el where
            string where;
            where = "facturacion.id = factura.id_facturacion ";
            where += "and usuario.id = factura.id_usuario ";
            where += "and municipio.id = usuario.id_municipio ";
            where += "and municipio.id_provincia = provincia.id ";
            where += "and factura.id_facturacion = " + idFacturacion;
            where = where + " and factura.id_usuario in (" + FiltrarListaIds(listaUsuarios) + ")";
            cNegocio.database.SetWhere(where);

            // monta el orderby
            cNegocio.database.SetOrderBy(orderby);
            ArrayList facturas = cNegocio.database.EjecutaSelect();
            return facturas;
        }

        /// <summary>
        /// Deja en la lista separada por comas solo los identificadores numéricos
        /// </summary>
        private static string FiltrarListaIds(string lista)
        {
            ArrayList ids = new ArrayList();
            if (lista != null)
            {
                foreach (string parte in lista.Split(','))
                {
                    int valor;
                    if (int.TryParse(parte.Trim().Trim('\''), out valor))
                    {
                        ids.Add(valor.ToString());
                    }
                }
            }
            return string.Join(",", (string[])ids.ToArray(typeof(string)));
        }

        /// <summary>
        /// FacturacionManager - clearAtributos()
        /// Limpia los atributos importeConsumoConcVerificada, importeConsumoContador, consumoContador, consumoConcVerificada y los importes de gastos
        /// </summary>
        public void clearAtributos()
        {
            importeConsumoConcVerificada=0;
            importeConsumoContador=0;
            consumoContador=0;
            consumoConcVerificada=0;
            importeGastoUso=0;
            importeGastoUsuario=0;
            importeGastoConsumo=0;
        }

        ///<summary>
        ///FacturacionManager - GetBancoByUsuarioFactura()
        ///Obtiene de la base de datos información sobre cuentas del banco del usuario
        ///</summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GetBancoByUsuarioFactura")]
        public ArrayList GetBancoByUsuarioFactura(int idUsuario)
        {
            CapaNegocioBase cNegocio = new CapaNegocioBase();

            string select;
            select = "banco_usuario.cuenta_corriente, banco.nombre ";

            cNegocio.database.SetSelect(select);
            cNegocio.database.SetFrom("banco_usuario, banco, banco_usuario_activo", "", "");

            string where;
            where = "banco_usuario.id_banco = banco.id";
            where += " and banco_usuario_activo.id_banco_usuario = banco_usuario.id ";
            where += " and banco_usuario.id_usuario = " + idUsuario;

            cNegocio.database.SetWhere(where);

            ArrayList banco = cNegocio.database.EjecutaSelect();

            return banco;

        }

        ///<summary>
        ///FacturacionManager - GenerarNorma19()
        ///Genera un fichero de norma19 para todos los usuarios
        ///</summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GenerarNorma19UnoTodos")]
        public string GenerarNorma19UnoTodos(int idFacturacion, string tipo, string detalle, double devolucion, string fechaCargo, bool bic, string esquema, string codigoOperacion, string prefijo, string pathUser, int idBancoComunidad, bool recurrentes, string formato, bool esPrimerVencimiento, bool esSegundoVencimiento)
        {
            Norma19 norma = new Norma19();

            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("es-ES", true);

            // Parsea la fecha para poder grabarla en el objeto Norma19
            DateTime fechaCargoDate = DateTime.Parse(fechaCargo, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);

            norma.SetFacturacion(idFacturacion);
            norma.SetTipo(tipo);
            norma.SetDetalle(detalle);
            norma.SetDevolucion(devolucion);
            norma.SetFechaCargo(fechaCargoDate);
            norma.SetBIC(bic);
            norma.SetEsquema(esquema);
            norma.SetPrefijo(prefijo);
            norma.SetCodigoOperacion(codigoOperacion);
            norma.SetPathUser(pathUser + "\\norma19");
            norma.SetRecurrentes(recurrentes);
            norma.SetFormato(formato);
            norma.SetPrimerVencimiento(esPrimerVencimiento);
            norma.SetSegundoVencimiento(esSegundoVencimiento);

            return(norma.GenerateNorma19Uno(idBancoComunidad));
           
        }

        ///<summary>
        ///FacturacionManager - GenerarNorma19()
        ///Genera un fichero de norma19 para los usuarios pasados por parámetro
        ///</summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GenerarNorma19UnoSel")]
        public string GenerarNorma19UnoSel(int idFacturacion, string tipo, string detalle, double devolucion, string fechaCargo, bool bic, string esquema, string codigoOperacion, string prefijo, string pathUser, int idBancoComunidad, string listaUsuarios, bool recurrentes, string formato, bool esPrimerVencimiento, bool esSegundoVencimiento)
        {
            Norma19 norma = new Norma19();  

            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("es-ES", true);

            // Parsea la fecha para poder grabarla en el objeto Norma19
            DateTime fechaCargoDate = DateTime.Parse(fechaCargo, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);

            norma.SetFacturacion(idFacturacion);
            norma.SetTipo(tipo);
            norma.SetDetalle(detalle);
            norma.SetDevolucion(devolucion);
            norma.SetFechaCargo(fechaCargoDate);
            norma.SetBIC(bic);
            norma.SetEsquema(esquema);
            norma.SetPrefijo(prefijo);
            norma.SetCodigoOperacion(codigoOperacion);
            norma.SetListaUsuarios(listaUsuarios);
            norma.SetPathUser(pathUser + "\\norma19");
            norma.SetRecurrentes(recurrentes);
            norma.SetFormato(formato);
            norma.SetPrimerVencimiento(esPrimerVencimiento);
            norma.SetSegundoVencimiento(esSegundoVencimiento);

            return (norma.GenerateNorma19Uno(idBancoComunidad));

        }

        ///<summary>
        ///FacturacionManager - GenerarNorma19()
        ///Genera un fichero de norma19 para todos los usuarios
        ///</summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GenerarNorma19VariosTodos")]
        public string GenerarNorma19VariosTodos(int idFacturacion, string tipo, string detalle, double devolucion, string fechaCargo, bool bic, string esquema, string codigoOperacion, string prefijo, string pathUser, bool recurrentes, string formato, bool esPrimerVencimiento, bool esSegundoVencimiento)
        {
            Norma19 norma = new Norma19();
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("es-ES", true);

            // Parsea la fecha para poder grabarla en el objeto Norma19
            DateTime fechaCargoDate = DateTime.Parse(fechaCargo, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);

            norma.SetFacturacion(idFacturacion);
            norma.SetTipo(tipo);
            norma.SetDetalle(detalle);
            norma.SetDevolucion(devolucion);
            norma.SetFechaCargo(fechaCargoDate);
            norma.SetBIC(bic);
            norma.SetEsquema(esquema);
            norma.SetPrefijo(prefijo);
            norma.SetCodigoOperacion(codigoOperacion);
            norma.SetPathUser(pathUser + "\\norma19");
            norma.SetRecurrentes(recurrentes);
            norma.SetFormato(formato);
            norma.SetPrimerVencimiento(esPrimerVencimiento);
            norma.SetSegundoVencimiento(esSegundoVencimiento);

            return (norma.GenerateNorma19Varios());

        }

        ///<summary>
        ///FacturacionManager - GenerarNorma19VariosSel()
        ///Genera un fichero de norma19 para todos los usuarios pasados por parámetro
        ///</summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GenerarNorma19VariosSel")]
        public string GenerarNorma19VariosSel(int idFacturacion, string tipo, string detalle, double devolucion, string fechaCargo, bool bic, string esquema, string codigoOperacion, string prefijo, string pathUser, string listaUsuarios, bool recurrentes, string formato, bool esPrimerVencimiento, bool esSegundoVencimiento)
        {
            Norma19 norma = new Norma19();
            
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("es-ES", true);

            // Parsea la fecha para poder grabarla en el objeto Norma19
            DateTime fechaCargoDate = DateTime.Parse(fechaCargo, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);

            norma.SetFacturacion(idFacturacion);
            norma.SetTipo(tipo);
            norma.SetDetalle(detalle);
            norma.SetDevolucion(devolucion);
            norma.SetFechaCargo(fechaCargoDate);
            norma.SetBIC(bic);
            norma.SetEsquema(esquema);
            norma.SetPrefijo(prefijo);
            norma.SetCodigoOperacion(codigoOperacion);
            norma.SetListaUsuarios(listaUsuarios);
            norma.SetPathUser(pathUser + "\\norma19");
            norma.SetRecurrentes(recurrentes);
            norma.SetFormato(formato);
            norma.SetPrimerVencimiento(esPrimerVencimiento);
            norma.SetSegundoVencimiento(esSegundoVencimiento);

            return (norma.GenerateNorma19Varios());
        }

        ///<summary>
        ///FacturacionManager - GenerarNorma34Uno()
        ///Genera un fichero de norma34 para la ocmunidad y un banco de la misma
        ///</summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GenerarNorma34Uno")]
        public string GenerarNorma34Uno(int idFacturacion, string tipo, string fechaCargo, string fechaEmision, string prefijo, string pathUser, int idBancoComunidad, string formato)
        {
            Norma34 norma = new Norma34();
           
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("es-ES", true);

            // Parsea la fecha para poder grabarla en el objeto Norma34
            DateTime fechaCargoDate = DateTime.Parse(fechaCargo, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            DateTime fechaEmisionDate = DateTime.Parse(fechaEmision, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);

            norma.SetFacturacion(idFacturacion);
            norma.SetTipo(tipo);
            norma.SetPrefijo(prefijo);
            norma.SetFechaCargo(fechaCargoDate);
            norma.SetFechaEmision(fechaEmisionDate);
            norma.SetPathUser(pathUser + "\\norma34");
            norma.SetFormato(formato);

            return (norma.GenerateNorma34Uno(idBancoComunidad));
        }

        ///<summary>
        ///FacturacionManager - GenerarNorma34Varios()
        ///Genera un fichero de norma34 para los bancos pasados por parámetro
        ///</summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GenerarNorma34Varios")]
        public string GenerarNorma34Varios(int idFacturacion, string tipo, string fechaCargo, string fechaEmision, string prefijo, string pathUser, string formato)
        {
            Norma34 norma = new Norma34();

            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("es-ES", true);

            // Parsea la fecha para poder grabarla en el objeto Norma34
            DateTime fechaCargoDate = DateTime.Parse(fechaCargo, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            DateTime fechaEmisionDate = DateTime.Parse(fechaEmision, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);

            norma.SetFacturacion(idFacturacion);
            norma.SetTipo(tipo);
            norma.SetPrefijo(prefijo);
            norma.SetFechaCargo(fechaCargoDate);
            norma.SetFechaEmision(fechaEmisionDate);
            norma.SetPathUser(pathUser + "\\norma34");
            norma.SetFormato(formato);

            return (norma.GenerateNorma34Varios());

        }

        ///<summary>
        ///FacturacionManager - GetGastosFacturacion
        ///Obtiene la información de los gastos de una factura para generar informe en el sistema contable
        ///</summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GetGastosFacturacion")]
        public object GetGastosFacturacion(int idFacturacion)
        {
            _logger.Info("Entro en GetGastosFacturacion");
            CapaNegocioBase cNegocio = new CapaNegocioBase();

            // Modifica el select para recuperar solo las cuentas contables
            string select = "distinct gasto_especial.cuenta_contabilidad";
            string from = "gasto_especial";
            string where = "gasto_especial.id_facturacion = " + idFacturacion;
            string groupBy = "gasto_especial.cuenta_contabilidad";

            cNegocio.database.SetSelect(select);
            cNegocio.database.SetFrom(from, "", "");
            cNegocio.database.SetWhere(where);
            cNegocio.database.SetGroupBy(groupBy);

            ArrayList gastos = cNegocio.database.EjecutaSelect();

            _logger.Debug("Recuperados gastos especiales");

            // Modifica el select para recuperar solo las cuentas contables
            select = "distinct gasto_especial_usuario.cuenta_contabilidad";
            from = "gasto_especial_usuario";
            where = "gasto_especial_usuario.id_facturacion = " + idFacturacion;
            groupBy = "gasto_especial_usuario.cuenta_contabilidad";

            cNegocio.database.SetSelect(select);
            cNegocio.database.SetFrom(from, "", "");
            cNegocio.database.SetWhere(where);
            cNegocio.database.SetGroupBy(groupBy);

            ArrayList gastos2 = cNegocio.database.EjecutaSelect();

            _logger.Debug("Recuperados gastos especiales de usuario");

            // Modifica el select para recuperar solo las cuentas contables
            select = "distinct gasto_especial_consumo.cuenta_contabilidad";
            from = "gasto_especial_consumo";
            where = "gasto_especial_consumo.id_facturacion = " + idFacturacion;
            groupBy = "gasto_especial_consumo.cuenta_contabilidad";

            cNegocio.database.SetSelect(select);
            cNegocio.database.SetFrom(from, "", "");
            cNegocio.database.SetWhere(where);
            cNegocio.database.SetGroupBy(groupBy);

            ArrayList gastos3 = cNegocio.database.EjecutaSelect();
            _logger.Debug("Recuperados gastos especiales de consumo");

            // junta el todos los gastos para añadirlos a la lista de gastos
            ArrayList todosGastos = new ArrayList();
            todosGastos.AddRange(gastos);
            todosGastos.AddRange(gastos2);
            todosGastos.AddRange(gastos3);

            _logger.Debug("Integrados para enviarlos en la respuesta");
            return todosGastos;
        }

        ///<summary>
        ///FacturacioManager - ConfigurarTextoLibreFacturas()
        ///Configura el nuevo xml para que se muestre el texto correcto en las facturas
        ///</summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/ConfigurarTextoLibreFacturas")]
        public bool ConfigurarTextoLibreFacturas(string textoLibreFacturas)
        {
            _logger.Info("Entro en configurarTextoLibreFacturas");
            // Se obtiene el path del facturacion_conf
            string path = Utilidades.GetPathXML();

            _logger.Debug("Copio el fichero por defecto al personalizado");
            // Se copia el fichero original al nombrado personalizado
            File.Copy(path +"InformeFacturacion.xml", path + "InformeFacturacionPersonalizado.xml" , true);
            
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            _logger.Debug("Cargo documento XML");
            // Se carga el fichero xml personalizado
            xmlDoc.Load(path + "InformeFacturacionPersonalizado.xml");

            XmlElement root = xmlDoc.DocumentElement;
            
            _logger.Debug("Busco el nodo del texto libre");
            // Se busca la clave que se quiere alterar
            XmlNode node = root.SelectSingleNode("Cadenas/es/TxtLibre");

            _logger.Debug("Cambio el texto por el enviado");
            // Se sustituye en el dato
            node.InnerText = textoLibreFacturas;

            _logger.Debug("Garbo el nuevo valor en el fichero xml");
            // Se guarda el fichero xml
            xmlDoc.Save(path + "InformeFacturacionPersonalizado.xml");
            _logger.Debug("Devuelvo true");
            return true;
        }

        ///<summary>
        /// FacturacionManager - SetFacturasElectronicas
        /// Indica que facturas tienen que ser electronicas tambien. Debe cumplir el límite inferior dado en el fichero de conf Facturacion_Conf.xml o que el usuario sea de Administración
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/SetFacturasElectronicas")]
        public bool SetFacturasElectronicas(int idFacturacion)
        {
            string nameFileXml = "Facturacion_conf.xml";
            int? rangoInferior = Utilidades.GetVariableXml(nameFileXml, "Electronica", "rangoInferior");

            string where = "factura.id in ( SELECT factura.id FROM usuario, factura WHERE factura.id_facturacion =" + idFacturacion + " AND usuario.id = factura.id_usuario AND";
            where += "(usuario.emitir_factura_electronica = true OR (usuario.administracion = true AND factura.total_factura >= " + rangoInferior.Value + ")))";
           
            CapaNegocioBase cNegocio = new CapaNegocioBase();
            cNegocio.database.SetUpdate( "factura" );
            cNegocio.database.SetModificaciones( "electronica = true");
            cNegocio.database.SetWhere( where );             
             if (cNegocio.database.EjecutaUpdate() == -1)
            {               
                return false;
            }
            else return true;
        }


        ///<summary>
        ///FacturacioManager - GetUsuariosConEmailByFacturacion()
        ///Devuelve un vector de factura 
        ///</summary>  
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GetUsuariosConEmailByFacturacion")]
        public Factura[] GetFacturasUsuariosConEmailByFacturacion(int idFacturacion, string whereAdicional)
        {
            string where = "factura.id_usuario = usuario.id AND usuario.email IS NOT NULL AND usuario.email != '' AND id_facturacion = " + idFacturacion;

            if (whereAdicional.Length > 0)
            {
                // Se añade el where adicional                
                where = where + " AND " + whereAdicional;
            }
            ListaFactura lFactura = new ListaFactura();
            // From
            lFactura.SetFrom("factura,usuario");
            // Where
            lFactura.SetWhere(where);
            lFactura.EjecutaSelect();
            Factura[] factura = lFactura.LoadFactura();
            return factura;            
        }


        ///<summary>
        /// FacturacionManager - SetEnviarPorCorreo
        /// Pon a true el campo enviar_por_email de la faturacion correspondiente
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/SetEnviarPorEmail")]
        public bool SetEnviarPorEmail(int idFacturacion)
        {
                       
            // desmarcamos las no válidas 
            string where = "usuario_con_email = false";                       
            Factura[] vFactura = GetFacturasUsuariosConEmailByFacturacion(idFacturacion, where);
            if (vFactura != null)
            {
                for (int i = 0; i < vFactura.Length; i++)
                {
                    Factura factura = vFactura[i];
                    factura.SetUsuarioConEmail(true);
                    factura.SaveFactura();
                }
            }            
            // ahora facturacion
            string whereFacturaciones;
            whereFacturaciones = "facturacion.id = " + idFacturacion ;

            CapaNegocioBase cNegocio = new CapaNegocioBase();
            cNegocio.database.SetUpdate("facturacion");
            cNegocio.database.SetModificaciones("enviar_por_email = true, completo_email = false ");
            cNegocio.database.SetWhere(whereFacturaciones);

            if (cNegocio.database.EjecutaUpdate() == -1)
            {
                return false;
            }
            else return true;
                       
        }


        ///<summary>
        /// FacturacionManager - UnSetEnviarPorCorreo
        /// Pon a false el campo enviar_por_email de la faturacion correspondiente
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/UnSetEnviarPorEmail")]
        public bool UnSetEnviarPorEmail(int idFacturacion)
        {
            string where;
            where = "facturacion.id = " + idFacturacion;
            
            CapaNegocioBase cNegocio = new CapaNegocioBase();
            cNegocio.database.SetUpdate("facturacion");
            cNegocio.database.SetModificaciones("enviar_por_email = false, completo_email = false");
            cNegocio.database.SetWhere(where);

            if (cNegocio.database.EjecutaUpdate() == -1)
            {
                return false;
            }
            else return true;

        }

        ///<summary>
        /// FacturacionManager - SetCompletoEnvioEmail
        /// Pon a true el campo completo_email de la faturacion correspondiente
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/SetCompletoEnvioEmail")]
        public bool SetCompletoEnvioEmail(int idFacturacion)
        {
            string where;
            where = "facturacion.id = " + idFacturacion;

            CapaNegocioBase cNegocio = new CapaNegocioBase();
            cNegocio.database.SetUpdate("facturacion");
            cNegocio.database.SetModificaciones("completo_email = true");
            cNegocio.database.SetWhere(where);

            if (cNegocio.database.EjecutaUpdate() == -1)
            {
                return false;
            }
            else return true;

        }

        ///<summary>
        /// FacturacionManager - UnSetCompletoEnvioEmail
        /// Pon a false el campo completo_email de la faturacion correspondiente
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/UnSetCompletoEnvioEmail")]
        public bool UnSetCompletoEnvioEmail(int idFacturacion)
        {
            string where;
            where = "facturacion.id = " + idFacturacion;

            CapaNegocioBase cNegocio = new CapaNegocioBase();
            cNegocio.database.SetUpdate("facturacion");
            cNegocio.database.SetModificaciones("completo_email = false");
            cNegocio.database.SetWhere(where);

            if (cNegocio.database.EjecutaUpdate() == -1)
            {
                return false;
            }
            else return true;

        }



        ///<summary>
        /// FacturacionManager - CheckIva
        /// Calcula el iva de la facturación pasada por parámetro
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/CheckIva")]
        public bool CheckIva(int idFacturacion)
        {
            _logger.Info("CheckIva");

            // Se recupera del fichero de configuración el valor del iva que hay que aplicar
            string nameFileXml = "Facturacion_conf.xml";
            int? porcentaje = Utilidades.GetVariableXml(nameFileXml, "Iva", "porcentaje");

            string where = "factura.id in ( SELECT factura.id FROM usuario, factura, facturacion WHERE factura.id_facturacion =" + idFacturacion;
            where += " AND facturacion.coniva AND ";
            where += "factura.id_facturacion = facturacion.id AND factura.id_usuario = usuario.id)";


            CapaNegocioBase cNegocio = new CapaNegocioBase();
            _logger.Info("Crear query");

            // el calculo del iva se hace multiplicando el total_factura por porcentaje y dividiendo entre 100
            cNegocio.database.SetUpdate("factura");
            cNegocio.database.SetModificaciones("porcentaje = "+porcentaje+",iva = (total_factura*("+porcentaje+"::decimal/100::decimal)), total_factura = (total_factura + (total_factura*("+porcentaje+"::decimal/100::decimal)))");
            cNegocio.database.SetWhere(where);

            _logger.Info("Ejecutar Query");
            if (cNegocio.database.EjecutaUpdate() == -1)
            {
                _logger.Info("Error ejecutar query");
                return false;
            }
            else
            {
                _logger.Info("Correcto ejecutar query");
                return true;
            }
           
        }

        ///<summary>
        /// FacturacionManager - GenerarFacturasElectronicas
        /// Genera las facturas electronicas de la facturación pasados por parámetro
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GenerarFacturasElectronicas")]
        public string GenerarFacturasElectronicas(int idFacturacion, string SerialCertificate)
        {
            _logger.Info("GenerarFacturasElectronicas");

            
            string whereAdicional = "electronica = true and id_facturacion = " + idFacturacion;
            _logger.Debug("Antes de generar el objeto ListaFactura");
            ListaFactura lFactura = new ListaFactura();

            lFactura.SetWhere(whereAdicional);
            _logger.Debug("Asignado Where en lista_factura " + whereAdicional);

            string nameFilesToSave = "";
            string spt = "";

            if (lFactura.EjecutaSelect())
            {
                _logger.Debug("EjecutaSElect correcto en lista_factura");
                _logger.Debug("llamar a LoadFactura");
                Factura[] vFactura = lFactura.LoadFactura();
                
                _logger.Debug("VEctor factura recuperado de size " + vFactura.Length);
                
                //Inicializamos nameFiles2Face con el Length de vFactura
                String[] nameFiles2Face = new string[vFactura.Length];

                for (int i = 0; i < vFactura.Length; i++)
                {
                    _logger.Debug("recorriendo facturas electronicas " + i);

                    Factura factura = vFactura[i];

                    _logger.Debug("generar factua electronica");
                    if (factura.GenerarFacturaElectronica())
                    {
                        _logger.Debug("Grabar factura electronica");
                        nameFiles2Face[i] = factura.SaveFacturaElectronica();
                        nameFilesToSave = nameFilesToSave + spt + nameFiles2Face[i];
                        spt = ";";
                    }
                }
                // Se firman las facturas únicamente si se pasa el número de serie de un certificado
                if (SerialCertificate.Length > 0)
                {
                    nameFilesToSave = FirmarFacturasElectronicas(nameFiles2Face, SerialCertificate);
                }

                _logger.Debug("Devolver lista de ficheros generados");
                return nameFilesToSave;                
            }
            else
                return "";
        }

        ///<summary>
        /// FacturacionManager - FirmarFacturasElectronicas
        /// Firmar las facturas electrónicas de la facturación pasados por parámetro.
        /// nameFiles2Face contiene la relación de ficheros (/ruta/ruta/ruta/raiz) y debemos generar /ruta/ruta/ruta/raiz_signed
        /// </summary>
        private string FirmarFacturasElectronicas(string[] nameFiles2Face, string SerialCertificate)
        {
            string nameFilesToSave = "";
            string spt = "";

            X509Certificate2 certBuscado = GetCertificateWithSerialNumber(SerialCertificate);

            for (int i = 0; i < nameFiles2Face.Length; i++)
            {
                string fac2Sign = nameFiles2Face[i];         //ruta + fichero
                nameFilesToSave = nameFilesToSave + spt + new Factura().FirmarFacturaElectronica(fac2Sign, certBuscado);
                spt = ";";
            }
            return nameFilesToSave;
        }


        ///<summary>
        /// FacturacionManager - GetTextoEmailFacturas
        /// Devuelve el texto del fichero de configuración de textoEmailFacturas.xml
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GetTextoEmailFacturas")]
        public ArrayList GetTextoEmailFacturas()
        {
            // se recuperan del xml los datos del texto del email
            string nameFileXml = "TextoEmailFacturas.xml";
            string idioma = "es";

            string txtAsunto = Utilidades.GetCadenaXml(nameFileXml, idioma, "Asunto");
            string txtCuerpo = Utilidades.GetCadenaXml(nameFileXml, idioma, "Cuerpo");

            ArrayList email = new ArrayList();
            email.Add(txtAsunto);
            email.Add(txtCuerpo);

            return email;
        }

        ///<summary>
        ///FacturacioManager - SetTextoEmailFacturas()
        ///Guarda el nuevo texto del mensaje de email de la factura en el xml correspondiente
        ///</summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/SetTextoEmailFacturas")]
        public bool SetTextoEmailFacturas(string txtAsunto, string txtCuerpo)
        {
            _logger.Info("Entro en configurarTextoLibreFacturas");
            // Se obtiene el path del facturacion_conf
            string path = Utilidades.GetPathXML();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            _logger.Debug("Cargo documento XML");
            // Se carga el fichero xml
            xmlDoc.Load(path + "TextoEmailFacturas.xml");

            XmlElement root = xmlDoc.DocumentElement;

            string idioma = "es";
            _logger.Debug("Busco el nodo del texto asunto");
            // Se busca la clave que se quiere alterar
            XmlNode node = root.SelectSingleNode("Cadenas/" + idioma + "/Asunto");

            _logger.Debug("Cambio el texto por el enviado");
            // Se sustituye en el dato
            node.InnerText = txtAsunto;
            

            _logger.Debug("Busco el nodo del texto cuerpo");
            // Se busca la clave que se quiere alterar
            XmlNode node2 = root.SelectSingleNode("Cadenas/" + idioma + "/Cuerpo");

            _logger.Debug("Cambio el texto por el enviado");
            // Se sustituye en el dato
            node2.InnerText = txtCuerpo;
            

            _logger.Debug("Garbo el nuevo valor en el fichero xml");
            // Se guarda el fichero xml
            xmlDoc.Save(path + "TextoEmailFacturas.xml");
            _logger.Debug("Devuelvo true");
            return true;
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:FacturacionManager/GetListaCertificados")]
        public ArrayList GetListaCertificados()
        {
            _logger.Debug("entro en llamada");
            ArrayList lstCert = new ArrayList();
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            _logger.Debug("Paso uno antes store == null para saber mas " + StoreName.My + " -- " + StoreLocation.CurrentUser);
            if (store == null) 
            {
                _logger.Debug("store == null");
                return lstCert;
            } 
            else {

                 
                try
                {
                    _logger.Debug("Open OpenExistenOnly");
                    store.Open(OpenFlags.MaxAllowed);
                    _logger.Debug("store.Certificates collection");
                    X509Certificate2Collection collection = store.Certificates;
                    _logger.Debug("store.Certificates fcollection");
                    X509Certificate2Collection fcollection = collection.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                    _logger.Debug("Antes del bucle " + collection.Count + " ---- " + fcollection.Count);
                    foreach (X509Certificate2 cert in fcollection)
                    {
                        _logger.Debug("entro en collection recuperando");
                        ListItemHash lst = new ListItemHash();
                        _logger.Debug("GetSerialNumberString() antes");
                        DataItem dI = new DataItem("id", cert.GetSerialNumberString());
                        _logger.Debug("add item list");
                        lst.Add(dI);
                        _logger.Debug("dataimte nombre");
                        dI = new DataItem("nombre", cert.Subject);
                        _logger.Debug("Add dataitem list");
                        lst.Add(dI);
                        _logger.Debug("lst name add");
                        lstCert.Add(lst);
                    }
                 
                }
                catch (CryptographicException ex)
                {
                    _logger.Debug("ERROR AL ACCEDER AL ALMACEN DE CERTIFICADOS " + ex.Message);
                }
                // Cierra el certificado
                store.Close();
                _logger.Debug("return certificates");
                return lstCert;
            }
        }

 
        private X509Certificate2 GetCertificateWithSerialNumber(string serialCertificate)
        {
            {
                X509Certificate2 certBuscado = null;

                X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);

                _logger.Debug("Paso uno antes store == null");

                if (store == null)
                {
                    _logger.Debug("store == null");
                    return certBuscado;
                }
                else
                {
 
                    try
                    {
                        _logger.Debug("Open store.ReadOnly or OnpnExistenOnly");
                        store.Open(OpenFlags.MaxAllowed);

                        _logger.Debug("store.Certificates collection");
                        X509Certificate2Collection collection = store.Certificates;
                        _logger.Debug("store.Certificates fcollection");
                        X509Certificate2Collection fcollection = collection.Find(X509FindType.FindByTimeValid, DateTime.Now, false);

                        _logger.Debug("numero certificados existentes " + collection.Count + " ---- " + fcollection.Count);

                        foreach (X509Certificate2 cert in fcollection)
                        {
                            _logger.Debug("entro en collection recuperando");
                            if (cert.GetSerialNumberString().Equals(serialCertificate))
                            {
                                _logger.Debug("GetSerialNumberString().Equals(serialCertificate)");
                                store.Close();
                                return cert;
                            }
                        }

                        store.Close();

                    }
                    catch (CryptographicException ex)
                    {
                        _logger.Debug("ERROR AL ACCEDER AL ALMACEN DE CERTIFICADOS " + ex.Message);
                        store.Close();
                    }
                    return certBuscado;
                }
            }
        }
        #endregion
    }
}
