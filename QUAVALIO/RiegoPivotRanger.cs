namespace QUAVALIO
{
    /// <summary>
    /// Contiene toda la información y métodos relativos al riego pivot ranger
    /// </summary>
    public class RiegoPivotRanger: RelTipoRiegoParcela
    {
        #region Atributos

        /// <summary>
        /// Fields start empty (null or false) until a setter accepts a value, and failed setters
        /// never overwrite them.
        /// </summary>
        protected bool A_bombeo = false;
        protected bool A_inyeccionFertilizante = false;
        protected int? A_eficiencia = null;
        protected int? A_longitud = null;
        protected int? A_numeroTorres = null;
        protected double? A_alturaBoquilla = null;
        protected string A_tipoBoquilla = null;

        #endregion

        #region Propiedades privadas

        //Configuración de propiedades
        private static int? A_alturaBoquilla_tamanyo = null;
        private static int? A_alturaBoquilla_pDecimal = null;
        private static int? A_alturaBoquilla_rInferior = null;
        private static int? A_alturaBoquilla_rSuperior = null;
        private static int? A_eficiencia_rInferior = null;
        private static int? A_eficiencia_rSuperior = null;
        private static int? A_longitud_rInferior = null;
        private static int? A_longitud_rSuperior = null;
        private static int? A_numeroTorres_rInferior = null;
        private static int? A_numeroTorres_rSuperior = null;
        private static int? A_tipoBoquilla_tamanyo = null;

        private static bool check_init = false;

        #endregion

        #region Constructores

        /// <summary>
        /// Constructor
        /// </summary>
        public RiegoPivotRanger()
            : base()
        {
            //Se carga la configuración del xml
            InitParameters();
        }

        #endregion        

        #region Métodos privados

        /// <summary>
        /// Inicializa y carga los parámetros del fichero de configuración de la clase
        /// </summary>
        private void InitParameters()
        {
            //Se carga la configuración del xml
            string XmlConf = "RiegoPivotRanger_conf.xml";

            // The limits are static and read only once, by the first instance built. Later
            // instances reuse them, so changes to the XML file after that are not seen while the
            // process runs.
            if (!check_init)
            {
                // Each limit is stored as int? so that a value missing from the configuration can
                // remain null. Any setter that checks against a null limit rejects every input.
                A_alturaBoquilla_tamanyo = Utilidades.GetVariableXml(XmlConf, "altura_boquilla", "tamanyo");
                A_alturaBoquilla_pDecimal = Utilidades.GetVariableXml(XmlConf, "altura_boquilla", "parteDecimal");
                A_alturaBoquilla_rInferior = Utilidades.GetVariableXml(XmlConf, "altura_boquilla", "rangoInferior");
                A_alturaBoquilla_rSuperior = Utilidades.GetVariableXml(XmlConf, "altura_boquilla", "rangoSuperior");

                A_eficiencia_rInferior = Utilidades.GetVariableXml(XmlConf, "eficiencia", "rangoInferior");
                A_eficiencia_rSuperior = Utilidades.GetVariableXml(XmlConf, "eficiencia", "rangoSuperior");

                A_longitud_rInferior = Utilidades.GetVariableXml(XmlConf, "longitud", "rangoInferior");
                A_longitud_rSuperior = Utilidades.GetVariableXml(XmlConf, "longitud", "rangoSuperior");

                A_numeroTorres_rInferior = Utilidades.GetVariableXml(XmlConf, "numero_torres", "rangoInferior");
                A_numeroTorres_rSuperior = Utilidades.GetVariableXml(XmlConf, "numero_torres", "rangoSuperior");

                A_tipoBoquilla_tamanyo = Utilidades.GetVariableXml(XmlConf, "tipo_boquilla", "tamanyo");

                // The flag is set only after every limit has been read. If a read throws first,
                // the next constructor tries the whole load again.
                check_init = true;
            }
        }

        #endregion

        #region Métodos de propiedad pública

        /// <summary>
        /// Obtiene si se bombea agua al riego pivot ranger
        /// </summary>
        /// <returns>Bombeo de agua del equipo</returns>
        public bool GetBombeo()
        {
            return A_bombeo;
        }

        /// <summary>
        /// Obtiene si se inyecta fertilizante en el agua del riego pivot ranger
        /// </summary>
        /// <returns>Inyección de fertilizante en el agua del equipo</returns>
        public bool GetInyeccionFertilizante()
        {
            return A_inyeccionFertilizante;
        }

        /// <summary>
        /// Obtiene la eficiencia del riego pivot ranger
        /// </summary>
        /// <returns>Eficiencia</returns>
        public int? GetEficiencia()
        {
            return A_eficiencia;
        }

        /// <summary>
        /// Obtiene la longitud del riego pivot ranger
        /// </summary>
        /// <returns>Longitud</returns>
        public int? GetLongitud()
        {
            return A_longitud;
        }

        /// <summary>
        /// Obtiene el número de torres del riego pivot ranger
        /// </summary>
        /// <returns>Número de torres</returns>
        public int? GetNumeroTorres()
        {
            return A_numeroTorres;
        }

        /// <summary>
        /// Obtiene la altura de la boquilla del riego pivot ranger
        /// </summary>
        /// <returns>Altura de la boquilla</returns>
        public double? GetAlturaBoquilla()
        {
            return A_alturaBoquilla;
        }

        /// <summary>
        /// Obtiene el tipo de la boquilla del riego pivot ranger
        /// </summary>
        /// <returns>Tipo de la boquilla</returns>
        public string GetTipoBoquilla()
        {
            return A_tipoBoquilla;
        }

        #endregion

        #region Métodos de asignación de propiedad pública

        /// <summary>
        /// Fija si se bombea agua al riego pivot ranger
        /// </summary>
        /// <param name="bombeo">Bombeo de agua del equipo</param>
        /// <returns>Estado de la operación realizada</returns>
        public bool SetBombeo(bool bombeo)
        {
            // Always succeeds. The bool return keeps the same shape as the validating setters.
            A_bombeo = bombeo;

            return true;
        }

        /// <summary>
        /// Fija si se inyecta fertilizante en el agua del riego pivot ranger
        /// </summary>
        /// <param name="inyeccionFertilizante">Inyección de fertilizante en el agua del equipo</param>
        /// <returns>Estado de la operación realizada</returns>
        public bool SetInyeccionFertilizante(bool inyeccionFertilizante)
        {
            A_inyeccionFertilizante = inyeccionFertilizante;

            return true;
        }

        /// <summary>
        /// Fija la eficiencia del riego pivot ranger
        /// </summary>
        /// <param name="eficiencia">Eficiencia</param>
        /// <returns>Estado de la operación realizada</returns>
        public bool SetEficiencia(int? eficiencia)
        {
            // Both bounds are inclusive. The comparisons use lifted nullable operators, so a null
            // argument or a missing bound makes the condition false. The value is then rejected
            // with an error code instead of an exception.
            if ((eficiencia >= A_eficiencia_rInferior) &&
                (eficiencia <= A_eficiencia_rSuperior))
            {
                A_eficiencia = eficiencia;
                return true;
            }
            else
            {
                err.SetCodigo("RiegoPivotRanger-SetEficiencia-1");
                return false;
            }
        }

        /// <summary>
        /// Fija la longitud del riego pivot ranger
        /// </summary>
        /// <param name="longitud">Longitud</param>
        /// <returns>Estado de la operación realizada</returns>
        public bool SetLongitud(int? longitud)
        {
            // Both bounds are inclusive. A null length or a missing bound fails the check and
            // keeps the previous value.
            if ((longitud >= A_longitud_rInferior) &&
                (longitud <= A_longitud_rSuperior))
            {
                A_longitud = longitud;
                return true;
            }
            else
            {
                err.SetCodigo("RiegoPivotRanger-SetLongitud-1");
                return false;
            }
        }

        /// <summary>
        /// Fija el número de torres del riego pivot ranger
        /// </summary>
        /// <param name="numeroTorres">Número de torres</param>
        /// <returns>Estado de la operación realizada</returns>
        public bool SetNumeroTorres(int? numeroTorres)
        {
            // Both bounds are inclusive. A null tower count or a missing bound fails the check and
            // keeps the previous value.
            if ((numeroTorres >= A_numeroTorres_rInferior) &&
                (numeroTorres <= A_numeroTorres_rSuperior))
            {
                A_numeroTorres = numeroTorres;
                return true;
            }
            else
            {
                err.SetCodigo("RiegoPivotRanger-SetNumeroTorres-1");
                return false;
            }
        }

        /// <summary>
        /// Fija la altura de la boquilla del riego pivot ranger
        /// </summary>
        /// <param name="alturaBoquilla">Altura de la boquilla</param>
        /// <returns>Estado de la operación realizada</returns>
        public bool SetAlturaBoquilla(double? alturaBoquilla)
        {
            bool ErrorParcial = false;

            // The numeric format (total size and decimal part) is checked before the range, so one
            // value can get two different error codes. A format failure records code -2, and a
            // value in range but badly formatted is still rejected.
            ErrorParcial = !Utilidades.ComprobarFormatoNumerico(alturaBoquilla, A_alturaBoquilla_tamanyo, A_alturaBoquilla_pDecimal);

            if (!ErrorParcial)
            {
                // The double is compared against int? bounds. A null height or a missing bound
                // makes the comparison false and records code -1.
                if ((alturaBoquilla >= A_alturaBoquilla_rInferior) &&
                    (alturaBoquilla <= A_alturaBoquilla_rSuperior))
                {
                    A_alturaBoquilla = alturaBoquilla;
                    return true;
                }
                else
                {
                    err.SetCodigo("RiegoPivotRanger-SetAlturaBoquilla-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("RiegoPivotRanger-SetAlturaBoquilla-2");
                return false;
            }
        }

        /// <summary>
        /// Fija el tipo de la boquilla del riego pivot ranger
        /// </summary>
        /// <param name="tipoBoquilla">Tipo de la boquilla</param>
        /// <returns>Estado de la operación realizada</returns>
        public bool SetTipoBoquilla(string tipoBoquilla)
        {
            // The argument must not be null, because its Length is read before any check. The
            // value is accepted when its length is at most the configured size, so an empty string
            // passes. If that size is missing from the configuration, the comparison is false and
            // every value is rejected.
            if (tipoBoquilla.Length <= A_tipoBoquilla_tamanyo)
            {
                A_tipoBoquilla = tipoBoquilla;
                return true;
            }
            else
            {
                err.SetCodigo("RiegoPivotRanger-SetTipoBoquilla-1");
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Inicializa todos los atributos del riego pivot ranger
        /// </summary>
        public void CleanRiegoPivotRanger()
        {
            // After a reset the nozzle type is an empty string rather than the null a new instance
            // starts with. Callers that test it for null will see a difference.
            A_alturaBoquilla = null;
            A_tipoBoquilla = "";
            A_bombeo = false;
            A_inyeccionFertilizante = false;
            A_eficiencia = null;
            A_longitud = null;
            A_numeroTorres = null;

            // The base-class data is reset last, after this class's own fields.
            CleanRelTipoRiegoParcela();
        }
    }
}
