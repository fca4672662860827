/*
 * Holds one usage request's attributes (flow, total consumption, start and end dates and times,
 * observations, irrigation flag and irrigation expense id) in nullable fields, read and written
 * through paired getters and setters. The first construction reads the flow format limits from an
 * XML file into static fields that every instance shares. SetCaudal checks values against those
 * limits and records an error code on err when it rejects one. GetObjectData stores the attributes
 * by name and the protected constructor reads them back, while the usage list, running total and
 * index restart empty. CleanPeticionGeneral returns the attributes to their defaults and clears
 * err.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;


namespace QUAVALIO
{
    [Serializable]
    public class PeticionGeneral : CapaNegocioBase, ISerializable
    {           
        protected int? A_id, A_consumoTotal, A_id_gasto_ha_riego;
        protected double? A_caudal;
        protected DateTime? A_horaInicioUso, A_horaFinUso, A_fechaInicioUso, A_fechaFinUso;
        protected string A_observaciones;
        protected bool A_servicioRiego;
        /// <summary>
        /// The usage list, running total and index are not written by GetObjectData, so both
        /// constructors start them empty, at zero and null.
        /// </summary>
        protected ArrayList listaUsos;
        protected double? todosConsumos;
        protected int? indice;
        public PeticionGeneral() : base()
        {
            A_id = null;
			A_consumoTotal = null;
			A_caudal = null;
			A_horaInicioUso = null;
			A_horaFinUso = null;
			A_fechaFinUso = null;
			A_fechaInicioUso = null;
			A_observaciones = "";
			A_servicioRiego=false;
			A_id_gasto_ha_riego=null;
			listaUsos = new ArrayList ();
			todosConsumos = (double) 0;
			indice = null;
			
			// Runs after the fields are set, but it touches only the static limits, so only the
			// first instance in the process reads the XML.
			InitParameters ();
        }
	
		private void InitParameters() {			
			string PeticionGeneral_conf = "PeticionGeneral_conf.xml";
			// check_init is static and becomes true after one load, so later constructions skip
			// the file.
			if (!check_init) {
				A_caudal_tamanyo = Utilidades.GetVariableXml (PeticionGeneral_conf, "caudal", "tamanyo");
				A_caudal_pDecimal = Utilidades.GetVariableXml (PeticionGeneral_conf, "caudal", "parteDecimal");
				
				check_init = true;
			}
		}
		
		
        public int? GetId () { return A_id;}
        public double? GetCaudal () { return A_caudal;}
        public int? GetConsumoTotal () { return A_consumoTotal;}
        /// <summary>
        /// Value throws InvalidOperationException while the field is null, for example after
        /// CleanPeticionGeneral, so set the time before calling this or the other date and time
        /// getters.
        /// </summary>
        public DateTime GetDateTimeHoraInicioUso () { return A_horaInicioUso.Value;}
        public DateTime GetDateTimeHoraFinUso () { return A_horaFinUso.Value;}
        public TimeSpan GetHoraInicioUso () { return A_horaInicioUso.Value.TimeOfDay;}
        public TimeSpan GetHoraFinUso () { return A_horaFinUso.Value.TimeOfDay;}
        /// <summary>
        /// ToShortDateString formats with the current culture, so the same date can give different
        /// text on machines with different settings.
        /// </summary>
        public string GetFechaInicioUso () { return A_fechaInicioUso.Value.ToShortDateString();}
        public string GetFechaFinUso () { return A_fechaFinUso.Value.ToShortDateString();}
        public string GetObservaciones () { return A_observaciones;}
        public bool GetServicioRiego () { return A_servicioRiego;}
        public int? GetGastoHaRiego () { return A_id_gasto_ha_riego;}
        public bool SetId (int? id)
        {
            A_id = id;
            return true;
        }
		
        public bool SetCaudal (double? caudal) 
        {
            // The limits are the total size and decimal digits loaded by InitParameters. When the
            // check fails, the previous A_caudal stays and the caller sees false.
            if (Utilidades.ComprobarFormatoNumerico (caudal, A_caudal_tamanyo, A_caudal_pDecimal)){
                A_caudal = caudal;
                return true;
            } else {
				err.SetCodigo ("PeticionGeneral-SetCaudal-1");
                return false;
            }
        }
		
        public bool SetConsumoTotal (int? consumoTotal)
        {
            A_consumoTotal = consumoTotal;
            return true;
        }
        public bool SetHoraInicioUso (DateTime? horaInicioUso)
        {
            A_horaInicioUso = horaInicioUso;
            return true;
        }
        public bool SetHoraFinUso (DateTime? horaFinUso)
        {
			A_horaFinUso = horaFinUso;
			return true;
        }
        public bool SetFechaInicioUso (DateTime? fechaInicioUso)
        {
            A_fechaInicioUso = fechaInicioUso;
            return true;
        }
        public bool SetFechaFinUso (DateTime? fechaFinUso)
        {
            A_fechaFinUso = fechaFinUso;
			return true;
        }
        public bool SetObservaciones (string observaciones)
        {
            A_observaciones = observaciones;
            return true;
        }
        public bool SetServicioRiego (bool valor)
        {
            A_servicioRiego = valor;
            return true;
        }
        public bool SetGastoHaRiego (int? valor)
        {
            A_id_gasto_ha_riego = valor;
            return true;
        }
        public void CleanPeticionGeneral ()
        {
            A_caudal = null;
            A_consumoTotal = null;
            A_fechaFinUso = null;
            A_fechaInicioUso = null;
            A_horaFinUso = null;
            A_horaInicioUso = null;
            A_id = null;
            A_observaciones = "";
            A_servicioRiego=false;
            A_id_gasto_ha_riego=null;
            
            listaUsos.Clear();
			err.Clean();
        }
        
        
        
        /// <summary>
        /// The stored attributes are read from info; the remaining fields start at their defaults.
        /// </summary>
        protected PeticionGeneral(SerializationInfo info, StreamingContext context)
        {
            // GetValue with typeof(object) returns the boxed value, which is either null or the
            // underlying int, so the cast back to int? restores both cases.
            A_id = (int?) info.GetValue ("Id", typeof(object));
			A_consumoTotal = (int?) info.GetValue ("ConsumoTotal", typeof(object));
			A_caudal = (double?) info.GetValue ("Caudal", typeof(object));
			A_horaInicioUso = (DateTime?) info.GetValue ("HoraInicioUso", typeof(object));
			A_horaFinUso = (DateTime?) info.GetValue ("HoraFinUso", typeof(object));
			A_fechaFinUso = (DateTime?) info.GetValue ("FechaFinUso", typeof(object));
			A_fechaInicioUso = (DateTime?) info.GetValue ("FechaInicioUso", typeof(object));
			A_observaciones = info.GetString ("Observaciones");
			listaUsos = new ArrayList ();
			todosConsumos = (double) 0;
			indice = null;
			// GetBoolean is used because this field is a plain bool, not nullable.
			A_servicioRiego = info.GetBoolean ("ServicioRiego");
			A_id_gasto_ha_riego = (int?) info.GetValue ("GastoHaRiego", typeof(object));
        }

	//Especifica que valores guardar en el serializador
	public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
	{
	    //Se guardan los atributos
	    info.AddValue("Id",(int?)A_id);
		info.AddValue ("ConsumoTotal", (int?) A_consumoTotal);
		info.AddValue ("FechaFinUso", (DateTime?) A_fechaFinUso);
		info.AddValue ("FechaInicioUso", (DateTime?) A_fechaInicioUso);
		info.AddValue ("HoraFinUso", (DateTime?) A_horaFinUso);
		info.AddValue ("HoraInicioUso", (DateTime?) A_horaInicioUso);
		info.AddValue ("Observaciones", (string) A_observaciones);
		info.AddValue ("Caudal", (double?) A_caudal);
		info.AddValue ("ServicioRiego", (bool) A_servicioRiego);
		info.AddValue ("GastoHaRiego",(int?)A_id_gasto_ha_riego);
		// Error is stored as well, although the deserializing constructor above does not read that
		// name.
		info.AddValue ("Error", (QUAVALIO.Error) err);
	}
		/// <summary>
		/// Flow format limits shared by all instances, null until InitParameters reads them from
		/// the XML file.
		/// </summary>
		protected static int? A_caudal_tamanyo = null;
		protected static int? A_caudal_pDecimal = null;
		
		/// <summary>
		/// Shared flag that makes InitParameters read the XML file only once.
		/// </summary>
		protected static bool check_init = false;
    }
}
