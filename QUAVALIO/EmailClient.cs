using System.Net;
using System.Net.Mail;
using log4net;

namespace QUAVALIO
{
    /// <summary>
    /// Sends one mail through the community's SMTP account (TaskEmail: an invoice to its user).
    /// A_NameFileAttach is the name of a file in Utilidades.GetPathTmp(), where the invoice PDFs
    /// are written. Port 587 is spoken with STARTTLS, any other port in plain SMTP. A failure to
    /// send throws.
    /// </summary>
    public class EmailClient
    {
        private static readonly ILog _logger = LogManager.GetLogger("EmailClient");

        public string A_ServidorMail;
        public int A_Port;
        public string A_CuentaComunidad;
        public string A_Usuario;
        public string A_Pass;
        public string A_CuentaUsuario;
        public string A_Asunto;
        public string A_Cuerpo;
        public string A_NameFileAttach;

        public void SendEmail()
        {
            string adjunto = Utilidades.GetPathTmp() + A_NameFileAttach;
            using (MailMessage mensaje = new MailMessage(A_CuentaComunidad, A_CuentaUsuario, A_Asunto, A_Cuerpo))
            using (SmtpClient cliente = new SmtpClient(A_ServidorMail, A_Port))
            {
                mensaje.Attachments.Add(new Attachment(adjunto));
                cliente.EnableSsl = A_Port == 587;
                if (!string.IsNullOrEmpty(A_Usuario))
                    cliente.Credentials = new NetworkCredential(A_Usuario, A_Pass);
                _logger.Info("Enviar email a " + A_CuentaUsuario + " con " + adjunto);
                cliente.Send(mensaje);
            }
        }
    }
}
