using log4net;
using Newtonsoft.Json;
using System;
using System.Net;// https://docs.microsoft.com/en-us/dotnet/api/system.net.webrequest?view=netframework-4.7.2
using System.IO;
using System.Data.SQLite;
using System.Globalization;


namespace NecesidadesHidricas
{
    class ClassHelloEstacion
    {
        // declaramos log4net para registro de actividad y debug de aplicación
        private static readonly ILog _logger = LogManager.GetLogger("Class-HelloEstacion");

        public dynamic leerPaginaWeb(string laUrl, string nombreFichero,int idEstacion) {

            /*  Proceso - leemos pagina web y devolvemos sus datos en json */

            dynamic respuestaJson = null;
            try
            {

                // realizamos el request
                WebRequest requestwebPrincipal = WebRequest.Create(laUrl + "&json=true");
                WebResponse responsewebPrincipal = requestwebPrincipal.GetResponse();
                // descargamos el archivo con el URL 
                StreamReader srwebPrincipal = new StreamReader(responsewebPrincipal.GetResponseStream());
                string respuestaLeida = srwebPrincipal.ReadToEnd();
                _logger.Info("Datos recibidos pagina web trompeta");
                _logger.Info(respuestaLeida);

                // tratamos json para volcarlo en sqlite
                if (respuestaLeida.Length > 3)
                {
                    // Replies of 3 characters or fewer are treated as having no data, so the
                    // method returns null.
                    respuestaJson = JsonConvert.DeserializeObject(respuestaLeida);
                }
                else
                {
                    _logger.Info("No hay datos climáticos");
                }
                srwebPrincipal.Close();
                responsewebPrincipal.Close();
            }
            catch
            {
            }

            // Any network or parse error is swallowed here, so callers get null the same way as
            // for an empty reply.
            return respuestaJson;

        }

        // Trtatar fichero de datos y grabar valores en la base de datos
        public bool tratarArchivo(dynamic datosEstaciones,int idEstacion,string archivoDB) {

            // These flags carry over between days and only reset after a successful save.
            bool fecha = false, diaAnyo=false;
            bool temperatura = false;
            bool precipitacion = false;
            bool et = false;

            ClassBD_SQLITE bd = new ClassBD_SQLITE(archivoDB);

            // Recorremos dias del json
            foreach (dynamic dia in datosEstaciones)
            {
                try
                {
                    String fechaAux = dia["fecha"].ToString();
                    _logger.Info("entro en grabar datos en bd La fecha es " + fechaAux);
                    // A day the file already holds for this station is not stored again.
                    if (bd.GetDatosMeteorologicos_BD(idEstacion, fechaAux, fechaAux).Count > 0)
                    {
                        continue;
                    }
                    // transformamos fecha que es texto y lo tenemos que convertir 
                    DateTime fechaDateTime = DateTime.Parse(fechaAux);
                    //  Pregutamos si dia es dia con 29 de febrero, ummm....
                    String fechaAux2 = string.Format("{0:dd/MM}", fechaDateTime);

                    // insertamos dia en bbdd, fecha y dia del anyo 
                    if (fechaAux2 != "29/02")
                    {
                        fecha = bd.setFecha(fechaAux);
                        // DayOfYear counts from 1. After 29 February in a leap year it is one
                        // higher than in other years, for example 1 March gives 61 instead of 60.
                        diaAnyo = bd.setDiaAnyo(DateTime.Parse(fechaAux).DayOfYear);
                    }

                }
                catch
                {
                    fecha = false;
                    diaAnyo = false;
                }


                try
                {
// A decimal comma is swapped for a point and Double.Parse uses the invariant culture, so
// "12.5" reads as 12.5 whatever the current culture is.
temperatura = bd.setTemperatura(Double.Parse(dia["temp media"].ToString().Replace(',', '.'), CultureInfo.InvariantCulture));
_logger.Info("Temperatura media es " + dia["temp media"].ToString());
                }
                catch
                {
                    temperatura = false;
                    _logger.Info("Error al pasar temperatura " );
                }

                try
                {
precipitacion = bd.setPrecipitacion(Double.Parse(dia["precipitacion"].ToString().Replace(',', '.'), CultureInfo.InvariantCulture));
_logger.Info("Precipitacion " + dia["precipitacion"].ToString());
                }
                catch
                {
                    precipitacion = false;
                    _logger.Info("Error al pasar precipitacion " );
                }

                try
                {
et = bd.setEt0(Double.Parse(dia["etpmon"].ToString().Replace(',', '.'), CultureInfo.InvariantCulture));
_logger.Info("Et 0  " + dia["etpmon"].ToString());
                }
                catch
                {
                    et = false;
                    _logger.Info("Error al pasar et0 " );
                }

                // id estacion
                bd.SetIdEstacion(idEstacion);

                // A day is saved only when all five setters succeeded. A 29 February day skips
                // setFecha, and fecha is false after every save, so that day is not stored.
                if (fecha && diaAnyo && temperatura && precipitacion && et)
                {
                    // Actualizamos bbdd
                    bd.Save();
                    // Clearing the flags after each save stops one day's values from counting as
                    // valid for the next day.
                    fecha = false;
                    diaAnyo = false;
                    temperatura = false;
                    precipitacion = false;
                    et = false;
                }
            }

            // The result is always true, whatever was saved.
            return true;

        }
    }
}
