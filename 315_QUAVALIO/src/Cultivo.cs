using System;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    //Define un cultivo
    [Serializable]
    public class Cultivo : ISerializable
    {
        const int filas_seleccionadas = 1;

        //Datos de un cultivo
        int? A_id = null;
        String A_nombre = "";
        DateTime? A_fechaSiembra = null;
        double A_superficie = 0.0;
        double A_nhn = 0.0;
        double A_etc = 0.0;
        double A_precipitacion = 0.0;
        static int? A_nombre_tamanyo = null;

        //Constructores
        public Cultivo()
        {
            InitParameters();
        }

        void InitParameters()
        {
            String nombre_fichero_conf = "Cultivo_conf.xml";
            // The limit is static, so each new Cultivo reads the settings file again and
            // overwrites the value shared by all instances.
            A_nombre_tamanyo = Utilidades.GetVariableXml(nombre_fichero_conf, "nombre", "tamanyo");
        }

        //Consultas

        //Obtiene el Id de un cultivo
        public int? GetId()
        {
            return A_id;
        }

        //Obtiene el nombre de un cultivo
        public String GetNombre()
        {
            return A_nombre;
        }


        //Modificadores

        //Inicializa el Id de un cultivo
        public bool SetId(int? id)
        {
            // Setters other than SetNombre always return true. The bool return only signals a
            // rejected name.
            A_id = id;
            return true;
        }

        //Inicializa el nombre de un cultivo
        public bool SetNombre(String nombre)
        {
            // If the length limit could not be read, it stays null and the lifted comparison is
            // false, so every name is rejected. A null name throws before the check is reached.
            if (nombre.Length <= A_nombre_tamanyo)
            {
                A_nombre = nombre;
                return true;
            }
            else
                return false;
        }

        //Inicializa la fecha de un cultivo
        public bool SetFechaSiembra(DateTime fechaSiembra)
        {
            A_fechaSiembra = fechaSiembra;
            return true;
        }
        public String GetFechaSiembra()
        {
            if (A_fechaSiembra != null)
                return ((DateTime)A_fechaSiembra).ToShortDateString();
            else
                return "";
        }

        //Inicializa la superficie de un cultivo
        public bool SetSuperficie(double superficie)
        {
            A_superficie = superficie;
            return true;
        }
        public double GetSuperficie()
        {
            return A_superficie;
        }

        //Inicializa la necesidad hídrica neta de un cultivo
        public bool SetNHn(double nhn)
        {
            A_nhn = nhn;
            return true;
        }
        public double GetNHn()
        {
            return A_nhn;
        }

        //Inicializa el etc de un cultivo
        public bool SetEtc(double etc)
        {
            A_etc = etc;
            return true;
        }
        public double GetEtc()
        {
            return A_etc;
        }
        public bool SetPrecipitacion(double precipitacion)
        {
            A_precipitacion = precipitacion;
            return true;
        }
        public double GetPrecipitacion()
        {
            return A_precipitacion;
        }

        //Limpia todos los datos
        public void CleanCultivo()
        {
            // Only the identity and sowing date are cleared. Area, net water need,
            // evapotranspiration and rainfall keep their values.
            A_id = null;
            A_nombre = "";
            A_fechaSiembra = null;            
        }

        /**** Serialización ****/
        protected Cultivo(SerializationInfo info, StreamingContext context)
        {
            //Valores por defecto
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The Id is stored as a nullable int, so a cleared crop is serialized with a null Id.
            info.AddValue("Id", A_id);
            info.AddValue("Nombre", A_nombre);
            // The sowing date is written as a short date string in the current culture, not as a
            // DateTime. An unset date becomes an empty string, the same value GetFechaSiembra
            // returns.
            if (A_fechaSiembra != null)
                info.AddValue("FechaSiembra", ((DateTime)A_fechaSiembra).ToShortDateString());
            else
                info.AddValue("FechaSiembra", "");
            info.AddValue("Superficie", A_superficie);
            info.AddValue("Precipitacion", A_precipitacion);
            info.AddValue("Etc", A_etc);
            info.AddValue("Nhn", A_nhn);
        }
    }
}
