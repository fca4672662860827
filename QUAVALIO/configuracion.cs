using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Data;

namespace QUAVALIO {

    /// <summary>
    /// Process-wide configuration read from conf.xml, with a per-thread choice of database layered
    /// on top.
    /// </summary>
    public sealed class Configuracion {

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(Configuracion));
        
        // todas estas variables provienen del xml
        private string usuario;
        private string password;
        private string servidor;
        private string puerto;
        private string nombre;
        private string puerto_web;
        private string archivo_conf_remoting;
        private int long_poligono;
        private int long_parcela;
        private int long_subparcela;
        private int long_municipio;

        private Error err=new Error();
        private Hashtable tabla_conexiones = new Hashtable();

        private bool letras_poligono = false;
        private bool letras_parcela = false;
        private bool letras_subparcela = false;
        private bool letras_municipio = false;
        private bool incluido_municipio = false;

        public string getBaseDatos() {
            return nombre;
        }

        public string getServidor() {
            return servidor;
        }

        public string getPuerto() {
            return puerto;
        }

        public string getPassword() {
            return password;
        }

        public string getUsuario() {
            return usuario;
        }

        public string getPuertoWeb() {
            return puerto_web;
        }

        public Error GetError() {
            return err;
        }

        public int GetLongitudPoligono() {
            return long_poligono;
        }

        public int GetLongitudParcela() {
            return long_parcela;
        }

        public int GetLongitudSubparcela() {
            return long_subparcela;
        }

        public int GetLongitudMunicipio() {
            return long_municipio;
        }

        public bool GetLetrasPoligono() {
            return letras_poligono;
        }

        public bool GetLetrasParcela() {
            return letras_parcela;
        }

        public bool GetLetrasSubparcela() {
            return letras_subparcela;
        }

        public bool GetLetrasMunicipio() {
            return letras_municipio;
        }

        public string GetArchivoRemoting() {
            return archivo_conf_remoting;
        }

        public bool GetIncluidoMunicipio() {
            return incluido_municipio;
        }

        // la limitacion en el numero de conexiones la lleva el acceso a la base de datos
        public AccesoDB conexion(string nombre) {
            // Every call returns a new PostgreSQL access object configured with the shared server,
            // port and credentials, and only the database name varies.
            AccesoDB c;
            c=new AccesoDBPostgres();
            c.Configurar(servidor, puerto, nombre, usuario, password);
            return c;
        }

        // The client is the ClientID of the remoting call context; without one, the thread name
        // (scheduled tasks). Mono names every pool thread "Thread Pool Worker", so the thread name
        // alone cannot tell remoting clients apart.
        private static string Cliente() {
            object id = System.Runtime.Remoting.Messaging.CallContext.GetData("ClientID");
            return id != null ? id.ToString() : Thread.CurrentThread.Name;
        }

        public AccesoDB conexion() {
            // The per-client database is keyed by Cliente(). Calls without a client id, and clients
            // never passed to SetBaseDeDatos, get the database named in the XML.
            if (Cliente() != null && tabla_conexiones.Contains(Cliente())) {
                return this.conexion((string)tabla_conexiones[Cliente()]);
            }
            else return conexion(nombre);
        }

        public bool SetBaseDeDatos(string nombre) {
            // Hashtable throws on a null key, so this needs a client id or a named thread. A later
            // call replaces the earlier choice for that client.
            tabla_conexiones[Cliente()]=nombre;
            _logger.Info("Set DB: " + nombre +" for ClientID: "+Cliente());

            return true;
        }

        public string GetBaseDeDatos() {
            _logger.Info("entro en GetBaseDeDatos");
            if (Cliente() != null) {
                if (tabla_conexiones.Contains(Cliente())) {
                    _logger.Debug("ClientID: "+Cliente());
                    return tabla_conexiones[Cliente()].ToString();
                }
                else {
                    _logger.Debug("No Thread Create for Client: ");
                    return nombre;
                }
            }
            else {
                _logger.Debug("No Thread Name ");
                return nombre;
            }
        }

        // singleton
        private static readonly Configuracion instance = new Configuracion();

        private Configuracion() {

            string s_archivo_config;

            // saco la direccion del ejecutable
            string s_exe = Assembly.GetExecutingAssembly().Location;
            // busco la posicion de la ultima 
            int i_posicion_ultima_barra = s_exe.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            // Takes the second-to-last directory separator so the path points at the parent of the
            // assembly's folder. For C:\app\bin\x.dll this gives C:\app, and the file read is
            // C:\app\Ejecutable\conf.xml. With fewer than two backslashes in the path this lookup
            // fails.
            int i_posicion_penultima_barra=s_exe.LastIndexOf(System.IO.Path.DirectorySeparatorChar, i_posicion_ultima_barra-1);
            // saco la parte que me interesa
            String s_directorio_ejecutable = s_exe.Substring(0, i_posicion_penultima_barra);

            s_archivo_config=s_directorio_ejecutable + "\\Ejecutable\\conf.xml";

            if( File.Exists( s_archivo_config )) {
                DataSet ds_conf=new DataSet();
                _logger.Info("Read configuration XML");
                ds_conf.ReadXml( s_archivo_config);
                nombre=ds_conf.Tables["basedatos"].Rows[0]["nombre"].ToString();
                servidor=ds_conf.Tables["basedatos"].Rows[0]["servidor"].ToString();
                puerto=ds_conf.Tables["basedatos"].Rows[0]["puerto"].ToString();
                password=ds_conf.Tables["basedatos"].Rows[0]["password"].ToString();
                usuario=ds_conf.Tables["basedatos"].Rows[0]["usuario"].ToString();
                puerto_web = "";
                // Tables["webserver"] is only read once the loop has confirmed the table exists.
                // The basedatos, remoting, parcela, subparcela, poligono and municipio tables,
                // though, are read with no such check and must all be present.
                foreach (DataTable tabla in ds_conf.Tables) {
                    if (tabla.TableName == "webserver") {
                        puerto_web = ds_conf.Tables["webserver"].Rows[0]["puerto"].ToString();
                    }
                }
                // A missing webserver table leaves puerto_web empty. The file is then rewritten on
                // disk with a webserver block holding port 8082, so later loads find the table and
                // skip this step.
                if (puerto_web == "") {
                    // aad el puerto del wevbserver
                    StreamReader arch_si;
                    String s_linea_leida;
                    String nuevo_file;
                    arch_si = new StreamReader(s_archivo_config);
                    nuevo_file = "";
                    while ((s_linea_leida = arch_si.ReadLine()) != null) {
                        nuevo_file = nuevo_file + s_linea_leida + "\n";
                        // The block is inserted after every line that has a closing basedatos tag,
                        // matched without regard to case. If no such line exists, the file is
                        // written back without a port, yet 8082 is still used for this run.
                        Match m_linea3 = Regex.Match(s_linea_leida, @"<\/basedatos>", RegexOptions.IgnoreCase);
                        if (m_linea3.Success) {
                            nuevo_file = nuevo_file + "   <webserver>\n      <puerto>8082</puerto>\n   </webserver>\n";
                        }
                    }
                    arch_si.Close();
                    // Empiezo a escribir el nuevo file
                    StreamWriter nuevo_file_config = new StreamWriter(s_archivo_config);
                    // WriteLine adds one more line break after the text, which already ends with a
                    // newline, so each rewrite adds a blank line at the end.
                    nuevo_file_config.WriteLine(nuevo_file);
                    nuevo_file_config.Close();
                    puerto_web = "8082";

                }
                archivo_conf_remoting=s_directorio_ejecutable + "\\Ejecutable\\" + ds_conf.Tables["remoting"].Rows[0]["archivo"].ToString();
                // int.Parse throws on an empty or non-numeric longitud. Because this runs in the
                // static singleton constructor, the exception surfaces as a type initialization
                // error the first time Instance is used.
                long_parcela=int.Parse( ds_conf.Tables["parcela"].Rows[0]["longitud"].ToString());
                // Only the exact lowercase value "si" turns a flag on; any other value leaves it
                // false.
                if(ds_conf.Tables["parcela"].Rows[0]["letras"].ToString() == "si") {
                    letras_parcela = true;
                }
                long_subparcela=int.Parse( ds_conf.Tables["subparcela"].Rows[0]["longitud"].ToString());
                if(ds_conf.Tables["subparcela"].Rows[0]["letras"].ToString() == "si") {
                    letras_subparcela = true;
                }
                long_poligono=int.Parse( ds_conf.Tables["poligono"].Rows[0]["longitud"].ToString());
                if(ds_conf.Tables["poligono"].Rows[0]["letras"].ToString() == "si") {
                    letras_poligono = true;
                }
                long_municipio = int.Parse(ds_conf.Tables["municipio"].Rows[0]["longitud"].ToString());
                if (ds_conf.Tables["municipio"].Rows[0]["letras"].ToString() == "si") {
                    letras_municipio = true;
                }
                if (ds_conf.Tables["municipio"].Rows[0]["incluido"].ToString() == "si") {
                    incluido_municipio = true;
                }
            }
            else {
                // With no config file, every field keeps its default (null strings, zero lengths,
                // false flags), and this error code is the only trace of the failure.
                err.SetCodigo("Configuracion-Configuracion-1");
            }
        }

        public static Configuracion Instance {
            get {
                return instance;
            }
        }
    }
}
