using System;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using log4net;

namespace QUAVALIO
{
   [SoapType(XmlNamespace = "uri:GastoHaRiegoManager")]
    public class GastoHaRiegoManager:MarshalByRefObject
    {
        /// <summary>Instancia del logger</summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(GastoHaRiegoManager).Name);


       /// <summary>Constructor por defecto</summary>
        public GastoHaRiegoManager()
        {
        }

        /// <summary>Carga un batch a partir del identificador pasado como parametro</summary>
        /// <param name="id">Identificador para carga la batch</param>
        /// <returns>Se devuelve un objeto que puede ser de tipo Batch o un ErrorBatch dependiendo de si se le ha podido cargar o no</returns>
        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/LoadGastoHaRiego")]
        public object LoadGastoHaRiego(int id)
        {
            GastoHaRiego gasto = new GastoHaRiego();
            if (gasto.LoadGastoHaRiego(id) == true)
            {
                return gasto;
            }
            else
                return gasto.GetError();
        }

        /// <summary>Guarda todas las modificaciones de un batch ya sean de modificación o inserción de datos</summary>
        /// <param name="cuentaContabilidad">Valor de la cuenta de contabilidad del objeto a insertar</param>
        /// <param name="nombre">Valor del nombre del objeto a insertar</param>
        /// <param name="descripcion">Valor de la descripcion del objeto a insertar</param>
        /// <param name="precio">Valor del precio del objeto a insertar</param>
        /// <param name="fecha_inicio">Valor de la fecha de inicio del precio del objeto a insertar</param>
        /// <param name="fecha_fin">Valor de la fecha de fin del precio del objeto a insertar</param>
        /// <returns>Se devoleverá un objeto que puede ser de tipo Batch o de tipo ErrorBatch, depediendo de si se ha podido realizar la operación o no</returns>
        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/SaveGastoHaRiego")]
        public object SaveGastoHaRiego(string cuentaContabilidad, string nombre, string descripcion, double precio, string fecha_inicio,
                                string fecha_fin, string tipo)
        {
            _logger.Info("Entro en SaveGastoHaRiego");
            GastoHaRiego gasto = new GastoHaRiego();
            _logger.Debug("Creado objeto GastoHaRiego");
            bool error = !(gasto.SetCuentaContabilidad(cuentaContabilidad) &&
                            gasto.SetDescripcion(descripcion) &&
                            gasto.SetNombre(nombre) &&
                            gasto.SetPrecio(precio) &&
                            gasto.SetFechaInicio(DateTime.Parse(fecha_inicio)) &&
                            gasto.SetFechaFin(DateTime.Parse(fecha_fin)) && gasto.SetTipo(tipo));

            if (error == false)
            {
                _logger.Debug("Llamo a SaveGastoHaRiego");
                error = !gasto.SaveGastoHaRiego();
                if (error == false)
                {
                    return gasto;
                }
            }
            _logger.Debug("Error al asignar los set");
            return gasto.GetError();
        }

		//Aplicacion

        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/SetGastoAplicacionHaRiegoMediaHectareaSuperior")]
        public bool SetGastoAplicacionHaRiegoMediaHectareaSuperior(int idGasto, string fechaInicio, string fechaFin, double precio, int numTransaccion)
        {
            GastoHaRiego gasto = new GastoHaRiego();
            _logger.Debug("parametros " + idGasto.ToString() + "-" + fechaInicio + "-" + fechaFin + "-" + numTransaccion);

            gasto.SetNumTransaccion(numTransaccion);

            _logger.Debug("Uno");
            _logger.Debug("Antes llamar funcion SaveGastoAplicacionHaRiegoMediaHectareaSuperior ");
            return (gasto.SaveGastoAplicacionHaRiegoMediaHectareaSuperior(idGasto, fechaInicio, fechaFin, precio));
        }

        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/SetGastoAplicacionHorasCompensacion")]
        public bool SetGastoAplicacionHorasCompensacion(int idGasto, string fechaInicio, string fechaFin, double precio, int m3hora, int numTransaccion)
        {
            GastoHaRiego gasto = new GastoHaRiego();
            _logger.Debug("parametros " + idGasto.ToString() + "-" + fechaInicio + "-" + fechaFin + "-" + numTransaccion);

            gasto.SetNumTransaccion(numTransaccion);

            _logger.Debug("Uno");
            _logger.Debug("Antes llamar funcion SaveGastoAplicacionHaRiegoMediaHectareaSuperior ");
            return (gasto.SaveGastoAplicacionHorasCompensacion(idGasto, fechaInicio, fechaFin, precio, m3hora));
        }


        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/DeleteGastoAplicacionHaRiego")]
        public bool DeleteGastoAplicacionHaRiego(int idGastoAplicacionHaRiego)
        {
            GastoAplicacionHaRiego gasto = new GastoAplicacionHaRiego();
            gasto.LoadGastoAplicacionHaRiego(idGastoAplicacionHaRiego);
            return gasto.DeleteGastoAplicacionHaRiego();
        }

        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/EjecutaTransaccion")]
        public bool EjecutaTransaccion(int idGasto, int numTransaccion)
        {
            GastoHaRiego gasto = new GastoHaRiego();
            gasto.LoadGastoHaRiego(idGasto);
            return (gasto.EjecutaTransaccion(numTransaccion));
            
        }

        /// <summary>Actualiza un objeto de tipo batch ya existente</summary>
        /// <param name="id">El identificador del objeto</param>
        /// <param name="cuentaContabilidad">Valor de la cuenta de contabilidad del objeto a actualizar</param>
        /// <param name="nombre">Valor del nombre del objeto a actualizar</param>
        /// <param name="descripcion">Valor de la descripcion del objeto a actualizar</param>
        /// <param name="precio">Valor del precio del objeto a actualizar</param>
        /// <param name="fecha_inicio">Valor de la fecha de inicio del precio del objeto a actualizar</param>
        /// <param name="fecha_fin">Valor de la fecha de fin del precio del objeto a actualizar</param>
        /// <param name="tipoRedondeo">Valor del tipo de redondeo del objeto a actualizar</param>
        /// <param name="tipo">Valor del tipo del objeto a actualizar</param>
        /// <returns>Se devoleverá un objeto que puede ser de tipo Batch o de tipo ErrorBatch, depediendo de si se ha podido realizar la operación o no</returns>
        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/UpdateGastoHaRiego")]
        public object UpdateGastoHaRiego(int? id, string cuentaContabilidad, string nombre, string descripcion,
                                            double? precio, String fecha_inicio,String fecha_fin, string tipoRedondeo, string tipo)
        {
            GastoHaRiego gasto = new GastoHaRiego();
            bool error = !(gasto.LoadGastoHaRiego(id) &&
                            gasto.SetCuentaContabilidad(cuentaContabilidad) &&
                            gasto.SetDescripcion(descripcion) &&
                            gasto.SetNombre(nombre) &&
                            gasto.SetPrecio(precio) &&
                            gasto.SetFechaInicio(DateTime.Parse(fecha_inicio)) &&
                            gasto.SetFechaFin(DateTime.Parse(fecha_fin)) &&
                            gasto.SetTipo(tipo));

            if (error == false)
            {
                error = !gasto.SaveGastoHaRiego();
                if (error == false)
                {
                    return gasto;
                }
            }
            return gasto.GetError();
        }

        /// <summary>
        /// Función que actualiza en la tabla correspondiente un registro para introducirle el numero de transacción y el id
        /// </summary>
        /// <param name="id">Id del registro</param>
        /// <param name="cuentaContabilidad">String cuenta de contabilidad del registro</param>
        /// <param name="nombre">String nombre del registro</param>
        /// <param name="descripcion">String descripción del registro</param>
        /// <param name="precio">String precio del registro</param>
        /// <param name="numTransaccion">String número de transacción que le corresponds al registro</param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/UpdateGastoHaRiegoTransaccion")]
        public object UpdateGastoHaRiegoTransaccion(int id, string cuentaContabilidad, string nombre, string descripcion, 
                                                         double precio,String fecha_inicio,String fecha_fin, int idFacturacion,
                                                         int numTransaccion, string tipo)
        {
            GastoHaRiego gasto = new GastoHaRiego();
            gasto.SetNumTransaccion(numTransaccion);
            bool error = !(gasto.SetId(id) &&
                            gasto.SetCuentaContabilidad(cuentaContabilidad) &&
                            gasto.SetDescripcion(descripcion) &&
                            gasto.SetNombre(nombre) &&
                            gasto.SetPrecio(precio) &&
                            gasto.SetFechaInicio(DateTime.Parse(fecha_inicio)) &&
                            gasto.SetFechaFin(DateTime.Parse(fecha_fin)) &&
                            gasto.SetIdFacturacion(idFacturacion) &&
                            gasto.SetTipo(tipo));

            if (error == false)
            {
                error = !gasto.SaveGastoHaRiego();
                if (error == false)
                {
                    return gasto;
                }
            }
            return gasto.GetError();
        }

        //<summary>Elimina un Batch a partir de su identificador</summary>
        /// <param name="id">El identificador de un batch</param>
        /// <returns>Se devuelve un true o false en función si ha realizado bien la operación o no</returns>
        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/DeleteGastoHaRiego")]
        public bool DeleteGastoHaRiego(int id)
        {
            GastoHaRiego gasto = new GastoHaRiego();
            if (gasto.LoadGastoHaRiego(id))
            {
                return gasto.DeleteGastoHaRiego();
            }
            else
            {
                return false;
            }
        }

        /// <summary>Obtiene una lista de batchs a partir de las restricciones de la función seleccionadas</summary>
        /// <param name="where">Restricción que se le añade a la select</param>
        /// <returns>Se devuelve un array de objetos de tipo Batch</returns>
        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/GetLista")]
        public GastoHaRiego[] GetLista(string where)
        {
            ListaGastoHaRiego listaGH = new ListaGastoHaRiego();
            if (where.Length > 0)
            {
                listaGH.SetWhere(where);
            }
            listaGH.SetOrderBy("id");
            listaGH.EjecutaSelect();

            GastoHaRiego[] aceptados = listaGH.LoadGastoHaRiego();
            return aceptados;
        }

        /// <summary>
        /// Funcion que pone el gasto a facturado
        /// </summary>
        /// <param name="id">Id del gasto</param>
        /// <param name="idFacturacion">Id de la facturacion</param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/SetFacturacionGastoHaRiego")]
        public object SetFacturacionGastoHaRiego(int id, int idFacturacion)
        {
            GastoHaRiego gasto = new GastoHaRiego();
            bool error = !gasto.LoadGastoHaRiego(id);
            if (error == false)
            {
                gasto.SetIdFacturacion(idFacturacion);
                error = !gasto.SaveGastoHaRiego();
                if (error == false)
                {
                    return gasto;
                }
            }
            return gasto.GetError();
        }

        /// <summary>
        /// Función que genera un array de tipo GastoAplicacionHarieg de los gastos que existen para una factura determinada
        /// </summary>
        /// <param name="idFactura">ID de la factura</param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/GetGastosAplicacionByFactura")]
        public object GetGastosAplicacionByFactura(int idFactura)
        {
            ListaGastoAplicacionHaRiego listaGH = new ListaGastoAplicacionHaRiego();
            string where = "id_factura = " + idFactura;
            listaGH.SetWhere(where);
            listaGH.SetOrderBy("id");
            listaGH.EjecutaSelect();

            GastoAplicacionHaRiego[] aplicaciones = listaGH.LoadGastoAplicacionHaRiego();
            return aplicaciones;
        }

         /// <summary>
        /// Función que comprueba si a un gasto le corresponde un gasto de aplicación
        /// </summary>
        /// <param name="idGasto">Int_32 del id del Gasto</param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/ExistenGastosAplicacion")]
        public bool ExistenGastosAplicacion(int idGasto)
        {
            ListaGastoAplicacionHaRiego listaGA = new ListaGastoAplicacionHaRiego();
            string where = "id_gasto = " + idGasto;
            listaGA.SetWhere(where);
            listaGA.SetOrderBy("id");
            listaGA.EjecutaSelect();
            GastoAplicacionHaRiego[] aplicaciones = listaGA.LoadGastoAplicacionHaRiego();
            if (aplicaciones == null)
            {
                return false;
            }
            else
                return true;

        }
    
        /// <summary>
        /// Función que devuelve los gastos de aplicación de un gasto junto con el nombre del usuario
        /// </summary>
        /// <param name="idGasto">Int_32 del id del Gasto</param>
        /// <returns></returns>
        [SoapMethod(SoapAction = "uri:GastoHaRiegoManager/GetGastoAplicacionHaRiegoWithUsuario")]
        public GastoAplicacionHaRiego[] GetGastoAplicacionHaRiegoWithUsuario(int idGasto)
        {
            ListaGastoAplicacionHaRiego listaGA = new ListaGastoAplicacionHaRiego();

            listaGA.SetSelect("gasto_aplicacion_ha_riego.*, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario");
            listaGA.SetFrom("gasto_aplicacion_ha_riego,usuario", "", "");
            listaGA.SetWhere("gasto_aplicacion_ha_riego.id_usuario = usuario.id AND gasto_aplicacion_ha_riego.id_gasto = " + idGasto.ToString());
            listaGA.SetOrderBy("usuario");
            listaGA.EjecutaSelect();
            GastoAplicacionHaRiego[] aplicaciones = listaGA.LoadGastoAplicacionHaRiego();
            return aplicaciones;
        }
    }


}
