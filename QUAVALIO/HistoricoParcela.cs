using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;
using QUAVALIO;


namespace QUAVALIO
{
    [Serializable()]
    public class HistoricoParcela : CapaNegocioBase, ISerializable
    {
        private static readonly ILog _logger = LogManager.GetLogger("HistoricoParcela");

        //DECLARACION DE ATRIBUTOS

        private  int? A_Id = null;
        private  string A_IdCatastral = "";
        private  string A_ReganteOld = "";
        private string A_ReganteNew = "";
        private string A_Tipo = "";
        private double A_Superficie = 0;
        /// <summary>
        /// Defaults to the construction time. There is no setter; only loading from a row changes
        /// it.
        /// </summary>
        private DateTime A_fecha = DateTime.Now;



        //Constructor de la clase
        public HistoricoParcela()
        {
        }

        //Inicializa los parámetros de la clase
        private void InitParameters()
        {
        }

        //Asigna el id del histórico de parcela
        public bool SetId(int? id)
        {
            // Setters do no checks and always return true.
            A_Id = id;
            return true;
        }

        //Obtiene el id del histórico de parcela
        public int? GetId()
        {
            return A_Id;
        }

        /// <summary>
        /// Asigna el codigo catastral.
        /// </summary>
        /// <param name="codCatastro">codigo catstrastral.</param>
        /// <returns>True si es correcto.</returns>
        public bool SetIdCatastral(string codCatastro)
        {
            A_IdCatastral = codCatastro;
            return true;
        }

        /// <summary>
        /// Obtiene el codigo catastral.
        /// </summary>
        /// <returns>>codigo catstrastral.</returns>
        public string GetIdCatastral()
        {
            return A_IdCatastral;
        }

        /// <summary>
        /// Asigna el regante de la parcela antes de la modificacion.
        /// </summary>
        /// <param name="regante">regante.</param>
        /// <returns>True si es correcto.</returns>
        public bool SetReganteOld(string regante)
        {
            A_ReganteOld = regante;
            return true;
        }

        /// <summary>
        /// Obtiene el regante de la parcela antes de la modificacion.
        /// </summary>
        /// <returns>regante.</returns>
        public string GetReganteOld()
        {
            return A_ReganteOld;
        }

        /// <summary>
        /// Asigna el regante de la parcela despues de la modificacion.
        /// </summary>
        /// <param name="regante">regante.</param>
        /// <returns>True si es correcto.</returns>
        public bool SetReganteNew(string regante)
        {
            A_ReganteNew = regante;
            return true;
        }

        /// <summary>
        /// Obtiene el regante de la parcela despues de la modificacion.
        /// </summary>
        /// <returns>regante.</returns>
        public string GetReganteNew()
        {
            return A_ReganteNew;
        }

        /// <summary>
        /// Asigna el Tipo de regante.
        /// </summary>
        /// <param name="tipo">Tipo.</param>
        /// <returns>True si es correcto.</returns>
        public bool SetTipo(string tipo)
        {
            A_Tipo = tipo;
            return true;
        }

        /// <summary>
        /// Obtiene el Tipo de regante.
        /// </summary>
        /// <returns>Tipo.</returns>
        public string GetTipo()
        {
            return A_Tipo;
        }

        /// <summary>
        /// Asigna la superficie de la parcela.
        /// </summary>
        /// <param name="superficie">superficie.</param>
        /// <returns>True si es correcto.</returns>
        public bool SetSuperficie(double superficie)
        {
            A_Superficie = superficie;
            return true;
        }

        /// <summary>
        /// Obtiene la superficie de la parcela.
        /// </summary>
        /// <returns>superficie.</returns>
        public double GetSuperficie()
        {
            return A_Superficie;
        }

        /// <summary>
        /// Obtiene la fecha del cambio.
        /// </summary>
        /// <returns>fecha.</returns>
        public DateTime GetFecha()
        {
            return A_fecha;
        }

        /// <summary>
        /// Obtiene la fecha del cambio.
        /// </summary>
        /// <returns>fecha.</returns>
        public string GetFechaString()
        {
            return A_fecha.ToShortDateString();
        }

        protected HistoricoParcela(SerializationInfo info, StreamingContext context)
        {
        }
        /// <summary>
        /// Serializa el objeto HistoricoParcela.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The serialization keys are not the setter names: the old and new irrigators go out
            // as ReganteAnterior and ReganteNuevo.
            info.AddValue("Id", A_Id);
            info.AddValue("IdCatastral", A_IdCatastral);
            info.AddValue("ReganteAnterior", A_ReganteOld);
            info.AddValue("ReganteNuevo", A_ReganteNew);
            // The serialized Tipo is the readable label from TipoExtendido, not the stored
            // four-letter code, so the serialized form cannot be mapped back to the code. For
            // example, "prop" becomes "Propietario" and any unmatched code becomes "Desconocido".
            info.AddValue("Tipo", TipoExtendido(A_Tipo));
            info.AddValue("Superficie", A_Superficie);
            // Only the short date is serialized, formatted with the current culture, so the time
            // of day is dropped.
            info.AddValue("Fecha", A_fecha.ToShortDateString());
        }

        /// <summary>
        /// Guarda el las modificaciones hechas en la parcela.
        /// </summary>
        /// <returns>True si es correcto.</returns>
        public bool SaveHistoricoParcela()
        {
            // A null Id means the row has not been stored yet, so it is inserted. Any other Id
            // updates the existing row.
            if (this.A_Id == null)
            {
                database.SetInsert("historico_parcelas");
                // Fecha is not in the column list, so the in-memory A_fecha is never written on
                // insert or update.
                database.SetInsertCampos("id_catastral, regante_anterior, regante_actual, tipo_regante, superficie");

                // The values must follow the column order above. The cadastral code goes through
                // ComprobarNulo with no quotes added here. The three texts are quoted here, with
                // their single quotes doubled.
                string columnas = Utilidades.ComprobarNulo(this.A_IdCatastral)
                    + ",'" + EscaparTexto(A_ReganteOld)
                    + "','" + EscaparTexto(A_ReganteNew)
                    + "','" + EscaparTexto(A_Tipo)
                    + "'," + Utilidades.ConvertirFloatDB(this.A_Superficie);

                database.SetInsertValores(columnas);

                // EjecutaInsert yields the new id, or -1 on failure. On failure Id is put back to
                // null so a later save tries the insert again.
                A_Id = database.EjecutaInsert();
                if (A_Id == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    A_Id = null;
                    return false;
                }
            }
            else
            {
                // An update only runs if the row still exists. Otherwise the save fails with an
                // error code and nothing is written.
                if (ExisteHistoricoParcela(A_Id))
                {
                    database.SetUpdate("historico_parcelas");
                    string modificaciones = "id_catastral = "
                        + Utilidades.ComprobarNulo(this.A_IdCatastral)
                        + ", regante_anterior = '" + EscaparTexto(A_ReganteOld)
                        + "', regante_actual = '" + EscaparTexto(A_ReganteNew)
                        + "', tipo_regante = '" + EscaparTexto(A_Tipo);

                    // Superficie goes unquoted, in the form ConvertirFloatDB produces.
                    modificaciones += "', superficie = " + Utilidades.ConvertirFloatDB(this.A_Superficie);

                    database.SetModificaciones(modificaciones);

                    // The Id comes from an int, so it is concatenated without quotes.
                    database.SetWhere("id = " + A_Id);

                    if (database.EjecutaUpdate() == -1)
                    {
                        err.AddListaErrores(database.GetError().GetLista());
                        return false;
                    }
                }
                else {
                    err.SetCodigo("EstadoMoroso-SaveEstadoMoroso-2");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Duplica las comillas simples de un valor de texto.
        /// </summary>
        /// <param name="valor">Valor de texto.</param>
        /// <returns>Valor con las comillas duplicadas.</returns>
        private static string EscaparTexto(string valor)
        {
            // A null value stays null, and string concatenation turns it into an empty text.
            // Example: a'b becomes a''b, which keeps the value inside its SQL literal.
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Obtiene el tipo extendido de regante.
        /// </summary>
        /// <returns>Tipo de regante.</returns>
        private string TipoExtendido(string value)
        {
            // Maps the stored four-letter code to its label. Null, empty or unknown codes all fall
            // to the default, "Desconocido".
            string aux = "";
            switch (value)
            {
                case "prop":
                    aux = "Propietario";
                    break;
                case "arre":
                    aux = "Arrendatario";
                    break;
                case "agua":
                    aux = "Pag. Agua";
                    break;
                case "gast":
                    aux = "Pag. Gastos";
                    break;
                case "todo":
                    aux = "Prop. y Pagadores";
                    break;
                case "borr":
                    aux = "Parcela Borrada";
                    break;
                case "part":
                    aux = "Dividir Uso";
                    break;
                case "unir":
                    aux = "Unir Usos";
                    break;
                default:
                    aux = "Desconocido";
                    break;
            }
            return aux;

        }
        /// <summary>
        /// Indica si existe un histórico de parcela con ese id en la base de datos
        /// </summary>
        /// <returns>True si existe.</returns>
        private bool ExisteHistoricoParcela(int? id)
        {
            if (id != null)
            {
                // Here the id is compared as a quoted literal, unlike the unquoted "id = " used in
                // the load and update paths.
                return ExisteHistoricoParcelaByWhere("id = '" + id + "'");
            }
            return false;
        }

        /// <summary>
        /// Indica si existe un histórico de parcela con un determinado filtro en la base de datos
        /// </summary>
        /// <param name="where">Where del filtro.</param>
        /// <returns>True si existe.</returns>
        private bool ExisteHistoricoParcelaByWhere(string where)
        {
            database.SetSelect("id");
            database.SetFrom("historico_parcelas", "", "");
            database.SetWhere(where);
            return Utilidades.TieneElementos(database.EjecutaSelect());
        }

        /// <summary>
        /// Carga un histórico de parcela haciendo un select con un filtro.
        /// </summary>
        /// <param name="where">where del filtro.</param>
        /// <returns>True si todo es correcto.</returns>
        private bool LoadHistoricoParcelaByWhere(string where)
        {
            database.SetSelect("id, id_catastral, regante_anterior, regante_actual, tipo_regante, superficie, fecha");
            database.SetFrom("historico_parcelas", "", "");
            database.SetWhere(where);
            LoadHistoricoParcela(Utilidades.LeerArray(database.EjecutaSelect()));
            // Any database errors from the select are added to err. The method still returns true,
            // so callers must look at err.
            err.AddListaErrores(database.GetError().GetLista());
            return true;
        }

        /// <summary>
        /// Carga un histórico de parcela indicando el código catastral.
        /// </summary>
        /// <param name="id_catastro">Código catastral.</param>
        /// <returns>True si todo es correcto.</returns>
        public bool LoadHistoricoParcela(string id_catastro)
        {
            // The cadastral code is matched exactly after its quotes are doubled. The existence
            // check runs first so that a missing code reports its own error code.
            string where = "id_catastral ='" + EscaparTexto(id_catastro) + "'";
            if (ExisteHistoricoParcelaByWhere(where))
            {
                return LoadHistoricoParcelaByWhere(where);
            }
            err.SetCodigo("HistoricoParcela-LoadHistoricoParcela-string-1");
            return false;
        }

        /// <summary>
        /// Carga un histórico de parcela indicando su Id.
        /// </summary>
        /// <param name="id">Id del histórico de parcela.</param>
        /// <returns>True si todo es correcto.</returns>
        public bool LoadHistoricoParcela(int? id)
        {
            // A null id reports error -2. An id with no row reports -1.
            if (id != null)//Si el valor pasado como parametro no es nulo
            {
                if (ExisteHistoricoParcela(id))
                {//Comprueba que exite-> LoadHistoricoParcelaByWhere
                    return LoadHistoricoParcelaByWhere("id = " + id);
                }
                err.SetCodigo("HistoricoParcela-LoadHistoricoParcela-int?-1");
                return false;
            }
            else
            {
                err.SetCodigo("HistoricoParcela-LoadHistoricoParcela-int?-2");
                return false;
            }
        }

        /// <summary>
        /// Carga una serie de valores en el histórico de parcela.
        /// </summary>
        /// <param name="datos">Listado de valores.</param>
        /// <returns>True si todo es correcto.</returns>
        public bool LoadHistoricoParcela(Hashtable datos)
        {
            _logger.Debug("LOAD HISTORICO PARCELAS");
            // Fields and err are cleared first, so nothing from a previous load or failed save
            // survives.
            CleanHistoricoParcela();
            // Every key must be present: a missing key makes ToString throw. int.Parse throws on a
            // non-numeric id.
            A_Id = int.Parse(datos["id"].ToString());
            A_IdCatastral = datos["id_catastral"].ToString();
            A_ReganteNew = datos["regante_actual"].ToString();
            A_ReganteOld = datos["regante_anterior"].ToString();
            A_Tipo = datos["tipo_regante"].ToString();
            // double.Parse and DateTime.Parse use the current culture, so the decimal separator
            // and date order must match it.
            A_Superficie = double.Parse(datos["superficie"].ToString());
            A_fecha = DateTime.Parse(datos["fecha"].ToString());
            return true;
        }

        /// <summary>
        /// Limpia los valores del histórico de parcela.
        /// </summary>
        public void CleanHistoricoParcela()
        {
            A_Id = null;
            A_IdCatastral = "";
            A_ReganteNew = "";
            A_ReganteOld = "";
            A_Tipo = "";
            A_Superficie = 0;
            // Clearing sets the date to now, not to a sentinel, so a cleared object cannot be told
            // apart by its date.
            A_fecha = DateTime.Now;
            //Limpia el registro de errores.
            err.Clean();
        }

        /// <summary>
        /// Elimina un histórico de parcela en la base de datos.
        /// </summary>
        public bool DeleteHistoricoParcela()
        {
            // Without an Id there is no row to target, so only the error code is set.
            if (A_Id != null)
            {
                database.SetDelete("historico_parcelas");
                database.SetWhere("id = " + A_Id);
                database.EjecutaDelete();
                // After the delete the object is cleared, Id included, so a later save would
                // insert a new row.
                CleanHistoricoParcela();
                return true;
            }
            err.SetCodigo("HistoricoParcela-DeleteHistoricoParcela-1");
            return false;
        }
    }
}
