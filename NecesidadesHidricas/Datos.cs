/*
 * Produces monthly crop water needs for one weather station and crop, plus station and crop
 * lookups, from a SQLite file whose path every call receives. GetNecesidadesHidricas gathers daily
 * weather rows, topping the database up from a web service when days are missing, then the crop's
 * Kc reference rows and per-stage durations. Durations are chained from the start date into
 * day-of-year event dates, made increasing across a year end, and passed with the irrigation
 * parameters to Calculos. Each helper opens its own ClassBD_SQLITE; the only kept state is the
 * last station and crop lists and names, which serialization writes.
 */
using System;
using System.Collections;
using log4net;

using System.Globalization;

using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NecesidadesHidricas
{   
    [Serializable()]
    public class Datos : System.Runtime.Serialization.ISerializable, INecesidadesHidricas
    {

        private static readonly ILog _logger = LogManager.GetLogger("NecesidadesHidricas-Datos");
        private string A_fechaInicio;
        private string A_fechaFloracion;
        private string A_fechaHuesoDuro;
        private string A_fechaMaduracion;
        private string A_fechaCaidaHoja;
        private int A_year;
        /// <summary>
        /// Filled by GetEstaciones and written by GetObjectData; GetCultivos does the same for the
        /// crop list below.
        /// </summary>
        private ArrayList A_array_estacion = new ArrayList();
        private ArrayList A_array_cultivo = new ArrayList();
        private string A_nombre_estacion = "";
        private string A_nombre_cultivo = "";

        public Datos()
	    {
           
	    }

        public ArrayList GetEstaciones(string archivoBD)
        {
            ///Recupera las estaciones disponibles
            ClassBD_SQLITE objBD = new ClassBD_SQLITE(archivoBD);
            A_array_estacion = objBD.GetEstaciones();

            return A_array_estacion;
        }

        public string GetNombreEstacion(int idEstacion, string archivoBD)
        {
            ClassBD_SQLITE objBD = new ClassBD_SQLITE(archivoBD);
            ArrayList arrayEstacion = new ArrayList();
                        
            arrayEstacion = objBD.GetEstacion(idEstacion);

            // Only an exact single match updates the stored name; with no row or several, the name
            // from an earlier call, or the field's initial value, is returned.
            if (arrayEstacion.Count == 1)
            {
                A_nombre_estacion = ((Hashtable)arrayEstacion[0])["nombre"].ToString();
            }
          
            return A_nombre_estacion;
        }

        public ArrayList GetCultivos(string archivoBD)
        {
            ///Recupera los cultivos disponibles
            ClassBD_SQLITE objBD = new ClassBD_SQLITE(archivoBD);
            A_array_cultivo = objBD.GetCultivos();

            return A_array_cultivo;
        }

        public string GetNombreCultivo(int idCultivo, string archivoBD)
        {
            ClassBD_SQLITE objBD = new ClassBD_SQLITE(archivoBD);
            _logger.Debug("Recuperar el nombre del cultivo Identificador " + idCultivo.ToString() + 
                " nombre del archivo "+archivoBD);
            // Unlike GetNombreEstacion, the stored crop name is overwritten with whatever
            // GetNombreCultivo returns, with no row-count check.
            A_nombre_cultivo = objBD.GetNombreCultivo(idCultivo);
            _logger.Debug("Recuperado del nombre del cultivo " + A_nombre_cultivo);
            return A_nombre_cultivo;
        }

        /// <summary>
        /// Both dates must be in dd/MM/yyyy form: GetDatosMeteorologicos parses them with
        /// ParseExact and throws otherwise, while here they are read with DateTime.Parse under the
        /// current culture.
        /// </summary>
        public ClassNHMensuales GetNecesidadesHidricas(int idEstacionAdor, int idCultivo, string fechaInicioConsulta,
            string fechaFinConsulta, double kr, double lluviaEfectiva, double eficienciaRiego, 
            string rutaServidorSIAR, string rutaArchivoTxt, string archivoBD)
        {
            _logger.Info("GetNecesidadesHidricas ");
            ClassNHMensuales arrayNH_mensuales = new ClassNHMensuales();            
            _logger.Debug("Fechas "+ fechaInicioConsulta + " -- "+ fechaFinConsulta);
            
            ///DATOS METEOROLOGICOS
            List<ClassMeteo> arrayMeteo = GetDatosMeteorologicos(idEstacionAdor,fechaInicioConsulta,
                fechaFinConsulta,rutaServidorSIAR, rutaArchivoTxt, archivoBD);
            ///KcRef
            ArrayList arrayKcRef = GetKcRef(idCultivo, archivoBD);
            _logger.Info("ArrayKcRef tamaño "+arrayKcRef.Count.ToString());
            //GDD_Ref
            DateTime fechaInicioConsultaFecha = DateTime.Parse(fechaInicioConsulta);
            DateTime fechaFinConsultaFecha = DateTime.Parse(fechaFinConsulta);
            ArrayList arrayGDDRef = GetGDDRef(idCultivo, archivoBD);
            _logger.Info("ArrayKcRef tamaño " + arrayKcRef.Count.ToString());

            A_year = fechaInicioConsultaFecha.Year;
            _logger.Info("Entro en el If porque está dentro del año en curso");
            ///GetFechaGDD_Ref
            ArrayList arrayFEF = GetFechasEventosFenologicos(idCultivo, archivoBD, fechaInicioConsultaFecha, arrayGDDRef);
            _logger.Info("Entro en el If y recuperado GetFechasEventosFenologicos");
            //Calcular NH
            if (arrayMeteo.Count > 0 && arrayKcRef.Count > 0)
            {
                _logger.Info("Entro en el If Para Calcular necesidades hidricas");
                Calculos objCalcNH = new Calculos();
                objCalcNH.SetArrayKcRef(arrayKcRef);
                objCalcNH.SetMeteo(arrayMeteo);
                objCalcNH.SetKr(kr);
                objCalcNH.SetLluviaEfectiva(lluviaEfectiva);
                objCalcNH.SetEficienciaRiego(eficienciaRiego);

                string cEvento = "";
                int fechaEvento = 0;
                int fechaInicio = 0;
                int fechaFloracion = 0;
                int fechaIndTransEHoja = 0;
                int fechaHuesoDuro = 0;
                int fechaColeccion = 0;
                int fechaPosibleCafda = 0;
                int fechaCaidaHoja = 0;
                int fechaTemp = 0;
                double diasDif;
                
                // Each event row carries a legend code and a day number; codes outside the cases
                // are ignored, a repeated code keeps its last value, and a code never seen leaves
                // its variable at 0.
                for (int i = 0; i < arrayFEF.Count; i++)
                {
                    cEvento = ((Hashtable)arrayFEF[i])["leyenda"].ToString();
                    fechaTemp = int.Parse(((Hashtable)arrayFEF[i])["fecha"].ToString());
                    
                    switch (cEvento)
                    {
                        case "INI":
                            fechaInicio = fechaTemp;
                            break;
                        case "FLO":
                            fechaFloracion = fechaTemp;
                            break;
                        case "IEH":
                            fechaIndTransEHoja = fechaTemp;
                            break;
                        case "HDU":
                            fechaHuesoDuro = fechaTemp;
                            break;
                        case "COS":
                            fechaColeccion = fechaTemp;
                            break;
                        case "PCF":
                            fechaPosibleCafda = fechaTemp;
                            break;
                        case "CHO":
                            fechaCaidaHoja = fechaTemp;
                            break;                        
                    }                    
                 }

                 // Each stage is checked against the one before it, already adjusted, in the order
                 // INI, FLO, HDU, COS, CHO; a date lower than its predecessor is moved into the
                 // next year by adding 365, e.g. INI 300 and FLO 40 give FLO 405, and then HDU 100
                 // becomes 465. A missing stage left at 0 is likewise pushed to 365 when its
                 // predecessor is positive.
                 diasDif = fechaFloracion - fechaInicio;
                 if (diasDif < 0)
                 {
                     fechaFloracion = fechaFloracion + 365;
                 }

                diasDif = fechaHuesoDuro - fechaFloracion;
                if (diasDif < 0)
                {
                    fechaHuesoDuro = fechaHuesoDuro + 365;
                }

                diasDif = fechaColeccion - fechaHuesoDuro;
                if (diasDif < 0)
                {
                    fechaColeccion = fechaColeccion + 365;
                }

                diasDif = fechaCaidaHoja - fechaColeccion;
                if (diasDif < 0)
                {
                    fechaCaidaHoja = fechaCaidaHoja + 365;
                }


                objCalcNH.SetFechaInicio(fechaInicio);
                objCalcNH.SetFechaFloracion(fechaFloracion);
                objCalcNH.SetFechaHuesoDuro(fechaHuesoDuro);
                // The COS date is what Calculos receives as the maturation date.
                objCalcNH.SetFechaMaduracion(fechaColeccion);
                objCalcNH.SetFechaCaidaHoja(fechaCaidaHoja);


                arrayNH_mensuales = objCalcNH.CalculaNH_byFechas();
            }
            _logger.Info("Salida del If Para Calcular necesidades hidricas");
            
            _logger.Info("Tamaño del Array de NH diarias " + arrayMeteo.Count.ToString());

            return arrayNH_mensuales;
        }

        private List<ClassMeteo> GetDatosMeteorologicos(int idEstacionAdor, string fechaInicio, string fechaFin,
                string rutaServidorSIAR, string rutaArchivoTxt, string archivoBD)
        {
            ClassBD_SQLITE objBD = new ClassBD_SQLITE(archivoBD);
            ///Has de recuperar el identificado de la estación en la tabla estaciones para
            ///la identificación de la estación la base de datos local
            int idEstacion = objBD.GetIdEstacionPK(idEstacionAdor);
            List<ClassMeteo> arrayMeteo = objBD.GetDatosMeteorologicos_BD(idEstacion, fechaInicio, fechaFin);
            bool conexionWS = false;

            _logger.Info("He entrado en GETDATOSMETEOROLOGICOS ");

            // When the stored rows number fewer than the days of the period, the web service is
            // called, and only the days missing from the file are stored. The last-day and
            // day-of-year values worked out here are only logged.
            if(arrayMeteo.Count > 0)
            {
                _logger.Info("***************** YA EXISTEN DATOS **********************");
                ClassMeteo nh_diaria = arrayMeteo[arrayMeteo.Count - 1];
                _logger.Info("Ultimo elemento " + nh_diaria.dia.ToString());
                
                DateTime fechaFinConsultaDT = System.DateTime.ParseExact(fechaFin, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                _logger.Info("Fecha Fin " + fechaFinConsultaDT.ToShortDateString());

                int dayJulianoFFC = CultureInfo.InvariantCulture.Calendar.GetDayOfYear(fechaFinConsultaDT);
                _logger.Info("dia Juliano fecha fin " + dayJulianoFFC.ToString());

                DateTime fechaInicioConsultaDT = System.DateTime.ParseExact(fechaInicio, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                // Counts the period inclusively: a period from the 1st to the 31st of a month
                // spans 30 days plus one, so 29 stored rows trigger the web call while 31 do not.
                if (arrayMeteo.Count < (fechaFinConsultaDT - fechaInicioConsultaDT).Days + 1)
                {
                    conexionWS = true;
                }
                
            }
            else
            {
                _logger.Info("***************** NOOOO   EXISTEN DATOS **********************");
                conexionWS =  true;
            }

            if (conexionWS)
            {
                ///1 Has de buscar provincia y el id_servidor a partír de id_estacion de la BD local
                int idProvincia = GetIdProvincia(idEstacion, archivoBD);
                int idEstacionServidor = GetIdEstacionServer(idEstacion, archivoBD);

                // Parameters are appended with '&', so rutaServidorSIAR supplies the base address
                // and any leading query part; the dates go in exactly as received.
                String webSiar = rutaServidorSIAR + "&P=" + idProvincia + "&E=" + idEstacionServidor
                    + "&I=" + fechaInicio + "&F=" + fechaFin;

                _logger.Info("Llamar al servidor WEBSIAR " + webSiar);
                ClassHelloEstacion objClassHS = new ClassHelloEstacion();
                dynamic estacionDiaria = objClassHS.leerPaginaWeb(webSiar, rutaArchivoTxt, idEstacion);

                // A null result leaves the rows read before the call as the answer; otherwise
                // tratarArchivo stores the download and the database is queried again so the
                // returned list reflects what was stored.
                if (estacionDiaria != null)
                {
                    _logger.Info("Datos recibidos bien hay que tratarlos ");
                    objClassHS.tratarArchivo(estacionDiaria,idEstacion, archivoBD);
                    arrayMeteo = objBD.GetDatosMeteorologicos_BD(idEstacion, fechaInicio, fechaFin);
                }
            }

            return arrayMeteo;

        }

        
        /// <summary>
        /// Returns the station's server-side id from the id_estacion column of the local row, or 0
        /// when GetEstacion does not return exactly one row; GetIdProvincia below does the same for
        /// id_provincia.
        /// </summary>
        private int GetIdEstacionServer(int idEstacion, string archivoBD)
        {
            ArrayList arrayEstacion = new ArrayList();
            int idEstacionServer = 0;

            ClassBD_SQLITE objBD = new ClassBD_SQLITE(archivoBD);

            arrayEstacion = objBD.GetEstacion(idEstacion);

            if (arrayEstacion.Count == 1)
            {
                idEstacionServer = int.Parse(((Hashtable)arrayEstacion[0])["id_estacion"].ToString());
            }

            return idEstacionServer;

        }

        private int GetIdProvincia(int idEstacion, string archivoBD)
        {
            ArrayList arrayEstacion = new ArrayList();
            int idProvincia = 0;

            ClassBD_SQLITE objBD = new ClassBD_SQLITE(archivoBD);

            arrayEstacion = objBD.GetEstacion(idEstacion);

            if (arrayEstacion.Count == 1)
            {
                idProvincia = int.Parse(((Hashtable)arrayEstacion[0])["id_provincia"].ToString());
            }

            return idProvincia;
            
        }

         private ArrayList GetKcRef(int idCultivo, string archivoBD)
         {
             ClassBD_SQLITE objBD = new ClassBD_SQLITE(archivoBD);
             return objBD.GetKcRef(idCultivo);
         }

         private ArrayList GetGDDRef(int idCultivo, string archivoBD)
         {
             _logger.Info("Entro en GetGDDRef");
             ClassBD_SQLITE objBD = new ClassBD_SQLITE(archivoBD);
             return objBD.GetGDDRef(idCultivo);

         }

         /// <summary>
         /// Builds the event list: an INI entry at the start date's day of year, then one entry per
         /// reference row, each dated from the previous one by adding the row's grados_dia value as
         /// a number of days.
         /// </summary>
         private ArrayList GetFechasEventosFenologicos(int idCultivo, string archivoBD, 
             DateTime fechaInicioConsultaDT, ArrayList arrayGDDRef)
         {
             _logger.Info("Entro en GetFechasEventosFenologicos");
             ArrayList arrayFEF = new ArrayList();
             int fechaIniDia = 0;
             int fechaIniMes = 0;
             double lDuracion = 0;
             fechaIniDia = fechaInicioConsultaDT.Day;
             fechaIniMes = fechaInicioConsultaDT.Month;
             int fechaDia = fechaInicioConsultaDT.DayOfYear;

             Hashtable htFEF = new Hashtable {{"fecha", fechaDia}, 
                {"leyenda", "INI"}};
             arrayFEF.Add(htFEF);

             _logger.Info("Asignada fecha inicio dia del año " + fechaDia.ToString());

            int siguienteFecha = 0;
            int fechaActual = fechaDia;

            // Each step truncates to int before the next addition, so fractions are lost step by
            // step: a start on day 74 with durations 50.7 then 30 gives 124 and 154. Row order
            // from GetGDDRef sets the stage order.
            for (int i = 0; i < arrayGDDRef.Count; i++)
                {
                    lDuracion = double.Parse(((Hashtable)arrayGDDRef[i])["grados_dia"].ToString());
                        siguienteFecha = (int)(fechaDia + lDuracion);


                    _logger.Info("Duracion " + lDuracion.ToString());
                    _logger.Info("siguienteFecha " + siguienteFecha.ToString());

                    ((Hashtable)arrayGDDRef[i])["fecha_referencia"] = siguienteFecha;

                    htFEF = new Hashtable {{"fecha", siguienteFecha}, 
                    {"leyenda", ((Hashtable)arrayGDDRef[i])["leyenda"]}};
                    arrayFEF.Add(htFEF);
                    fechaDia = siguienteFecha;
                }
                _logger.Info("Construido compelto array fechas eventos fenológicos " + arrayFEF.Count.ToString());
             return arrayFEF;
         }

        /// <summary>
        /// Runs the same web fetch as GetDatosMeteorologicos but only hands back its result as a
        /// bool; nothing is written to the database here.
        /// </summary>
        public bool ConexionWebDatosClimaticos(String webSiar, String rutaArchivoTxt, int idEstacion)
        {
            ClassHelloEstacion objClassHS = new ClassHelloEstacion();

            return objClassHS.leerPaginaWeb(webSiar, rutaArchivoTxt, idEstacion);

        }



        /// <summary>
        /// The deserialization constructor reads none of the values GetObjectData writes, so a
        /// deserialized Datos starts with its field initializers.
        /// </summary>
        protected Datos(SerializationInfo info, StreamingContext context) { }

        // Este método se llama cuando se está serializando el objeto. Puede
        // agregarle información personalizada a este objeto.
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ArrayEstacion", A_array_estacion);
            info.AddValue("ArrayCultivo", A_array_cultivo);
            info.AddValue("NombreEstacion", A_nombre_estacion);
            info.AddValue("NombreCultivo", A_nombre_cultivo);

        }
    }    

}
