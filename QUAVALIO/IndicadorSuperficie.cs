/*
 * Computes irrigation-community area figures in hectares by running one aggregate SQL query per
 * figure and keeping each result in a nullable double field. LoadIndicadorSuperficie first zeroes
 * every field with CleanIndicadorSuperficie, then calls the nine Set methods in turn. Each Set
 * method sets its own select and from text on the inherited database object, executes it, copies
 * that object's error list into err and parses the single summary row. GetObjectData writes the
 * nine figures and err under fixed names for serialization.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO {
    [Serializable]
    public class IndicadorSuperficie : CapaNegocioBase, ISerializable {

        #region atributos

        /// <summary>
        /// Each figure starts at 0 and is overwritten only when its query returns a non-empty
        /// value; the trailing comments give hectares as the unit.
        /// </summary>
        private double? A_superficieComunidad = 0; // ok (ha)
        private double? A_superficieComunidadPlenoDerecho = 0; //ok ( ha)
        private double? A_superficieComunidadRiegoPrecario = 0; //ha
        private double? A_superficieEnRiegoCultivos = 0; //ha
        private double? A_superficiePrecarioCultivos = 0; //ha
        private double? A_superficieEquivalenteGanadera = 0; //ok (ha)
        private double? A_superficieEquivalenteIndustrial = 0; //ok ( ha)
        private double? A_superficieEquivalenteUrbana = 0; // ok (ha)
        private double? A_superficieEquivalenteComunidad = 0; //ok( ha)

        #endregion

        #region funciones

        /// <summary>
        /// Every figure stays at its initial 0 until LoadIndicadorSuperficie or a Set method runs.
        /// </summary>
        public IndicadorSuperficie() {
            
        }


        /// <summary>
        /// Returns true whatever each step returns; a failed step leaves its figure at 0 and
        /// records a code in err, so callers learn of failures only through err.
        /// </summary>
        public bool LoadIndicadorSuperficie() {
            CleanIndicadorSuperficie();
            SetSuperficieComunidad();
            SetSuperficieComunidadPlenoDerecho();
            SetSuperficieComunidadRiegoPrecario();
            SetSuperficieEnRiegoCultivos();
            SetSuperficiePrecarioCultivos();
            SetSuperficieEquivalenteGanadera();
            SetSuperficieEquivalenteIndustrial();
            SetSuperficieEquivalenteUrbana();
            SetSuperficieEquivalenteComunidad();
            return true;
        }  


         

        /// <summary>
        /// Superficie total en secano y regadio de una comunidad
        /// </summary>
        /// <returns></returns>
        public bool SetSuperficieComunidad() {
            // Sums sup_catastral over every parcela row with no filter, so dry and irrigated land
            // are both included.
            this.database.SetSelect("sum(sup_catastral)");
            this.database.SetFrom("parcela", "", "");
            ArrayList resultado = this.database.EjecutaSelect();
            // The database's errors are appended to err even when rows came back, so err must be
            // checked as well as the return value.
            err.AddListaErrores(this.database.GetError().GetLista());
            // False only when no row at all comes back; a row whose sum is empty still counts as
            // success.
            if (resultado.Count > 0) {
                Hashtable fila = Utilidades.LeerArray(resultado);
                // The row key is derived from the select text, here sum(sup_catastral) read as
                // sum_sup_catastral. An empty value leaves the field at its prior value, 0 after
                // CleanIndicadorSuperficie, while a non-numeric one makes double.Parse throw.
                if (fila["sum_sup_catastral"].ToString().Length > 0) A_superficieComunidad = double.Parse(fila["sum_sup_catastral"].ToString());
                return true;
            } else {
                // The code follows the Class-Method-n pattern used by every Set method here.
                err.SetCodigo("IndicadorSuperficie-SetSuperficieComunidad-1");
                return false;
            }
        }

        public bool SetSuperficieComunidadPlenoDerecho() {
            // Same steps as SetSuperficieComunidad, summing sup_riego over all parcela rows; the
            // row key becomes sum_sup_riego.
            this.database.SetSelect("sum(sup_riego)");
            this.database.SetFrom("parcela", "", "");
            ArrayList resultado = this.database.EjecutaSelect();
            err.AddListaErrores(this.database.GetError().GetLista());
            if (resultado.Count > 0) {
                Hashtable fila = Utilidades.LeerArray(resultado);
                if (fila["sum_sup_riego"].ToString().Length > 0) A_superficieComunidadPlenoDerecho = double.Parse(fila["sum_sup_riego"].ToString());
                return true;
            } else {
                err.SetCodigo("IndicadorSuperficie-SetSuperficieComunidadPlenoDerecho-1");
                return false;
            }
        }

        public bool SetSuperficieComunidadRiegoPrecario() {
            // Same steps again over sup_precario, read back as sum_sup_precario.
            this.database.SetSelect("sum(sup_precario)");
            this.database.SetFrom("parcela", "", "");
            ArrayList resultado = this.database.EjecutaSelect();
            err.AddListaErrores(this.database.GetError().GetLista());
            if (resultado.Count > 0) {
                Hashtable fila = Utilidades.LeerArray(resultado);
                if (fila["sum_sup_precario"].ToString().Length > 0) A_superficieComunidadRiegoPrecario = double.Parse(fila["sum_sup_precario"].ToString());
                return true;
            } else {
                err.SetCodigo("IndicadorSuperficie-SetSuperficieComunidadRiegoPrecario-1");
                return false;
            }
        }

        ///Superficie en riego de los cultivos regados
        public bool SetSuperficieEnRiegoCultivos() {
            this.database.SetSelect("sum(superficie)");
            // The derived table opens here and is closed by the ") as t" at the end of the WHERE
            // text, so the two strings only form one query together. DISTINCT on id_uso and
            // superficie stops a use from being summed once per matching uso_cultivo row: a 5 ha
            // use with two cultivo rows joins to two rows but adds 5, not 10.
            this.database.SetFrom("(SELECT DISTINCT uso_agricola.id_uso,uso_agricola.superficie as superficie FROM uso_agricola, uso_cultivo, uso_activo","","");
            // Joining uso_activo keeps only uses listed as active.
            this.database.SetWhere("uso_agricola.id_uso = uso_cultivo.id_uso_agricola AND uso_agricola.id_uso = uso_activo.id_uso) as t");
            ArrayList resultado = this.database.EjecutaSelect();
            err.AddListaErrores(this.database.GetError().GetLista());
            if (resultado.Count > 0) {
                Hashtable fila = Utilidades.LeerArray(resultado);
                if (fila["sum_superficie"].ToString().Length > 0) A_superficieEnRiegoCultivos = double.Parse(fila["sum_superficie"].ToString());
                return true;
            } else {
                err.SetCodigo("IndicadorSuperficie-SetSuperficieEnRiegoCultivos-1");
                return false;
            }
        }

        ///Superficie en precario de los cultivos en precario
        public bool SetSuperficiePrecarioCultivos() {
            this.database.SetSelect("sum(superficie)");
            // Mirrors SetSuperficieEnRiegoCultivos on the precario tables, with the same split of
            // the subquery between FROM and WHERE text and the same DISTINCT.
            this.database.SetFrom("(SELECT distinct uso_precario.id_uso,uso_precario.superficie as superficie FROM uso_precario, uso_cultivo_precario, uso_activo","","");
            this.database.SetWhere("uso_precario.id_uso = uso_cultivo_precario.id_uso_precario AND uso_precario.id_uso = uso_activo.id_uso) as t");
            ArrayList resultado = this.database.EjecutaSelect();
            err.AddListaErrores(this.database.GetError().GetLista());
            if (resultado.Count > 0) {
                Hashtable fila = Utilidades.LeerArray(resultado);
                if (fila["sum_superficie"].ToString().Length > 0) A_superficiePrecarioCultivos = double.Parse(fila["sum_superficie"].ToString());
                return true;
            } else {
                err.SetCodigo("IndicadorSuperficie-SetSuperficiePrecarioCultivos-1");
                return false;
            }
        }

        /// Superficie equivalente de los usos ganaderos
        public bool SetSuperficieEquivalenteGanadera() {
            this.database.SetSelect("sum(hect_equiparadas)");
            // The inner join keeps only active livestock uses; when none match, an empty sum
            // leaves the field at 0.
            this.database.SetFrom("uso_ganadero inner join uso_activo on uso_ganadero.id_uso = uso_activo.id_uso", "", "");
            ArrayList resultado = this.database.EjecutaSelect();
            err.AddListaErrores(this.database.GetError().GetLista());
            if (resultado.Count > 0) {
                Hashtable fila = Utilidades.LeerArray(resultado);
                if (fila["sum_hect_equiparadas"].ToString().Length > 0) A_superficieEquivalenteGanadera = double.Parse(fila["sum_hect_equiparadas"].ToString());
                return true;
            } else {
                err.SetCodigo("IndicadorSuperficie-SetSuperficieEquivalenteGanadera-1");
                return false;
            }
        }

        ///superficie equivalente de los usos industriales
        public bool SetSuperficieEquivalenteIndustrial() {
            this.database.SetSelect("sum(hect_equiparadas)");
            // Same query shape as the livestock figure, over uso_industrial.
            this.database.SetFrom("uso_industrial inner join uso_activo on uso_industrial.id_uso = uso_activo.id_uso", "", "");
            ArrayList resultado = this.database.EjecutaSelect();
            err.AddListaErrores(this.database.GetError().GetLista());
            if (resultado.Count > 0) {
                Hashtable fila = Utilidades.LeerArray(resultado);
                if (fila["sum_hect_equiparadas"].ToString().Length > 0) A_superficieEquivalenteIndustrial = double.Parse(fila["sum_hect_equiparadas"].ToString());
                return true;
            } else {
                err.SetCodigo("IndicadorSuperficie-SetSuperficieEquivalenteIndustrial-1");
                return false;
            }
        }

        /// Superficie equivalente de los usos urbanos
        public bool SetSuperficieEquivalenteUrbana() {
            this.database.SetSelect("sum(hect_equiparadas)");
            // Same query shape again, over uso_urbano.
            this.database.SetFrom("uso_urbano inner join uso_activo on uso_urbano.id_uso = uso_activo.id_uso", "", "");
            ArrayList resultado = this.database.EjecutaSelect();
            err.AddListaErrores(this.database.GetError().GetLista());
            if (resultado.Count > 0) {
                Hashtable fila = Utilidades.LeerArray(resultado);
                if (fila["sum_hect_equiparadas"].ToString().Length > 0) A_superficieEquivalenteUrbana = double.Parse(fila["sum_hect_equiparadas"].ToString());
                return true;
            } else {
                err.SetCodigo("IndicadorSuperficie-SetSuperficieEquivalenteUrbana-1");
                return false;
            }
        }

        /// Superficie equivalente de la comunidad de regantes que es la suma de las superficies equivalentes de los usos urbanos + usos ganaderos + usos industriales
        public bool SetSuperficieEquivalenteComunidad() {
            this.database.SetSelect("suma_ganadero + suma_industrial + suma_urbano");
            // Starts from every active uso and left-joins the three use tables, so a use missing
            // from a table contributes NULL there; COALESCE turns a category with no rows into 0
            // so the outer addition does not become NULL. Example: 3 ha livestock, no industrial
            // rows, 2 ha urban gives 3 + 0 + 2 = 5.
            string froms = "(SELECT COALESCE(SUM(uso_ganadero.hect_equiparadas),0) as suma_ganadero, COALESCE(SUM(uso_industrial.hect_equiparadas),0) as suma_industrial, COALESCE(SUM(uso_urbano.hect_equiparadas),0) as suma_urbano from uso inner join uso_activo on uso.id = uso_activo.id_uso left join uso_ganadero on uso.id = uso_ganadero.id_uso left join uso_industrial on uso.id = uso_industrial.id_uso left join uso_urbano on uso.id = uso_urbano.id_uso";
            // Closes the derived table under the alias suma_superficies, which the outer select
            // reads its three columns from.
            froms += ") as suma_superficies";
            this.database.SetFrom(froms, "", "");
            ArrayList resultado = this.database.EjecutaSelect();
            err.AddListaErrores(this.database.GetError().GetLista());
            if (resultado.Count > 0) {
                Hashtable fila = Utilidades.LeerArray(resultado);
                // The key is the select expression with each " + " read as three underscores,
                // giving suma_ganadero___suma_industrial___suma_urbano.
                if (fila["suma_ganadero___suma_industrial___suma_urbano"].ToString().Length > 0) A_superficieEquivalenteComunidad = double.Parse(fila["suma_ganadero___suma_industrial___suma_urbano"].ToString());
                return true;
            } else {
                err.SetCodigo("IndicadorSuperficie-SetSuperficieEquivalenteComunidad-1");
                return false;
            }
        }

        /// <summary>
        /// Limpiar los datos del indicador que vienen de la BD
        /// </summary>
        public void CleanIndicadorSuperficie() {
            // Resetting all nine figures keeps a query that returns an empty value from leaving
            // behind a figure from an earlier load.
            this.A_superficieComunidad = 0;
            this.A_superficieComunidadPlenoDerecho = 0;
            this.A_superficieComunidadRiegoPrecario = 0;
            this.A_superficieEquivalenteComunidad = 0;
            this.A_superficieEquivalenteGanadera = 0;
            this.A_superficieEquivalenteIndustrial = 0;
            this.A_superficieEquivalenteUrbana = 0;
            this.A_superficieEnRiegoCultivos = 0;
            this.A_superficiePrecarioCultivos = 0;
        }
        #endregion

        #region serializacion

        protected IndicadorSuperficie(SerializationInfo info, StreamingContext context) {
        }
        /// <summary>
        /// The runtime lets this method run only for callers holding SerializationFormatter
        /// permission.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
            // Values are stored under names without the A_ prefix, so any reader must use these
            // exact keys.
            info.AddValue("SuperficieComunidad", A_superficieComunidad);
            info.AddValue("SuperficieComunidadPlenoDerecho", A_superficieComunidadPlenoDerecho);
            info.AddValue("SuperficieComunidadRiegoPrecario", A_superficieComunidadRiegoPrecario);

            info.AddValue("SuperficieEnRiegoCultivos", A_superficieEnRiegoCultivos);
            info.AddValue("SuperficiePrecarioCultivos", A_superficiePrecarioCultivos);

            info.AddValue("SuperficieEquivalenteComunidad", A_superficieEquivalenteComunidad);
            info.AddValue("SuperficieEquivalenteGanadera", A_superficieEquivalenteGanadera);
            info.AddValue("SuperficieEquivalenteIndustrial", A_superficieEquivalenteIndustrial);
            info.AddValue("SuperficieEquivalenteUrbana", A_superficieEquivalenteUrbana);

            // err is written alongside the figures, so its own type must also be serializable for
            // the formatter to succeed.
            info.AddValue("Error", err);
        }

        #endregion
    }
}
