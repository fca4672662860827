using System;
using log4net;

namespace QUAVALIO
{
    [System.Runtime.Remoting.Metadata.SoapType
    (XmlNamespace = "uri:GastoEspecialParcelaManager")]
    public class GastoEspecialParcelaManager : MarshalByRefObject
    {
        static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("GastoEspecialParcelaManager");


        /*
		======================================================================
		Function:		    LoadGastoEspecialParcela
		Description:	    Carga un gastoEspecialParcela de la tabla gastos en la BD, pone su atributo id = Id
	    Fecha Creación:	    04/06/2018
        Precondiciones:     Ninguna
        Postcondiciones:    Se devolvera el GastoEspecialParcela si se encontró con ese id,
                            el error en caso contrario
		Entrada: 
				- id:		El id que tiene en la BD.
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/LoadGastoEspecialParcela")]
        public object LoadGastoEspecialParcela(int id)
        {
            GastoEspecialParcela gastoEspecialParcela = new GastoEspecialParcela();
            if (gastoEspecialParcela.LoadGastoEspecialParcela(id))
            {
                return gastoEspecialParcela;
            }
            else return gastoEspecialParcela.GetError();
        }

        /*
		======================================================================
		Function:		    SaveGastoEspecialParcela
		Description:	    Crea un gastoEspecialParcela con los valores pasados y lo guarda en la base de datos
	    Fecha Creación:	    04/06/2018
        Precondiciones:     Ninguna
        Postcondiciones:    El gastoEspecialParcela si se guarda, el error en caso contrario
		Entrada: 
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/SaveGastoEspecialParcela")]
        public object SaveGastoEspecialParcela(string cuentaContabilidad, string aplicacionDerrama,
                                                string nombre, string descripcion, double precioHectarea, double cantidadFija)
        {
            _logger.Info("Entro en SaveGastoEspecialParcela");
            GastoEspecialParcela gastoEspecialParcela = new GastoEspecialParcela();
            _logger.Debug("Creado objeto GastoEspecialParcela");
            if (gastoEspecialParcela.SetCuentaContabilidad(cuentaContabilidad) && gastoEspecialParcela.SetDescripcion(descripcion) &&
                gastoEspecialParcela.SetNombre(nombre) && gastoEspecialParcela.SetAplicacionDerrama(aplicacionDerrama) &&
                gastoEspecialParcela.SetPrecioHectarea(precioHectarea) && gastoEspecialParcela.SetCantidadFija(cantidadFija))
            {
                _logger.Debug("Llamo a SaveGastoEspecial");
                if (gastoEspecialParcela.SaveGastoEspecialParcela())
                {
                    return gastoEspecialParcela;
                }
            }
            _logger.Debug("Error al asignar los set");
            return gastoEspecialParcela.GetError();
        }

        /*
		======================================================================
		Function:		    SaveGastoAplicacionParcela
		Description:	    Crea un gastoAplicacionParcela en la base de datos y establece sus atributos
	    Fecha Creación:	    04/06/2018
        Precondiciones:     Ninguna
        Postcondiciones:    true si se crea el gastoAplicacionParcela con los parametros pasados como parametros, false en caso contrario
		Entrada: 
            -idParcela:     parcela sobre la que se aplica el gasto
            -idGastoEspecialParcela: gasto especial que se aplica a la parcela.
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/SaveGastoAplicacionParcela")]
        public bool SaveGastoAplicacionParcela(int idParcela, int idGastoEspecialParcela)
        {
            GastoEspecialParcela gastoEspecialParcela = new GastoEspecialParcela();
            gastoEspecialParcela.LoadGastoEspecialParcela(idGastoEspecialParcela);
            return gastoEspecialParcela.SaveGastoAplicacionParcela(idParcela, idGastoEspecialParcela);
        }

        /*
		======================================================================
		Function:		    DeleteGastoAplicacionParcela
		Description:	    Elimina una GastoAplicacionParcela de la base de datos
	    Fecha Creación:	    04/06/2018
        Precondiciones:     GastoAplicacionParcela existe en la base de datos
        Postcondiciones:    true si se elimina el GastoAplicacionParcela, false en caso contrario
		Entrada: 
            - idGastoAplicacionparcela: id de el gasto que se desea eliminar
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/DeleteGastoAplicacionParcela")]
        public bool DeleteGastoAplicacionParcela(int idGastoAplicacionParcela)
        {
            GastoAplicacionParcela gastoAplicacionParcela = new GastoAplicacionParcela();
            gastoAplicacionParcela.LoadGastoAplicacionParcela(idGastoAplicacionParcela);
            return gastoAplicacionParcela.DeleteGastoAplicacionParcela();
        }

        /*
		======================================================================
		Function:		    SaveAllParcelas
		Description:	    Crea todos los gastoAplicacionParcela de un gastoEspecialParcela
	    Fecha Creación:	    04/06/2018
        Precondiciones:     Las parcelas de la gestion existen en la tabla parcela
        Postcondiciones:    true si se crean los gastoAplicacionParcela, false en caso contrario
		Entrada: 
            -idGastoEspecialParcela: id del gasto para el que se quieren crear los gastos.
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/SaveAllParcelas")]
        public bool SaveAllParcelas(int idGastoEspecialParcela, int numTransaccion)
        {
            GastoEspecialParcela gastoEspecialParcela = new GastoEspecialParcela();
            if (numTransaccion != -1)
            {
                gastoEspecialParcela.SetNumTransaccion(numTransaccion);
            }
            gastoEspecialParcela.LoadGastoEspecialParcela(idGastoEspecialParcela);
            return gastoEspecialParcela.SaveAllParcelas(idGastoEspecialParcela);
        }

        /*
		======================================================================
		Function:		    UpdateGastoAplicacionParcela
		Description:	    Actualiza el gastoAplicacionParcela con el id igual al parámetro idGastoAplicacionParcela
	    Fecha Creación:	    04/06/2018
        Precondiciones:     El GastoAplicacionParcela existe en la tabla gastosAplicacionParcela
        Postcondiciones:    true si se actualiza el gastoAplicacionParcela, false en caso contrario
		Entrada: 
            -idGastoAplicacionParcela: id del gasto que se quiere actualizar.
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/UpdateGastoAplicacionParcela")]
        public bool UpdateGastoAplicacionParcela(int? idGastoAplicacionParcela, int? idParcela, int? idGastoEspecialParcela, int? numTransaccion)
        {
            GastoEspecialParcela gastoEspecialParcela = new GastoEspecialParcela();
            gastoEspecialParcela.SetNumTransaccion(numTransaccion);
            gastoEspecialParcela.LoadGastoEspecialParcela(idGastoEspecialParcela);
            return gastoEspecialParcela.UpdateGastoAplicacionParcela(idGastoAplicacionParcela, idParcela, idGastoEspecialParcela);
        }

        /*
		======================================================================
		Function:		    EjecutaTransaccion
		Description:	    Ejecuta una transaccion ya creada en la base de datos
        Fecha Creación:	    17/07/2018
        Precondiciones:     La transacción se creó en la base de datos
        Postcondiciones:    true si se ejecutaron las operaciones, false en caso contrario
		Entrada: 
            -numTransacción entero que hace referencia a la transacción en la base de datos.
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/EjecutaTransaccion")]
        public bool EjecutaTransaccion(int idGastoEspecialParcela, int numTransaccion)
        {
            GastoEspecialParcela gastoEspecialParcela = new GastoEspecialParcela();
            gastoEspecialParcela.LoadGastoEspecialParcela(idGastoEspecialParcela);
            return gastoEspecialParcela.EjecutaTransaccion(numTransaccion);
        }

        /*
		======================================================================
		Function:		    UpdateGastoEspecialParcela
		Description:	    Actualiza el gastoEspecialParcela con el id igual al parámetro id
	    Fecha Creación:	    04/06/2018
        Precondiciones:     El GastoEspecialParcela existe en la tabla gastoEspecialParcela
        Postcondiciones:    El gastoEspecialParcela si se actualiza, el error en caso contrario
		Entrada: 
            -id: id del gasto que se quiere actualizar.
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/UpdateGastoEspecialParcela")]
        public object UpdateGastoEspecialParcela(int id, string cuentaContabilidad, string aplicacionDerrama,
                                                string nombre, string descripcion, double precioHectarea, double cantidadFija)
        {
            GastoEspecialParcela gastoEspecialParcela = new GastoEspecialParcela();
            if (gastoEspecialParcela.LoadGastoEspecialParcela(id) && gastoEspecialParcela.SetCuentaContabilidad(cuentaContabilidad) && gastoEspecialParcela.SetDescripcion(descripcion) &&
                gastoEspecialParcela.SetNombre(nombre) && gastoEspecialParcela.SetAplicacionDerrama(aplicacionDerrama) &&
                gastoEspecialParcela.SetPrecioHectarea(precioHectarea) && gastoEspecialParcela.SetCantidadFija(cantidadFija))
            {
                if (gastoEspecialParcela.SaveGastoEspecialParcela())
                {
                    return gastoEspecialParcela;
                }
            }
            return gastoEspecialParcela.GetError();
        }

        /*
		======================================================================
		Function:		    UpdateGastoEspecialParcelaTransaccion
		Description:	    Actualiza el gastoEspecialParcela con el id igual al parámetro id dentro de una transacción
	    Fecha Creación:	    13/07/2018
        Precondiciones:     El GastoEspecialParcela existe en la tabla gastoEspecialParcela
        Postcondiciones:    El gastoEspecialParcela si se actualiza, el error en caso contrario
		Entrada: 
            -id: id del gasto que se quiere actualizar.
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/UpdateGastoEspecialParcelaTransaccion")]
        public object UpdateGastoEspecialParcelaTransaccion(int id, string cuentaContabilidad, string aplicacionDerrama,
                                                string nombre, string descripcion, double precioHectarea, double cantidadFija, int idFacturacion, int numTransaccion)
        {
            GastoEspecialParcela gastoEspecialParcela = new GastoEspecialParcela();
            gastoEspecialParcela.SetNumTransaccion(numTransaccion);
            if (gastoEspecialParcela.SetId(id) && gastoEspecialParcela.SetCuentaContabilidad(cuentaContabilidad) && gastoEspecialParcela.SetDescripcion(descripcion) &&
                gastoEspecialParcela.SetNombre(nombre) && gastoEspecialParcela.SetAplicacionDerrama(aplicacionDerrama) &&
                gastoEspecialParcela.SetPrecioHectarea(precioHectarea) && gastoEspecialParcela.SetCantidadFija(cantidadFija)
                && (gastoEspecialParcela.SetIdFacturacion(idFacturacion) == true))
            {
                if (gastoEspecialParcela.SaveGastoEspecialParcela())
                {
                    return gastoEspecialParcela;
                }
            }
            return gastoEspecialParcela.GetError();
        }

        /*
		======================================================================
		Function:		    DeleteGastoEspecialParcela
		Description:	    Elimina un gastoEspecialParcela de la base de datos
	    Fecha Creación:	    04/06/2018
        Precondiciones:     GastoEspecialParcela existe en la base de datos
        Postcondiciones:    true si se elimina el gastoEspecialParcela, false en caso contrario
		Entrada: 
            - id: id del gasto que se desea eliminar
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/DeleteGastoEspecialParcela")]
        public bool DeleteGastoEspecialParcela(int id)
        {
            GastoEspecialParcela gastoEspecialParcela = new GastoEspecialParcela();
            if (gastoEspecialParcela.LoadGastoEspecialParcela(id))
            {
                return gastoEspecialParcela.DeleteGastoEspecialParcela();
            }
            else
            {
                return false;
            }

        }
        /*
        ======================================================================
        Function:           GetGastosAplicacionByFactura
        Description:	    Devuelve la lista de gastos de aplicacion de la factura que se pasa como parámetro
        Fecha Creación:	    04/06/2018
        Precondiciones:     Ninguna
        Postcondiciones:    Se devuelve la lista de gastos encontrados
        Entrada: 
            - idFactura: id de la factura para la que se quiere obtener la lista de gastosAplicacionParcela
        Salida: 
                    Un array de GastosAplicacionParcela
        ======================================================================
        */
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction = "uri:GastoEspecialParcelaManager/GetGastosAplicacionByFactura")]
        public object GetGastosAplicacionByFactura(int idFactura)
        {
            ListaGastosAplicacionParcela listaGastoAplicacionParcela = new ListaGastosAplicacionParcela();

            // Where de una Lista
            String where = "id_factura = " + idFactura;
            listaGastoAplicacionParcela.SetWhere(where);

            // Order By de la Lista
            listaGastoAplicacionParcela.SetOrderBy("id");

            listaGastoAplicacionParcela.EjecutaSelect();

            GastoAplicacionParcela[] gastosAplicacionParcela;

            gastosAplicacionParcela = listaGastoAplicacionParcela.LoadGastoAplicacionParcela();
            return gastosAplicacionParcela;
        }

        /*
        ======================================================================
        Function:           ExistenGastosAplicacion
        Description:	    Comprueba si existen GastoAplicacionParcela con el id_gasto_especial_parcela pasado por parámetros.
        Fecha Creación:	    04/06/2018
        Precondiciones:     Ninguna
        Postcondiciones:    true si se han encontrado gastos, false en caso contrario.
        Entrada: 
            - idGasto: id del gasto del que se obtendran los gastos.
        Salida: 
                    
        ======================================================================
        */
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction = "uri:GastoEspecialParcelaManager/ExistenGastosAplicacion")]
        public bool ExistenGastosAplicacion(int idGasto)
        {
            ListaGastosAplicacionParcela listaGastoAplicacionParcela = new ListaGastosAplicacionParcela();

            // Where de una Lista
            String where = "id_gasto_especial_parcela = " + idGasto;
            listaGastoAplicacionParcela.SetWhere(where);

            // Order By de la Lista
            listaGastoAplicacionParcela.SetOrderBy("id");

            listaGastoAplicacionParcela.EjecutaSelect();

            GastoAplicacionParcela[] gastosAplicacionParcela;

            gastosAplicacionParcela = listaGastoAplicacionParcela.LoadGastoAplicacionParcela();


            if (gastosAplicacionParcela == null)
            {
                return false;
            }
            return true;
        }

        /*
		======================================================================
		Function:		    GetGastosAplicacionParcela
		Description:	    Obtiene los gastos de aplicacion correspondientes al gasto especial cuya id se pasa como parámetro
	    Fecha Creación:	    04/06/2018
        Precondiciones:     El gastoEspecialParcela existe
        Postcondiciones:    Si el Load del gastoEspecialParcela no es correcta se devuelve null. En caso contrario,
                            se devuelve un array de GastoAplicacionParcela
		Entrada: 
            - id: id del gasto del que se quieren obtener los gastosAplicacionParcela
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/GetGastosAplicacionParcela")]
        public GastoAplicacionParcela[] GetGastosAplicacionParcela(int id)
        {
            GastoEspecialParcela gastoEspecialParcela = new GastoEspecialParcela();
            gastoEspecialParcela.LoadGastoEspecialParcela(id);
            return gastoEspecialParcela.GetGastosAplicacionParcela();
        }

        /*
		======================================================================
		Function:		    GetGastosAplicacionParcelaConUsuario
		Description:	    Obtiene la lista de gastos de aplicacion con su usuario para el id pasado como parámetro
	    Fecha Creación:	    04/06/2018
        Precondiciones:     Ninguna
        Postcondiciones:    Se devuelve la lista de gastos de aplicacion con usuario
		Entrada: 
            - id: id para el que se obtiene la lista
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/GetGastosAplicacionParcelaConUsuario")]
        public object GetGastosAplicacionParcelaConUsuario(int id)
        {
            GastoAplicacionParcela gastoAplicacionParcela = new GastoAplicacionParcela();
            return gastoAplicacionParcela.GetListaAplicacionParcelaConUsuario(id);
        }

        /*
        ======================================================================
        Function:		    GetLista
        Description:	    Devuelve la lista de GastosEspecialParcela que cumplan las condiciones impuestas por el where pasado como parámetro
	    Fecha Creación:	    04/06/2018
        Precondiciones:     Ninguna
        Postcondiciones:    Devuelve un array de GastoEspecialParcela, cuyos objetos cumplen las condiciones impuestas por el where
        Entrada: 
            - where: condiciones para realizar la consulta
        Salida: 
				
        ======================================================================
        */
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/GetLista")]
        public GastoEspecialParcela[] GetLista(String where)
        {
            ListaGastosEspecialesParcela listaGasto = new ListaGastosEspecialesParcela();

            if (where.Length > 0)
            {
                listaGasto.SetWhere(where);
            }

            listaGasto.SetOrderBy("id");

            listaGasto.EjecutaSelect();

            GastoEspecialParcela[] gastos;

            gastos = listaGasto.LoadGastoEspecialParcela();

            return gastos;
        }

        /*
		======================================================================
		Function:		    SetFacturacionGastoEspecialParcela
		Description:	    Establece el valor del atributo idFacturacion
	    Fecha Creación:	    04/06/2018
        Precondiciones:     El GastoEspecialParcela con ese id existe
        Postcondiciones:    El gastoEspecialParcela si se actualiza, el error en caso contrario
		Entrada: 
            - id: id del gasto del que se quiere insertar una facturacion
            - idFacturacion: id de la factura
		Salida: 
				
		======================================================================
		*/
        [System.Runtime.Remoting.Metadata.SoapMethod
        (SoapAction = "uri:GastoEspecialParcelaManager/SetFacturacionGastoEspecialParcela")]
        public object SetFacturacionGastoEspecialParcela(int id, int idFacturacion)
        {
            GastoEspecialParcela gastoEspecialParcela = new GastoEspecialParcela();
            if (gastoEspecialParcela.LoadGastoEspecialParcela(id))
            {
                gastoEspecialParcela.SetIdFacturacion(idFacturacion);
                if (gastoEspecialParcela.SaveGastoEspecialParcela())
                {
                    return gastoEspecialParcela;
                }
            }
            return gastoEspecialParcela.GetError();
        }
    }
}
