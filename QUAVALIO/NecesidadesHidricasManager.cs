/*
 * Exposes crop water-need operations as SOAP methods on a remotable object, backed by a database
 * file whose path is fixed in the constructor. Each lookup builds a fresh Datos and passes it that
 * path, so calls share no state beyond it. CalculateNecesidadesHidricas fetches monthly and total
 * results for a station, crop and date range, then writes twelve monthly rows and one updated
 * total through UsoCultivoManager, choosing agricultural or precarious save methods by tipoUso.
 */
using System;
using System.Runtime.Remoting.Metadata;
using System.Collections;

using NecesidadesHidricas;
using log4net;


namespace QUAVALIO
{
    /// <summary>
    /// Clase para manejar los datos de SIAR
    /// </summary>

    [SoapType(XmlNamespace="uri:NecesidadesHidricasManager")]
    public class NecesidadesHidricasManager : MarshalByRefObject
    {
        private static readonly ILog _logger = LogManager.GetLogger("NecesidadesHidricasManager");
        /// <summary>
        /// Set once in the constructor and passed to every Datos call, so all methods read the same
        /// database file.
        /// </summary>
        private string A_archivoDB;
        
        /// <summary>
        /// Constructors
        /// </summary>
		public NecesidadesHidricasManager() 
        {
           
            // Built by string concatenation, so it relies on GetPathServer returning a path
            // without a trailing separator to avoid a doubled backslash.
            A_archivoDB = Utilidades.GetPathServer() + "\\Ejecutable\\cultivos_ador.db";
        }

        [SoapMethod(SoapAction="uri:NecesidadesHidricasManager/GetListaEstaciones")]
        public ArrayList GetListaEstaciones() 
        {

            Datos oDatos = new Datos();
            return oDatos.GetEstaciones(A_archivoDB);

        } 
        [SoapMethod(SoapAction="uri:NecesidadesHidricasManager/GetNombreEstacion")]
        public string GetNombreEstacion(int idEstacion)
        {

            Datos oDatos = new Datos();
            return oDatos.GetNombreEstacion(idEstacion,A_archivoDB);

        }

        [SoapMethod(SoapAction="uri:NecesidadesHidricasManager/GetListaCultivos")]
        public Cultivo[] GetListaCultivos()
        {
            _logger.Debug("GetListaCultivos ");
            Datos oDatos = new Datos();
            ArrayList lista = oDatos.GetCultivos(A_archivoDB);
            _logger.Debug("Recupero datos del archvio "+A_archivoDB);
            // Starts as a zero-length array so callers get an empty array, not null, when the
            // database returns no crops.
            Cultivo[] cultivos = new Cultivo[0];
            if (lista.Count > 0) 
            {
                _logger.Debug("Entro en el bucle ");
                cultivos = new Cultivo[lista.Count];
                for(int i=0;i < lista.Count; i++)  
                {
                    _logger.Debug("Entro en el 2 bucle ");
                    cultivos[i] = new Cultivo();
                    // Each row is expected to be a Hashtable with "id" and "nombre" keys; a
                    // missing key makes ToString throw a NullReferenceException.
                    Hashtable dato = ((Hashtable)lista[i]);
                    // Convert.ToInt32 on the string form throws a FormatException if the stored id
                    // is not numeric.
                    cultivos[i].SetId(Convert.ToInt32(dato["id"].ToString()));
                    cultivos[i].SetNombre(dato["nombre"].ToString());
                    _logger.Debug("Recupero el cultivo " + dato["nombre"].ToString());
                }
                
            }
            return cultivos;

        }

        [SoapMethod(SoapAction="uri:NecesidadesHidricasManager/GetNombreCultivo")]
        public string GetNombreCultivo(int idCultivo)
        {

            Datos oDatos = new Datos();
            return oDatos.GetNombreCultivo(idCultivo, A_archivoDB);

        }
        [SoapMethod(SoapAction="uri:NecesidadesHidricasManager/CalculateNecesidadesHidricas")]
        public bool CalculateNecesidadesHidricas(int idEstacion, int idCultivo, string fechaInicio, string fechaFin, int idUsoCultivo, string tipoUso, double superficie)
        {
            
            _logger.Debug("Entro en GetNecesidadesHidricas ");
            Datos oDatos = new Datos();            
            // These fixed values (kIni 1, HC 75, HP 90) go unchanged into every calculation;
            // callers cannot override them.
            double kIni = 1;
            double HC = 75;
            double HP = 90;
            // The service URL is read from a configuration file under the "es" entry on every
            // call.
            string url = Utilidades.GetCadenaXml("NecesidadesHidricas_conf.xml", "es", "urlSiar");

            _logger.Debug("Antes llamada a ClassDatos necesidades Hidricas ");
            ClassNHMensuales oNH = oDatos.GetNecesidadesHidricas(idEstacion, idCultivo, fechaInicio, fechaFin, kIni, HC, HP, url, Utilidades.GetPathTmp() + "infoSIAR.txt", A_archivoDB);

            ClassNHTotales objetoclassNH = oNH.GetNHFinal();                        
            _logger.Debug("Datos de Necesidades Hidricas " + objetoclassNH.ToString());
            UsoCultivoManager manager = new UsoCultivoManager();
            // Months run 1 to 12 inclusive, so one row per calendar month is saved even for a
            // shorter date range.
            for (int i = 1; i <= 12; i++)
            {
               
                ClassNHTotales objetoclassNHMes = oNH.GetMesNHMensuales(i);               
                _logger.Debug("Grabar datos del mes de Necesidades Hidricas " + objetoclassNHMes.GetETC().ToString());

                // Exact, case- and accent-sensitive comparison; any other value, including
                // "Agricola" without the accent, takes the precarious branch, and a null tipoUso
                // throws.
                if (tipoUso.Equals("Agrícola"))
                {
                    manager.SaveUsoCultivoAgricolaMesNH(idUsoCultivo, i, objetoclassNHMes.GetPrecipitacion(), objetoclassNHMes.GetETC(), objetoclassNHMes.GetNHn(), objetoclassNHMes.GetNHb());

                }
                else {
                    manager.SaveUsoCultivoPrecarioMesNH(idUsoCultivo, i, objetoclassNHMes.GetPrecipitacion(), objetoclassNHMes.GetETC(), objetoclassNHMes.GetNHn(), objetoclassNHMes.GetNHb());
                }

                _logger.Debug("Datos de Necesidades Hidricas Mensuales " + i.ToString() + " datos del mes " + objetoclassNHMes.ToString());
            }
            if (tipoUso.Equals("Agrícola"))
            {
                // Only the net and gross totals are scaled by 10 × superficie, e.g. NHn 50 with
                // superficie 2 stores 1000; precipitation, ETC and the monthly rows stay unscaled.
                manager.UpdateNHUsoCultivoAgricola(idUsoCultivo, objetoclassNH.GetPrecipitacion(), objetoclassNH.GetETC(), objetoclassNH.GetNHn() * 10 * superficie, objetoclassNH.GetNHb() * 10 * superficie);

            }
            else
            {
                manager.UpdateNHUsoCultivoPrecario(idUsoCultivo, objetoclassNH.GetPrecipitacion(), objetoclassNH.GetETC(), objetoclassNH.GetNHn() * 10 * superficie, objetoclassNH.GetNHb() * 10 * superficie);
            }
            
        // The only return value is true; failures surface as exceptions instead.
        return true;
        
        }
    }
}
