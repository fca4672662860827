using System;
using System.Collections;
using System.Text;
using System.Data;

using log4net;

using QUAVALIO;
namespace QUAVALIO
{
    /// <summary>
    /// Serialization is custom through ISerializable: GetObjectData chooses the names and values
    /// written, and the protected constructor below is what the formatter calls to rebuild the
    /// object.
    /// </summary>
    [Serializable]
	public class UsoCultivo : CapaNegocioBase, System.Runtime.Serialization.ISerializable
	{
		// Esta cadena de caracteres ha de estar en todos los ficheros de clases persistentes y es usada en la
		// gestión de errores de todas ellas
		private static readonly ILog _logger = LogManager.GetLogger("UsoCultivo");
        private void InitParameters()
        {
            // check_init starts as true, so this branch never runs with the code shown.
            if (!check_init)
            {
                check_init = true;
            }
        }
        /// <summary>
        /// Indicamos si se seriali
        /// </summary>
        /// <param name="valor"></param>
        public void setIncluirDatosUso(bool valor)
        {
            // The flag only records the setting; GetObjectData shown here writes the same fields
            // whatever its value.
            this.incluirDatosUso = valor;
        }
        /// <summary>
        /// Preguntamo sobre la serialización de incluirDatosUso
        /// </summary>
        /// <returns></returns>
        public bool getIncluirDatosUso()
        {
            return this.incluirDatosUso;
        }

        /// <summary>
        /// Fijamos el nombre del cultivo
        /// </summary>
        /// <param name="p_Nombre"></param>
        /// <returns></returns>
        public bool SetNombreCultivo(string p_Nombre)
        {
            // The name is stored as given and is serialized only while the crop id is greater than
            // zero.
            this.A_Cultivo = p_Nombre;
            return true;
        }

        /// <summary>
        /// Obtenemos el nombre del cultivo
        /// </summary>
        /// <returns></returns>
        public string GetNombreCultivo()
        {
            return this.A_Cultivo;
        }
		private static bool check_init = true;

		// Atributos que corresponden directamente con los campos de la tabla continuación se declaran
		// y se inicializan a su valor por defecto o a un valor nulo según el tipo del campo.
		// Se comienza por los campos claves de la tabla. Antes de la declaración del campo se explica su
		// significado si está documentado en la tabla sqlite original. A continuación la declaración
		// del atributo, precedido del sufijo A_ para indicar que se trata de un atributo de acceso a un
		// campo de la tabla

		protected int? A_Id = null;	// Id del uso de cultivo
		protected DateTime? A_fechaSiembra = null;	// Fecha de siembra
		protected int A_Id_cultivo = 0;	// Id del cultivo
        /// <summary>
        /// The precipitation and water-need values default to 0, so after CleanUsoCultivo a zero
        /// cannot be told apart from a value that was never loaded.
        /// </summary>
        protected double A_precipitacion = 0;			// Precipitacion recuperada de soilcomunicator
        protected double A_etc = 0;			// Evapotranspiracion estandarizada         eto*kc de soilcomunicator
        protected double A_nhn = 0;			// Necesidades Hídricas netas        eto*kc de soilcomunicator
        protected double A_nhb = 0;			// Necesidades Hídricas brutas      eto*kc de soilcomunicator    
        protected DateTime? A_fechaNH = null;	// Fecha de las necesidades hídricas        
        protected double A_superficie = 0;   //Superficie de las parcelas de catastro usada
        protected string A_Id_Catastro = "";
		protected string A_Cultivo = "";
		protected bool incluirDatosUso  = true;//Nos indica si se incluyen los datos de los cultivos en la serialización recuperación de datos
        /// <summary>
        /// Definición del sistema de serializado
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected UsoCultivo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }

        /// <summary>
        /// Esto es una serialización básica
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            //Primero pasamos los datos directamente
            _logger.Debug("Id =" + this.A_Id.ToString());
            // A_Id is a nullable int, so a record that has not been stored yet writes a null Id.
            info.AddValue("Id", this.A_Id);
            _logger.Debug("IdCultivo =" + this.A_Id_cultivo.ToString());
            info.AddValue("IdCultivo", this.A_Id_cultivo);

            // Campo:fecha_siembra/ Fecha de siembra
            // Se serializa fecha en formato cadena si está a nulo se serializa cadena vacía.
            if (this.A_fechaSiembra!=null)
                info.AddValue("FechaSiembra", this.A_fechaSiembra.Value);
            else
            {
                info.AddValue("FechaSiembra", "");
            }
            // Campo:fecha_nh/ Fecha Necesidades hídricas de Soil
            // Se serializa fecha en formato cadena si está a nulo se serializa cadena vacía.
            if (this.A_fechaNH != null)
                info.AddValue("FechaNH", this.A_fechaNH);
            else
            {
                info.AddValue("FechaNH", "");
            }
            info.AddValue("ETC", this.A_etc);
            info.AddValue("NHN", this.A_nhn);
            info.AddValue("NHB", this.A_nhb);
            info.AddValue("Precipitacion", this.A_precipitacion);
            info.AddValue("Superficie", this.A_superficie);
            info.AddValue("IdCatastroParcela", this.A_Id_Catastro);
            // The name is only sent when the crop id is positive; with id 0, for example after
            // CleanUsoCultivo, "Cultivo" is written as an empty string even if a name was set with
            // SetNombreCultivo.
            if (this.A_Id_cultivo>0)
            {
                //Aniadimos en nombre del cultivo
                _logger.Debug("Entro en Apartado que llamo a NecesidadesHidricas Nuevo");
                info.AddValue("Cultivo", this.A_Cultivo);
            }
            else
            {
                info.AddValue("Cultivo", "");
            }
        }

        

		/// <summary>
		/// Constructor de la clase
		/// </summary>
		public UsoCultivo() : base()
		{
            InitParameters();
		} // Fin constructor UsoCultivo

		/// <summary>
		/// Este método inicializa el objeto de tipo UsoCultivo a su estado inicial
		/// Todos los atributos de la clase UsoCultivo (excepto los campos claves) deben ser inicializados a su valor por defecto/nulo
		/// </summary>
		public void CleanUsoCultivo()
		{
			// The key A_Id is reset together with the rest, and A_fechaSiembra, A_superficie and
			// A_Id_Catastro are left as they were.
			this.A_Id=null;
			this.A_Cultivo = "";
			this.A_Id_cultivo = 0;
			this.A_fechaNH=null;
			this.A_etc = 0;
			this.A_nhn = 0;
			this.A_nhb = 0;
            this.A_precipitacion = 0;
           
		} // Fin método CleanUsoCultivo


#region Funciones de acceso a los atributos.

// Cada par de funciones get/set están precedidas del nombre del campo de la tabla con los guiones bajos sustituidos
// por guiones medios y terminando en la palabra clave "Property"

		/// <summary>
		/// Función de acceso al campo Id/Id con claves (id). 
		/// </summary>
        /// <returns> Tipo int</returns>
        public int? GetId()
        {
            return this.A_Id;
        }
        /// <summary>
        /// Fijamos el valor del identificador del uso del cultivo
        /// </summary>
        /// <param name="A_Id"></param>
        /// <returns></returns>
        public bool SetId(int? A_Id)
        {
            this.A_Id = A_Id;
            return true;
        }

        /// <summary>
        /// Función de acceso al campo id_cultivo/Id  (id_cultivo
        /// </summary>
        /// <returns>Tipo int</returns>
        public bool SetIdCultivo(int idCultivo)
        {
            this.A_Id_cultivo = idCultivo;
            return true;
        }

        /// <summary>
        /// Fijamos la fecha de siembra
        /// </summary>
        /// <param name="fechaSiembra"></param>
        /// <returns></returns>
        public bool SetFechaSiembra(DateTime fechaSiembra)
        {
            // The non-nullable parameter means the sowing date can be set but not cleared through
            // this method.
            this.A_fechaSiembra = fechaSiembra;
            return true;

        }

        public int GetIdCultivo()
        {
            return this.A_Id_cultivo;
        }

        /// <summary>
        /// Función de acceso al campo fecha_siembra/Fecha de siembra (fecha_siembra)
        /// </summary>
        /// <returns>Tipo String</returns>
        public string GetFechaSiembra() {
            // ToShortDateString uses the current culture, so the same date can give different text
            // on different machines; an unset date gives an empty string.
            if (A_fechaSiembra.HasValue)
                return (A_fechaSiembra.Value.ToShortDateString());
            else
                return "";
        }


        /// <summary>
        /// Función de acceso al campo fecha_nh/Fecha de Necesidades hídricas de Soil (fecha_nh)
        /// </summary>
        /// <returns>Tipo String</returns>
        public bool SetFechaNH(DateTime fechaNH)
        {
            // As with the sowing date, this method cannot clear the date; only CleanUsoCultivo
            // resets it to null.
            A_fechaNH = fechaNH;
            return true;
        }

        /// <summary>
        /// Función de acceso al campo fecha_nh/Fecha de Necesidades hídricas de Soil (fecha_nh)
        /// </summary>
        /// <returns>Tipo String</returns>
        public string GetFechaNH()
        {
            // Same format rule as GetFechaSiembra: current culture short date, or an empty string
            // when no date is set.
            if (A_fechaNH.HasValue)
                return (A_fechaNH.Value.ToShortDateString());
            else
                return "";
        }

        /// <summary>
        /// Fijamos la precipitación
        /// </summary>
        /// <param name="precipitacion"></param>
        /// <returns></returns>
        public bool SetPrecipitacion(double precipitacion)
        {
            A_precipitacion = precipitacion;
            return true;
        }

        /// <summary>
        /// Obtenemos la precipitacion
        /// </summary>
        /// <returns></returns>
        public double GetPrecipitacion()
        {
            return A_precipitacion;
        }

        /// <summary>
        /// Fijamos la evapotranspiración estándar del cultivo
        /// </summary>
        /// <param name="etc"></param>
        public bool SetEtc(double etc)
        {
            A_etc = etc;
            return true;
        }
        /// <summary>
        /// Obtenemos la evapotranspiración estándar del cultivo
        /// </summary>
        /// <returns></returns>
        public double GetEtc()
        {
            return A_etc;
        }

        /// <summary>
        /// Fijamos las necesidades hídricas netas para el cultivo
        /// </summary>
        /// <param name="nhn"></param>
        /// <returns></returns>
        public bool SetNHn(double nhn)
        {
            A_nhn = nhn;
            return true;
        }

        /// <summary>
        /// Recuperar las necesidades hídricas netas del cultivo
        /// </summary>
        /// <returns></returns>
        public double GetNHn()
        {
            return A_nhn;
        }

        /// <summary>
        /// Fijamos las necesidades hídricas brutas de un cultivo
        /// </summary>
        /// <param name="nhb"></param>
        /// <returns></returns>
        public bool SetNHb(double nhb)
        {
            A_nhb = nhb;
            return true;
        }


        /// <summary>
        /// Recuperar las necesidades hídricas brutas de un cultivo
        /// </summary>
        /// <returns></returns>
        public double GetNHb()
        {
            return A_nhb;
        }

        /// <summary>
        /// Obtenemos la superficie de parcela si esta en caché
        /// </summary>
        /// <returns></returns>
        public double GetSuperficie()
        {
            return A_superficie;
        }

        /// <summary>
        /// Fijamos la superficie
        /// </summary>
        /// <param name="superficie"></param>
        /// <returns></returns>
        public bool SetSuperficie(double superficie)
        {
            A_superficie = superficie;
            return true;

        }


        /// <summary>
        /// Obtenemos el identificador del catastro
        /// </summary>
        /// <returns></returns>
        public string GetIdCatastro()
        {
            return A_Id_Catastro;
        }

        /// <summary>
        /// Fijamos el identificador del catastro
        /// </summary>
        /// <param name="codigo"></param>
        public bool SetIdCatastro(string codigo)
        {
            A_Id_Catastro = codigo;
            return true;
        }

        /// <summary>
        /// Este método carga los datos del objeto desde la hashtable que es pasada como parámetro
        /// </summary>
        /// <param name="datos"></param>
        /// <returns></returns>
        public bool LoadUsoCultivo(Hashtable datos)
        {
            // Clearing first keeps values from an earlier load out of this record; fechaSiembra,
            // superficie and the catastro id are not cleared, so they keep their old values when
            // the row leaves them empty.
            CleanUsoCultivo();
            this.A_Id = (int?)datos["id"];
            // The unboxing casts require "id" to hold an int or null and "id_cultivo" to hold a
            // non-null int; any other boxed type, or a null id_cultivo, throws
            // InvalidCastException or NullReferenceException.
            this.A_Id_cultivo = (int)datos["id_cultivo"];
            NecesidadesHidricasManager nh = new NecesidadesHidricasManager();
            // The crop name is fetched from the manager on every load, so each loaded row costs
            // one lookup; the UTF-8 encode and decode gives back the same text for any well-formed
            // string.
            Byte[] bytes = Encoding.UTF8.GetBytes(nh.GetNombreCultivo(this.A_Id_cultivo));
            string utf8String = Encoding.UTF8.GetString(bytes);
            this.A_Cultivo = utf8String;
            _logger.Debug("Recuperado el nombre del cultivo " + this.A_Cultivo);
            // An empty date column leaves the date unset rather than failing; a null column throws
            // on ToString, and a non-empty text that is not a date makes DateTime.Parse throw
            // FormatException, read under the current culture.
            if (datos["fecha_siembra"].ToString().Length > 0)
                this.A_fechaSiembra = (DateTime)System.DateTime.Parse(datos["fecha_siembra"].ToString());
            _logger.Info("Antes de recuperar datos nuevos");
            if (datos["fecha_nh"].ToString().Length > 0)
                this.A_fechaNH = (DateTime)System.DateTime.Parse(datos["fecha_nh"].ToString());
            _logger.Info("Recuperada Fecha de NH");
            this.A_precipitacion = Convert.ToDouble(datos["precipitacion"].ToString());
            _logger.Info("Recuperado Precipitacion");
            this.A_etc = Convert.ToDouble(datos["etc"].ToString());
            _logger.Info("Recuperada ETC");
            this.A_nhn = Convert.ToDouble(datos["nhn"].ToString());
            _logger.Info("Recuperado NHN");
            this.A_nhb = Convert.ToDouble(datos["nhb"].ToString());
            _logger.Info("Recuperado NHB");
            // Superficie and the catastro id are optional: empty text keeps what the field already
            // held.
            if (datos["superficie"].ToString().Length > 0) {
                this.A_superficie = Convert.ToDouble(datos["superficie"].ToString());
            }
            if (datos["id_catastro"].ToString().Length > 0) {
                this.A_Id_Catastro = (string)datos["id_catastro"].ToString();
            }
            return true;
        } // Fin función LoadUsoCultivo

        /// <summary>
        /// Carga el uso de cultivo (tabla uso_cultivo) por su id, con la superficie y el catastro de
        /// su uso agricola y parcela, como UsoCultivoAgricola. Lo usan las necesidades hidricas.
        /// </summary>
        public bool LoadUsoCultivo(int? id)
        {
            if (id != null)
            {
                database.SetSelect("uso_cultivo.id, id_cultivo, superficie, fecha_siembra, precipitacion, etc, nhn, nhb, fecha_nh, id_catastro");
                database.SetFrom("uso_cultivo, uso_agricola, uso, parcela", "", "");
                database.SetWhere("uso_cultivo.id_uso_agricola = uso_agricola.id_uso AND uso_agricola.id_uso = uso.id AND uso.id_parcela = parcela.id AND uso_cultivo.id = " + id);
                ArrayList lista_query = database.EjecutaSelect();
                err.AddListaErrores(database.GetError().GetLista());
                if (lista_query.Count == 1)
                {
                    return LoadUsoCultivo(Utilidades.LeerArray(lista_query));
                }
                err.SetCodigo("UsoCultivo-LoadUsoCultivo-int?-1");
                return false;
            }
            err.SetCodigo("UsoCultivo-LoadUsoCultivo-int?-2");
            return false;
        }




#endregion

    }
}
