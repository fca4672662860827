/*
 * Exposes database maintenance operations to remote callers. It offers a full PostgreSQL server
 * backup, zipped into a copias_seguridad folder, and an export that copies the active database
 * into a new named database and then purges billed and superseded rows from the active one. Shell
 * work is done by writing a .bat file under the server path and running it through cmd.exe with
 * the runas verb, while SQL work goes through the query builder of a fresh CapaNegocioBase in each
 * method. ExportarBaseDatosActiva chains dump-script creation, script execution with a row-count
 * check on the copy, and the purge, in that order, and returns the PasoExportarHistorico step
 * marker. The Set*, Eliminar* and Delete* methods expose the purge in pieces, and each Delete*
 * method depends on the matching Set* method having built its temporary table first.
 */
using System;

namespace QUAVALIO
{
    using System.Collections;
    using System.Diagnostics;
    using System.IO;

    using QUAVALIO;



    using log4net;

    using ICSharpCode.SharpZipLib.Zip;

    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Metadata;

    /// <summary>
    ///     Descripción breve de UtilidadesManager
    ///     Clase que recupera elementos de configuracion XML
    /// </summary>
    /// 
    [SoapType(XmlNamespace = "uri:UtilidadesManager")]
    public class UtilidadesManager : MarshalByRefObject
    {
        /// <summary>
        /// Static log4net logger under the fixed name UtilidadesManager; most methods report
        /// progress and errors here and return only a bool or the step marker.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("UtilidadesManager");
        /// <summary>
        /// Step marker overwritten as the export and purge methods advance: A* while writing the
        /// dump script, B* while running and checking it, C* while building temporary tables, D*
        /// while deleting, and E1 on full success. ExportarBaseDatosActiva returns it, so on
        /// failure it names the last step reached. It holds A0 on a new instance.
        /// </summary>
        private string PasoExportarHistorico = "A0";

        /// <summary>
        /// No setup is needed before any SOAP method. The only state is the logger and the step
        /// marker, and each database method builds its own CapaNegocioBase.
        /// </summary>
        public UtilidadesManager()
        {
        }


        /// <summary>
        /// Remote pass-through to Utilidades.GetCadenaXml with the same three arguments; the result
        /// is returned unchanged.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/GetCadenaXml")]
        public string GetCadenaXml(string nombre_xml, string variable, string etiqueta)
        {
            //retorno los datos 
            return Utilidades.GetCadenaXml(nombre_xml, variable, etiqueta);
        }

        /// <summary>
        /// Remote wrapper around Utilidades.GetVariableXml, which yields a nullable int; the number
        /// is turned into text so it crosses the SOAP boundary as a string.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/GetVariableXml")]
        public string GetVariableXml(string nombre_xml, string variable, string etiqueta)
        {
            //retorno los datos 
            int? variable_int = Utilidades.GetVariableXml(nombre_xml, variable, etiqueta);
            // A missing value becomes the literal text "null", not a null reference, so callers
            // must compare against that word; a value of 42 comes back as "42".
            return variable_int==null? "null" : variable_int.ToString();
        }

        /// <summary>
        /// Dumps every database of the configured PostgreSQL server with pg_dumpall into a
        /// timestamped .sql file in copias_seguridad, then packs that file into a .zip of the same
        /// base name. Returns true only when the dump process exits with code 0 and the zip call
        /// completes; exceptions inside the try are logged and turned into false. Creating the
        /// folder and writing the script happen before the try, so failures there reach the caller
        /// as exceptions.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/CopiaSeguridad")]
        public bool CopiaSeguridad()
        {
            // Server root from Utilidades; both the script file and the backup folder are placed
            // under it.
            String ProyectoPath = Utilidades.GetPathServer();
            // The Windows directory is read so cmd.exe can be launched by its full path in
            // system32.
            String windir = Environment.GetEnvironmentVariable("windir");

            //Ruta copias de seguridad
            String PathSalida = ProyectoPath + "\\copias_seguridad\\";
            // Captured once so the .zip and .sql names carry the identical ddMMyyyy_HHmmss stamp
            // (day, month, four-digit year, 24-hour time); reading the clock twice could split
            // them across a second boundary.
            DateTime ahora = DateTime.Now;
            //Nombre Fichero Zip
            String NombreFichero = "dumpBaseDeDatos_" + ahora.ToString("ddMMyyyy_HHmmss") + ".zip";
            //Nombre del archivo a Copiar
            String NombreFicheroFinal = "dumpBaseDeDatos_" + ahora.ToString("ddMMyyyy_HHmmss") + ".sql";

            //Total Path Zipped
            String PathTotalZip = PathSalida + NombreFichero;
            //Total Path Sql
            String PathTotalSql = PathSalida + NombreFicheroFinal;

            //Nombre del archivo bat en el que se ejecutara la copia de seguridad
            String NombreFicheroBat = "copiasegbd.bat";

            //Codigo que almacenara el archivo bat
            String codigoBat = "";

            // Connection settings come from the Configuracion singleton here, while the export
            // path reads them through CapaNegocioBase.GetConfiguracion.
            Configuracion conf = Configuracion.Instance;

            //mirar si existe el directorio si no existe crear_logico
            if (!Directory.Exists(PathSalida))
                Directory.CreateDirectory(PathSalida);



            _logger.Info("Actualizando base de datos");

            // PGPASSWORD is the environment variable PostgreSQL client tools read for the
            // password, so pg_dumpall on the next line runs without a prompt; the CRLF ends this
            // batch line.
            codigoBat = "set PGPASSWORD=" + conf.getPassword() + "\r\n";

            // pg_dumpall dumps all databases on the server, not only the active one.
            codigoBat = codigoBat + "pg_dumpall -U " + conf.getUsuario();
            codigoBat = codigoBat + " -h " + conf.getServidor();
            codigoBat = codigoBat + " -p " + conf.getPuerto();

            // -v makes the dump verbose; -f sends the output to the .sql file, quoted because the
            // server path may contain spaces.
            codigoBat = codigoBat + " -v " + "-f \"" + PathTotalSql + "\"";

            // The script always has the same name, copiasegbd.bat, so each call overwrites the
            // previous one.
            File.WriteAllText(ProyectoPath + "\\" + NombreFicheroBat, codigoBat);

            try
            {
                ProcessStartInfo ps = new ProcessStartInfo();
                ps.CreateNoWindow = false;
                ps.FileName = windir + "\\system32\\cmd.exe";
                // The runas verb asks Windows to start cmd.exe elevated.
                ps.Verb = "runas";
                ps.WorkingDirectory = ProyectoPath;
                // /C makes cmd run the quoted script and then exit, so WaitForExit below returns
                // when the dump has finished.
                ps.Arguments = "/C \"" + ProyectoPath + "\\" + NombreFicheroBat + "\"";
                using (var proc = Process.Start(ps))
                {
                    _logger.Info("Instruccion dump bases de datos " + ps.Arguments);
                    // Waiting is required because the zip step must not start until the .sql file
                    // is complete.
                    proc.WaitForExit();
                    // Any non-zero exit code reported by cmd is treated as a failed dump, and the
                    // method returns before anything is zipped.
                    if (proc.ExitCode != 0)
                    {
                        _logger.Error("Error al hacer copias de seguridad, codigo de salida " + proc.ExitCode);
                        return false;
                    }
                    FastZip fz = new FastZip();
                    // FastZip reads PathSalida without recursion and uses the .sql name as its
                    // file filter, so older backups in the same folder are not packed into this
                    // zip. The .sql file itself is left on disk next to the zip.
                    fz.CreateZip(PathTotalZip, PathSalida, false, NombreFicheroFinal);
                    return true;
                }
            }
            catch (Exception e)
            {
                // Covers failures in starting the process, waiting on it and zipping; only the
                // exception message is logged.
                _logger.Error("Error al hacer copias de seguridad " + e.Message);
                return false;
            }


        }

        /// <summary>
        /// Accepts a database name only when it is non-empty and every character is a letter, a
        /// digit, an underscore or a hyphen. For example, hist_ab-1 passes, "hist ab" fails on the
        /// space and "x;y" fails on the semicolon. The name is later pasted unquoted into the
        /// createdb and psql lines of a batch file, so this keeps it to one plain token.
        /// Char.IsLetterOrDigit also accepts non-ASCII letters such as ñ.
        /// </summary>
        private static bool NombreBaseDatosValido(String nombre)
        {
            // Null and empty names both fail here, before the loop.
            if (String.IsNullOrEmpty(nombre))
                return false;

            foreach (char ch in nombre)
            {
                if (!(Char.IsLetterOrDigit(ch) || ch == '_' || ch == '-'))
                    return false;
            }

            // Reached only when every character passed the test.
            return true;
        }

        /// <summary>
        /// Writes exportarcopiabd.bat for ExecuteBatFile4Dump to run later. The script has three
        /// steps: pg_dump the active database to a fixed .sql file, create the database
        /// nombreDestino, and load the dump into it with psql. Nothing is executed here. Returns
        /// false on an invalid name and true when the script file exists after writing. The
        /// copias_seguridad folder the dump writes into is not created here; ExecuteBatFile4Dump
        /// creates it before running the script.
        /// </summary>
        private bool CreateBatFile4GenerateDump(String nombreDestino)
        {
            // Validation comes first, so an invalid name leaves PasoExportarHistorico unchanged
            // (A0 on a new instance).
            if (!NombreBaseDatosValido(nombreDestino))
            {
                _logger.Debug("Nombre de base de datos destino no valido");
                return false;
            }

            // Same server root as CopiaSeguridad, so both scripts and the copias_seguridad folder
            // sit side by side.
            String ProyectoPath = Utilidades.GetPathServer();
            String windir = Environment.GetEnvironmentVariable("windir");

            //Ruta copias de seguridad
            String PathSalida = ProyectoPath + "\\copias_seguridad\\";
            //Nombre del archivo bat en el que se ejecutara la copia de seguridad
            String NombreFicheroBat = "exportarcopiabd.bat";

            //Codigo que almacenara el archivo bat
            String codigoBat = "";

            //Nombre del archivo a Copiar
            String NombreFicheroFinal = "dumpexportarbdactiva.sql";

            //Total Path Sql
            String PathTotalSql = PathSalida + NombreFicheroFinal;

            // hemos entrado correctamente
            _logger.Debug("Recuperada Informacion de la instalacion");
            //recordar aqui que la base de datos es la que nos pasan no tenemos por que trabajar con la vieja

            CapaNegocioBase cnb = new CapaNegocioBase();
            // The script's connection settings come from the business layer, and the same
            // CapaNegocioBase also supplies the name of the database to dump.
            Configuracion conf = cnb.GetConfiguracion();

            _logger.Debug("Recuperada Informacion de configuracion");

            // A1 marks that configuration was loaded.
            PasoExportarHistorico = "A1";

            //una vez cargada la configuración cerramos todo
            _logger.Info("Generar fichero Bat con exportacion de datos");

            _logger.Debug("dump de la base de datos");
            // PGPASSWORD is set once at the top of the script and serves all three tool
            // invocations below, since they run in the same cmd session.
            codigoBat = "set PGPASSWORD=" + conf.getPassword() + "\r\n";
            codigoBat = codigoBat + "pg_dump.exe -U " + conf.getUsuario();
            codigoBat = codigoBat + " -h " + conf.getServidor();
            codigoBat = codigoBat + " -p " + conf.getPuerto();
            // The dump file name is fixed, so every export overwrites the previous
            // dumpexportarbdactiva.sql.
            codigoBat = codigoBat + " -f \"" + PathTotalSql + "\"";
            // pg_dump takes the database name as its last argument, so GetBaseDatosActiva decides
            // which database is copied; the CRLF puts createdb on its own line.
            codigoBat = codigoBat + " " + cnb.GetBaseDatosActiva() + "\r\n"; ;

            // A2 marks that the dump line has been built.
            PasoExportarHistorico = "A2";

            _logger.Debug("crear base de datos nueva");
            // createdb comes after the dump so that psql later has a file to load. In PostgreSQL,
            // a new database can choose its own encoding and locale (-E UTF8, --lc-collate,
            // --lc-ctype) only when it is copied from template0, which is why -T template0 is
            // given. -O sets the owner and -D the tablespace.
            codigoBat = codigoBat + "createdb.exe -U " + conf.getUsuario();
            codigoBat = codigoBat + " -h " + conf.getServidor();
            codigoBat = codigoBat + " -p " + conf.getPuerto();
            // PostgreSQL here has no Windows locale names (Spanish_Spain.1252); C.UTF-8 is installed.
            codigoBat = codigoBat + " -O postgres  -T template0 -E UTF8 -D pg_default --lc-collate=C.UTF-8 --lc-ctype=C.UTF-8 " + nombreDestino;
            // Terminates the createdb line before the psql step is appended.
            codigoBat = codigoBat + "\r\n";

            // A3 marks that the createdb line has been built.
            PasoExportarHistorico = "A3";

            _logger.Debug("Importar datos del dump hecho anteriormente");
            // psql replays the plain SQL dump into the new database named by -d, using the same
            // user, host and port as the dump.
            codigoBat = codigoBat + "psql.exe -U " + conf.getUsuario();
            codigoBat = codigoBat + " -h " + conf.getServidor();
            codigoBat = codigoBat + " -p " + conf.getPuerto();
            codigoBat = codigoBat + " -d " + nombreDestino;
            codigoBat = codigoBat + " -f \"" + PathTotalSql + "\"\r\n";


            _logger.Info("Grabar Fichero Bat para exportar datos existentes");

            // A4 is the last marker set here; a true result leaves it in place for the B steps.
            PasoExportarHistorico = "A4";


            // Overwrites any earlier exportarcopiabd.bat. An I/O error here is thrown to the
            // caller, since this method has no try block.
            File.WriteAllText(ProyectoPath + "\\" + NombreFicheroBat, codigoBat);

            // The existence check is what turns a completed write into the true result.
            if (File.Exists(ProyectoPath + "\\" + NombreFicheroBat))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Runs exportarcopiabd.bat, written by CreateBatFile4GenerateDump, and then checks that
        /// the copy landed in nombreDestino by counting rows in three of its tables. Returns false
        /// when the output folder cannot be created, when starting or waiting on the process
        /// throws, or when any of usuario, parcela and uso is empty in the copy. The script's exit
        /// code is not read, so success is judged only by the row counts.
        /// </summary>
        private bool ExecuteBatFile4Dump(String nombreDestino)
        {
            String ProyectoPath = Utilidades.GetPathServer();
            String windir = Environment.GetEnvironmentVariable("windir");

            //Ruta copias de seguridad
            String PathSalida = ProyectoPath + "\\copias_seguridad\\";
            //Nombre del archivo bat en el que se ejecutara la copia de seguridad
            String NombreFicheroBat = "exportarcopiabd.bat";

            // Set true only when the folder already exists or was just created; everything below
            // depends on it.
            bool directorio_creado = false;

            // B1 marks entry into the run step.
            PasoExportarHistorico = "B1";


            //Mirar si existe el directorio si no existe crear_logico
            if (!Directory.Exists(PathSalida))
            {
                try
                {
                    // The folder must exist before the script runs, because pg_dump writes
                    // dumpexportarbdactiva.sql into it.
                    Directory.CreateDirectory(PathSalida);
                    directorio_creado = true;
                }
                catch(Exception)
                {
                    //hemos intentado crear el directorio y falla
                    directorio_creado = false;
                }
            }
            else
            {
                directorio_creado = true;
            }

            

            // With no folder the script is never started, and the marker stays at B1.
            if (directorio_creado)
            {
                PasoExportarHistorico = "B2";
                //ejecutar 
                try
                {
                    ProcessStartInfo ps = new ProcessStartInfo();
                    ps.CreateNoWindow = false;
                    // UseShellExecute is set explicitly because a Verb such as runas only takes
                    // effect when the process is started through the shell.
                    ps.UseShellExecute = true;
                    ps.FileName = windir + "\\system32\\cmd.exe";
                    ps.Verb = "runas";
                    ps.WorkingDirectory = ProyectoPath;
                    // cmd /C runs the script and exits, so the process ends when psql finishes.
                    ps.Arguments = "/C \"" + ProyectoPath + "\\" + NombreFicheroBat + "\"";
                    using (var proc = Process.Start(ps))
                    {
                        _logger.Info("Instruccion dump bases de datos " + ps.Arguments);
                        PasoExportarHistorico = "B3";
                        // Blocks until the dump, createdb and import have all finished, so the
                        // counts below see the loaded data.
                        proc.WaitForExit();
                    }


                }
                catch (Exception e)
                {
                    _logger.Error("Error al hacer copias de seguridad  de la bd actual" + e.Message);
                    // A failed start returns false before the active database is switched, so the
                    // source stays active.
                    return false;
                }


                // B4 marks that the script has run; the remaining markers track the checks on the
                // copy.
                PasoExportarHistorico = "B4";

                /*aqui tenemos la copia de seguridad de los datos que teníamos en la base de datos
                 tenemos que comprobar que se han migrado correctamente  y CONNECTARNOS A LA NUEVA BD*/

                CapaNegocioBase cnb = new CapaNegocioBase();

                // The current active database name is kept so it can be restored after the check.
                string antbd = cnb.GetBaseDatosActiva();

                // Switching the active database makes the count queries below run against the new
                // copy instead of the source.
                cnb.SetBaseDatosActiva(nombreDestino);

                /*tenemos que comprobar que esta correcta la migracion y que tenemos datos y kien sabe si no tenemos que NOTIFICAR*/
                bool bcorrecta_usuario = false;
                bool bcorrecta_parcela = false;
                bool bcorrecta_uso = false;
                _logger.Debug("Conectar a otra bd " + nombreDestino);
                PasoExportarHistorico = "B5";
                _logger.Debug("He cambiado la bd Activa para comprobar si se han copiado datos");

                //HACEMOS UN COUNT SOBRE UNA TABLA MUY IMPORTANTE USUARIOS
                cnb.database.SetSelect("count(id)");
                // Counts the rows of usuario in the copy; a single result row is expected back
                // from EjecutaSelect.
                cnb.database.SetFrom("usuario", "", "");

                Hashtable hashtable;
                ArrayList arraylist = cnb.database.EjecutaSelect();

                _logger.Debug("Mirar si tiene datos de usuario ");
                PasoExportarHistorico = "B6";
                // An empty result list leaves the flag false without reading a count.
                if (arraylist.Count > 0)
                {
                    _logger.Debug("Tiene datos de usuarios ");
                    // LeerArray turns the result rows into a Hashtable, and the count is read from
                    // its count_id entry.
                    hashtable = Utilidades.LeerArray(arraylist);

                    // Convert.ToInt64 turns a missing (null) entry into 0, so a missing count
                    // column counts as an empty table and leaves the flag false.
                    if (Convert.ToInt64(hashtable["count_id"]) > 0)
                    {
                        bcorrecta_usuario = true;
                    }
                }

                //HACEMOS UN COUNT SOBRE UNA TABLA MUY IMPORTANTE PARCELAS
                cnb.database.SetSelect("count(id)");
                // Same check for parcela, reusing the builder and the result variables.
                cnb.database.SetFrom("parcela", "", "");
                arraylist = cnb.database.EjecutaSelect();

                _logger.Debug("Mirar si tiene datos de parcela ");
                PasoExportarHistorico = "B7";
                if (arraylist.Count > 0)
                {
                    _logger.Debug("Tiene datos de parcela ");
                    hashtable = Utilidades.LeerArray(arraylist);

                    if (Convert.ToInt64(hashtable["count_id"]) > 0)
                    {
                        //hemos migrado algunas parcelas vemos que tiene pasta
                        bcorrecta_parcela = true;
                    }
                }

                //HACEMOS UN COUNT SOBRE UNA TABLA MUY IMPORTANTE USOS
                cnb.database.SetSelect("count(id)");
                // Same check for uso; B8, set after this, is the last marker before the verdict.
                cnb.database.SetFrom("uso", "", "");
                arraylist = cnb.database.EjecutaSelect();
                _logger.Debug("Mirar si tiene datos de usos ");
                PasoExportarHistorico = "B8";
                if (arraylist.Count > 0)
                {
                    _logger.Debug("Tiene datos de usos ");
                    hashtable = Utilidades.LeerArray(arraylist);

                    if (Convert.ToInt64(hashtable["count_id"]) > 0)
                    {
                        //hemos migrado algunos usos
                        bcorrecta_uso = true;
                    }
                }


                //*cambiar de nuevo la base de datos a la antigua la activa *//
                cnb.SetBaseDatosActiva(antbd);

                // The active database is switched back to antbd just above, before the verdict, so
                // both outcomes leave the source database active for the purge in
                // ExportarBaseDatosActiva. All three flags must be true: for example, 120 users
                // and 300 parcels with 0 uses still returns false.
                if (bcorrecta_parcela && bcorrecta_usuario != false && bcorrecta_uso)
                {
                    //HEMOS MIGRADO CORRECTAMENTE
                    _logger.Debug("Tiene datos devolvemos true ");
                    return true;
                }
                else
                {
                    _logger.Debug("Imposible hacer copia de la base de datos ");
                    return false;
                }

                /*FIN EXPORTADO AUTOMATICO*/

            }
            else
            {
                // Reached only when CreateDirectory threw; the step marker stays at B1.
                _logger.Debug("Error al crear directorio");
                return false;
            }
        }

        /// <summary>
        /// Remote entry point for the first export step alone: validates nombreDestino and writes
        /// the dump script without running it.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/CrearFicheroDumpBDActiva")]
        public bool CrearFicheroDumpBDActiva(String nombreDestino)
        {
            bool bcreadofichero = false;
            bcreadofichero = this.CreateBatFile4GenerateDump(nombreDestino);

            return bcreadofichero;
        }

        /// <summary>
        /// Remote entry point for the second export step: runs the script written by
        /// CrearFicheroDumpBDActiva and checks the new database.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/ImportarFicheroDump")]
        public bool ImportarFicheroDump(String nombreDestino)
        {
            bool bcreadofichero = false;
            bcreadofichero = this.ExecuteBatFile4Dump(nombreDestino);

            return bcreadofichero;
        }

        /// <summary>
        /// Rebuilds the temporary table tmpconcesiones with the ids of every concession that has at
        /// least one use row already linked to an invoice (rel_concesion_uso.id_factura not null).
        /// Returns true only if the table exists afterwards, and false if a leftover copy could not
        /// be dropped first. DeleteConsumoPeticiones works from this table, so this must be called
        /// before it.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/SetConsumoPeticiones")]
        public bool SetConsumoPeticiones()
        {
            bool correcto = false;
            bool taborrar = false;
            ArrayList arraylist = new ArrayList();

            CapaNegocioBase cnb = new CapaNegocioBase();

            //Selecionamos concesiones que estan facturadas -- ok ya comprobadas
            PasoExportarHistorico = "C1";

            // Existence is tested through information_schema.tables by table name; any row back
            // means a table left over from an earlier run.
            cnb.database.SetSelect("*");
            cnb.database.SetFrom("information_schema.tables", "", "");
            cnb.database.SetWhere("table_name='tmpconcesiones'");
            arraylist = cnb.database.EjecutaSelect();

            if (arraylist.Count > 0)
            {

                //VAMOS A BORRAR LA TABLA TEMPORAL DE CONCESIONES
                PasoExportarHistorico = "C2";
                // The old table is dropped first because SELECT ... INTO fails when its target
                // table already exists.
                correcto = cnb.database.BorrarTabla("tmpconcesiones");
                _logger.Debug("Se ha borrado tabla temporal tmpconcesiones");

                if (!correcto)
                {
                    _logger.Debug("ERROR al eliminar la tabla temporal tmpconcesiones");
                    return false;
                }
            }

            /*VAMOS A SELECCIONAR LAS CONCESIONES QUE YA FUERON FACTURADAS*/
            /*Selecionamos concesiones que estan facturadas ya comprobadas y ok*/
            PasoExportarHistorico = "C3";
            // SELECT ... INTO creates tmpconcesiones from the query result; distinct keeps one row
            // per concession even when several of its uses are invoiced.
            cnb.database.SetSelect("distinct concesion.id INTO tmpconcesiones");
            cnb.database.SetFrom("concesion inner join rel_concesion_uso on concesion.id = rel_concesion_uso.id_concesion");
            cnb.database.SetWhere("not (rel_concesion_uso.id_factura is null)");
            // The returned rows are not used; whether the table was made is judged by the check
            // that follows.
            arraylist = cnb.database.EjecutaSelect();


            //*VEMOS SI TENEMOS TABLA CREADA * /
            PasoExportarHistorico = "C4";
            // Second existence check; its outcome is the method's return value.
            cnb.database.SetSelect("*");
            cnb.database.SetFrom("information_schema.tables", "", "");
            cnb.database.SetWhere("table_name='tmpconcesiones'");
            arraylist = cnb.database.EjecutaSelect();

            if (arraylist.Count > 0)
            {
                _logger.Debug("Bien creada tmpconcesiones");
                taborrar = true;
            }

            return taborrar;
        }

        /// <summary>
        /// Rebuilds tmp_lecturas_punto_hidrante to hold, for each active meter, the reading row
        /// with the highest numero_lectura among the readings tied to invoiced consumption. An
        /// existing copy is dropped first. Returns true only if the table exists afterwards.
        /// DeleteConsumoContadores works from this table, so this must run before it.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/SetConsumoContadores")]
        public bool SetConsumoContadores()
        {
            bool correcto = false;
            bool taborrar = false;
            ArrayList arraylist = new ArrayList();

            CapaNegocioBase cnb = new CapaNegocioBase();

            //Selecionamos concesiones que estan facturadas -- ok ya comprobadas

            PasoExportarHistorico = "C5";

            cnb.database.SetSelect("*");
            cnb.database.SetFrom("information_schema.tables", "", "");
            cnb.database.SetWhere("table_name='tmp_lecturas_punto_hidrante'");
            arraylist = cnb.database.EjecutaSelect();

            if (arraylist.Count > 0)
            {
                //VAMOS A BORRAR LA TABLA TEMPORAL DE CONCESIONES
                PasoExportarHistorico = "C6";
                // Dropped first because SELECT ... INTO will not write into an existing table.
                correcto = cnb.database.BorrarTabla("tmp_lecturas_punto_hidrante");
                _logger.Debug("Se ha borrado tabla temporal tmp_lecturas_punto_hidrante");

                if (!correcto)
                {
                    _logger.Debug("ERROR al eliminar la tabla temporal tmp_lecturas_punto_hidrante");

                    return false;
                }
            }

            /*VAMOS A SELECCIONAR LAS CONCESIONES QUE YA FUERON FACTURADAS*/

            String whereSQL =
                "lectura_punto_hidrante lect INNER JOIN (SELECT lectura_punto_hidrante.id_contador_punto_hidrante, MAX(lectura_punto_hidrante.numero_lectura) AS MaxNLectura";
            // whereSQL holds the FROM clause. Its inner query walks from consumption total to the
            // link table, then to the reading and the meter, and keeps active meters whose
            // consumo_uso_contador row has an id_factura. It then takes MAX(numero_lectura) per
            // meter: for a meter whose invoiced readings are numbers 3, 4 and 5, MaxNLectura is 5.
            whereSQL = whereSQL + " FROM consumo_total_lecturas_contador, consumo_uso_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante";
            whereSQL = whereSQL + " WHERE consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND";
            whereSQL = whereSQL + " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND";
            whereSQL = whereSQL + " contador_punto_hidrante.activo = true AND not (consumo_uso_contador.id_factura is null) GROUP BY id_contador_punto_hidrante) grouplect";
            // The outer join goes back to lectura_punto_hidrante by meter and reading number, so
            // in that example the temp table gets the full row of reading 5.
            whereSQL = whereSQL + " ON lect.id_contador_punto_hidrante = grouplect.id_contador_punto_hidrante AND lect.numero_lectura = grouplect.MaxNLectura";

            //Hacer query elementos de lecturas
            PasoExportarHistorico = "C7";
            // distinct lect.* with INTO copies those rows into the new table; ordering by meter id
            // only affects the order in which they are written.
            cnb.database.SetSelect("distinct lect.* INTO tmp_lecturas_punto_hidrante");
            cnb.database.SetFrom(whereSQL);
            cnb.database.SetOrderBy("id_contador_punto_hidrante");
            arraylist = cnb.database.EjecutaSelect();

            PasoExportarHistorico = "C8";
            // Existence check that decides the return value.
            cnb.database.SetSelect("*");
            cnb.database.SetFrom("information_schema.tables", "", "");
            cnb.database.SetWhere("table_name='tmp_lecturas_punto_hidrante'");
            arraylist = cnb.database.EjecutaSelect();

            if (arraylist.Count > 0)
            {
                _logger.Debug("Bien creada tmp_lecturas_punto_hidrante");
                taborrar = true;
            }

            return taborrar;
        }

        /// <summary>
        /// Deletes rows of facturacion with no filter set in this method. Returns true when
        /// EjecutaDelete gives anything above -1, including 0 rows deleted; -1 is the failure
        /// value.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/EliminarFacturacion")]
        public bool EliminarFacturacion()
        {
            CapaNegocioBase cnb = new CapaNegocioBase();

            PasoExportarHistorico = "D1";

            cnb.database.SetDelete("facturacion");
            int correcto = cnb.database.EjecutaDelete();

            if (correcto > -1)
            {
                _logger.Debug("Bien borrada la facturacion");
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Deletes from five special-charge tables in a fixed order, with no filter set in this
        /// method: gasto_especial, gasto_especial_consumo, gasto_especial_ha_riego,
        /// gasto_especial_usuario, gasto_especial_parcela. It returns false at the first delete
        /// that reports -1 and does not undo the deletes it already ran. For example, a failure at
        /// D11 comes after the first two tables were already cleared. Returns true only after the
        /// last delete succeeds.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/EliminarGastosEspeciales")]
        public bool EliminarGastosEspeciales()
        {
            CapaNegocioBase cnb = new CapaNegocioBase();
            int correcto;

            // D9 to D13 track which table is being cleared; on failure the marker shows the table
            // that stopped the run.
            PasoExportarHistorico = "D9";
            //USOS gasto_especial
            _logger.Debug("Eliminar gastos especiales de usos");
            cnb.database.SetDelete("gasto_especial");
            correcto = cnb.database.EjecutaDelete();
            if (correcto > -1)
                _logger.Debug("Bien borrado GASTOS ESPECIALES DE USOS");
            else
            {
                _logger.Debug("ERROR borrar CONTADORES NO ACTIVOS");
                return false;
            }


            PasoExportarHistorico = "D10";
            //gasto_especial_consumo
            _logger.Debug("Eliminar gastos especiales de CONSUMO");
            cnb.database.SetDelete("gasto_especial_consumo");
            correcto = cnb.database.EjecutaDelete();
            if (correcto > -1)
                _logger.Debug("Bien borrado GASTOS ESPECIALES DE CONSUMO");
            else
            {
                _logger.Debug("ERROR borrar GASTOS ESPECIALES DE CONSUMO");
                return false;
            }

            PasoExportarHistorico = "D11";
            //gasto_especial_ha_riego
            _logger.Debug("Eliminar gastos especiales de HA-RIEGO");
            cnb.database.SetDelete("gasto_especial_ha_riego");
            correcto = cnb.database.EjecutaDelete();
            if (correcto > -1)
                _logger.Debug("Bien borrado GASTOS ESPECIALES DE HA-RIEGO");
            else
            {
                _logger.Debug("ERROR borrar GASTOS ESPECIALES DE HA-RIEGO");
                return false;
            }

            PasoExportarHistorico = "D12";
            //gasto_especial_usuario
            _logger.Debug("Eliminar gastos especiales de USUARIO");
            cnb.database.SetDelete("gasto_especial_usuario");
            correcto = cnb.database.EjecutaDelete();
            if (correcto > -1)
                _logger.Debug("Bien borrado GASTOS ESPECIALES DE USUARIO");
            else
            {
                _logger.Debug("ERROR borrar GASTOS ESPECIALES DE USUARIO");
                return false;
            }

            PasoExportarHistorico = "D13";
            //gasto_especial_parcela
            _logger.Debug("Eliminar gastos especiales de PARCELA");
            cnb.database.SetDelete("gasto_especial_parcela");
            correcto = cnb.database.EjecutaDelete();
            // Only this last delete returns true; the earlier successes just log and fall through.
            if (correcto > -1)
            {
                _logger.Debug("Bien borrado GASTOS ESPECIALES DE PARCELA");
                return true;
            }
            else
            {
                _logger.Debug("ERROR borrar GASTOS ESPECIALES DE PARCELA");
                return false;
            }

        }


        /// <summary>
        /// Deletes the concessions listed in tmpconcesiones and then drops that temporary table.
        /// When the table is absent it does nothing and still returns true, so calling it without
        /// SetConsumoPeticiones first deletes no concessions. Returns false if the delete reports
        /// -1 or the final drop fails.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/DeleteConsumoPeticiones")]
        public bool DeleteConsumoPeticiones()
        {
            ArrayList arraylist = new ArrayList();
            CapaNegocioBase cnb = new CapaNegocioBase();

            bool correcto = false;
            bool tabladecencontrada = false;

            //AQUI BORRAMOS LAS FILAS DE LAS CONSECIONES
            cnb.database.SetSelect("*");
            cnb.database.SetFrom("information_schema.tables", "", "");
            cnb.database.SetWhere("table_name='tmpconcesiones'");
            arraylist = cnb.database.EjecutaSelect();

            if (arraylist.Count > 0)
            {
                tabladecencontrada = true;
            }

            if (tabladecencontrada)
            {//AQUI BORRAMOS LAS FILAS SELECCIONADAS ANTES

                PasoExportarHistorico = "D2";
                cnb.database.SetDelete("concesion");
                // Rows are chosen by membership in the temporary table, so only the concessions
                // selected at C3 are removed.
                cnb.database.SetWhere(" concesion.id IN (SELECT tmpconcesiones.id FROM tmpconcesiones)");
                int correctoc = cnb.database.EjecutaDelete();

                if (correctoc > -1)
                {
                    _logger.Debug("Bien borradas las CONCESIONES FACTURADAS");

                    /*aqui borro la tabla temporal ya que hemos exportado correctamente las consecionees*/
                    PasoExportarHistorico = "D15";
                    // The temp table is dropped only after a successful delete; when the delete
                    // fails, the table is left in place.
                    correcto = cnb.database.BorrarTabla("tmpconcesiones");

                    if (!correcto)
                    {
                        _logger.Debug("ERROR al borrar al finalizar de exportar la tabla temporal tmpconcesiones");
                        return false;
                    }
                    else
                    {
                        _logger.Debug("Se ha borrado tabla temporal tmpconcesiones");
                        return true;
                    }

                }
                else
                {
                    _logger.Debug("ERROR borrar las CONCESIONES FACTURADAS");
                    return false;
                }


            }
            else
            {
                _logger.Debug("No se ejecuta borrar CONCESIONES FACTURADAS no hay tabla temporal tmpconcesiones");
                return true;
            }
        }


        /// <summary>
        /// Uses tmp_lecturas_punto_hidrante to trim meter history. For the meters in that table it
        /// removes consumption totals and every reading except the kept one, then renumbers the
        /// kept reading to 1. It also removes consumption totals of inactive meters, deletes
        /// inactive meters left with no readings, and finally drops the temp table. Each step
        /// returns false at its first -1 without undoing earlier steps. When the temp table is
        /// absent it does nothing and returns true.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/DeleteConsumoContadores")]
        public bool DeleteConsumoContadores()
        {
            ArrayList arraylist = new ArrayList();
            CapaNegocioBase cnb = new CapaNegocioBase();

            bool correcto = false;
            bool tabladecencontrada = false;

            //AQUI BORRAMOS LAS FILAS DE LAS CONSECIONES
            cnb.database.SetSelect("*");
            cnb.database.SetFrom("information_schema.tables", "", "");
            cnb.database.SetWhere("table_name='tmp_lecturas_punto_hidrante'");
            arraylist = cnb.database.EjecutaSelect();

            if (arraylist.Count > 0)
            {
                _logger.Debug("Bien creada tmp_lecturas_punto_hidrante");
                tabladecencontrada = true;
            }

            if (tabladecencontrada)
            {
                /*AQUI ACTULIZAMOS LECTURAS BASE SERA 1 PARA QUE TODO SEA CORRECTO*/
                PasoExportarHistorico = "D3";
                _logger.Debug("Actualizar lecturas de contador para saber cual es la lectura inicial");
                // D3 sets numero_lectura to 1 on the temp rows; this update has no SetWhere call
                // of its own in this method.
                cnb.database.SetModificaciones("numero_lectura = 1");
                cnb.database.SetUpdate("tmp_lecturas_punto_hidrante");

                
                int correctoa = cnb.database.EjecutaUpdate();
                // Updates use -1 as their failure value, as deletes do.
                if (correctoa == -1)
                {
                    _logger.Debug("ERROR al actualizar datos de tabla temporal lecturas contador");
                    return false;
                }

                _logger.Debug("borrar el consumo asignado de los contadores activos");
                /*AQUI BORRAMOS EL CONSUMO SEGUN LOS REGISTROS SELECCIONADOS ANTES*/
                PasoExportarHistorico = "D4";
                // D4 removes consumption totals linked to any reading of a meter listed in the
                // temp table, including the kept last reading. It must run before D6: this
                // subquery finds the readings through lectura_punto_hidrante, and once D6 deletes
                // them their totals could no longer be matched.
                String whereSQLparam = "consumo_total_lecturas_contador.id in (SELECT lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura FROM lecturas_punto_hidrante_consumo_total_lecturas WHERE lecturas_punto_hidrante_consumo_total_lecturas.id_lectura IN";
                whereSQLparam = whereSQLparam + " (SELECT lectura_punto_hidrante.id FROM lectura_punto_hidrante INNER JOIN tmp_lecturas_punto_hidrante on lectura_punto_hidrante.id_contador_punto_hidrante = tmp_lecturas_punto_hidrante.id_contador_punto_hidrante))";

                cnb.database.SetDelete("consumo_total_lecturas_contador");
                cnb.database.SetWhere(whereSQLparam);

                int correctoc = cnb.database.EjecutaDelete();

                if (correctoc > -1)
                {
                    _logger.Debug("Bien borrado CONSUMO CONTADORES ACTIVOS");
                }
                else
                {
                    _logger.Debug("ERROR borrar CONSUMO CONTADORES ACTIVOS");
                    return false;
                }

                _logger.Debug("borrar el consumo asignado de los contadores NO ACTIVOS");
                /*AQUI BORRAMOS EL CONSUMO DE LOS CONTADORES NO ACTIVOS*/
                PasoExportarHistorico = "D5";
                // D5 removes every consumption total tied, through the link table, to a reading of
                // an inactive meter (activo = false). Such meters never enter the temp table,
                // which holds only active ones.
                whereSQLparam = "consumo_total_lecturas_contador.id IN (SELECT distinct consumo_total_lecturas_contador.id FROM consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante";
                whereSQLparam = whereSQLparam + " WHERE consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND lectura_punto_hidrante.id = lecturas_punto_hidrante_consumo_total_lecturas.id_lectura AND";
                whereSQLparam = whereSQLparam + " lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id AND contador_punto_hidrante.activo = false)";

                cnb.database.SetDelete("consumo_total_lecturas_contador");
                cnb.database.SetWhere(whereSQLparam);

                int correctomy = cnb.database.EjecutaDelete();

                if (correctomy > -1)
                {
                    _logger.Debug("Bien borrado CONSUMO CONTADORES NO ACTIVOS");
                }
                else
                {
                    _logger.Debug("ERROR borrar CONSUMO CONTADORES NO ACTIVOS");
                    return false;
                }

                /*ok falta actuwlizar lecturas_punto_hidrante donde nos son parte de lecturas
                 * TODAS FUS LECTURAS DE CONTADORES ACTIVOS A EXCEPCION DE LAS ULTIMAS
                 */

                _logger.Debug("borrar lectura_punto_hidrante ACTIVOS SIN NOT");
                //AHORA VAMOS A BORRAR LECTURAS CONTADORES HIDRANTE ACTIVOS LAS PRIMERAS
                PasoExportarHistorico = "D6";
                // D6 deletes, for each meter in the temp table, every reading whose id is not the
                // kept one. With readings 3, 4 and 5 of a meter and 5 kept, 3 and 4 are deleted.
                whereSQLparam = "lectura_punto_hidrante.id_contador_punto_hidrante IN (select tmp_lecturas_punto_hidrante.id_contador_punto_hidrante FROM tmp_lecturas_punto_hidrante)";
                whereSQLparam = whereSQLparam + " AND lectura_punto_hidrante.id NOT IN (SELECT tmp_lecturas_punto_hidrante.id FROM tmp_lecturas_punto_hidrante)";
                cnb.database.SetDelete("lectura_punto_hidrante");

                cnb.database.SetWhere(whereSQLparam);

                int correctoh = cnb.database.EjecutaDelete();

                if (correctoh > -1)
                {
                    _logger.Debug("Bien borrado lectura_punto_hidrante CONTADORES ACTIVOS");
                }
                else
                {
                    _logger.Debug("ERROR borrar lectura_punto_hidrante CONTADORES ACTIVOS");
                    return false;
                }
                /*ok aqui pondremos las ultimas lecturas asignada a 1 para que todo sea mas correcto*/
                _logger.Debug("Actualizar la primera lectura en lectura_punto_hidrante");
                PasoExportarHistorico = "D7";
                /*AQUI ACTULIZAMOS LECTURAS BASE SERA 1 PARA QUE TODO SEA CORRECTO*/

                cnb.database.SetModificaciones("numero_lectura = 1");
                cnb.database.SetUpdate("lectura_punto_hidrante");
                // D7 renumbers the kept reading to 1 in the real table, matched by id; in the
                // example, reading 5 becomes reading 1.
                cnb.database.SetWhere("lectura_punto_hidrante.id IN (SELECT tmp_lecturas_punto_hidrante.id FROM tmp_lecturas_punto_hidrante)");

                int correctown = cnb.database.EjecutaUpdate();
                if (correctown == -1)
                {
                    _logger.Debug("ERROR al actualizar datos de tabla lecturas_punto_hidrante");
                    return false;
                }

                _logger.Debug("Eliminar contadores NO ACTIVOS");
                /*AQUI BORRAMOS CONTADORES NO NECESARIOS AHORA*/
                PasoExportarHistorico = "D8";
                // D8 deletes inactive meters that have no readings left; inactive meters that
                // still have readings are kept.
                whereSQLparam = "contador_punto_hidrante.id NOT IN (select lectura_punto_hidrante.id_contador_punto_hidrante FROM lectura_punto_hidrante) AND contador_punto_hidrante.activo = false";
                cnb.database.SetDelete("contador_punto_hidrante");
                cnb.database.SetWhere(whereSQLparam);

                int correctocn = cnb.database.EjecutaDelete();

                if (correctocn > -1)
                {
                    _logger.Debug("Bien borrado CONTADORES NO ACTIVOS");
                }
                else
                {
                    _logger.Debug("ERROR borrarCONTADORES NO ACTIVOS");
                    return false;
                }

                /*aqui borro la tabla temporal ya que hemos exportado correctamente los contador hidrantes*/
                PasoExportarHistorico = "D16";
                // D16 drops the temp table only after every earlier step succeeded; an early
                // return leaves it in place.
                correcto = cnb.database.BorrarTabla("tmp_lecturas_punto_hidrante");

                if (!correcto)
                {
                    _logger.Debug("ERROR al borrar al finalizar de exportar la tabla temporal tmp_lecturas_punto_hidrante");
                    return false;
                }
                else
                {
                    _logger.Debug("Se ha borrado tabla temporal tmp_lecturas_punto_hidrante");
                    return true;
                }
            }
            else
            {
                // No temp table means nothing was selected, which counts as success rather than
                // failure.
                _logger.Debug("No hay tabla temporal de contadores");
                return true;
            }

        }


        /// <summary>
        /// Deletes uso rows referenced by none of uso_activo, rel_concesion_uso and
        /// consumo_uso_contador, so any use still tied to an active use, a concession or a meter
        /// consumption is kept. Returns true unless the delete reports -1.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/DeleteUsosHistoricos")]
        public bool DeleteUsosHistoricos()
        {
            CapaNegocioBase cnb = new CapaNegocioBase();

            PasoExportarHistorico = "D14";
            //USOS--borramos los usos que no pertenezen a un uso activo y que no estan en tabla de relacion de concesion
            //y que no registros en consumo_uso_contador
            _logger.Debug("Eliminar usos no activos -- historico");
            cnb.database.SetDelete("uso");
            cnb.database.SetWhere("uso.id NOT IN (SELECT uso_activo.id_uso FROM uso_activo) AND uso.id NOT IN (SELECT rel_concesion_uso.id_uso FROM rel_concesion_uso) AND uso.id NOT IN (SELECT consumo_uso_contador.id_uso FROM consumo_uso_contador)");

            int correcto = cnb.database.EjecutaDelete();
            if (correcto > -1)
            {
                _logger.Debug("Bien borrado USOS NO ACTIVOS");
                return true;
            }
            else
            {
                _logger.Debug("ERROR borrar USOS NO ACTIVOS");
                return false;
            }

        }

        /// <summary>
        /// Runs the whole purge of the active database in one pass, repeating the logic of the
        /// Set*, Eliminar* and Delete* methods. It builds both temporary tables, deletes
        /// facturacion, removes invoiced concessions, trims meter history, clears the
        /// special-charge tables and deletes unreferenced uses. It then drops the temporary tables
        /// and sets E1. Unlike the separate methods, a temp table that fails to appear does not
        /// abort the run; it only skips the blocks that need it. The first delete or update that
        /// reports -1 returns false, with earlier changes left in place.
        /// </summary>
        private bool SelectElementsAndDelete()
        {
            // correcto starts true, so the checks after C2 and C6 fail only when a drop was
            // attempted and failed; if no old table existed, they pass.
            bool correcto = true;
            // taborrarc and taborrarca record whether tmpconcesiones and
            // tmp_lecturas_punto_hidrante exist after creation. They gate the concession delete,
            // the meter block and the final drops.
            bool taborrarc = false;
            bool taborrarca = false;
            ArrayList arraylist = new ArrayList();

            CapaNegocioBase cnb = new CapaNegocioBase();

            //Selecionamos concesiones que estan facturadas -- ok ya comprobadas
            PasoExportarHistorico = "C1";

            cnb.database.SetSelect("*");
            cnb.database.SetFrom("information_schema.tables", "", "");
            cnb.database.SetWhere("table_name='tmpconcesiones'");
            arraylist = cnb.database.EjecutaSelect();

            if (arraylist.Count > 0)
            {

                //VAMOS A BORRAR LA TABLA TEMPORAL DE CONCESIONES
                PasoExportarHistorico = "C2";
                correcto = cnb.database.BorrarTabla("tmpconcesiones");
                _logger.Debug("Se ha borrado tabla temporal tmpconcesiones");
            }

            if (!correcto)
            {
                _logger.Debug("ERROR al eliminar la tabla temporal tmpconcesiones");
                return false;
            }


            /*VAMOS A SELECCIONAR LAS CONCESIONES QUE YA FUERON FACTURADAS*/
            /*Selecionamos concesiones que estan facturadas ya comprobadas y ok*/
            PasoExportarHistorico = "C3";

            // Same C3 selection into tmpconcesiones as in SetConsumoPeticiones.
            cnb.database.SetSelect("distinct concesion.id INTO tmpconcesiones");
            cnb.database.SetFrom("concesion inner join rel_concesion_uso on concesion.id = rel_concesion_uso.id_concesion");
            cnb.database.SetWhere("not (rel_concesion_uso.id_factura is null)");
            arraylist = cnb.database.EjecutaSelect();


            PasoExportarHistorico = "C4";
            //*VEMOS SI TENEMOS TABLA CREADA * /
            cnb.database.SetSelect("*");
            cnb.database.SetFrom("information_schema.tables", "", "");
            cnb.database.SetWhere("table_name='tmpconcesiones'");
            arraylist = cnb.database.EjecutaSelect();

            if (arraylist.Count > 0)
            {
                _logger.Debug("Bien creada tmpconcesiones");
                taborrarc = true;
            }

            // C5 to C8 rebuild the meter temp table as SetConsumoContadores does.
            PasoExportarHistorico = "C5";
            cnb.database.SetSelect("*");
            cnb.database.SetFrom("information_schema.tables", "", "");
            cnb.database.SetWhere("table_name='tmp_lecturas_punto_hidrante'");
            arraylist = cnb.database.EjecutaSelect();

            if (arraylist.Count > 0)
            {
                //VAMOS A BORRAR LA TABLA TEMPORAL DE CONCESIONES
                PasoExportarHistorico = "C6";
                correcto = cnb.database.BorrarTabla("tmp_lecturas_punto_hidrante");
                _logger.Debug("Se ha borrado tabla temporal tmp_lecturas_punto_hidrante");
            }

            if (!correcto)
            {
                _logger.Debug("ERROR al eliminar la tabla temporal tmp_lecturas_punto_hidrante");

                return false;
            }


            /*VAMOS A SELECCIONAR LAS CONCESIONES QUE YA FUERON FACTURADAS*/

            String whereSQL = "lectura_punto_hidrante lect INNER JOIN (SELECT lectura_punto_hidrante.id_contador_punto_hidrante, MAX(lectura_punto_hidrante.numero_lectura) AS MaxNLectura";
            // Same FROM clause text as in SetConsumoContadores; the public and combined paths
            // select the same readings only while both copies match.
            whereSQL = whereSQL + " FROM consumo_total_lecturas_contador, consumo_uso_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante";
            whereSQL = whereSQL + " WHERE consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND";
            whereSQL = whereSQL + " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND";
            whereSQL = whereSQL + " contador_punto_hidrante.activo = true AND not (consumo_uso_contador.id_factura is null) GROUP BY id_contador_punto_hidrante) grouplect";
            whereSQL = whereSQL + " ON lect.id_contador_punto_hidrante = grouplect.id_contador_punto_hidrante AND lect.numero_lectura = grouplect.MaxNLectura";

            //Hacer query elementos de lecturas
            PasoExportarHistorico = "C7";
            cnb.database.SetSelect("distinct lect.* INTO tmp_lecturas_punto_hidrante");
            cnb.database.SetFrom(whereSQL);
            cnb.database.SetOrderBy("id_contador_punto_hidrante");
            arraylist = cnb.database.EjecutaSelect();

            PasoExportarHistorico = "C8";
            cnb.database.SetSelect("*");
            cnb.database.SetFrom("information_schema.tables", "", "");
            cnb.database.SetWhere("table_name='tmp_lecturas_punto_hidrante'");
            arraylist = cnb.database.EjecutaSelect();

            if (arraylist.Count > 0)
            {
                _logger.Debug("Bien creada tmp_lecturas_punto_hidrante");
                taborrarca = true;
            }

            /*AQUI BORRAMOS LAS ENTRADAS CREADAD POR EL PROCSO DE FACTURACION*/
            PasoExportarHistorico = "D1";
            // D1 clears facturacion before the concession and meter deletes; a -1 here skips every
            // later step and returns false through the else branch at the end.
            cnb.database.SetDelete("facturacion");
            int correctof = cnb.database.EjecutaDelete();
            if (correctof > -1)
            {
                _logger.Debug("Bien borrada la facturacion");

                //AQUI BORRAMOS LAS FILAS SELECCIONADAS ANTES
                if (taborrarc)
                {
                    // D2 runs only if tmpconcesiones was created; otherwise the method logs and
                    // carries on instead of failing.
                    PasoExportarHistorico = "D2";
                    cnb.database.SetDelete("concesion");
                    cnb.database.SetWhere(" concesion.id IN (SELECT tmpconcesiones.id FROM tmpconcesiones)");
                    int correctoc = cnb.database.EjecutaDelete();

                    if (correctoc > -1)
                    {
                        _logger.Debug("Bien borradas las CONCESIONES FACTURADAS");
                    }
                    else
                    {
                        _logger.Debug("ERROR borrar las CONCESIONES FACTURADAS");
                        return false;


                    }
                }


                else
                {
                    _logger.Debug("No se ejecuta borrar CONCESIONES FACTURADAS no hay tabla temporal tmpconcesiones");
                }

                // The meter block D3 to D8 runs only when the meter temp table exists. It keeps
                // the same order as DeleteConsumoContadores, with D4 ahead of D6 for the same
                // reason.
                if (taborrarca)
                { /*AQUI BORRAMOS LAS FILAS DE LAS CONSECIONES*/
                    /*AQUI ACTULIZAMOS LECTURAS BASE SERA 1 PARA KE TODO SEA CORRECTO*/
                    PasoExportarHistorico = "D3";
                    _logger.Debug("Actualizar lecturas de contador para saber cual es la lectura inicial");
                    cnb.database.SetModificaciones("numero_lectura = 1");
                    cnb.database.SetUpdate("tmp_lecturas_punto_hidrante");
                    int correctoa = cnb.database.EjecutaUpdate();
                    if (correctoa == -1)
                    {
                        _logger.Debug("ERROR al actualizar datos de tabla temporal lecturas contador");
                        return false;
                    }
                    _logger.Debug("borrar el consumo asignado de los contadores activos");
                    /*AQUI BORRAMOS EL CONSUMO SEGUN LOS REGISTROS SELECCIONADOS ANTES*/
                    PasoExportarHistorico = "D4";
                    String whereSQLparam = "consumo_total_lecturas_contador.id in (SELECT lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura FROM lecturas_punto_hidrante_consumo_total_lecturas WHERE lecturas_punto_hidrante_consumo_total_lecturas.id_lectura IN";
                    whereSQLparam = whereSQLparam + " (SELECT lectura_punto_hidrante.id FROM lectura_punto_hidrante INNER JOIN tmp_lecturas_punto_hidrante on lectura_punto_hidrante.id_contador_punto_hidrante = tmp_lecturas_punto_hidrante.id_contador_punto_hidrante))";

                    cnb.database.SetDelete("consumo_total_lecturas_contador");
                    cnb.database.SetWhere(whereSQLparam);
                    int correctoc = cnb.database.EjecutaDelete();
                    if (correctoc > -1)
                    {
                        _logger.Debug("Bien borrado CONSUMO CONTADORES ACTIVOS");
                    }
                    else
                    {
                        _logger.Debug("ERROR borrar CONSUMO CONTADORES ACTIVOS");
                        return false;
                    }

                    _logger.Debug("borrar el consumo asignado de los contadores NO ACTIVOS");
                    /*AQUI BORRAMOS EL CONSUMO DE LOS CONTADORES NO ACTIVOS*/
                    PasoExportarHistorico = "D5";
                    whereSQLparam = "consumo_total_lecturas_contador.id IN (SELECT distinct consumo_total_lecturas_contador.id FROM consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante";
                    whereSQLparam = whereSQLparam + " WHERE consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND lectura_punto_hidrante.id = lecturas_punto_hidrante_consumo_total_lecturas.id_lectura AND";
                    whereSQLparam = whereSQLparam + " lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id AND contador_punto_hidrante.activo = false)";

                    cnb.database.SetDelete("consumo_total_lecturas_contador");
                    cnb.database.SetWhere(whereSQLparam);
                    int correctoy = cnb.database.EjecutaDelete();
                    if (correctoy > -1)
                    {
                        _logger.Debug("Bien borrado CONSUMO CONTADORES NO ACTIVOS");
                    }
                    else
                    {
                        _logger.Debug("ERROR borrar CONSUMO CONTADORES NO ACTIVOS");
                        return false;
                    }

                    _logger.Debug("borrar lectura_punto_hidrante ACTIVOS");
                    //AHORA VAMOS A BORRAR LECTURAS CONTADORES HIDRANTE ACTIVOS LAS PRIMERAS
                    PasoExportarHistorico = "D6";
                    whereSQLparam = "lectura_punto_hidrante.id_contador_punto_hidrante IN (select tmp_lecturas_punto_hidrante.id_contador_punto_hidrante FROM tmp_lecturas_punto_hidrante)";
                    whereSQLparam = whereSQLparam + " AND lectura_punto_hidrante.id NOT IN (SELECT tmp_lecturas_punto_hidrante.id FROM tmp_lecturas_punto_hidrante)";
                    cnb.database.SetDelete("lectura_punto_hidrante");

                    cnb.database.SetWhere(whereSQLparam);
                    int correctoz = cnb.database.EjecutaDelete();
                    if (correctoz > -1)
                    {
                        _logger.Debug("Bien borrado lectura_punto_hidrante CONTADORES ACTIVOS");
                    }
                    else
                    {
                        _logger.Debug("ERROR borrar lectura_punto_hidrante CONTADORES ACTIVOS");
                        return false;
                    }

                    _logger.Debug("Actualizar la primera lectura en lectura_punto_hidrante");
                    PasoExportarHistorico = "D7";
                    cnb.database.SetModificaciones("numero_lectura = 1");
                    cnb.database.SetUpdate("lectura_punto_hidrante");
                    cnb.database.SetWhere("lectura_punto_hidrante.id IN (SELECT tmp_lecturas_punto_hidrante.id FROM tmp_lecturas_punto_hidrante)");
                    int correctoe = cnb.database.EjecutaUpdate();
                    if (correctoe == -1)
                    {
                        _logger.Debug("ERROR al actualizar datos de tabla lecturas_punto_hidrante");
                        return false;
                    }
                    _logger.Debug("Eliminar contadores NO ACTIVOS");
                    /*AQUI BORRAMOS CONTADORES NO NECESARIOS AHORA*/
                    PasoExportarHistorico = "D8";
                    whereSQLparam = "contador_punto_hidrante.id NOT IN (select lectura_punto_hidrante.id_contador_punto_hidrante FROM lectura_punto_hidrante) AND contador_punto_hidrante.activo = false";
                    cnb.database.SetDelete("contador_punto_hidrante");
                    cnb.database.SetWhere(whereSQLparam);
                    int correctou = cnb.database.EjecutaDelete();
                    if (correctou > -1)
                    {
                        _logger.Debug("Bien borrado CONTADORES NO ACTIVOS");
                    }
                    else
                    {
                        _logger.Debug("ERROR borrarCONTADORES NO ACTIVOS");
                        return false;
                    }
                }


                //USOS gasto_especial
                PasoExportarHistorico = "D9";
                //USOS gasto_especial
                _logger.Debug("Eliminar gastos especiales de usos");
                // D9 to D13 run whether or not either temp table exists.
                cnb.database.SetDelete("gasto_especial");
                int correctou1 = cnb.database.EjecutaDelete();
                if (correctou1 > -1)
                    _logger.Debug("Bien borrado GASTOS ESPECIALES DE USOS");
                else
                {
                    _logger.Debug("ERROR borrar CONTADORES NO ACTIVOS");
                    return false;
                }


                PasoExportarHistorico = "D10";
                //gasto_especial_consumo
                _logger.Debug("Eliminar gastos especiales de CONSUMO");
                cnb.database.SetDelete("gasto_especial_consumo");
                correctou1 = cnb.database.EjecutaDelete();
                if (correctou1 > -1)
                    _logger.Debug("Bien borrado GASTOS ESPECIALES DE CONSUMO");
                else
                {
                    _logger.Debug("ERROR borrar GASTOS ESPECIALES DE CONSUMO");
                    return false;
                }

                PasoExportarHistorico = "D11";
                //gasto_especial_ha_riego
                _logger.Debug("Eliminar gastos especiales de HA-RIEGO");
                cnb.database.SetDelete("gasto_especial_ha_riego");
                correctou1 = cnb.database.EjecutaDelete();
                if (correctou1 > -1)
                    _logger.Debug("Bien borrado GASTOS ESPECIALES DE HA-RIEGO");
                else
                {
                    _logger.Debug("ERROR borrar GASTOS ESPECIALES DE HA-RIEGO");
                    return false;
                }

                PasoExportarHistorico = "D12";
                //gasto_especial_usuario
                _logger.Debug("Eliminar gastos especiales de USUARIO");
                cnb.database.SetDelete("gasto_especial_usuario");
                correctou1 = cnb.database.EjecutaDelete();
                if (correctou1 > -1)
                    _logger.Debug("Bien borrado GASTOS ESPECIALES DE USUARIO");
                else
                {
                    _logger.Debug("ERROR borrar GASTOS ESPECIALES DE USUARIO");
                    return false;
                }

                PasoExportarHistorico = "D13";
                //gasto_especial_parcela
                _logger.Debug("Eliminar gastos especiales de PARCELA");
                cnb.database.SetDelete("gasto_especial_parcela");
                correctou1 = cnb.database.EjecutaDelete();
                if (correctou1 > -1)
                    _logger.Debug("Bien borrado GASTOS ESPECIALES DE PARCELA");
                else
                {
                    _logger.Debug("ERROR borrar GASTOS ESPECIALES DE PARCELA");
                    return false;
                }

                PasoExportarHistorico = "D14";
                //USOS--borramos los usos que no pertenezen a un uso activo y que no estan en tabla de relacion de concesion
                //y que no registros en consumo_uso_contador
                _logger.Debug("Eliminar usos no activos -- historico");
                // D14 runs after the concession and consumption deletes above, so its NOT IN
                // checks see those tables as they stand after those steps.
                cnb.database.SetDelete("uso");
                cnb.database.SetWhere("uso.id NOT IN (SELECT uso_activo.id_uso FROM uso_activo) AND uso.id NOT IN (SELECT rel_concesion_uso.id_uso FROM rel_concesion_uso) AND uso.id NOT IN (SELECT consumo_uso_contador.id_uso FROM consumo_uso_contador)");
                int correctouu = cnb.database.EjecutaDelete();
                if (correctouu > -1)
                {
                    _logger.Debug("Bien borrado USOS NO ACTIVOS");
                }
                else
                {
                    _logger.Debug("ERROR borrar USOS NO ACTIVOS");
                    return false;
                }

                // D15 and D16 drop each temp table only if it was created; reaching them means
                // every delete above succeeded.
                if (taborrarc)
                {
                    /*aqui borro la tabla temporal ya que hemos exportado correctamente las consecionees*/
                    PasoExportarHistorico = "D15";
                    correcto = cnb.database.BorrarTabla("tmpconcesiones");

                    if (!correcto)
                    {
                        _logger.Debug("ERROR al borrar al finalizar de exportar la tabla temporal tmpconcesiones");
                        return false;
                    }
                    else
                        _logger.Debug("Se ha borrado tabla temporal tmpconcesiones");
                }

                if (taborrarca)
                {
                    /*aqui borro la tabla temporal ya que hemos exportado correctamente los contador hidrantes*/
                    PasoExportarHistorico = "D16";
                    correcto = cnb.database.BorrarTabla("tmp_lecturas_punto_hidrante");

                    if (!correcto)
                    {
                        _logger.Debug("ERROR al borrar al finalizar de exportar la tabla temporal tmp_lecturas_punto_hidrante");
                        return false;
                    }
                    else
                        _logger.Debug("Se ha borrado tabla temporal tmp_lecturas_punto_hidrante");

                }



            }
            else
            {
                _logger.Debug("ERROR borrar la facturacion");
                return false;
            }


            // E1 is set only on this path, so it is the one marker ExportarBaseDatosActiva returns
            // on full success.
            PasoExportarHistorico = "E1";
            return true;
        }

        /// <summary>
        /// Runs the full historical export. It writes the dump script for nombreDestino, runs it
        /// and checks the copy, then purges the active database with SelectElementsAndDelete. Each
        /// stage runs only if the previous one returned true. The return is always
        /// PasoExportarHistorico, so a caller recognises success by the value E1, and any other
        /// value names the step where the chain stopped. For example, a name with a space returns
        /// A0 on a new instance, while a copy missing rows in any checked table returns B8.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UtilidadesManager/ExportarBaseDatosActiva")]
        public String ExportarBaseDatosActiva(String nombreDestino)
        {
            _logger.Info("Entro en ExportarBaseDatosActiva");

            bool bcreadofichero = false;
            bool bcreadachivodump = false;
            bool bcreadoSelectFile_delete = false;

            // Throws if writing the script fails, since neither this method nor
            // CreateBatFile4GenerateDump catches that exception.
            bcreadofichero = this.CreateBatFile4GenerateDump(nombreDestino);

            if (bcreadofichero)
            {


                _logger.Debug("Bat File Dump Created fine");

                bcreadachivodump = this.ExecuteBatFile4Dump(nombreDestino);

                // The purge below runs only after the copy in nombreDestino has been confirmed to
                // hold rows, so data removed from the active database remains in that copy.
                if (bcreadachivodump)
                {
                    _logger.Debug("Dump File Created fine");

                    // By now ExecuteBatFile4Dump has switched the active database back, so the
                    // deletes hit the source database, not the new copy.
                    bcreadoSelectFile_delete = this.SelectElementsAndDelete();
                    if (bcreadoSelectFile_delete)
                    {
                        _logger.Debug("CORRECTO EXPORTADA CORRECTAMENTE");
                        return PasoExportarHistorico;
                    }
                    else
                    {
                        _logger.Debug("ERROR SelectElementsAndDelete");
                        // Failure returns the same field; the marker there is the C or D step at
                        // which the purge stopped.
                        return PasoExportarHistorico;
                    }

                }
                else
                {
                    _logger.Debug("ERROR Dump File Created");
                    return PasoExportarHistorico;
                }
            }
            else
            {
                _logger.Debug("ERROR Bat File Dump Created");
                return PasoExportarHistorico;
            }
        }
    }
}
