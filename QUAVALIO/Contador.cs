/*
 * Stores an identifier, an active flag and two nullable dates, FechaInstalacion and FechaBaja,
 * behind setters that validate their input and return true on success. A rejected value leaves the
 * field unchanged, returns false and records an error code on the inherited err object. The dates
 * keep FechaInstalacion no later than FechaBaja, so FechaInstalacion must be set before FechaBaja
 * can be.
 */
using System;

namespace QUAVALIO
{
    public class Contador : CapaNegocioBase
    {
        /// <summary>
        /// Null until SetId succeeds, and SetId never puts null back.
        /// </summary>
        protected int? A_Id;
        protected bool A_Activo;
        protected DateTime? A_FechaInstalacion, A_FechaBaja;

        // SETTERS & GETTERS // 

        public bool SetFechaInstalacion(DateTime? p_FechaInstalacion) {
            if (p_FechaInstalacion != null) {
                if (A_FechaBaja != null) {
                    if (p_FechaInstalacion <= A_FechaBaja) {
                        A_FechaInstalacion = p_FechaInstalacion; //Lo he hecho nullable porque no puede ponerse inicialmente.
                        return true;
                    } else {
                        err.SetCodigo(@"Contador-SetFechaInstalacion-1"); 
                        return false;
                    }
                } else {
                    A_FechaInstalacion = p_FechaInstalacion; 
                    return true;
                }
            } else {
                err.SetCodigo(@"Contador-SetFechaInstalacion-2");
                return false;
            }
        }

        public DateTime? GetFechaInstalacion() {
            return A_FechaInstalacion;
        }

        /// <summary>
        /// Uses the same code whether the argument is null or FechaInstalacion is unset, so the
        /// code alone does not tell those two cases apart.
        /// </summary>
        public bool SetFechaBaja(DateTime? p_FechaBaja) {
            if (p_FechaBaja != null) {
                if (A_FechaInstalacion != null) {
                    if (p_FechaBaja >= A_FechaInstalacion) {
                        A_FechaBaja = p_FechaBaja;
                        return true;
                    } else {
                        err.SetCodigo(@"Contador-SetFechaBaja-1");
                        return false;
                    }
                } else {
                    err.SetCodigo(@"Contador-SetFechaBaja-2");
                    return false;
                }
            }else {
                err.SetCodigo(@"Contador-SetFechaBaja-2");
                return false;
            }
        }

        public DateTime? GetFechaBaja() {
            return A_FechaBaja;
        }

        /// <summary>
        /// The only setter that cannot fail, and it is not checked against the dates.
        /// </summary>
        public bool SetActivo(bool p_activo) {
            A_Activo = p_activo;
            return true;
        }

        public bool GetActivo() {
            return A_Activo;
        }

        public bool SetId(int? p_Id) {
            if (p_Id != null) {
                A_Id = p_Id;
                return true;
            } else {
                err.SetCodigo(@"Contador-SetId-1");
                return false;
            }
        }

        public int? GetId() {
            return A_Id;
        }

    }
}
