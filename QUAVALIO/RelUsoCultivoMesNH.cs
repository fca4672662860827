/*
 * Holds one serializable record with a nullable id, an integer month link id and four double
 * values named precipitacion, etc, nhn and nhb. It can be filled through its setters, through
 * LoadRelUsoCultivoMesNH from a Hashtable keyed by lower-case column names, or by deserialization.
 * The deserialization constructor reads back the keys that GetObjectData writes. Clean resets
 * every field to its initializer value, and Load calls it first. Every setter returns true.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    [Serializable()]
    public class RelUsoCultivoMesNH : CapaNegocioBase, ISerializable
    {
		//Atributos basicos de la relacion RelUsoCultivoMesNH
        protected Nullable<int> A_Id = null;
        protected int A_Id_Mes_NH = 0;
        protected double A_precipitacion = 0;
        protected double A_etc = 0;
        protected double A_nhn = 0;
        protected double A_nhb = 0;
        
        /// <summary>
        /// Deserialization constructor, which reads the six keys GetObjectData writes; if a key
        /// name differs between the two, reading it throws a SerializationException.
        /// </summary>
        protected RelUsoCultivoMesNH(SerializationInfo info, StreamingContext context)
        {
            this.A_Id = (Nullable<int>)info.GetValue("Id", typeof(Nullable<int>));
            this.A_etc = info.GetDouble("ETC");
            this.A_nhn = info.GetDouble("NHN");
            this.A_nhb = info.GetDouble("NHB");
            this.A_precipitacion = info.GetDouble("Precipitacion");
            this.A_Id_Mes_NH = info.GetInt32("IdMesNH");
        }
        
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // For a null id, Nullable ToString gives an empty string, so this logs "Id =" with
            // nothing after it.
            _logger.Debug("Id =" + A_Id.ToString());
            info.AddValue("Id", this.A_Id);
            info.AddValue("ETC", this.A_etc);
            info.AddValue("NHN", this.A_nhn);
            info.AddValue("NHB", this.A_nhb);
            info.AddValue("Precipitacion", this.A_precipitacion);
            info.AddValue("IdMesNH", this.A_Id_Mes_NH);
        }
        
        public RelUsoCultivoMesNH()
        {
        }
        
		#region Metodos

		/**
         * 
         * Limpiador de datos
         * 
         */
        public void CleanRelUsoCultivoMesNH()
        {
            // Resets the fields to the same defaults as their initializers.
            this.A_Id = null;
            this.A_Id_Mes_NH = 0;
            this.A_etc = 0;
            this.A_nhn = 0;
            this.A_nhb = 0;
            this.A_precipitacion = 0;
        }
        
       /**
        * Método GetId.
        * 
        * <br/>
        * Objetivo: Interfaz de la CN que devuelve el Id asociado al objeto
        * <br />
        * Entradas: - <br/>
        * 
        */
        public Nullable<int> GetId()
        {
            return this.A_Id;
        }

        /**
        * Método SetId.
        * 
        * <br/>
        * Objetivo: Interfaz de la CN que establece el Id asociado al objeto
        * <br />
        * Entradas: Id <br/>
        * <br />
        * Salidas: true <br/>
        */
        public bool SetId(Nullable<int> A_Id)
        {
            // The parameter shares the field's name, so the this qualifier is what makes this line
            // assign the field.
            this.A_Id = A_Id;
            return true;
        }
        
        public bool SetIdMesNH(int value)
        {
            this.A_Id_Mes_NH = value;
            return true;
        }
        
        public int GetIdMesNH()
        {
            return this.A_Id_Mes_NH;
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
        
        public bool SetEtc(double etc) 
        {
        	A_etc = etc;
        	return true;
        }
        
        public double GetEtc()
        {
        	return A_etc;
        }
        
        public bool SetNHn(double nhn) 
        {
        	A_nhn = nhn;
        	return true;
        }
        
        public double GetNHn()
        {
        	return A_nhn;
        }
        
        public bool SetNHb(double nhb) 
        {
        	A_nhb = nhb;
        	return true;
        }
        
        public double GetNHb()
        {
        	return A_nhb;
        }
        
        public bool LoadRelUsoCultivoMesNH(Hashtable datos)
        {
            // Clearing first means that if a later key fails, the fields not yet read hold
            // defaults rather than values from the previous load.
            CleanRelUsoCultivoMesNH();
            // A missing key gives null here, which becomes a null id, but the int cast on the next
            // line throws when its key is missing.
            this.A_Id = (Nullable<int>)datos["id"];            
            this.A_Id_Mes_NH = (int)datos["id_mes_nh"];
            // The log lines between conversions show which key failed when one throws.
            _logger.Info("Antes de recuperar datos nuevos");
            // The value is turned into a string and parsed with the current culture, so the
            // decimal separator it accepts depends on that culture.
            this.A_precipitacion = Convert.ToDouble(datos["precipitacion"].ToString());
            _logger.Info("Recuperado Precipitacion");
            this.A_etc = Convert.ToDouble(datos["etc"].ToString());
            _logger.Info("Recuperada ETC");
            this.A_nhn = Convert.ToDouble(datos["nhn"].ToString());
            _logger.Info("Recuperado NHN");
            this.A_nhb = Convert.ToDouble(datos["nhb"].ToString());
            _logger.Info("Recuperado NHB");
            
            
            return true;
        }
		#endregion
        
        /// <summary>
        /// One static logger with a fixed name is shared by every instance.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("RelUsoCultivoMesNH");
        
    }
}
