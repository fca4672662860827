using System;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting;
using System.ServiceModel;  // es necesario añadirlo como referencia
using System.ServiceModel.Web;  // es necesario añadirlo como referencia
using System.Data.SqlClient;
using System.Runtime.Remoting.Messaging;
using System.Web.Script.Serialization;  // la necesitamos para serializar objetos en el cliente no de la documentacion
using System.Runtime.Remoting.Metadata;
using log4net;
using System.Globalization;

namespace QUAVALIO
{
    /// <summary>
    /// Descripción breve de BancoUsuarioManager
    /// Clase que contendrá los métodos que estarán a disposición del programa cliente a través de .NET Remoting
    /// </summary>
    [SoapType(XmlNamespace = "uri:BancoUsuarioManager")]
    [ServiceBehaviorAttribute(InstanceContextMode = InstanceContextMode.PerCall)]
    [ServiceContractAttribute()]
    public class BancoUsuarioManager : System.MarshalByRefObject
    {
        // logger
        private static readonly ILog _logger = LogManager.GetLogger("BancoUsuarioManager");	// estsamos en la clase que proporciona el servicio remoto
        

        public BancoUsuarioManager()
        {
        }


        /// <summary>
        /// Método remoto que devolverá informacion de un banco del usuario
        /// </summary>
        /// <param name="id">identificador del banco del usuario.</param>
        /// <returns>Datos del Banco del Usuario</returns>
        [SoapMethod(SoapAction = "uri:BancoUsuarioManager/LoadBancoUsuario")]
        [OperationContractAttribute()]
        [WebGet()]
        [ServiceKnownType(typeof(BancoUsuario))]
        public Object LoadBancoUsuario(string id)
        {

            BancoUsuario oBancoUsuario = new BancoUsuario();

            if (oBancoUsuario.LoadBancoUsuario(int.Parse(id)))
            {
                _logger.Info("Devolver Datos de Banco Usuario");
                return oBancoUsuario;
            }
            else
            {
                // error
                return oBancoUsuario.GetError();
            }


        }


        public BancoUsuario InsertarSet(BancoUsuario bu, String Banco, String CodigoNorma19, String CuentaCorriente, String DigitoControl, string Sucursal, string Usuario, string Iban, string Mandato, string FechaFirmaMandato )
        {
                IFormatProvider culture = new CultureInfo("es-ES", true);

                bu.SetBanco(Banco);
                bu.SetCodigoNorma19(CodigoNorma19);
                bu.SetCuentaCorriente(CuentaCorriente);
                bu.SetSucursal(Sucursal);
                bu.SetDigitoControl(DigitoControl);
                bu.SetIban(Iban);
                bu.SetMandatoSEPA(Mandato);
                bu.SetFechaFirmaMandato(DateTime.Parse(FechaFirmaMandato, culture));
                if (Usuario.Length > 0)
                {
                    bu.SetUsuario(int.Parse(Usuario));
                }
                return bu;
        }

        /// <summary>
        /// Método remoto que grabará los datos de un Banco del Usuario
        /// </summary>
        /// <returns>Datos del Banco del Usuario</returns>
        [SoapMethod(SoapAction = "uri:BancoUsuarioManager/SaveBancoUsuario")]
        [OperationContractAttribute()]
        [WebGet()]
        public Object SaveBancoUsuario(String Banco, String CodigoNorma19, String CuentaCorriente, String DigitoControl, string Sucursal , string Usuario,
            Boolean ActivarCuenta, string Iban, string Mandato, string FechaFirmaMandato )
        {
            _logger.Info("Creo Banco Usuario");
            BancoUsuario oBancoUsuario = new BancoUsuario();

            _logger.Info("Asigno los valores de los campos " + Banco + "-" + CodigoNorma19 + "-" + CuentaCorriente 
                + "-" + DigitoControl + "-" + Sucursal + "-" + Usuario  + "-" + Iban);

            oBancoUsuario = InsertarSet(oBancoUsuario, Banco, CodigoNorma19, CuentaCorriente, DigitoControl, Sucursal,  Usuario , Iban, Mandato, FechaFirmaMandato);

            _logger.Info("LLamada a SaveBancoUsuario");
            if (oBancoUsuario.SaveBancoUsuario())
            {
                _logger.Info("bien grabado banco");
                if (ActivarCuenta)
                {
                    _logger.Info("llamada a Activar Cuenta");
                    if ( oBancoUsuario.ActivarCuenta())
                    {
                        _logger.Info("Bien Activar Cuenta");
                        return oBancoUsuario;
                    }
                    else
                    {
                        _logger.Info("Error Activar Cuenta");
                        return oBancoUsuario.GetError();
                    }
                }
                else
                {
                    _logger.Info("Bien grabar banco usuario");
                    return oBancoUsuario;
                }
         
            }
            else
            {
                // error
                _logger.Info("Error Grabar Banco Usuario");
                return oBancoUsuario.GetError();
            }


        }

        /// <summary>
        /// Método remoto que actualizará los datos de un Banco del Usuario
        /// </summary>
        /// <param name="id">identificador del banco del usuario.</param>
        /// <returns>Datos del Banco del Usuario</returns>
        [SoapMethod(SoapAction = "uri:BancoUsuarioManager/UpdateBancoUsuario")]
        [OperationContractAttribute()]
        [WebGet()]
        public Object UpdateBancoUsuario(String id, String Banco, String CodigoNorma19, String CuentaCorriente, String DigitoControl, string Sucursal, string Usuario, Boolean ActivarCuenta, 
            string Iban, string Mandato, string FechaFirmaMandato )
        {

            _logger.Info("Actualizar Banco Usuario Identificador " + id.ToString());
            BancoUsuario oBancoUsuario = new BancoUsuario();

            // cargo la cuenta del banco
            if (oBancoUsuario.LoadBancoUsuario(int.Parse(id)))
            {
                _logger.Info("Encontrado el banco del usuario a actualizar");
                // asigno los datos al usuario

                oBancoUsuario = InsertarSet(oBancoUsuario, Banco, CodigoNorma19, CuentaCorriente, DigitoControl, Sucursal, Usuario , Iban, Mandato, FechaFirmaMandato);

                _logger.Info("Llamo a SaveBancoUsuario");
                // un valor rechazado por su Set deja el cargado: no se graba
                if (oBancoUsuario.GetError().GetLista().Count == 0 && oBancoUsuario.SaveBancoUsuario())
                {
                    _logger.Info("Bien Grabado el Banco del Usuario");
                    // he de revisar si queremos marcar que la cuenta es la activa
                    if (ActivarCuenta)
                    {
                        _logger.Info("Hay que activar cuenta Bancaria");
                        if (oBancoUsuario.ActivarCuenta())
                        {
                            _logger.Info("Bien Activada la cuenta Bancaria");
                            return oBancoUsuario;
                        }
                        else
                        {
                            _logger.Info("Error al activar cuenta Bancaria");
                            return oBancoUsuario.GetError();
                        }
                    }
                    else
                    {
                        _logger.Info("Bien Grabado el banco del usuario. No marcada cuenta Activada");
                        // desactivo la cuenta
                        if (oBancoUsuario.DesactivarCuenta())
                        {
                            _logger.Info("Bien Desactivada la Cuenta Bancaria del Usuario");
                            return oBancoUsuario;
                        }
                        else
                        {
                            return oBancoUsuario.GetError();
                        }
                    }


                }
            }

            // error
            _logger.Info("Error al cargar la cuenta bancaria del usuario");
            return oBancoUsuario.GetError();


        }

        /// <summary>
        /// Método remoto que eliminara un banco usuario
        /// </summary>
        /// <param name="id">identificador del banco del usuario.</param>
        /// <returns >informacion de si se elimia o no </returns>
        [SoapMethod(SoapAction = "uri:BancoUsuarioManager/DeleteBancoUsuario")]
        [OperationContractAttribute()]
        [WebGet()]
        public Object DeleteBancoUsuario(String id)
        {

            BancoUsuario oBancoUsuario = new BancoUsuario();


            if (oBancoUsuario.LoadBancoUsuario(int.Parse(id)))
            {
                return oBancoUsuario.DeleteBancoUsuario();
            }
            else
            {
                // error
                return oBancoUsuario.GetError();
            }
        }

        /// <summary>
        /// Método remoto que devolverá el ultimo Codigo Norma 19
        /// </summary>
        /// <returns>Ultimo Codigo Norma 19</returns>
        [SoapMethod(SoapAction = "uri:BancoUsuarioManager/UltimoCodigoNorma19")]
        [OperationContractAttribute()]
        [WebGet()]
        public String UltimoCodigoNorma19()
        {
            BancoUsuario oBancoUsuario = new BancoUsuario();
            return oBancoUsuario.UltimoCodigoNorma19();
        }


       
        [SoapMethod(SoapAction = "uri:BancoUsuarioManager/GetLista")]
        [OperationContractAttribute()]
        [WebGet()]
        [ServiceKnownType(typeof(BancoUsuario[]))]
        public Object GetLista(string where)
        {
            // se recupera una lista de bancos de usuario

            ListaBancosUsuario listaBancosUsuario = new ListaBancosUsuario();
            // cargar la lista
            listaBancosUsuario.SetWhere(where);

            if (listaBancosUsuario.EjecutaSelect())
            {
                // si al cargar la lista ha ido bien
                BancoUsuario[] arrBancos = listaBancosUsuario.LoadBancosUsuario();
                return arrBancos;
            }
            else
            {
                return listaBancosUsuario.GetError();
            }

        }

        [SoapMethod(SoapAction = "uri:BancoUsuarioManager/GetListaPrimerRecibo")]
        public object GetListaPrimerRecibo(int idBancoUsuario)
        {
            // se recupera una lista de primeros recibos emitidos

            ListaEmitidoPrimerRecibo listaPrimerRecibo = new ListaEmitidoPrimerRecibo();
            // cargar la lista
            listaPrimerRecibo.SetWhere("id_banco_usuario = " + idBancoUsuario);

            if (listaPrimerRecibo.EjecutaSelect())
            {
                // si al cargar la lista ha ido bien
                EmitidoPrimerRecibo[] arrBancos = listaPrimerRecibo.LoadEmitidosPrimerRecibo();
                return arrBancos;
            }
            else
            {
                return listaPrimerRecibo.GetError();
            }

        }

        [SoapMethod(SoapAction = "uri:BancoUsuarioManager/DeletePrimerRecibo")]
        public Boolean DeletePrimerRecibo(int idPrimerRecibo)
        {
            EmitidoPrimerRecibo primerRecibo = new EmitidoPrimerRecibo();
            if (primerRecibo.Delete(idPrimerRecibo))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }


}
