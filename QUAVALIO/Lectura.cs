using System;
using System.Web.UI.WebControls;
using System.Web;
using QUAVALIO;

//*************************************************************
// Clase de la capa de Negocio: Lectura
//				Gestión de los datos de Lecturas
// Campos:		"Lecturas"."Fecha"	date,		
//				"Lecturas"."Id"	integer NOT NULL,		
//				"Lecturas"."LecturaContador"	bigint NOT NULL,		
//				"Lecturas"."NumeroLectura"	smallint NOT NULL
//*************************************************************

namespace QUAVALIO
{
    /// <summary>
    /// Only Fecha and Id have setters here.
    /// </summary>
    public class Lectura : CapaNegocioBase
    {
        protected int? A_Id;
        protected DateTime? A_Fecha;
        protected long? A_LecturaContador;
        protected int? A_NumeroLectura;
        public bool SetFecha(DateTime? p_Fecha)
        {
            // A null argument leaves the stored value unchanged and returns false, so callers must
            // check the result to know the value was stored.
            if (p_Fecha is null)
                return false;
            else
            {
                // Drops the time of day, so 2024-03-15 17:42 is stored as 2024-03-15 00:00:00.
                // Kind is left Unspecified whatever the input's Kind was.
                A_Fecha = new DateTime(((DateTime)p_Fecha).Year, ((DateTime)p_Fecha).Month, ((DateTime)p_Fecha).Day, 0, 0, 0);
                return true;
            }
        } //SetFecha
        /// <summary>
        /// Returns null until SetFecha has accepted a value.
        /// </summary>
        public DateTime? GetFecha()
        {
            return A_Fecha;
        } //GetFecha
        public bool SetId(int? p_Id)
        {
            if (p_Id is null)
                return false;
            else
            {
                A_Id = p_Id;
                return true;
            }
        } //SetId
        public int? GetId()
        {
            return A_Id;
        } //GetId
        public long? GetLecturaContador()
        {
            return A_LecturaContador;
        } //GetLecturaContador
        public int? GetNumeroLectura()
        {
            return A_NumeroLectura;
        } //GetNumeroLectura
    } //clase Lectura
} // namespace
