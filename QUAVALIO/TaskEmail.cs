using System;
using System.Threading.Tasks;
using Quartz;
using Newtonsoft.Json;

namespace QUAVALIO
{
    /// <summary>
    /// Tarea programada para el control del envio de los Email , generata el PDF de la factura y llaman al WS Informe para generarlo
    /// </summary>

    public class TaskEmail: CapaNegocioBaseHistorico, IJob
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(
             typeof(TaskEmail));

        //Constantes
        const int filas_seleccionadas = 1;
      
        //Atributos
        private DataTask dataTask;
        private Factura facturaEnviar;


        /// <summary>
        /// Constructor 
        /// </summary>
        public TaskEmail() : base() {
            _logger.Debug("*********** Constructor TASK EMAIL **************");
            // Initialised so the field is never null before the first lookup. GetFacturaSinEnviar
            // replaces it with the selected invoice.
            this.facturaEnviar = new Factura();
        }
        

        /// <summary>
        /// Tarea asíncrona, esta función es llamada desde QUARTZ
        /// </summary>
        /// <param name="context">Contexto para pasar datos </param>
        /// <returns></returns>
        public async Task Execute(IJobExecutionContext context)
        {
            JobKey jobKey = context.JobDetail.Key;
            _logger.Info("Identificar Tarea " + jobKey);
            // The job key's name doubles as the database name, so each job must be registered
            // under a key named after its community's database.
            String nameBD = jobKey.Name;
            _logger.Info("Nombre BD " + nameBD);
            BaseManager baseManger = new BaseManager();
            baseManger.SetBaseDeDatos(nameBD);
            _logger.Info("Asignada Base de Datos " + nameBD);

            _logger.Info("Comprobar Tarea Pendiente");
            if (LoadDataTaskEmail())//Comprueba si hay tarea existente para ejecutar
            {                
                await Console.Error.WriteLineAsync(DateTime.Now.ToLongTimeString() + " Encontrada Tarea a Ejecutar " + dataTask.GetIdExterno());
               
                _logger.Info("Tarea Recuperada ");

                var idInformeFacturacion = dataTask.GetIdExterno();

                if (GetFacturaSinEnviar(idInformeFacturacion))
                {
                    _logger.Debug(DateTime.Now.ToLongTimeString()+" Factura recuperada "+ facturaEnviar.GetNumero());
                    var nameFactura=facturaEnviar.GetNumero().ToString();
                    // GetUsuario() is nullable; .Value throws if the invoice has no user, before
                    // any PDF is built.
                    var nifUsuarioFactura = GetNifUsuarioFactura(facturaEnviar.GetUsuario().Value);
                    var idUserFactura = facturaEnviar.GetUsuario().ToString();
                    _logger.Debug(" Generar PDF factura "+facturaEnviar.GetNumero());
                    // The attachment name is built as number, underscore, NIF, underscore. For
                    // invoice 123 that gives "123_<nif>_", with the generator's own suffix added
                    // after it.
                    var nameAdjunto=GenerarPDFFactura(nameFactura + "_"+ nifUsuarioFactura + "_", idUserFactura);
                    _logger.Info(DateTime.Now.ToLongTimeString() + " Generado PDF factura " + nameAdjunto);
                   
                    //Envio el  email con el adjunto 

                    if (nameAdjunto.Length > 0)
                    {
                        //Asigno los datos de configuracion del envio del email  y del contenido
                        ComunidadManager comunidadManager = new ComunidadManager();
                        Comunidad comunidadSeleccionada = (Comunidad)comunidadManager.LoadComunidad();
                        EmailClient cuenta = new EmailClient();
                        cuenta.A_ServidorMail = comunidadSeleccionada.GetServerSmtp();
                        cuenta.A_CuentaComunidad = comunidadSeleccionada.GetEmail();
                        cuenta.A_Usuario = comunidadSeleccionada.GetUserEmail();
                        cuenta.A_Pass = comunidadSeleccionada.GetPasswordEmail();
                        cuenta.A_Port = comunidadSeleccionada.GetPuertoSmtp();
                        String lenguaje= "es";
                        String fichero = "TextoEmailFacturas.xml";
                        //Asignar
                        cuenta.A_CuentaUsuario = GetEmailUsuarioFactura(facturaEnviar.GetUsuario().Value);
                        // Subject and body are read from the Spanish section of the XML text file.
                        // The language is fixed to "es" for every member.
                        cuenta.A_Asunto = Utilidades.GetCadenaXml(fichero, lenguaje, "Asunto");
                        cuenta.A_Cuerpo = Utilidades.GetCadenaXml(fichero, lenguaje, "Cuerpo");
                        cuenta.A_NameFileAttach = nameAdjunto;
                        //Envio y marco como enviada
                        cuenta.SendEmail();
                        // This runs only after SendEmail returns. If sending throws, the invoice
                        // stays unsent and the next run picks it up again.
                        SetFacturaEnviada(facturaEnviar.GetId().Value);
                    }

                }
                else
                {
                    //La tarea ha finalizado cancelarla otra vez y avisar para deshabilitar misión
                    _logger.Info(DateTime.Now.ToLongTimeString() + " Envios Finalizados ");
                    // The task is marked complete before the billing run and before shutdown. A
                    // failure between these steps leaves the task completed but the billing run
                    // not flagged.
                    dataTask.SetCompletada(true);
                    dataTask.SaveDataTask();
                    FacturacionManager manager = new FacturacionManager();
                    manager.SetCompletoEnvioEmail(idInformeFacturacion);
                    _logger.Info(DateTime.Now.ToLongTimeString() + " Marcada como Finalizada ");
                    // Shutdown stops the whole scheduler, not just this job, so any other jobs on
                    // it stop too.
                    await context.Scheduler.Shutdown();
                }
            }
            else//Si no cancela la tarea
            {
                _logger.Debug(DateTime.Now.ToLongTimeString() + " NO Encontrada Tarea a Ejecutar ");
                // Having no pending task also stops the scheduler, so a run with nothing to do
                // ends all scheduling.
                await context.Scheduler.Shutdown();
            }
        }

        /// <summary>
        /// Recuperar los datos de la tarea programada desde la base de datos
        /// </summary>
        /// <returns></returns>
        private Boolean LoadDataTaskEmail()
        {
            dataTask = new DataTask();
            // Returns false when no task is found, which leads Execute to shut the scheduler down.
            return dataTask.LoadDataTask(false);
        }

        
        /// <summary>
        /// Actualizar factura a enviada 
        /// </summary>
        /// <param name="idFactura"> Identificador de la factura</param>
        /// <returns></returns>
        private Boolean SetFacturaEnviada(int idFactura)
        {
            FacturaManager manager = new FacturaManager();
            return manager.SetEnviadaPorEmail(idFactura);
        }

        /// <summary>
        /// Generar la factura llamando al WS
        /// </summary>
        /// <param name="nameFactura">Nombre de la factura </param>
        /// <param name="idUsuarioFactura">Id de usuario</param>
        /// <returns></returns>
        private String GenerarPDFFactura(String nameFactura, String idUsuarioFactura)
        {
            InformeFacturacionManager managerInforme = new InformeFacturacionManager();
            // Every key read below must exist in the task's parameter JSON. A missing key yields
            // null, and casting null to bool or int throws.
            dynamic listaDatos = JsonConvert.DeserializeObject(dataTask.GetParametros());
            String nameAdjunto = "";

            Console.WriteLine(DateTime.Now.ToLongTimeString() + " Antes de llamar para generar el PDF");
                nameAdjunto = managerInforme.GenerarPdfFacturaEmail(
                    (string) listaDatos.facturacion,
                    (string) listaDatos.fechaInicio,
                    (string) listaDatos.fechaFin,
                    (string) listaDatos.fechaEmision,
                    (int) listaDatos.idFacturacion,
                    (bool) listaDatos.logotipo,
                    (bool) listaDatos.impreso,
                    (bool) listaDatos.grafico,
                    (bool)listaDatos.sinSaltoDetalles,
                    (bool)listaDatos.peticionesParcela,
                    (bool) listaDatos.peticionesHidrante,
                    (bool) listaDatos.contadores,
                    (bool) listaDatos.gastosUsos,
                    (bool) listaDatos.gastosUsuarios,
                    (bool) listaDatos.gastosConsumo,
                    (bool) listaDatos.gastosHaRiego,
                    (bool) listaDatos.gastosParcela,
                    (string) listaDatos.opContentDetalle,
                    (bool) listaDatos.incRteFacturas,
                    (bool) listaDatos.opCodDIR3,
                    (bool) listaDatos.opCodUser,
                    (int) listaDatos.orden,
                    idUsuarioFactura,
                    (string) listaDatos.listaGastosUsos,
                    (bool)listaDatos.dobleCara,
                    nameFactura
                );
           
           
            Console.WriteLine(DateTime.Now.ToLongTimeString() + " Vuelta del PDF");
            return nameAdjunto;
        }

        /// <summary>
        /// Recuperar el NIF del usuario enviado de la factura
        /// </summary>
        /// <param name="idUsuario"> Identificador del usuario</param>
        /// <returns></returns>
        private String GetNifUsuarioFactura(int idUsuario)
        {
            UsuarioManager managerUsuario = new UsuarioManager();
            Usuario usuarioFactura = (Usuario)managerUsuario.LoadUsuarioById(idUsuario);

            return usuarioFactura.GetNif();
        }
        /// <summary>
        /// Recuperar el email del usuario enviado de la factura 
        /// </summary>
        /// <param name="idUsuario"> Identificador del usuario</param>
        /// <returns></returns>
        private String GetEmailUsuarioFactura(int idUsuario)
        {

            UsuarioManager managerUsuario = new UsuarioManager();
            Usuario usuarioFactura = (Usuario)managerUsuario.LoadUsuarioById(idUsuario);

            return usuarioFactura.GetEmail();
        }


        /// <summary>
        /// Recupara una factura del informe seleccionado que no se halla enviado por email
        /// </summary>
        /// <param name="idFacturacion"> Identificador del informe de facturacion</param>
        /// <returns></returns>
        private Boolean GetFacturaSinEnviar(int idFacturacion)
        {
            FacturaManager manager = new FacturaManager();

            // The id is an int, so only digits reach this filter. "limit 1" returns at most one
            // invoice per run, with no ordering, so invoices go out in whatever order the database
            // returns them.
            String criterio = " id_facturacion = " + idFacturacion +
                              " AND usuario_con_email = true AND enviada_email = false limit 1";
            var facturas = manager.GetLista(criterio);

                // A null result and an empty result are both treated as "nothing left to send",
                // which ends the billing run.
                if (facturas != null && facturas.Length > 0)
                {
                    _logger.Info(DateTime.Now.ToLongTimeString()+" Hay factura para enviar ");
                    facturaEnviar = facturas[0];
                    return true;
                }
                else
                {
                    _logger.Info(DateTime.Now.ToLongTimeString()+" ****** NO Hay factura para enviar ");
                    return false;
                }
        }
    }
}
