using System;
using System.Collections;
using log4net;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NecesidadesHidricas {
    /// <summary>
    /// Holds the totals for one result: crop evapotranspiration, net and gross water needs, and
    /// rainfall. Every total starts at 0 until it is set.
    /// </summary>
    [Serializable()]
    public class ClassNHTotales : ISerializable {

        double ETC = 0; double NHn = 0; double NHb = 0; double Precipitacion = 0;

        public ClassNHTotales() {
        }

        public void SetETC(double value) { this.ETC = value; }
        public double GetETC() { return this.ETC; }

        public void SetNHn(double value) { this.NHn = value; }
        public double GetNHn() { return this.NHn; }

        public void SetNHb(double value) { this.NHb = value; }
        public double GetNHb() { return this.NHb; }

        public void SetPrecipitacion(double value) { this.Precipitacion = value; }
        public double GetPrecipitacion() { return this.Precipitacion; }

        protected ClassNHTotales(SerializationInfo info, StreamingContext context) {
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
            // The serialized keys are "ETC", "NHN", "NHB" and "Precipitacion". "NHN" and "NHB"
            // differ in case from the field names, so any reader of this data must use these exact
            // keys.
            info.AddValue("ETC", this.ETC);
            info.AddValue("NHN", this.NHn);
            info.AddValue("NHB", this.NHb);
            info.AddValue("Precipitacion", this.Precipitacion);
        }

        public override String ToString() {
            // Each number is formatted with the current culture, so the decimal separator in this
            // text depends on the machine.
            return base.ToString() + ": ETC " + this.ETC.ToString() + " NHN " + this.NHn.ToString() + " NHB " + this.NHb.ToString() + " Prep "+ this.Precipitacion.ToString();
        }
    }

    /// <summary>
    /// Helper checks for the numeric values the library handles.
    /// </summary>
    class ClassUtilidades {
        /// <summary>
        /// Returns true only when the value fits a field of tamanyo digits in total, with at most
        /// long_decimal of them after the separator. For example, with (5, 2) the values 123.45 and
        /// 123 pass, while 1234 and 12.345 fail.
        /// </summary>
        public bool ComprobarFormatoNumerico(double? valor, int? tamanyo, int? long_decimal) {
            // A missing value or a missing limit always counts as an invalid format.
            if (valor == null || tamanyo == null || long_decimal == null) return false;

            // The sign is dropped so that a leading minus is not treated as a foreign character.
            // Negative values are therefore judged by their magnitude alone.
            valor = Math.Abs((double)valor);

            // The separator comes from the current culture, the same culture that valor.ToString()
            // uses below, so the two always agree. Char.Parse throws if the separator is longer
            // than one character.
            string seppardecimal = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

            ArrayList numericos = new ArrayList();
            numericos.Add('0');
            numericos.Add('1');
            numericos.Add('2');
            numericos.Add('3');
            numericos.Add('4');
            numericos.Add('5');
            numericos.Add('6');
            numericos.Add('7');
            numericos.Add('8');
            numericos.Add('9');
            numericos.Add(Char.Parse(seppardecimal));

            String aux = "";
            String valor_txt = valor.ToString();

            int posdecimal = valor_txt.IndexOf(seppardecimal);

            // Any character outside the digits and the separator rejects the value. This includes
            // exponent notation such as "1E-05", which ToString produces for very small or very
            // large values.
            if (ContieneCaracterDistinto(numericos, valor_txt)) { // Si contiene caracteres distintos de los numericos
                aux = "";
            }
            else if (posdecimal == -1) { // Si no contiene decimales
                // With no decimal part, only the integer digits are limited, to tamanyo -
                // long_decimal. With (5, 2), 123 passes and 1234 fails.
                if ((valor_txt.Length <= tamanyo - long_decimal)) {
                    aux = valor_txt;
                }
                else {
                    aux = "";
                }
            }
            else { // Si contiene decimales
                // The checks, in order: the integer digits fit tamanyo - long_decimal, the decimal
                // digits fit long_decimal, and the total number of digits, without the separator,
                // fits tamanyo. With (5, 2), 123.45 gives 3<=3, 2<=2 and 5<=5.
                if ((posdecimal <= tamanyo - long_decimal) && (valor_txt.Length - 1 - posdecimal <= long_decimal) && (valor_txt.Length - 1) <= tamanyo) {
                    aux = valor_txt;
                }
                else {
                    aux = "";
                }
            }

            if (aux.Length == 0) {
                return false;
            }
            else {
                return true;
            }
        }

        /// <summary>
        /// Returns true at the first character of aux that is not in al. An empty string returns
        /// false.
        /// </summary>
        public static bool ContieneCaracterDistinto(ArrayList al, String aux) {
            int i = 0;
            while (i < aux.Length) {
                if (!al.Contains(aux[i])) return true;
                i++;
            }
            return false;
        }
    }

    /// <summary>
    /// Service contract for stations, crops, climate data download and monthly water-need results.
    /// </summary>
    public interface INecesidadesHidricas {

        /// <summary>
        /// Función que obtiene todas las estaciones existentes en la base de datos (SIAR)
        /// </summary>
        /// <param name="archivoBD">Ruta del archivo de base de datos, en caso de no especificar busca por defecto en BD/BD_NH.db</param>
        /// <returns name="ArrayList">ArrayList contenedor de Hashtables con el nombre de los campos y sus valores</returns>
        ArrayList GetEstaciones(String archivoBD);
        /// <summary>
        /// Función que obtiene el nombre de la estación que corresponde con el idEstacion pasado por parámetro
        /// </summary>
        /// <param name="idEstacion">Número entero que contiene el identificativo de la estación</param>
        /// <param name="archivoBD">Ruta del archivo de base de datos, en caso de no especificar busca por defecto en BD/BD_NH.db</param>
        /// <returns name="String">Texto que contiene el nombre de la estación</returns>
        String GetNombreEstacion(int idEstacion, String archivoBD);
        /// <summary>
        /// Función que obtiene todos los cultivos existentes en la base de datos (SIAR)
        /// </summary>
        /// <param name="archivoBD">Ruta del archivo de base de datos, en caso de no especificar busca por defecto en BD/BD_NH.db</param>
        /// <returns name="ArrayList">ArrayList contenedor de Hashtables con el nombre de los campos y sus valore</returns>
        ArrayList GetCultivos(String archivoBD);
        /// <summary>
        /// Función que obtiene el nombre del cultivo que corresponde con el idCultivo pasado por parámetro
        /// </summary>
        /// <param name="idCultivo">Número entero que contiene el identificativo del cultivo</param>
        /// <param name="archivoBD">Ruta del archivo de base de datos, en caso de no especificar busca por defecto en BD/BD_NH.db</param>
        /// <returns name="String">Texto que contiene el nombre del cultivo</returns>
        String GetNombreCultivo(int idCultivo, String archivoBD);
        /// <summary>
        /// Función que obtiene las necesidades hídricas de un cultivo en una estación
        /// </summary>
        /// <param name="idEstacion">Número entero que contiene el identificativo de la estación</param>
        /// <param name="idCultivo">Número entero que contiene el identificativo del cultivo</param>
        /// <param name="fechaInicioConsulta">Fecha de período inicial desde el cual obtener la necesidad hídrica, formato "AAAA-MM-DD". En caso de no especificar, se tomará la fecha inicial desde la que existan datos climáticos disponibles</param>
        /// <param name="fechaFinConsulta">Fecha de período final hasta el cual obtener la necesidad hídrica, formato "AAAA-MM-DD". En caso de no especificar, se tomará la fecha final hasta la que existan datos climáticos disponibles</param>
        /// <param name="kr">Porcentaje de estructura vegetal expresado en tanto por uno</param>
        /// <param name="lluviaEfectiva">Lluvia efectiva expresada en mm1</param>
        /// <param name="eficienciaRiego">Eficiencia del Riego expresada en tanto por uno</param>
        /// <param name="rutaServidorSIAR">Ruta del servidor SIAR</param>
        /// <param name="rutaFicheroTxtDatosSIAR">Ruta del fichero .txt donde se guardarán los datos climáticos obtenidos de SIAR</param>
        /// <param name="archivoBD">Ruta del archivo de base de datos, en caso de no especificar busca por defecto en BD/BD_NH.db</param>
        /// <returns name="ClassNHMensuales">Objeto ClassNHMensuales con las necesidades hídricas para las estaciones y los cultivos dados en el rango de fechas dado, ordenados de forma mensual</returns>
        ClassNHMensuales GetNecesidadesHidricas(int idEstacion, int idCultivo, String fechaInicioConsulta, String fechaFinConsulta, double kr, double lluviaEfectiva, double eficienciaRiego, String rutaServidorSIAR, String rutaFicheroTxtDatosSIAR, String archivoBD);
        /// <summary>
        /// Función que realiza la conexión a la página web del SIAR donde están albergados los datos climáticos
        /// </summary>
        /// <param name="webSiar">Dirección ip de la página</param>
        /// <param name="rutaArchivoTxt">Ruta del archivo .txt donde se guardarán los datos climáticos obtenidos de SIAR</param>
        /// <param name="idEstacion">Número entero que contiene el identificativo de la estación</param>
        /// <returns name="bool">Booleano de confirmación de la conexión</returns>
        bool ConexionWebDatosClimaticos(String webSiar, string rutaArchivoTxt, int idEstacion);
    }
}
