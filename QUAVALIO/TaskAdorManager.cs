/*
 * Remotely callable object exposing two SOAP operations: one stores a pending "Facturas Email"
 * task linked to a row of the facturacion table, and the other starts the mail-sending job through
 * TaskAdor. The two calls share no state, and each builds its own helper object per call.
 */
using log4net;
using log4net.Config;
using System;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Channels.Http;
using System.Web.Services.Protocols;

namespace QUAVALIO
{
    [SoapType(XmlNamespace = "uri:TaskAdorManager")]
    public class TaskAdorManager : MarshalByRefObject
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(TaskAdorManager));

        public TaskAdorManager()
        {

        }

        #region "CreateTaskSendMailFacturacion"
        [SoapMethod(SoapAction = "uri:TaskAdorManager/CreateTaskSendMailFacturacion")]
        public bool CreateTaskSendMailFacturacion(Int32 idFacturacion, String parametros)
        {
            DataTask oDataTask = new DataTask();
            oDataTask.SetIdExterno(idFacturacion);
            oDataTask.SetTipoTarea("Facturas Email");
            oDataTask.SetTablaExterna("facturacion");
            oDataTask.SetParametros(parametros);
            // The task is saved as not completed.
            oDataTask.SetCompletada(false);

            // The caller receives SaveDataTask's result unchanged.
            return oDataTask.SaveDataTask();
        }
        #endregion

        #region StartTaskSendMail
        [SoapMethod(SoapAction = "uri:TaskAdorManager/StartTaskSendMail")]
        public bool StartTaskSendMail(String nameTask, String nameTrigger)
        {
            _logger.Debug("Entro en StartTaskSendMail");
            TaskAdor oTaskAdor = new TaskAdor();

            oTaskAdor.ExecuteJobSendMail(nameTask, nameTrigger);

            // True only means ExecuteJobSendMail returned without throwing; any exception reaches
            // the remote caller instead.
            return true;
        }
        #endregion
    }
}
