/*
 * Reads the hydrant points that have a counter, sorted by name, and for each one calls a remote
 * HTTP status endpoint named after its telecontrol name. It parses the JSON counter reading and
 * flow into a hashtable per point and returns them in an ArrayList. The class is a
 * MarshalByRefObject with SOAP attributes, so it can be called remotely.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using System.Runtime.Remoting.Metadata;
using log4net;


namespace QUAVALIO
{

    [SoapType(XmlNamespace="uri:HidrocontaManager")]
    public class HidrocontaManager : MarshalByRefObject
    {

        private static readonly ILog _logger = LogManager.GetLogger("HidrocontaManager");

        public HidrocontaManager() : base()
        {
        }

        /// <summary>
        /// Returns an ArrayList of hashtables with keys IdPuntoHidrante, PuntoHidrante,
        /// NombreTelecontrol, Lectura and Caudal, or null when the point loader yields null.
        /// </summary>
        [SoapMethod(SoapAction="uri:HidrocontaManager/getDatosHidrantes")]
        public object getDatosHidrantes(string urlServer, string user, string pass)
        {
            //Devuelve array lista de hashtables de datos: IdPuntohidrante y lectura contador.
            ArrayList datosSalida = new ArrayList();
            
            //Añadimos la tabla de la que queremos extraer los datos
            string tablas = "punto_hidrante";
            
            //Añadimos los criterios de busqueda
            string where = "punto_hidrante.contador = true";
            
            // Cargo los datos de los puntos hidrantes
            ListaPuntoHidrante puntos = new ListaPuntoHidrante();
            puntos.SetFrom(tablas, "", "");
            puntos.SetWhere(where);
            puntos.SetOrderBy("nombre");
            _logger.Debug("Recupero la lista de Puntos Hidrantes que tienen contador");
            // The table, filter and order are set first, and the query runs before
            // LoadPuntosHidrantes reads the rows.
            puntos.EjecutaSelect();
            // The en-US culture makes a value like "12.5" parse as 12.5 whatever the server's
            // locale.
            IFormatProvider culture = new CultureInfo("en-US", true);


            PuntoHidrante[] phs = puntos.LoadPuntosHidrantes();
            _logger.Debug("Ya tengo el vector de Puntos Hidrantes");
            // An empty array still returns an empty list, not null.
            if(phs != null)
            {
                foreach (PuntoHidrante ph in phs)
                {
                    
                    string nombreTelecontrol = ph.GetNombreTelecontrol();
                    // urlServer is joined without a separator, so it must end with a slash.
                    string init_url = urlServer + "hydrants/" + nombreTelecontrol + "/status?username="+user+"&password="+pass;
                    // Logs only the path, leaving out the query with user and password.
                    _logger.Debug(urlServer + "hydrants/" + nombreTelecontrol + "/status");
                    WebClient wc = new WebClient();
                    wc.Encoding = Encoding.UTF8;
                    // Any failed request throws, and no partial list is returned.
                    string json = wc.DownloadString(init_url);
                    
                    _logger.Debug(json);

                    dynamic jsonData = JsonConvert.DeserializeObject<dynamic>(json);

                    Hashtable resultados = new Hashtable();
                    resultados.Add("IdPuntoHidrante", ph.GetId());
                    resultados.Add("PuntoHidrante", ph.GetNombre());
                    resultados.Add("NombreTelecontrol", ph.GetNombreTelecontrol());
                    // A missing or non-numeric field makes Double.Parse throw and ends the whole
                    // call.
                    resultados.Add("Lectura", Double.Parse((string)jsonData.globalCounter, culture));
                    resultados.Add("Caudal", Double.Parse((string)jsonData.flow, culture));
                    datosSalida.Add(resultados);
                    
                }
                _logger.Info("Devuelvo la lista de lecturas con " + datosSalida.Count.ToString());
                return  datosSalida;      
            }
            else
                return null;        
        }

    }
}
