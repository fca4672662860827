using System;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    /// <summary>
    /// Esta clase guarda los datos de los gaps, S_SCE_v1_0.A_Referencias.doc punto 5.2.
    /// </summary>
    [Serializable]
    public class Gap: CapaNegocioBase, ISerializable
    {
        #region Atributos
        private string A_Linea = "";
        private DateTime A_FechaYHora;
        #endregion
        #region Metodos Set y Get
        /// <summary>
        /// Establece la variable Linea.
        /// </summary>
        /// <param name="valor">Mensaje a grabar.</param>
        /// <returns>true si se ejecuta correctamente.</returns>
        public bool SetLinea(string valor)
        {
            A_Linea = valor;
            return true;
        }
        /// <summary>
        /// Extrae la variable Linea.
        /// </summary>
        /// <returns>La variable Linea.</returns>
        public string GetLinea()
        {
            return A_Linea;
        }

        /// <summary>
        /// Establece la variable FechaYHora.
        /// </summary>
        /// <param name="valor">Fecha y hora dada.</param>
        /// <returns>true si se ejecuta correctamente.</returns>
        public bool SetFechaYHora(DateTime valor)
        {
            A_FechaYHora = valor;
            return true;
        }
        /// <summary>
        /// Extrae la variable FechaYHora.
        /// </summary>
        /// <returns>La variable FechaYHora.</returns>
        public DateTime GetFechaYHora()
        {
            return A_FechaYHora;
        }
        #endregion

        #region Constructores
        /// <summary>
        /// Este método es el constructor de la clase Gap.
        /// </summary>
        public Gap()
        {
            // new DateTime() is DateTime.MinValue, 01/01/0001 00:00:00, which this class uses as
            // the unset date and time.
            A_FechaYHora = new DateTime();
        }
        #endregion
		protected Gap(SerializationInfo info, StreamingContext context)
		{
		}

        #region Miembros de ISerializable
        /// <summary>
        /// Este método es un miembro de la interfaz ISerializable y se usa en
        /// las comunicaciones con WCF.
        /// </summary>
        /// <param name="info">Parámetro de la interfaz ISerializable.</param>
        /// <param name="context">Parámetro de la interfaz ISerializable.</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // ToString() is called on A_Linea, which starts as "" and is reset to "".
            info.AddValue("Linea", A_Linea.ToString());
            info.AddValue("FechaYHora", A_FechaYHora);
            // Fecha and Hora are written as text in the current thread culture's short formats, so
            // a receiver can show them without parsing FechaYHora. Their exact form depends on the
            // culture in effect when the object is serialized.
            info.AddValue("Fecha", A_FechaYHora.ToShortDateString());
            info.AddValue("Hora", A_FechaYHora.ToShortTimeString());
            // err is written as it stands, so the receiver sees the error state the object had at
            // serialization time.
            info.AddValue("Error", err);
        }
        #endregion

        #region Metodos Administrativos
        /// <summary>
        /// Método administrativo.
        /// </summary>
        public void CleanGap()
        {
            A_Linea = "";
            // CleanGap resets the date to the same MinValue the constructor sets, so a cleaned Gap
            // matches a new one.
            A_FechaYHora = new DateTime();
            err.Clean();
        }
        #endregion
    }
}
