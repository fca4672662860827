using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace QUAVALIO
{
    /// <summary>
    /// Resumen de descripción para TipoDatoFormula. 
    /// <br>Type = Transaction</br>
    /// <br>FromBBDD= Yes</br>
    /// </summary>
    [Serializable]
    public class TipoDatoFormula : CapaNegocioBase, ISerializable
    {
        // Campos
        private long? A_Id = null;
        private string A_Tipo = "";

		public TipoDatoFormula(): base ()
		{
        }

        /// <summary>
        /// Id and Tipo are read back from info; the rest of the object starts with its base-class state.
        /// </summary>
        protected TipoDatoFormula(SerializationInfo info, StreamingContext context)
            : base()
        {
            A_Id = (long?)info.GetValue("Id", typeof(object));
            A_Tipo = info.GetString("Tipo");
        }

        /// <summary>
        /// Función que realiza la serialización del objeto TipoDatoFormula.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", A_Id);
            info.AddValue("Tipo", A_Tipo);
            // err is written with the fields but never restored by the deserialization
            // constructor.
            info.AddValue("Error", err);
        }

        /// <summary>
        /// Besstablece el valor de Id en el objeto TipoDatoFormula.
        /// </summary>
        public Boolean SetId(long? id)
        {
            A_Id = id;
            return true;
        }

        /// <summary>
        /// Recupera el valor de Id en el objeto TipoDatoFormula.
        /// </summary>
        public long? GetId()
        {
            return A_Id;
        }

        /// <summary>
        /// Besstablece el valor de Tipo en el objeto TipoDatoFormula.
        /// </summary>
        public Boolean SetTipo(string p_Tipo)
        {
            A_Tipo = p_Tipo;
            return true;
        }

        /// <summary>
        /// Recupera el valor de Tipo en el objeto TipoDatoFormula.
        /// </summary>
        public string GetTipo()
        {
            return A_Tipo;
        }

        /// <summary>
        /// Función que comprueba si existe el TipoDatoFormula en la base de datos
        /// </summary>
        ///<param name="p_where">Parámetro que indica el final de la consulta SQL</param>
        private Boolean ExisteTipoDatoFormulaByWhere(String p_where)
        {
            database.SetSelect("id, tipo");
            database.SetFrom("tipo_dato_formula", "", "");
            database.SetWhere(p_where);
            rs_query = database.EjecutaSelect();

            bool tieneElementos = Utilidades.TieneElementos(rs_query);
            // Database errors are appended to err, so one object accumulates errors across calls
            // until CleanTipoDatoFormula runs.
            err.AddListaErrores(database.GetError().GetLista());

            return tieneElementos;
        }

        /// <summary>
        /// Función que comprueba si existe el TipoDatoFormula en la base de datos
        /// </summary>
        /// <param name="tipo">Tipo</param>
        private Boolean ExisteTipoDatoFormula(String tipo)
        {
            // The condition comes from GenerarWhereMayMin, which matches the type name ignoring
            // case.
            return ExisteTipoDatoFormulaByWhere(Utilidades.GenerarWhereMayMin(tipo, "tipo"));
        }

        /// <summary>
        /// Función que comprueba si existe el TipoDatoFormula en la base de datos
        /// </summary>
        /// <param name="id">Id del TipoDatoFormula</param>
        private Boolean ExisteTipoDatoFormula(long? id)
        {
            // A null id yields false without touching the database, so rs_query keeps whatever the
            // previous query left.
            if (id != null)
                return ExisteTipoDatoFormulaByWhere("id = '" + id + "'");
            else
                return false;
        }

        /// <summary>
        /// Función que rellena el objeto TipoDatoFormula a través de una consulta SQL parametrizada con el parámetro where.
        /// </summary>
        /// <param name="p_where">Parámetro que indica el final de la consulta SQL</param>
        private Boolean LoadTipoDatoFormulaByWhere(String p_where)
        {
            database.SetSelect("id, tipo");
            database.SetFrom("tipo_dato_formula", "", "");
            database.SetWhere(p_where);

            // The row comes from LeerArray on this query's result; it is filled in before the
            // database errors are copied, and the method returns true whether or not a row was
            // found.
            LoadTipoDatoFormula(Utilidades.LeerArray(database.EjecutaSelect()));
            err.AddListaErrores(database.GetError().GetLista());

            return true;
        }

        /// <summary>
        /// Función que rellena el objeto TipoDatoFormula con los datos obtenidos de la tabla tipo_dato_formula.
        /// </summary>
        public Boolean LoadTipoDatoFormula(string tipo)
        {
            if (ExisteTipoDatoFormula(tipo))
            {
                // Reuses rs_query left by ExisteTipoDatoFormula, so the existence check must run
                // first; no second query is made.
                return LoadTipoDatoFormula(Utilidades.LeerArray(rs_query));
            }
            else
            {
                // Only the error code records the failure; the object's current values are left as
                // they were.
                err.SetCodigo("TipoDatoFormula-LoadTipoDatoFormula-string-1");
                return false;
            }
        }

        /// <summary>
        /// Función que rellena el objeto TipoDatoFormula con los datos obtenidos de la tabla tipo_dato_formula.
        /// </summary>
        public Boolean LoadTipoDatoFormula(long? id)
        {
            if (id != null)
            {
                if (ExisteTipoDatoFormula(id))
                {
                    return LoadTipoDatoFormula(Utilidades.LeerArray(rs_query));
                }
                else
                {
                    // Distinct codes tell an id with no row apart from a null id.
                    err.SetCodigo("TipoDatoFormula-TipoDatoFormula-int?-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("TipoDatoFormula-LoadTipoDatoFormula-int?-2");
                return false;
            }
        }

        private Boolean Existe(long? id)
        {
            rs_query = ConsultaBD(id);

            // Any row counts as existing; the result set stays in rs_query for later reads.
            if (rs_query.Count > 0)
                return true;
            else
                return false;
        }

        private void Seleccionar()
        {
            database.SetSelect("id, tipo");
            database.SetFrom("tipo_dato_formula", "", "");
        }

        private ArrayList ConsultaBD(long? id)
        {
            Seleccionar();
            database.SetWhere("id = " + id + "");

            ArrayList rs = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return rs;
        }

        /// <summary>
        /// Función que rellena el objeto TipoDatoFormula con los datos contenidos en un objeto Hashtable.
        /// </summary>
        public Boolean LoadTipoDatoFormula(Hashtable datos)
        {
            // Clearing first also empties err, so any errors recorded by the preceding lookup
            // query are discarded once a row is loaded.
            CleanTipoDatoFormula();

            // The id is parsed as int and widened to long?, so an id outside the int range throws
            // OverflowException here; a missing key throws on ToString.
            A_Id = int.Parse(datos["id"].ToString());
            A_Tipo = datos["tipo"].ToString();

            return true;
        }

        /// <summary>
        /// Función que deja el objeto TipoDatoFormula sin valores.
        /// </summary>
        public void CleanTipoDatoFormula()
        {
            A_Id = null;
            A_Tipo = "";
            err.Clean();
        }
    }
}
