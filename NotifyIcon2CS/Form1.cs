/*
 * Runs a tray notifier that controls a Windows service and installs updates for it. Main sets up
 * logging, deletes old temporary files, starts a timer that calls checkUpdate, and runs the form,
 * whose constructor also runs one check straight away. checkUpdate compares the local version from
 * conf_default.xml with the remote update.xml, downloads and verifies the zip, stops the service,
 * unpacks it into the parent directory and starts the service again. The form hides itself and is
 * reached through the tray icon, whose menu and buttons query, start or stop the same service by
 * name. A null state marks timer and constructor calls, which do not show the up-to-date or error
 * boxes.
 */
using System.Net;
using System.Net.Sockets;
using System.IO;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.ServiceProcess;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using log4net;

namespace NotifyIcon2CS
{
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.NotifyIcon NotifyIcon1 = new System.Windows.Forms.NotifyIcon();
		private System.Windows.Forms.ContextMenu ContextMenu1 = new System.Windows.Forms.ContextMenu();

		internal System.Windows.Forms.Label label1;
		internal System.Windows.Forms.Label label2;
		internal System.Windows.Forms.Button btnSalir;
		internal System.Windows.Forms.Button btnUpdate;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Stays true until the first Activated event, when Form1_Activated clears it and hides the
		/// form so the program starts in the tray only.
		/// </summary>
		private bool PrimeraVez = true;
		private static readonly ILog _logger = LogManager.GetLogger("NotifyAdor2CS");
		
		public Form1()
		{
			InitializeComponent();
			// Runs on the UI thread before Application.Run shows the form. The null state keeps it
			// quiet unless an update is actually installed.
			checkUpdate(null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btnSalir = new System.Windows.Forms.Button();
			this.btnUpdate = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			this.btnSalir.Anchor = ((AnchorStyles)(AnchorStyles.Bottom|AnchorStyles.Right));
			this.btnSalir.Location = new System.Drawing.Point(235, 27);
			this.btnSalir.Name = "btnSalir";
			this.btnSalir.TabIndex = 0;
			this.btnSalir.Text = "Salir";
			this.btnSalir.Click += new System.EventHandler(this.Start_Stop_Click);
			this.btnUpdate.Anchor = ((AnchorStyles)(AnchorStyles.Bottom|AnchorStyles.Right));
			this.btnUpdate.Location = new System.Drawing.Point(205, 76);
			this.btnUpdate.Size = new System.Drawing.Size(130, 25);
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.TabIndex = 0;
			this.btnUpdate.Text = "Buscar actualizaciones";
			this.btnUpdate.Click += new System.EventHandler(this.Update_Click);
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this.label1.Location = new System.Drawing.Point(16, 80);
			this.label1.Size = new System.Drawing.Size(376, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "";
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this.label2.Location = new System.Drawing.Point(16, 30);
			this.label2.Size = new System.Drawing.Size(215, 20);
			this.label2.TabIndex = 0;
			this.label2.Text = "";
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(404, 140);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.btnSalir, this.btnUpdate, this.label1, this.label2});
			this.Name = "Form1";
			this.Text = "Notificador de Ador2 Server";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);
		}

		[STAThread]
		static void Main()
		{
            string directorioPradre = System.Environment.CurrentDirectory;
            Console.WriteLine(directorioPradre);

            // The path is built from the current directory, not the executable's folder, so the
            // working directory must hold notifylog4net.config; the relative ../Ejecutable paths
            // below depend on it too.
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo(directorioPradre + "\\notifylog4net.config"));

            _logger.Info("Inicializando Formulario Notificador Ador 2");
			_logger.Info("Comprobar ficheros temporales para eliminarlos");
			removeTempFiles();
			_logger.Info("Inicializado Timer para comprobar si hay nueva version del servidor");
			// First check after 1800000 ms (30 minutes), then every 43200000 ms (12 hours).
			// Callbacks run on thread-pool threads with a null state.
			System.Threading.Timer TmrChkUpd = new System.Threading.Timer(new TimerCallback(checkUpdate), null, 1800000, 43200000);
			_logger.Info("Ejecutando el formulario de visualizacion de la version y estado del servidor de Ador 2");
			Application.Run(new Form1());
			// Keeps the timer reachable until Application.Run returns. Without it the only
			// reference is a local, and the timer could be collected and stop firing.
			GC.KeepAlive(TmrChkUpd);
		} //Main

		private static void removeTempFiles()
		{
			_logger.Info("Comprobar Si existe el directorio Ejecutable/Tmp");
			if(System.IO.Directory.Exists("../Ejecutable/Tmp"))
			{
				string[] files = System.IO.Directory.GetFiles("../Ejecutable/Tmp");
				_logger.Info("ficheros del directiro temporal " + files.Length);
				//Comprobamos la fecha de los ficheros anteriores a 7 días para borrarlos. 
				_logger.Info("Comprobar la fecha de los ficheros par borrarlos");
				foreach (string file in files)
				{
					System.IO.FileInfo fi = new System.IO.FileInfo(file);
					// Uses last access time, not write time, so a file read within the last seven
					// days survives. A file last accessed eight days ago is deleted.
					if (fi.LastAccessTime < DateTime.Now.AddDays(-7)){
						_logger.Info("Borrando el fichero " + fi.Name);
						fi.Delete();
					}
				}
			}
			//Borramos el fichero SQLite.Interop.dll
			if (System.IO.File.Exists("SQLite.Interop.dll")){
				// Deleted from the current directory whenever it exists, whatever its age.
				System.IO.File.Delete("SQLite.Interop.dll");
			}
		}

		private static void checkUpdate(object state)
		{
			_logger.Info("COMPROBANDO SI HAY NUEVA VERSION DEL SERVIDOR DE ADOR 2");
			string current;
			string remote;
			
			// read local version
			XmlDocument cv = new XmlDocument();
			// This runs before the try block, so a missing or malformed file throws out of
			// checkUpdate instead of being logged below.
			cv.Load("../Ejecutable/conf_default.xml");
			XmlNodeList lversion = cv.GetElementsByTagName("version");

			_logger.Info("Recuperando la version del servidor actual ");
			
			if (lversion.Count > 0)
				current = lversion[0].InnerText;
			else
				current = "2.0.0";

			_logger.Info("Checking for updates (local version is " + current + " )"); 
			// check remote version
			try 
			{
				// The base address is joined to file names by plain concatenation, so it must end
				// with a slash for update.xml and update-sql.pl to resolve.
				string servidor = cv.GetElementsByTagName("servidorActualizaciones")[0].InnerText;
				XmlDocument doc = new XmlDocument();
				_logger.Info("Recuperando el numero de la ultima version de Ador 2");
				doc.Load(servidor + "update.xml");
				XmlNodeList rversions = doc.GetElementsByTagName("update");
				
				if (rversions.Count > 0)
				{
					remote = rversions[0].Attributes["version"].Value;
					_logger.Info("Version remota del servidor de Ador 2 " + remote);					
					// Version needs at least two numeric parts, so a one-part string such as "2"
					// throws FormatException, which is caught below. Parts compare as numbers, so
					// 2.10.0 is newer than 2.9.0.
					Version currentver = new Version(current);
					Version remotever = new Version(remote);
					if (remotever.CompareTo(currentver) > 0)
					{
						XmlNodeList rpatches = doc.GetElementsByTagName("patch");
						if (rpatches.Count > 0)
						{
							_logger.Info("Downloading new version " + remote);							
							// Built from the version before remote is reused for the URL. Remote
							// 2.3.1 gives ../adorServer-2.3.1.zip.
							string path = @"../adorServer-" + remote + ".zip";

							remote = rpatches[0].Attributes["URL"].Value;
							WebClient client = new WebClient();
							client.DownloadFile(remote, path);
							
							FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
  							MD5 md5 = new MD5CryptoServiceProvider();
							Byte[] hash = md5.ComputeHash(fs);
							fs.Close();
							StringBuilder sb = new StringBuilder();
							for(int i=0; i<hash.Length; i++)
							{
								// Produces lowercase hex. The comparison below is case-sensitive,
								// so hashValue must be lowercase to match.
								sb.Append(hash[i].ToString("x2"));
							}

							string downloadedsum = sb.ToString(); 							
							string expectedsum = rpatches[0].Attributes["hashValue"].Value;
							if (expectedsum == downloadedsum)
							{
								_logger.Info("Fetching Db update file");
								remote = servidor + "update-sql.pl";			  			
			  			client.DownloadFile(remote + "?ver=" + current, "update.sql");
			  			
				  		// Blocks until OK is pressed, before the service is stopped.
				  		// ServiceNotification lets the box appear on the active desktop.
				  		MessageBox.Show("El servidor se ha actualizado. Presione Aceptar para reiniciar el servicio.", "Notificador de Ador2 Server",MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
				  			// Hashes this executable before extraction so the hash taken
				  			// afterwards shows whether the zip replaced it.
				  			fs = new FileStream("NotifyIcon2CS.exe", FileMode.Open, FileAccess.Read);
  							md5 = new MD5CryptoServiceProvider();
								hash = md5.ComputeHash(fs);
								fs.Close();
								sb = new StringBuilder();
								for(int i=0; i<hash.Length; i++)
								{
									sb.Append(hash[i].ToString("x2"));
								}
								string notifysum = sb.ToString();
								
								ServiceController service = null;
								ServiceController[] services = ServiceController.GetServices();
    							// Checks that the service is installed. Without a match, service
    							// stays null and every stop and start step below is skipped.
    							var selservices = services.FirstOrDefault(s => s.ServiceName == "ador2-server");
  								if (selservices != null){
										service = new ServiceController("ador2-server");
								}
								_logger.Info("Stopping the server");													  			
					  		// Waits until the service has stopped before extraction begins. Any
					  		// other status, such as already stopped or pending, is left as it is.
					  		if (service != null && service.Status == ServiceControllerStatus.Running)
					  		{
							  	service.Stop();
					 				service.WaitForStatus(ServiceControllerStatus.Stopped);
							  }

				  			_logger.Info("Extracting the update");
				  			try 
				  			{
									FastZip fz = new FastZip();
									// Unpacks all entries, because the file filter is null, into
									// the parent directory, the one that holds Ejecutable. The zip
									// is deleted only when extraction succeeds.
									fz.ExtractZip(path, @"..", null);									
									System.IO.File.Delete(path);
							  }
							  catch (Exception ex)
							  {
									// A failure only shows a box. The SQL download and the service
									// restart still run.
									MessageBox.Show("Error unzipping the update " + ex.Message);
							  }
							  			_logger.Info("Fetching Db update file");
							  			remote = servidor + "update-sql.pl";				  			
				  			// The old local version is sent as the ver query value, and the script
				  			// is saved as update.sql in the current directory.
				  			client.DownloadFile(remote + "?ver=" + current, "update.sql");
				  			_logger.Info("Starting the server");
				  			if (service != null && service.Status == ServiceControllerStatus.Stopped)
				  			{
					  			service.Start();
					  			service.WaitForStatus(ServiceControllerStatus.Running);
					  			service.Close();
					  		}
				  			fs = new FileStream("NotifyIcon2CS.exe", FileMode.Open, FileAccess.Read);
  							md5 = new MD5CryptoServiceProvider();
							hash = md5.ComputeHash(fs);
							fs.Close();
							sb = new StringBuilder();
							for(int i=0; i<hash.Length; i++)
							{
								sb.Append(hash[i].ToString("x2"));
							}
							string notify = sb.ToString();
							// Equal hashes mean the zip left the executable unchanged. A different
							// hash means a new notifier is on disk while the old one is still
							// running.
							if (notify == notifysum){
								_logger.Info("Update process finished");
							}
							else{
								_logger.Info("Reboot to finish the update process");
							}
						}else{
   							_logger.Info("Bad checksum of update file");
						} 
					}
					}
					else
					{
						// state is non-null only when called from Update_Click, so only manual
						// checks report that the server is current.
						if (state != null){
							MessageBox.Show("El servidor está actualizado.", "Notificador de Ador2 Server", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
						}
						_logger.Info("Server is up to date (remote version is " + remote + ")");
					} // if nota
				} // if rversions
			}
			catch (Exception ex)
			{
				_logger.Info("Error: " + ex.Message.ToString());
				if (state != null){
					MessageBox.Show("Error: " + ex.Message.ToString(), "Notificador de Ador2 Server", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
				}
			}
		}
		/// <summary>
		/// Acts on the status at click time: a stopped service is started, a running one is
		/// stopped, and pending or paused states are left alone. The button is disabled while
		/// WaitForStatus blocks.
		/// </summary>
		private void Start_Stop_Click(object sender, System.EventArgs e)
		{
			btnSalir.Enabled = false;
			ServiceController service = null;
			ServiceController[] services = ServiceController.GetServices();
      var selservices = services.FirstOrDefault(s => s.ServiceName == "ador2-server");
      if (selservices != null){
					service = new ServiceController("ador2-server");
			}
			if (service != null && service.Status == ServiceControllerStatus.Stopped)
			{
				service.Start();
				service.WaitForStatus(ServiceControllerStatus.Running);
				service.Close();
				label2.Text = "Estado del servidor: iniciado";
				btnSalir.Text = "Parar";
			}
			else if (service != null && service.Status == ServiceControllerStatus.Running){
				service.Stop();
				service.WaitForStatus(ServiceControllerStatus.Stopped);
				service.Close();
				label2.Text = "Estado del servidor: parado";
				btnSalir.Text = "Iniciar";
			}
			btnSalir.Enabled = true;
		}
		
		/// <summary>
		/// checkUpdate runs synchronously on the UI thread, so the form does not respond during
		/// downloads and service waits.
		/// </summary>
		private void Update_Click(object sender, System.EventArgs e)
		{
			btnUpdate.Enabled = false;
  		checkUpdate(sender);
			btnUpdate.Enabled = true;
		}
		
		/// <summary>
		/// Also reached by double-clicking the tray icon. It refreshes the status label and button
		/// from the service's current state, then brings the hidden form back.
		/// </summary>
		private void Restaurar_Click(object sender, System.EventArgs e)
		{
			ServiceController service = null;
			ServiceController[] services = ServiceController.GetServices();
      var selservices = services.FirstOrDefault(s => s.ServiceName == "ador2-server");
      if (selservices != null){
					service = new ServiceController("ador2-server");
			}
			// A service that is not installed, or is in any other state, gets the "no instalado"
			// text and a disabled button.
			if (service != null && service.Status == ServiceControllerStatus.Stopped){
				label2.Text = "Estado del servidor: parado";
				btnSalir.Text = "Iniciar";
				btnSalir.Enabled = true;
				service.Close();
			}else if (service != null && service.Status == ServiceControllerStatus.Running){
				label2.Text = "Estado del servidor: iniciado";
				btnSalir.Text = "Parar";
				btnSalir.Enabled = true;
				service.Close();
			}else{
				label2.Text = "Estado del servidor: no instalado";
				btnSalir.Text = "Iniciar";
				btnSalir.Enabled = false;
			}

			XmlDocument cv = new XmlDocument();
			cv.Load("../Ejecutable/conf_default.xml");
			XmlNodeList lversion = cv.GetElementsByTagName("version");
			
			string current;
			if (lversion.Count > 0)
				current = lversion[0].InnerText;
			else
				current = "2.0.0";
			// The text shown is the version read from conf_default.xml, with 2.0.0 as the
			// fallback.
			label1.Text = "Versión del notificador " + current;
			this.Show();
			WindowState = FormWindowState.Normal;
			this.Activate();
		}
		
		private void AcercaDe_Click(object sender, System.EventArgs e)
		{
			XmlDocument cv = new XmlDocument();
			cv.Load("../Ejecutable/conf_default.xml");
			XmlNodeList lversion = cv.GetElementsByTagName("version");
			
			string current;
			if (lversion.Count > 0)
				current = lversion[0].InnerText;
			else
				current = "2.0.0";
			MessageBox.Show("Controlador de Estado de la aplicación Servidor Ador 2. Versión " + current, "Notificador de Ador2 Server",MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Item 0 is made the default, so it appears bold. Double-click is wired separately
			// below.
			ContextMenu1.MenuItems.Add("&Restaurar", new System.EventHandler(Restaurar_Click));
			ContextMenu1.MenuItems[0].DefaultItem = true;
			ContextMenu1.MenuItems.Add("-");
			ContextMenu1.MenuItems.Add("&Acerca de...", new System.EventHandler(AcercaDe_Click));

			NotifyIcon1.Icon = this.Icon;
			NotifyIcon1.ContextMenu =	ContextMenu1;
			NotifyIcon1.Text = System.Windows.Forms.Application.ProductName;
			NotifyIcon1.Visible = true;

			// Wired in Load rather than InitializeComponent. These handlers keep the form in the
			// tray.
			this.Resize += new EventHandler(Form1_Resize);							
			this.Activated += new EventHandler(Form1_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(Form1_Closing);

			NotifyIcon1.DoubleClick += new System.EventHandler(Restaurar_Click);
		}
		
		private void Form1_Resize(object sender, System.EventArgs e)
		{
			// Minimizing hides the window entirely, so it leaves the taskbar, and Restaurar_Click
			// is the way back.
			if (WindowState == FormWindowState.Minimized)
			{
				this.Visible=false;
			}
		}

		private void Form1_Activated(object sender, System.EventArgs e)
		{
			if (PrimeraVez)
			{
				PrimeraVez=false;
				this.Visible=false;				
			}
		}

		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancels every close request through this handler, so closing the window only
			// minimizes and hides it.
			e.Cancel = true;
			WindowState = FormWindowState.Minimized;
			this.Visible=false;
		}
	}
}
