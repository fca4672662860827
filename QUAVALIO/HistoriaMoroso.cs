/*
 * Holds one row of the historia_moroso table and moves it to and from the database. The row has a
 * user id, a moroso-state id, a date, a debt, an invoice text and paid and doc-generated flags,
 * and it also keeps the user's and the state's display names. SaveHistoriaMoroso inserts the row
 * when no id is set and updates it when the id already exists. LoadHistoriaMoroso(int?) checks
 * that the row exists, selects it, and hands the row to the Hashtable overload, which fills the
 * fields and looks up the names. Failures return false and leave a code or list in err, and
 * GetObjectData writes the fields out for serialization.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

using log4net;
namespace QUAVALIO
{
    [Serializable]
        public class HistoriaMoroso : CapaNegocioBase, ISerializable
        {
        //Variables a guardar en la Base de Datos:
        private int? A_Id = null;
        private int A_Id_Usuario = 0;
        private int A_Id_Estado_Moroso = 0;
        private Double A_Deuda=0F;
        /// <summary>
        /// Starts as the moment the object is created, and only the date part is written to SQL.
        /// </summary>
        private System.DateTime A_fecha = System.DateTime.Now;
        private bool A_docgenerado = false;
        private String A_factura="";
        private bool A_pagado=false;
        /// <summary>
        /// This and A_Usuario are filled only while loading, from the state and user lookups;
        /// saving never writes them.
        /// </summary>
        private String A_Nombre_Estado = "";
        private String A_Usuario = "";
        private static readonly ILog _logger = LogManager.GetLogger("HistoriaMoroso");

        public HistoriaMoroso()
        {
		}
		public bool SetId(int? id)
		{
			A_Id = id;
			return true;
		}
		public int? GetId()
		{
			return A_Id;
		}
        public bool SetIdUsuario(Int32 valor)
		{
            A_Id_Usuario = valor;
            return true;
		}
        public Int32 GetIdUsuario()
		{
            return A_Id_Usuario;
		}
        public bool SetIdEstadoMoroso(Int32 valor)
        {
            A_Id_Estado_Moroso = valor;
            return true;
        }
        public Int32 GetIdEstadoMoroso()
        {
            return A_Id_Estado_Moroso;
        }
        public bool SetFecha(DateTime valor)
        {
            A_fecha = valor;
            return true;
        }
        public DateTime GetFecha()
        {
            return A_fecha;
        }
        public String GetFechaString()
        {
            // Uses the current culture's short date, the same text that SaveHistoriaMoroso puts
            // between quotes in SQL.
            return A_fecha.ToShortDateString();
        }
        public bool GetDocGenerado()
        {
            return A_docgenerado;
        }
        public void SetDocGenerado(bool value)
        {
            A_docgenerado = value;
        }
        public Double GetDeuda()
        {
            return A_Deuda;
        }
        public bool SetDeuda(Double value)
        {
            A_Deuda = value;
            return true;
        }
        public String GetFactura()
        {
            return A_factura;
        }
        public bool SetFactura(String value)
        {
            A_factura = value;
            return true;
        }
        public bool GetPagado()
        {
            return A_pagado;
        }
        public bool SetPagado(bool value)
        {
            A_pagado = value;
            return true;
        }

        //Fin constructores y funciones set get.

        //Funciones serializacion
        protected HistoriaMoroso(SerializationInfo info, StreamingContext context)
        {

		}
		/// <summary>
		/// Writes every field under a fixed key, including the looked-up names and the err object.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{  
			info.AddValue("Id",A_Id);
            info.AddValue("IdUsuario", A_Id_Usuario);
            info.AddValue("IdEstadoMoroso", A_Id_Estado_Moroso);
            info.AddValue("Fecha", A_fecha);
            info.AddValue("Usuario", A_Usuario);
            info.AddValue("Estado", A_Nombre_Estado);
            info.AddValue("DocGenerado", A_docgenerado);
            info.AddValue("Deuda", A_Deuda);
            info.AddValue("Factura", A_factura);
            info.AddValue("Pagado", A_pagado);
			info.AddValue("Error",err);
        }
        //Fin serializacion
        
        //Funciones SQL de manejo de historias de morosos:
        public bool SaveHistoriaMoroso()
        {
            // Both foreign ids must be positive. For example, an IdUsuario of 0 sets code -1 and
            // sends nothing to the database.
            if (A_Id_Estado_Moroso <= 0 || A_Id_Usuario <= 0)
            {
                err.SetCodigo("Historia-SaveHistoriaMoroso-1");
                return false;
            }
            else
            { 
                // Doubles single quotes so the invoice text stays inside its quoted SQL literal,
                // so O'Hara becomes O''Hara; a null value becomes an empty string.
                String facturaSql = (A_factura ?? "").Replace("'", "''");
                if (A_Id == null)
                {
                    this.database.SetInsert("historia_moroso");
                    this.database.SetInsertCampos("id_estado_moroso, id_usuario, fecha, deuda, factura, pagado");
                    // The values follow the same order as the column list above. The insert has no
                    // docgenerado column, so A_docgenerado is sent only by updates.
                    this.database.SetInsertValores(A_Id_Estado_Moroso.ToString() + ","
                        + A_Id_Usuario.ToString() + ",'" + A_fecha.ToShortDateString() + "',"+Utilidades.ConvertirFloatDB(A_Deuda)
                        + ",'"+facturaSql+"',"+A_pagado.ToString());
                    // EjecutaInsert returns the new row's id, and -1 signals failure.
                    A_Id = this.database.EjecutaInsert();
                    if (A_Id == -1)
                    {
                        //use the error base functions
                        err.AddListaErrores(this.database.GetError().GetLista());
                        // Sets the id back to null so a later save tries the insert again instead
                        // of updating id -1.
                        A_Id = null;
                        err.SetCodigo("Historia-SaveHistoriaMoroso-2");
                        return false;
                    }
                }
                else
                {
                    // An id that is set but missing from the table gets code -3; the row is not
                    // inserted in its place.
                    if (this.ExisteHistoriaMoroso(A_Id))
                    {
                        this.database.SetUpdate("historia_moroso");
                        this.database.SetModificaciones("id_estado_moroso = " + A_Id_Estado_Moroso + ",id_usuario = "+A_Id_Usuario+
                            ", fecha = '"+ A_fecha.ToShortDateString()+"', deuda = "+Utilidades.ConvertirFloatDB(A_Deuda)
                            + ", factura = '" + facturaSql + "', pagado = " + A_pagado.ToString() + ", docgenerado = " + A_docgenerado.ToString());
                        // Limits the update to this row's id.
                        this.database.SetWhere("id = " + A_Id);
                        if (this.database.EjecutaUpdate() == -1)
                        {
                            err.AddListaErrores(this.database.GetError().GetLista());
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("Historia-SaveHistoriaMoroso-3");
                        return false;
                    }
                    // The update path returns here, and only the insert path reaches the final
                    // return.
                    return true;
                }
            }
            return true;
        }//save

        //Funciones que cargan de BD y cargan en los atributos / funciones para consultar en la BD:
        private bool ExisteHistoriaMorosoByWhere(string where)
        {
            this.database.SetSelect("id");
            this.database.SetFrom("historia_moroso", "", "");
            this.database.SetWhere(where);
            // True when the select gives back any row with just the id column.
            return Utilidades.TieneElementos(this.database.EjecutaSelect());
        }
        private bool ExisteHistoriaMoroso(int? id)
        {
            if (id != null)
            {
                // The id is quoted here but not in the load's where clause.
                return this.ExisteHistoriaMorosoByWhere("id = '" + id + "'");
            }
            return false;
        }
        private bool LoadHistoriaMorosoByWhere(string where)
        {
            this.database.SetSelect("*");
            this.database.SetFrom("historia_moroso", "", "");
            this.database.SetWhere(where);
            // Loads the result through Utilidades.LeerArray and the Hashtable overload, then adds
            // any database errors to err. It returns true whatever those errors are.
            LoadHistoriaMoroso(Utilidades.LeerArray(this.database.EjecutaSelect()));
            err.AddListaErrores(this.database.GetError().GetLista());
            return true;
        }//loadby where
        public bool LoadHistoriaMoroso(int? id)
        {
            if (id != null)
            {
                if (this.ExisteHistoriaMoroso(id))
                {
                    return this.LoadHistoriaMorosoByWhere("id = " + id);
                }
                else
                {
                    // These codes carry the EstadoMoroso prefix even though they come from this
                    // class.
                    err.SetCodigo("EstadoMoroso-LoadEstadoMoroso-int?-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("EstadoMoroso-LoadEstadoMoroso-int?-2");
                return false;
            }
        }//load con int?
        public bool LoadHistoriaMoroso(Hashtable datos)
        {
            _logger.Debug("Entro en LoadHistoriaMoroso");
            // Clears the fields and err first, so names from an earlier record don't remain when
            // an id is 0 and no lookup runs.
            CleanHistoriaMoroso();
            _logger.Debug("Assing A");
            // Each column is read through its string form. A missing key fails on ToString(), and
            // text that doesn't parse throws; Boolean.Parse accepts only true or false, in any
            // letter case.
            A_Id = Int32.Parse(datos["id"].ToString());
            _logger.Debug("Assing B");
            A_Id_Usuario = Int32.Parse(datos["id_usuario"].ToString());
            _logger.Debug("Assing C");
            A_Id_Estado_Moroso = Int32.Parse(datos["id_estado_moroso"].ToString());
            _logger.Debug("Assing D");
            A_fecha = DateTime.Parse(datos["fecha"].ToString());
            _logger.Debug("Assing E");
            A_docgenerado = Boolean.Parse(datos["docgenerado"].ToString());
            _logger.Debug("Assing E1");
            A_factura = datos["factura"].ToString();
            _logger.Debug("Assing E2");
            A_pagado = Boolean.Parse(datos["pagado"].ToString());
            _logger.Debug("Assing F");
            // The display name joins the two surnames and then the first name with spaces, for
            // example Ruiz Gil Ana.
            if (A_Id_Usuario > 0)
            {
                _logger.Debug("Assing G");
                UsuarioManager mus = new UsuarioManager();
                Usuario us = (Usuario)mus.LoadUsuarioById(A_Id_Usuario);
                A_Usuario = us.GetApellido1() + " " + us.GetApellido2() + " " + us.GetNombre();
            }
            // The state's name is looked up only for a positive state id, otherwise it stays
            // empty.
            if (A_Id_Estado_Moroso > 0)
            {
                _logger.Debug("Assing H");
                EstadoMorosoManager me = new EstadoMorosoManager();
                EstadoMoroso e = (EstadoMoroso)me.LoadEstadoMorosoById(A_Id_Estado_Moroso);
                A_Nombre_Estado = e.GetNombre();
            }
            // The debt is read after both lookups, so a failing lookup leaves it at the 0 set by
            // the clean.
            A_Deuda = Double.Parse(datos["deuda"].ToString());
            _logger.Debug("Assing I");
            return true;
        }//load con Hash
        /// <summary>
        /// Resets the fields that loading depends on and clears err; it leaves A_fecha and
        /// A_docgenerado as they were.
        /// </summary>
        public void CleanHistoriaMoroso()
        {
            A_Id = null;
            A_Id_Usuario = 0;
            A_Id_Estado_Moroso = 0;
            A_Nombre_Estado = "";
            A_Usuario = "";
            A_Deuda = 0F;
            A_factura = "";
            A_pagado = false;
            this.err.Clean();
        }


    }//fin clase definida
}
