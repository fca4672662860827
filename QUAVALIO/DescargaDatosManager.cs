/*
 * Downloads daily weather records for a station from a SOAP service and inserts them into the
 * clima_diario table, as an object that can be called remotely. iniciarDescarga finds the last
 * stored date, builds a range from the next day (or January 1 of the current year) up to today,
 * and passes it to Download. Download calls the service's hello method, writes the reply to
 * datos_metereologicos.xml, loads that file back into a DataSet and inserts one row per Registro
 * record. Both methods reassign the shared database field from Configuracion. The constructor
 * reads the start flag and station id from descargaDatos_conf.xml.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace QUAVALIO
{
    [SoapType(XmlNamespace="uri:DescargaDatosManager")]
	public class DescargaDatosManager: MarshalByRefObject
    {
        //Defino la base de datos para insertar los datos
        private AccesoDB database;

        //Configuración de la descarga
        private string inicioDescarga;
        /// <summary>
        /// Station used by iniciarDescarga; Download takes its station as a parameter and ignores
        /// this field.
        /// </summary>
        private string idEstacion;


		public DescargaDatosManager()
		{
            string nomFichero = "descargaDatos_conf.xml";
            string idioma = "es";

     
            //Cogemos el parámetro de inicio de descarga
            inicioDescarga = Utilidades.GetCadenaXml(nomFichero, idioma, "inicioDescarga");

            //Cojo el id de la estación
            idEstacion = Utilidades.GetCadenaXml(nomFichero, idioma, "idEstacion");
		}

        #region Descarga

        public bool Download(String id_estacion, String fecha_inicial, String fecha_final)
        {
            #region Accedemos a la base de datos
            //Accedemos a la conexion de la base de datos
            Configuracion p_conf = Configuracion.Instance;
            // Download fetches its own connection so that it still works when called directly, not
            // only through iniciarDescarga.
            database = p_conf.conexion();
            #endregion

            #region Creamos el cliente del servicio
            HelloRegante p_Soap = new HelloRegante();
            #endregion

            #region Accedemos al fichero Datos_metereologicos creado por el hello
            //Obtenemos el nombre del fichero XML de datos + /Ejecutable/
            String ruta = Assembly.GetExecutingAssembly().Location;
            int posicion =  ruta.LastIndexOf(System.IO.Path.DirectorySeparatorChar);

            //Obtenemos la posicion de la carpeta padre
            int posicionPadre = ruta.LastIndexOf(System.IO.Path.DirectorySeparatorChar, posicion - 1);

            //Obtenemos solo la carpeta padre  del fichero datos_metereologicos.xml
            String carpetaPadre = ruta.Substring(0, posicionPadre);

            //Componemos la ruta del fichero del hello
            String nombre_fichero = carpetaPadre + "\\Ejecutable\\datos_metereologicos.xml";

            // The writer truncates any earlier file, so each call replaces the previous reply.
            StreamWriter fichero = new StreamWriter (nombre_fichero);

            // The whole service reply is written as text and then parsed back as XML at
            // ds.ReadXml.
            fichero.WriteLine(p_Soap.hello(id_estacion, fecha_inicial, fecha_final));

            fichero.Close();
            #endregion

            #region Cargamos los datos en un dataset
            DataSet ds = new DataSet();

            ds.ReadXml(nombre_fichero);
            #endregion

            #region Obtenemos los campos y los metemos en la base de datos
            //Contamos el numero de filas (la tabla se llama registro)
            int filas = ds.Tables["Registro"] == null ? 0 : ds.Tables["Registro"].Rows.Count;

            int fila = 0;

            String precipitacion = "";
            String temperatura = "";
            String velocidad_viento = "";
            String fecha = "";
            String et0 = "";
            String et0_mali = "";
            String id_estacion2 = "";

            DateTime fechaAux;
            int ano = 0;
            int mes = 0;
            int dia = 0;

            while (fila < filas)
            {
                //Obtenemos los campos del dataset
                precipitacion = ds.Tables["Registro"].Rows[fila]["Precipitacion"].ToString().Replace(",", ".");

                temperatura = ds.Tables["Registro"].Rows[fila]["Temperatura"].ToString().Replace(",", ".");

                velocidad_viento = ds.Tables["Registro"].Rows[fila]["VelViento"].ToString().Replace(",", ".");

                fecha = ds.Tables["Registro"].Rows[fila]["Fecha"].ToString().Replace(",", ".");

                et0 = ds.Tables["Registro"].Rows[fila]["Etpmon"].ToString().Replace(",", ".");

                et0_mali = ds.Tables["Registro"].Rows[fila]["Etharg"].ToString().Replace(",", ".");

                id_estacion2 = ds.Tables["Registro"].Rows[fila]["IdEstacion"].ToString().Replace(",", ".");

                // Only characters 0-3, 5-6 and 8-9 are read, so any single-character separators at
                // positions 4 and 7 and any trailing time part are ignored.
                ano = int.Parse(fecha.Substring(0, 4));

                mes = int.Parse(fecha.Substring(5, 2));

                dia = int.Parse(fecha.Substring(8, 2));

                //Creamos la fecha
                fechaAux = new DateTime(ano, mes, dia);

                //Ejecutamos la inserción
                database.SetInsert("clima_diario");
                database.SetInsertCampos("dia_juliano, et0, fecha, id_estacion, precipitacion, velocidad_viento, temperatura");

                //Generamos la sentencia de insert
                database.SetInsertValores(fechaAux.DayOfYear + "," + ValorNumerico(et0) + ",'" +
                    fechaAux.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'," +
                    ValorNumerico(id_estacion2) + "," +
                    ValorNumerico(precipitacion) + "," +
                    ValorNumerico(velocidad_viento) + "," +
                    ValorNumerico(temperatura));

                // Each record is inserted as soon as it is read, so a parse exception on a later
                // record leaves the earlier rows already stored.
                database.EjecutaInsert();

                fila++;
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Parses with NumberStyles.Float (sign, decimal point and exponent allowed, no thousands
        /// separators) and reformats invariantly, so 1e2 becomes 100. An empty field throws
        /// FormatException.
        /// </summary>
        private static string ValorNumerico(string valor)
        {
            return decimal.Parse(valor, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region IniciarDescarga
        [SoapMethod(SoapAction = "uri:DescargaDatosManager/iniciarDescarga")]
        public bool iniciarDescarga()
        {
            #region Accedemos a la base de datos

            //Accedemos a la conexion de la base de datos
            Configuracion p_conf = Configuracion.Instance;
            database = p_conf.conexion();
            #endregion

            String fecha_inicial = "";
            String fecha_final = "";

            DateTime fecha_hoy = DateTime.Today;

		    // Only the exact configured value "si" starts a download; anything else returns false
		    // without contacting the service.
		    if (inicioDescarga == "si")
            {
                database.SetSelect("max(fecha)");
                database.SetFrom("clima_diario", "", "");

                ArrayList resultado = new ArrayList();

                resultado = database.EjecutaSelect();

                if (resultado.Count > 0)
                {
                    //Obtenemos el campo
                    IEnumerator it = resultado.GetEnumerator();

                    // Walks every returned row and keeps the value from the last one. If no rows
                    // come back, fecha_inicial stays empty and aux[2] further down throws.
                    for (int i = 1; i <= resultado.Count;i++)
                    {
                        it.MoveNext();

                        Hashtable tabla = ((Hashtable)(it.Current));

                        // An empty max_fecha means clima_diario has no dates yet, so the range
                        // starts at January 1 of the current year.
                        if (tabla["max_fecha"].ToString().Length > 0)
                        {
                            //Obtenemos la fecha
                            DateTime fecha = DateTime.Parse(tabla["max_fecha"].ToString());

                            //Ponemos un día más que la última en la BD
                            fecha = fecha.AddDays(1);

                            // ToShortDateString follows the current culture. The split below
                            // assumes day/month/year separated by '/', turning dd/MM/yyyy into
                            // yyyy-MM-dd.
                            fecha_inicial = fecha.ToShortDateString();
                        }
                        else
                        {
                            //Cogemos el 1 de enero del año actual
                            DateTime fecha_enero = new DateTime(fecha_hoy.Year, 1, 1);

                            fecha_inicial = fecha_enero.ToShortDateString();
                        }

                    }

                }

                fecha_final = fecha_hoy.ToShortDateString();

                //Transformamos los formatos a formato mysql
                String[] aux = fecha_inicial.Split('/');

                fecha_inicial = aux[2] + "-" + aux[1] + "-" + aux[0];

                aux = fecha_final.Split('/');

                fecha_final = aux[2] + "-" + aux[1] + "-" + aux[0];

                // Uses the station from the configuration file, not any caller input.
                return Download(idEstacion, fecha_inicial, fecha_final);
				
            }
            else
            {
                return false;
            }
        }
        #endregion

		/// <summary>
		/// Main is empty.
		/// </summary>
		public static void Main()
		{
		}
	}
}
