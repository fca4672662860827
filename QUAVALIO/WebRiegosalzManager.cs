/*
 * Exposes remotely callable SOAP methods that connect a remote telecontrol REST server with the
 * local irrigation records (hydrants, concessions, hydraulic lines). Most calls build a GET URL in
 * the form server base, user, MD5 of the password, method, variable name, end date and start date
 * (both as dd-MM-yyyy). They download the reply with WebClient and pass it to WebRiegosalz for
 * parsing, averaging or storage. getConcesionCaudal writes the computed consumption and flow back
 * to a concession inside a transaction. CheckGaps scans readings for each hydraulic line and
 * reports times that no concession covers. The only shared state is the static logger.
 */
using log4net;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using Newtonsoft.Json;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace QUAVALIO
{
    /// <summary>
    /// Deriving from MarshalByRefObject makes remoting clients call a proxy, so every method runs
    /// in the hosting process and uses that process's database and network access.
    /// </summary>
    [SoapType(XmlNamespace = "uri:WebRiegosalzManager")]
    public class WebRiegosalzManager : MarshalByRefObject
    {
        private static readonly ILog _logger = log4net.LogManager.GetLogger("WebRiegosalzManager");

        public WebRiegosalzManager() { }

        /// <summary>
        /// Posts the two dates as form values to urlApp + methodApp and hands the raw UTF-8 reply
        /// to WebRiegosalz.grabarConcesionesWeb, returning whatever string that call produces. The
        /// date strings are sent exactly as received, with no parsing here.
        /// </summary>
        [SoapMethod(SoapAction = "uri:WebRiegosalzManager/getConcesionesWeb")]
        public string getConcesionesWeb(string fechainicio, string fechafin, string urlApp, string methodApp, string userApp, string passApp)
        {
            WebClient webClient = new WebClient();
            webClient.Encoding = System.Text.Encoding.UTF8;
            string url = urlApp + methodApp;

            webClient.QueryString.Add("fechainicio", fechainicio);
            webClient.QueryString.Add("fechafin", fechafin);

            byte[] responseArray = webClient.UploadValues(url, "POST", webClient.QueryString);
            string value1 = System.Text.Encoding.UTF8.GetString(responseArray);
            _logger.Debug("Value String response " + value1);

            WebRiegosalz webRiegosalz = new WebRiegosalz();
            string res = webRiegosalz.grabarConcesionesWeb(value1);

            return res;

        }


        /// <summary>
        /// Returns 0 without any network call when the hydrant id cannot be loaded. Otherwise it
        /// fetches the hydrant's telecontrol series between the two dates and lets
        /// WebRiegosalz.getCaudalMedio compute the result, passing the original date strings plus
        /// the separate hour strings.
        /// </summary>
        [SoapMethod(SoapAction = "uri:WebRiegosalzManager/getCaudal")]
        public Double getCaudal(string urlServer, string methodServer, string user, string pass,
                    int idPuntoHidrante, string fechaInicio, String horaInicio,
                    string fechaFin, String horaFin)
        {
            _logger.Info("Entro en getCaudal");

            Double resultado = 0;

            WebRiegosalz webRiegosalz = new WebRiegosalz();


            PuntoHidrante hidrante = new PuntoHidrante();

            if (hidrante.LoadPuntoHidrante(idPuntoHidrante))
            {
                _logger.Debug("Datos hidrante " + hidrante.GetNombre() + " nombre Telecontrol " + hidrante.GetNombreTelecontrol());

                // DateTime.Parse uses the current culture here, so the accepted input format
                // depends on the process settings; a failed parse throws.
                DateTime parsedfechaFin = DateTime.Parse(fechaFin);
                DateTime parsedfechaInicio = DateTime.Parse(fechaInicio);


                 //string fechaFin

                    string strUF, strDF;

                    // Zero-pads day and month by hand: day 7 gives "07", day 15 stays "15",
                    // producing the same dd-MM-yyyy text that getDatosVariable builds with a
                    // format string.
                    strDF = parsedfechaFin.Day.ToString().Length == 1 ? "0" + parsedfechaFin.Day.ToString() : parsedfechaFin.Day.ToString();
                    strUF = parsedfechaFin.Month.ToString().Length == 1 ? "0" + parsedfechaFin.Month.ToString() : parsedfechaFin.Month.ToString();

                    string strFechaFin = strDF + "-" + strUF + "-" + parsedfechaFin.Year;


                // string fechaInicio
                    string strU, strD;

                    strD = parsedfechaInicio.Day.ToString().Length == 1 ? "0" + parsedfechaInicio.Day.ToString() : parsedfechaInicio.Day.ToString();
                    strU = parsedfechaInicio.Month.ToString().Length == 1 ? "0" + parsedfechaInicio.Month.ToString() : parsedfechaInicio.Month.ToString();

                    string strFechaInicio = strD + "-" + strU + "-" + parsedfechaInicio.Year;


                _logger.Debug("Antes de generar la url de llamada al servidor");

                // The end date precedes the start date in the path, matching the order used in
                // getConcesionCaudal and getDatosVariable.
                string url = urlServer + user + "/" + GetMD5(pass) +
                                    "/" + methodServer + "/" + hidrante.GetNombreTelecontrol() +
                                    "/" + strFechaFin + "/" + strFechaInicio;
                // Only the hashed password is masked in the log; recomputing the hash gives the
                // same text to replace.
                _logger.Debug(url.Replace(GetMD5(pass), "***"));

                WebClient webClient = new WebClient();
                webClient.Encoding = System.Text.Encoding.UTF8;
                string respuesta = webClient.DownloadString(url);
                _logger.Debug(respuesta);
                // Calculo consumo medio
                resultado = webRiegosalz.getCaudalMedio(respuesta, hidrante, fechaInicio, fechaFin, horaInicio, horaFin);
            }
            return resultado;

        }
        /// <summary>
        /// Computes total consumption and average flow for one concession from its hydrant's
        /// telecontrol data. It saves both on the concession, then splits the consumption among the
        /// concession's uses. Returns false, with the transaction cancelled, when that split fails.
        /// </summary>
        [SoapMethod(SoapAction = "uri:WebRiegosalzManager/getConcesionCaudal")]
        public bool getConcesionCaudal(int idConcesion, string urlServer, string methodServer, string user, string pass)

        {
            _logger.Info("Entro en getConcesionCaudal");

            WebRiegosalz webRiegosalz = new WebRiegosalz();

            PuntoHidrante hidrante = webRiegosalz.getHidranteConcesion(idConcesion);
            _logger.Info("Recuperado PuntoHidrante");

            // Dereferences the hydrant returned by getHidranteConcesion without a null check, so
            // it relies on that call always returning an object.
            _logger.Debug("Datos hidrante " + hidrante.GetNombre() + " nombre Telecontrol " + hidrante.GetNombreTelecontrol());

            Concesion concesion = new Concesion();
            concesion.LoadConcesion(idConcesion);

            WebClient webClient = new WebClient();
            webClient.Encoding = System.Text.Encoding.UTF8;


            // The concession's stored usage dates define the download window; only the date part
            // reaches the URL, while the hours are applied later for the duration.
            DateTime parsedfechaFin = DateTime.Parse(concesion.GetFechaFinUso());
            DateTime parsedfechaInicio = DateTime.Parse(concesion.GetFechaInicioUso());


            //string fechaFin
            string strUF, strDF;

            strDF = parsedfechaFin.Day.ToString().Length == 1 ? "0" + parsedfechaFin.Day.ToString() : parsedfechaFin.Day.ToString();
            strUF = parsedfechaFin.Month.ToString().Length == 1 ? "0" + parsedfechaFin.Month.ToString() : parsedfechaFin.Month.ToString();

            string fechaFin = strDF + "-" + strUF + "-" + parsedfechaFin.Year;


            // string fechaInicio
            string strU, strD;

            strD = parsedfechaInicio.Day.ToString().Length == 1 ? "0" + parsedfechaInicio.Day.ToString() : parsedfechaInicio.Day.ToString();
            strU = parsedfechaInicio.Month.ToString().Length == 1 ? "0" + parsedfechaInicio.Month.ToString() : parsedfechaInicio.Month.ToString();

            string fechaInicio = strD + "-" + strU + "-" + parsedfechaInicio.Year;


            _logger.Debug("Antes de generar la url de llamada al servidor");

            string url = urlServer + user + "/" + GetMD5(pass) +
                                "/" + methodServer + "/" + hidrante.GetNombreTelecontrol() +
                                "/" + fechaFin + "/" + fechaInicio;
            _logger.Debug(url.Replace(GetMD5(pass), "***"));

            string respuesta = webClient.DownloadString(url);

            // Volumen acumulado
            Double resultado = webRiegosalz.recuperarVolumenAcumulado(respuesta, hidrante, concesion);
            _logger.Debug(resultado.ToString());

            //Datos para actualizar la concesion
            // Calculamos el consumo y el consumo medio es m³/s
            int? consumo = (int)resultado;    // Se borra la parte decimal
            DateTime fechainprov ;   
            DateTime fechafinprov;
            fechainprov = DateTime.Parse(concesion.GetFechaInicioUso());
            fechafinprov = DateTime.Parse(concesion.GetFechaFinUso());



            _logger.Debug("Fechas sin Hora " + fechainprov.ToString() + " " + fechafinprov.ToString());

            // Replaces each parsed date's time with the concession's stored start and end hours,
            // so the duration covers the exact usage window rather than whole days.
            fechainprov = fechainprov.Date + concesion.GetHoraInicioUso();
            fechafinprov = fechafinprov.Date + concesion.GetHoraFinUso();

            _logger.Debug("Fechas Con Hora" + fechainprov.ToString() + " " + fechafinprov.ToString());

            TimeSpan rangoTiempo = fechafinprov - fechainprov;
            _logger.Debug("Duracion " + rangoTiempo.ToString());
            // Example: a two-hour window gives 7200 seconds; with consumo 3600, caudal is 3600 /
            // 7200 = 0.5, rounded to five decimals.
            int totalSegundos = (int)rangoTiempo.TotalSeconds;
            _logger.Debug("Segundos" + totalSegundos.ToString());
            // Stays 0 when the window is zero or negative, which also avoids dividing by zero.
            Double? caudal = 0;
            if (totalSegundos > 0)
            {
                _logger.Debug("Segundos es mayor que 0");

                caudal = Math.Round((Double)consumo / (totalSegundos  ), 5);
                _logger.Debug("El resultado de la division para calcular el caudal es " + caudal.ToString());
            }
            concesion.SetConsumoTotal(consumo);
            concesion.SetCaudal(caudal);

            concesion.SaveConcesion();

           
            // The transaction number is read after SaveConcesion and drives both the split among
            // uses and the final commit or cancel.
            int? numtransaccion = concesion.GetNumTransaccion();
           
            _logger.Debug("Antes de llamar a repartir consumo en usos de concesion");
            
            if (!concesion.repartirConsumoEnUsos(numtransaccion))
            {
                concesion.CancelaTransaccion(numtransaccion);
                return false;
            }

            concesion.EjecutaTransaccion(numtransaccion);

            _logger.Debug("Actualizada Concesion con " + consumo.Value.ToString() + "  " + caudal.Value.ToString());

            return true;
        }

        /// <summary>
        /// Returns one Gap per reading above 50 whose timestamp falls outside every concession on
        /// the reading's hydraulic line. It returns null, not an empty array, when nothing is
        /// found.
        /// </summary>
        [SoapMethod(SoapAction = "uri:WebRiegosalzManager/CheckGaps")]
        public Gap[] CheckGaps(string fechaInicio, string fechaFin, string urlServer, string methodServer, string user, string pass)

        {
            _logger.Info("Entro en GetGaps");


            // Recuperamos un listado de las líneas con puntos hidrante que tienen un nombre en telecontrol
            string select = " DISTINCT punto_hidrante.nombre_telecontrol, length(punto_hidrante.nombre_telecontrol), linea_hidraulica.id, linea_hidraulica.nombre";
            string from = "punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
            string where = " punto_hidrante.id_secundario_toma= secundario_toma.id_secundario_linea";
            where += " AND secundario_toma.id_secundario_linea =secundario_linea.id";
            where += " AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
            where += " AND NOT (punto_hidrante.nombre_telecontrol is null) AND punto_hidrante.nombre_telecontrol <> ''";


            string order = "length(punto_hidrante.nombre_telecontrol) ,punto_hidrante.nombre_telecontrol";

            _logger.Debug("Genero el nuevo objeto CapaNegocioBase");
            CapaNegocioBase cnp = new CapaNegocioBase();
            cnp.database.SetSelect(select);
            cnp.database.SetFrom(from,"","");
            cnp.database.SetWhere(where);
            cnp.database.SetOrderBy(order);
            _logger.Debug("Recuperar Datos de la base de datos de los números de variables de Acequias");

            // Each row is a Hashtable keyed by column name, which is why "id" and "nombre" are
            // read below without table prefixes.
            ArrayList result = cnp.database.EjecutaSelect();

            _logger.Debug("cuantos: " + result.Count);

            // Keys come from the running counter total, so they are 0, 1, 2 … in insertion order.
            // This is what lets the later loop index gaps[i] by key.
            SortedList<int, Gap> gaps = new SortedList<int, Gap>();
            Gap[] gapsarray = new Gap[0];

            int total = 0; 

            for (int k = 0; k < result.Count; k++)
            {
                Hashtable row = (Hashtable)result[k];

                string nombre_telecontrol = row["nombre_telecontrol"].ToString();

                int idLinea  = int.Parse(row["id"].ToString());

                string nombre_linea = row["nombre"].ToString(); 

                _logger.Debug("Variable de nivel " + nombre_telecontrol);
                // One REST call is made per telecontrol name, so the total run time grows with the
                // number of distinct names returned.
                string datosvariable = getDatosVariable(fechaInicio, fechaFin, urlServer, methodServer, user, pass, nombre_telecontrol);

                _logger.Debug("Mostrar Datos de la respuesta del servidor REST");
                _logger.Debug(datosvariable);

                // The reply is treated as a JSON array of objects with fecha, valor and
                // fiabilidad; a missing field or a non-array reply throws at runtime through the
                // dynamic binder.
                dynamic dynObj = JsonConvert.DeserializeObject(datosvariable);

                foreach (var item in dynObj)
                {

                    DateTime fechayhora = item.fecha;

                    double valor = (double)item.valor;

                    int fiabilidad = (int)item.fiabilidad;


                    // Only readings strictly greater than 50 are checked against concessions; all
                    // others are ignored.
                    if (valor > 50)
                    {

                        _logger.Debug("Hay valor de Nivel");
                        _logger.Debug("fecha Nivel " + fechayhora.ToShortDateString() + " Hora Nivel " + fechayhora.ToShortTimeString());
                        _logger.Debug("Fiabilidad " + fiabilidad.ToString() + " Valor " + valor.ToString());

                       // Comprobamos si para este Nivel Existe una concesión entre las fechas de la concesión si hay no hacemos nada

                        if (!ExisteConcesionLinea(idLinea, fechayhora))
                        {
                            _logger.Debug("NO HAY CONCESION EN LA LINEA " + nombre_linea);
                            _logger.Debug("Con Fecha y Hora " + fechayhora.ToShortDateString() + fechayhora.ToShortTimeString());
                            Gap newgap = new Gap();
                            // The line name is stored per gap, so several gaps from the same line
                            // carry the same name.
                            newgap.SetLinea(string.Copy(nombre_linea));
                            newgap.SetFechaYHora(fechayhora);
                            gaps.Add(total, newgap);
                            total++;
                        }
                       
                    }


                }

            }

            _logger.Info("Fin de GetGaps");

            if (gaps.Count > 0 )
            {

                gapsarray = new Gap[gaps.Count];

                for (int i = 0; i < gaps.Count; i++)
                {
                    gapsarray[i] = gaps[i];
                }

                return gapsarray;
            }
            else
            {
                // Callers must handle null for the no-gap case.
                return null;

            }               

        }

        /// <summary>
        /// Returns the id of the concession's hydrant, or 0 when that hydrant has no id.
        /// </summary>
        [SoapMethod(SoapAction = "uri:WebRiegosalzManager/GetHidranteConcesion")]
        public int GetHidranteConcesion(int idConcesion)
        {
            int idHidrante = 0;
            WebRiegosalz web = new WebRiegosalz();
            PuntoHidrante punto = web.getHidranteConcesion(idConcesion);
            if (punto.GetId().HasValue)
            {
                idHidrante = punto.GetId().Value;
            }
            return idHidrante;


        }

        //  ExisteConcesionLinea : Devuelve si existe la concesion de la linea en la fecha dada

        private bool ExisteConcesionLinea(int idLinea, DateTime fechaYHora)
        {

            string from = "concesion, rel_concesion_uso, uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
            string where = "concesion.id = rel_concesion_uso.id_concesion";                                                                    
            where  += " AND rel_concesion_uso.id_uso = uso.id";
            where += " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            where += " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where += " AND punto_hidrante.id_secundario_toma= secundario_toma.id_secundario_linea";
            where += " AND secundario_toma.id_secundario_linea =secundario_linea.id";
            where += " AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
            where += " AND linea_hidraulica.id =" + idLinea.ToString();


            where += " AND concesion.fecha_inicio_uso + concesion.hora_inicio_uso <= '" + fechaYHora.ToShortDateString() + " " + fechaYHora.ToShortTimeString() + "'::timestamp";
            where += " AND concesion.fecha_fin_uso + concesion.hora_fin_uso >= '" + fechaYHora.ToShortDateString() + " " + fechaYHora.ToShortTimeString() + "'::timestamp";


            ListaConcesiones concesiones = new ListaConcesiones();
            concesiones.SetFrom(from, "", "");
            concesiones.SetWhere(where);
            concesiones.EjecutaSelect();

            Concesion[] concesionesarray = concesiones.LoadConcesion();

            // A null or empty result both mean no covering concession.
            if (!(concesionesarray == null))
            {
                if (concesionesarray.Length > 0)
                {
                    /* tiene al menos una concesion */
                    return true;
                }

            }
            return false;

        }


        /// <summary>
        /// Downloads the raw telecontrol series for one variable between two dates and returns it
        /// unparsed.
        /// </summary>
        private string getDatosVariable(string fechaInicio, string fechaFin,
                string urlServer, string methodServer, string user, string pass, string variable)
        {
            IFormatProvider culture = new CultureInfo("es-ES", true);
            // Parsing with es-ES reads day-first input such as "07/09/…". NoCurrentDateDefault
            // makes a time-only string fall back to the minimum date instead of today.
            DateTime fInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime fFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);

            WebClient webClient = new WebClient();
            webClient.Encoding = System.Text.Encoding.UTF8;


            string strFechaFin = string.Format("{0:dd-MM-yyyy}", fFin);
            string strFechaInicio = string.Format("{0:dd-MM-yyyy}", fInicio);

            string url = urlServer + user + "/" + GetMD5(pass) +
                                "/" + methodServer + "/" + variable +
                                "/" + strFechaFin + "/" + strFechaInicio;
            _logger.Debug(url.Replace(GetMD5(pass), "***"));

            string respuesta = webClient.DownloadString(url);
            return respuesta;
        }


        /// <summary>
        /// Returns the 32-character uppercase hex MD5 of the string, used as the password segment
        /// of every server URL. ASCII encoding maps any non-ASCII character to '?' before hashing,
        /// so such passwords hash differently than under UTF-8.
        /// </summary>
        private string GetMD5(string str)
        {
            MD5 md5 = MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(str);
            byte[] hash = md5.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
