/*
 * Keeps one row of the factura table in nullable fields, loads it by id, number, user plus billing
 * run, a user's highest number or a caller's hashtable, and stores it with an update or a
 * transaction-queued insert. The first constructor reads size and decimal limits from
 * Factura_conf.xml into static fields that two setters check. GenerarFacturaElectronica builds a
 * Facturae graph in A_facturaE from user, billing, community, bank and cost data,
 * SaveFacturaElectronica writes it as XML to the temp path, and FirmarFacturaElectronica signs
 * that file, so these three run in that order.
 */
namespace QUAVALIO
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using System.Runtime.Serialization;
    using System.Security;
    using System.Xml.Serialization;

    using FirmaXadesNet;
    using FirmaXadesNet.Crypto;
    using FirmaXadesNet.Signature;
    using FirmaXadesNet.Signature.Parameters;

    using log4net;
    using log4net.Appender;
    using log4net.Util;

    /// <summary>
    /// Uses the database and err members inherited from CapaNegocioBase. The public Load, Save and
    /// Set methods report the outcome as a bool, and on failure they leave a code such as
    /// "Factura-SaveFactura-2" on err rather than throwing. Parsing inside EscribirAtributos and
    /// GenerarFacturaElectronica can still throw.
    /// </summary>
    [Serializable]
    public class Factura : CapaNegocioBase, ISerializable
    {
        // Traza log4net
        private static readonly ILog _logger = LogManager.GetLogger("Factura");

        /// <summary>
        /// SeleccionarFila accepts a query result only when it has exactly this many rows. Zero
        /// rows and duplicate rows for the same key both fail.
        /// </summary>
        private const int filas_seleccionadas = 1;

        /// <summary>
        /// The static limits are shared by every instance and stay null until the first constructor
        /// runs InitParameters. Each numeric column has a pair of limits: a total size and a
        /// decimal part.
        /// </summary>
        private static int? A_consumoTotal_tamanyo = null;
        private static int? A_consumoTotal_pDecimal = null;

        /// <summary>
        /// SetImporteConsumo checks against this pair, and SetConsumoTotal checks against the
        /// consumo_total pair above.
        /// </summary>
        private static int? A_importeConsumo_tamanyo = null;
        private static int? A_importeConsumo_pDecimal = null;

        private static int? A_importeGasto_tamanyo = null;
        private static int? A_importeGasto_pDecimal = null;

        private static int? A_totalFactura_tamanyo = null;
        private static int? A_totalFactura_pDecimal = null;

        /// <summary>
        /// Set once all eight limits are loaded, so constructors after the first skip reading the
        /// XML file.
        /// </summary>
        private static Boolean check_init = false;

        /// <summary>
        /// Null until GenerarFacturaElectronica fills it. SaveFacturaElectronica serializes
        /// whatever this holds, so generation must come first.
        /// </summary>
        private Facturae A_facturaE;

        private ArrayList listaConsumoUsoContador = new ArrayList();

        /// <summary>
        /// A null id means the row is not stored yet, and SaveFactura relies on this to choose
        /// between insert and update.
        /// </summary>
        private int? A_id = null;
        private int? A_idFacturacion = null;
        private int? A_idUsuario = null;

        private int? A_numero = null;
        private double? A_consumoTotal = null;
        private double? A_importeConsumo = null;
        private double? A_importeGasto = null;
        private double? A_totalFactura = null;

        /// <summary>
        /// When set, ConsultaBD and Actualizar hand their queries to AddQueryToTransaccion with
        /// this number instead of running them directly. Insertar opens a new transaction and
        /// stores its number here, and callers can read it back with GetNumTransaccion for
        /// EjecutaTransaccion.
        /// </summary>
        private int? A_numTransaccion = null;

        /// <summary>
        /// Unlike the nullable fields, these four fall back to 0 and false when a loaded row leaves
        /// their column empty.
        /// </summary>
        private double A_iva = 0;
        private int A_porcentaje = 0;
        private Boolean A_usuario_con_email = false;
        private Boolean A_enviada_email = false;

        public Factura()
        {
            // Runs on every construction, but the check_init flag limits the file reads to the
            // first instance.
            this.InitParameters();
        }

        private void InitParameters()
        {
            string file_name = "Factura_conf.xml";

            // The eight limits below are read from the same file in pairs of column section and
            // setting, tamanyo and parteDecimal.
            if (check_init == false)
            {
                // Cargar ValoresConfiguracion
                A_consumoTotal_tamanyo = Utilidades.GetVariableXml(file_name, "consumo_total", "tamanyo");
                A_consumoTotal_pDecimal = Utilidades.GetVariableXml(file_name, "consumo_total", "parteDecimal");

                A_importeConsumo_tamanyo = Utilidades.GetVariableXml(file_name, "importe_consumo", "tamanyo");
                A_importeConsumo_pDecimal = Utilidades.GetVariableXml(file_name, "importe_consumo", "parteDecimal");

                A_importeGasto_tamanyo = Utilidades.GetVariableXml(file_name, "importe_gasto", "tamanyo");
                A_importeGasto_pDecimal = Utilidades.GetVariableXml(file_name, "importe_gasto", "parteDecimal");

                A_totalFactura_tamanyo = Utilidades.GetVariableXml(file_name, "total_factura", "tamanyo");
                A_totalFactura_pDecimal = Utilidades.GetVariableXml(file_name, "total_factura", "parteDecimal");

                // Check_init is true now
                check_init = true;
            }

        }

        /// <summary>
        /// Gives "-3" for a null id, "-2" when no row has that id, and "-1" when the lookup finds a
        /// number of rows other than one or a value fails to parse. Existe and ConsultaBD each run
        /// the same select, so a successful load costs two queries.
        /// </summary>
        public bool LoadFactura(Nullable<int> id)
        {
            // Clears the amounts, number, foreign keys, email flags and err first, so a failed
            // load does not leave values from an earlier invoice behind.
            this.CleanFactura();

            if (id == null)
            {
                err.SetCodigo("Factura-LoadFactura-int?-3");
                return false;
            }

            // A transaction number left over from earlier use is not cleared by CleanFactura. In
            // that case both this check and the following ConsultaBD go through
            // AddQueryToTransaccion.
            if (this.Existe(id))
            {
                ArrayList lista_query = this.ConsultaBD(id);

                if (this.SeleccionarFila(lista_query))
                {
                    return true;
                }
                else
                {
                    err.SetCodigo("Factura-LoadFactura-int?-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("Factura-LoadFactura-int?-2");
                return false;
            }
        }

        /// <summary>
        /// Looks the invoice up by its numero column instead of its id. Text that is not an integer
        /// gets the same "-2" code as an unknown number.
        /// </summary>
        public bool LoadFactura(string numFactura)
        {
            ArrayList lista_query = new ArrayList();

            this.CleanFactura();

            int numeroFactura;
            // The WHERE text is built from the parsed int, not from the raw string. For example, "
            // 0042" parses to 42 and produces "numero = 42".
            if (!int.TryParse(numFactura, out numeroFactura))
            {
                err.SetCodigo("Factura-LoadFactura-int?-2");
                return false;
            }

            // The column list matches the one in Seleccionar, and EscribirAtributos reads its
            // values by these same twelve names, so a column added here also needs handling there.
            database.SetSelect("id, consumo_total, importe_consumo, importe_gasto, numero, total_factura, id_facturacion, id_usuario, iva, porcentaje, usuario_con_email, enviada_email");
            database.SetFrom("factura", "", "");
            database.SetWhere(" numero = " + numeroFactura.ToString());

            // Runs directly through EjecutaSelect even when A_numTransaccion is set, unlike
            // ConsultaBD.
            lista_query = database.EjecutaSelect();
            // Several rows with the same numero pass this check but then fail in SeleccionarFila,
            // which gives "-1" rather than "-2".
            if (lista_query.Count > 0)
            {
                if (this.SeleccionarFila(lista_query))
                {
                    return true;
                }
                else
                {
                    err.SetCodigo("Factura-LoadFactura-int?-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("Factura-LoadFactura-int?-2");
                return false;
            }
        }


        /// <summary>
        /// Finds the invoice of one user within one billing run. It uses the same select, the same
        /// one-row rule and the same error codes as the number lookup.
        /// </summary>
        public bool LoadFactura(int idUsuario, int idFacturacion)
        {
            ArrayList lista_query = new ArrayList();

            this.CleanFactura();
            database.SetSelect("id, consumo_total, importe_consumo, importe_gasto, numero, total_factura, id_facturacion, id_usuario, iva, porcentaje, usuario_con_email, enviada_email");
            database.SetFrom("factura", "", "");
            database.SetWhere(" id_usuario = " + idUsuario.ToString() + " AND id_facturacion = " + idFacturacion.ToString());

            lista_query = database.EjecutaSelect();
            if (lista_query.Count > 0)
            {
                if (this.SeleccionarFila(lista_query))
                {
                    return true;
                }
                else
                {
                    err.SetCodigo("Factura-LoadFactura-int?-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("Factura-LoadFactura-int?-2");
                return false;
            }
        }

        /// <summary>
        /// Loads the invoice with the highest numero for the user. For example, if the user has
        /// invoices 7, 12 and 9, the descending order with the appended "limit 1" returns only 12.
        /// Error codes match the other loaders.
        /// </summary>
        public bool LoadUltimaFacturaUsuario(int idUsuario)
        {
            ArrayList lista_query = new ArrayList();

            this.CleanFactura();
            database.SetSelect("id, consumo_total, importe_consumo, importe_gasto, numero, total_factura, id_facturacion, id_usuario, iva, porcentaje, usuario_con_email, enviada_email");
            database.SetFrom("factura", "", "");
            database.SetWhere(" id_usuario = " + idUsuario.ToString());
            database.SetOrderBy(" numero DESC limit 1");

            lista_query = database.EjecutaSelect();
            if (lista_query.Count > 0)
            {
                if (this.SeleccionarFila(lista_query))
                {
                    return true;
                }
                else
                {
                    err.SetCodigo("Factura-LoadFactura-int?-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("Factura-LoadFactura-int?-2");
                return false;
            }
        }

        /// <summary>
        /// Fills the fields from a caller-supplied hashtable with no database access. The keys are
        /// the same as the select columns. Nothing here catches exceptions, so a missing mandatory
        /// key or text that will not parse throws out of this method.
        /// </summary>
        public bool LoadFactura(Hashtable hash_valores)
        {
            this.CleanFactura();

            if (EscribirAtributos(hash_valores))
            {
                return true;
            }
            else
            {
                err.SetCodigo("Factura-LoadFactura-1");
                return false;
            }
        }

        /// <summary>
        /// Turns a raw query result into field values. It accepts only a result with exactly
        /// filas_seleccionadas rows. Any exception while reading or parsing is caught and becomes
        /// false, which the Load methods report as code "-1".
        /// </summary>
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                if (lista_query.Count == filas_seleccionadas)
                {
                    Hashtable lista_nueva;

                    // EscribirAtributos then reads the converted row by column name.
                    lista_nueva = Utilidades.LeerArray(lista_query);

                    // Escribimos los atributos a partir de la hash de valores
                    if (EscribirAtributos(lista_nueva))
                    {
                        return true;
                    }

                    return false;
                }
                else  //Si no se encuentra la factura seleccionada, o se encuentran mas de una con el mismo identificador devolvemos error.
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The id is always parsed, while each other column is assigned only when its text is
        /// non-empty, so an empty column leaves the field as CleanFactura left it. A key missing
        /// from the hashtable returns null, and ToString on null throws NullReferenceException.
        /// double.Parse follows the current culture's decimal separator.
        /// </summary>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            // The id is mandatory. An empty id text throws FormatException, which SeleccionarFila
            // turns into false.
            A_id = int.Parse(hash_valores["id"].ToString());
            if (hash_valores["consumo_total"].ToString().Length > 0)
            {
                A_consumoTotal = double.Parse(hash_valores["consumo_total"].ToString());
            }

            if (hash_valores["importe_consumo"].ToString().Length > 0)
            {
                A_importeConsumo = double.Parse(hash_valores["importe_consumo"].ToString());
            }

            if (hash_valores["importe_gasto"].ToString().Length > 0)
            {
                A_importeGasto = double.Parse(hash_valores["importe_gasto"].ToString());
            }

            if (hash_valores["total_factura"].ToString().Length > 0)
            {
                A_totalFactura = double.Parse(hash_valores["total_factura"].ToString()); ;
            }

            if (hash_valores["numero"].ToString().Length > 0)
            {
                A_numero = int.Parse(hash_valores["numero"].ToString());
            }

            if (hash_valores["id_usuario"].ToString().Length > 0)
            {
                A_idUsuario = int.Parse(hash_valores["id_usuario"].ToString());
            }

            if (hash_valores["id_facturacion"].ToString().Length > 0)
            {
                A_idFacturacion = int.Parse(hash_valores["id_facturacion"].ToString());
            }

            if (hash_valores["iva"].ToString().Length > 0)
            {
                A_iva = double.Parse(hash_valores["iva"].ToString());
            }

            if (hash_valores["porcentaje"].ToString().Length > 0)
            {
                A_porcentaje = int.Parse(hash_valores["porcentaje"].ToString());
            }

            // The two email flags are optional keys checked with ContainsKey. Boolean.Parse
            // accepts "True" or "false" in any case, but text such as "1" or "t" throws
            // FormatException.
            if (hash_valores.ContainsKey("usuario_con_email")) A_usuario_con_email = Boolean.Parse(hash_valores["usuario_con_email"].ToString());

            if (hash_valores.ContainsKey("enviada_email")) A_enviada_email = Boolean.Parse(hash_valores["enviada_email"].ToString());

            // Always returns true, so failures appear only as exceptions from the parsing above.
            return true;
        }

        /// <summary>
        /// Null until a load succeeds or Insertar stores the id returned for the new row.
        /// </summary>
        public int? GetId()
        {
            return A_id;
        }

        public double? GetConsumoTotal()
        {
            return A_consumoTotal;
        }

        public double? GetImporteConsumo()
        {
            return A_importeConsumo;
        }

        public double? GetImporteGasto()
        {
            return A_importeGasto;
        }

        public double? GetTotalFactura()
        {
            return A_totalFactura;
        }

        public int? GetNumero()
        {
            return A_numero;
        }

        public int? GetUsuario()
        {
            return A_idUsuario;
        }

        public int? GetFacturacion()
        {
            return A_idFacturacion;
        }

        public double GetIva()
        {
            return A_iva;
        }

        public Boolean GetUsuarioConEmail()
        {
            return A_usuario_con_email;
        }

        public Boolean GetEnviadaEmail()
        {
            return A_enviada_email;
        }

        public int GetPorcentaje()
        {
            return A_porcentaje;
        }

        /// <summary>
        /// Holds the transaction that Insertar opened. A caller passes it to EjecutaTransaccion to
        /// run the queued insert.
        /// </summary>
        public int? GetNumTransaccion()
        {
            return A_numTransaccion;
        }

        /// <summary>
        /// Chooses the write path from A_id. A null id inserts. An id whose row exists updates, or
        /// gives "-1" if the update fails. An id with no row gives "-2" and inserts nothing, so a
        /// caller wanting a fresh row after a delete must call SetId(null) first. A failed insert
        /// gives "-3".
        /// </summary>
        public bool SaveFactura()
        {
            if (A_id != null)
            {
                // Goes through the pending transaction when A_numTransaccion is set, so it can see
                // a row queued earlier in that transaction.
                if (Existe(A_id))
                {
                    if (this.Actualizar())
                    {
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("Factura-SaveFactura-1");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("Factura-SaveFactura-2");
                    return false;
                }
            }
            else
            {
                if (this.Insertar())
                {
                    return true;
                }
                else
                {
                    err.SetCodigo("Factura-SaveFactura-3");
                    return false;
                }
            }
        }

        /// <summary>
        /// Writes eight columns of the row identified by A_id. The iva, porcentaje and
        /// enviada_email columns are not part of this update and keep their stored values.
        /// </summary>
        private bool Actualizar()
        {
            database.SetUpdate("factura");

            // Each nullable value passes through the database or Utilidades helpers, which turn it
            // into query text.
            string modificaciones = "importe_consumo = " + database.DoubleToNumeric(A_importeConsumo);
            modificaciones = modificaciones + ", consumo_total = " + database.DoubleToNumeric(A_consumoTotal);
            modificaciones = modificaciones + ", importe_gasto = " + database.DoubleToNumeric(A_importeGasto);
            modificaciones = modificaciones + ", total_factura = " + database.DoubleToNumeric(A_totalFactura);
            modificaciones = modificaciones + ", numero = " + Utilidades.ComprobarNulo(A_numero);
            modificaciones = modificaciones + ", id_usuario = " + Utilidades.ComprobarClaveAjena(A_idUsuario);
            modificaciones = modificaciones + ", id_facturacion = " + Utilidades.ComprobarClaveAjena(A_idFacturacion);
            // Concatenating the bool produces "True" or "False" in the SET text.
            modificaciones = modificaciones + ", usuario_con_email = " + A_usuario_con_email;

            database.SetModificaciones(modificaciones);

            database.SetWhere("id = " + A_id);

            // With a pending transaction the update is handed to that transaction. Without one it
            // runs at once. In both cases -1 signals failure.
            if (A_numTransaccion != null)
            {
                // Converts the nullable to an int by way of its text. This branch only runs when
                // the value is non-null, so the parse always has digits.
                object result = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));

                if (int.Parse(result.ToString()) == -1)
                {
                    // Copies the database layer's error list into err so the caller can see the
                    // cause behind the SaveFactura code.
                    this.err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }
            else
            {
                if (database.EjecutaUpdate() == -1)
                {
                    this.err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Recomputes the email flag from the linked user before inserting. A value set through
        /// SetUsuarioConEmail is overwritten, and it stays false when the user cannot be loaded or
        /// has an empty email.
        /// </summary>
        private bool Insertar()
        {
            string valores;
            object insert_id;

            // Comprobar email usuario asociado
            A_usuario_con_email = false;
            Usuario usu = new Usuario();
            if (usu.LoadUsuario(A_idUsuario, "id"))  // Si encuentra usuario recuperado es Local
            {
                string email = usu.GetEmail();
                if (email.Length > 0)
                {
                    A_usuario_con_email = true;
                }
            }

            database.SetInsert("factura");
            // The values string below must follow this column order. Like the update, the insert
            // leaves out iva, porcentaje and enviada_email.
            database.SetInsertCampos("importe_consumo, consumo_total, importe_gasto, total_factura, numero, id_usuario, id_facturacion, usuario_con_email");

            valores = database.DoubleToNumeric(A_importeConsumo) + "," + database.DoubleToNumeric(A_consumoTotal);
            valores = valores + "," + database.DoubleToNumeric(A_importeGasto) + "," + database.DoubleToNumeric(A_totalFactura);
            valores = valores + "," + Utilidades.ComprobarNulo(A_numero) + "," + Utilidades.ComprobarClaveAjena(A_idUsuario);
            valores = valores + "," + Utilidades.ComprobarClaveAjena(A_idFacturacion);
            valores = valores + "," + A_usuario_con_email;

            // Opens a new transaction and keeps its number in A_numTransaccion, so later
            // ConsultaBD and Actualizar calls on this object join it and the caller can run it
            // with EjecutaTransaccion.
            A_numTransaccion = database.AddTransaccion();
            database.SetInsertValores(valores);
            insert_id = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));

            // The returned object is read as the new row id, with -1 meaning failure.
            A_id = int.Parse(insert_id.ToString());

            if (A_id == -1)
            {
                this.err.AddListaErrores(database.GetError().GetLista());
                // Resetting the id to null makes a retried SaveFactura take the insert path again
                // instead of looking for a row that was never created.
                A_id = null;
                return false;
            }

            return true;

        }

        /// <summary>
        /// Deletes the row for A_id. An unknown id gives "-2" and a failed delete gives "-1" along
        /// with the database errors. The delete runs through EjecutaDelete even when a transaction
        /// number is set.
        /// </summary>
        public bool DeleteFactura()
        {
            if (this.Existe(A_id))
            {
                ArrayList lista_arr = this.ConsultaBD(A_id);

                database.SetDelete("factura");
                database.SetWhere("id = " + A_id);

                if (database.EjecutaDelete() == -1)
                {
                    this.err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("Factura-DeleteFactura-1");
                    return false;
                }
                else
                {
                    // CleanFactura leaves A_id set, so a later SaveFactura on this object finds no
                    // row and fails with "-2" unless SetId(null) is called.
                    this.CleanFactura();
                    return true;
                }
            }
            else
            {
                err.SetCodigo("Factura-DeleteFactura-2");
                return false;
            }
        }

        /// <summary>
        /// Not validated and always returns true. The same holds for SetId, SetImporteGasto,
        /// SetTotalFactura and the int, double and bool setters further down.
        /// </summary>
        public bool SetNumero(Nullable<int> numero)
        {
            A_numero = numero;

            return true;
        }

        public bool SetId(Nullable<int> id)
        {
            A_id = id;

            return true;
        }

        /// <summary>
        /// Accepts the value only if Utilidades.ComprobarFormatoNumerico passes it against the
        /// consumo_total size and decimal limits. On rejection the old value stays and code
        /// "Factura-SetConsumoTotal-1" is set.
        /// </summary>
        public bool SetConsumoTotal(Nullable<double> consumoTotal)
        {
            if (Utilidades.ComprobarFormatoNumerico(consumoTotal, A_consumoTotal_tamanyo, A_consumoTotal_pDecimal))
            {
                A_consumoTotal = consumoTotal;
                return true;
            }
            else
            {
                err.SetCodigo("Factura-SetConsumoTotal-1");
                return false;
            }
        }

        /// <summary>
        /// Validates a copy rounded to two decimals but stores the unrounded value. For example,
        /// 12.3456 is checked as 12.35 and stored as 12.3456. A null argument throws
        /// InvalidOperationException at .Value before any check runs.
        /// </summary>
        public bool SetImporteConsumo(Nullable<double> importeConsumo)
        {
            if (Utilidades.ComprobarFormatoNumerico(Math.Round(importeConsumo.Value, 2), A_importeConsumo_tamanyo, A_importeConsumo_pDecimal))
            {
                A_importeConsumo = importeConsumo;
                return true;
            }
            else
            {
                err.SetCodigo("Factura-SetImporteConsumo-1");
                return false;
            }
        }

        public bool SetImporteGasto(Nullable<double> importeGasto)
        {
            A_importeGasto = importeGasto;
            return true;
        }

        public bool SetTotalFactura(Nullable<double> totalFactura)
        {
            A_totalFactura = totalFactura;
            return true;
        }

        /// <summary>
        /// Rejects null and keeps the previous user id, because the link to a user is needed by
        /// Insertar and by electronic invoice generation.
        /// </summary>
        public bool SetUsuario(Nullable<int> idUsuario)
        {
            if (idUsuario.HasValue)
            {
                A_idUsuario = idUsuario;
                return true;
            }
            else
            {
                err.SetCodigo("Factura-SetUsuario-1");
                return false;
            }
        }

        /// <summary>
        /// Same rule as SetUsuario: a null billing run is refused and the old value stays.
        /// </summary>
        public bool SetFacturacion(Nullable<int> idFacturacion)
        {
            if (idFacturacion.HasValue)
            {
                A_idFacturacion = idFacturacion;
                return true;
            }
            else
            {
                err.SetCodigo("Factura-SetFacturacion-1");
                return false;
            }
        }

        public bool SetPorcentaje(int value)
        {
            A_porcentaje = value;
            return true;
        }

        public bool SetIva(double value)
        {
            A_iva = value;
            return true;
        }

        public bool SetUsuarioConEmail(Boolean value)
        {
            A_usuario_con_email = value;
            return true;
        }

        public bool SetEnviadaEmail(Boolean value)
        {
            A_enviada_email = value;
            return true;
        }

        /// <summary>
        /// Lets a caller share an open transaction with this object, so its ConsultaBD and
        /// Actualizar queries are added to it.
        /// </summary>
        public bool SetNumTransaccion(Nullable<int> numTransaccion)
        {
            A_numTransaccion = numTransaccion;
            return true;
        }

        /// <summary>
        /// Any non-zero row count counts as existing, so duplicate ids still return true here. The
        /// stricter one-row check happens only in SeleccionarFila.
        /// </summary>
        private bool Existe(Nullable<int> id)
        {
            ArrayList lista_query = this.ConsultaBD(id);

            if (lista_query.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Selects the row with the given id, through the pending transaction when A_numTransaccion
        /// is set and directly otherwise. On the transaction path the returned object is cast to
        /// ArrayList.
        /// </summary>
        private ArrayList ConsultaBD(Nullable<int> id)
        {
            ArrayList lista_query = new ArrayList();

            // The database object is shared by all queries of this instance, so select and from
            // are set again before each lookup.
            this.Seleccionar();
            database.SetWhere("id = " + id);

            if (A_numTransaccion != null)
            {
                object result = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));

                lista_query = (ArrayList)result;
            }
            else
            {
                lista_query = database.EjecutaSelect();
            }

            // Database errors are appended to err on every call, including successful ones.
            this.err.AddListaErrores(database.GetError().GetLista());

            return lista_query;
        }

        private void Seleccionar()
        {
            database.SetSelect("id, consumo_total, importe_consumo, importe_gasto, numero, total_factura, id_facturacion, id_usuario, iva, porcentaje, usuario_con_email, enviada_email");
            database.SetFrom("factura", "", "");
        }

        /// <summary>
        /// Leaves A_id, A_iva, A_porcentaje, A_numTransaccion and A_facturaE as they were. Only the
        /// nine fields below and err are reset.
        /// </summary>
        public void CleanFactura()
        {
            A_numero = null;
            A_consumoTotal = null;
            A_importeConsumo = null;
            A_importeGasto = null;
            A_totalFactura = null;
            A_idFacturacion = null;
            A_idUsuario = null;
            A_usuario_con_email = false;
            A_enviada_email = false;
            err.Clean();
        }

        /// <summary>
        /// Runs the queued queries of the given transaction. A null argument turns into "" through
        /// ToString, and int.Parse("") throws FormatException.
        /// </summary>
        public bool EjecutaTransaccion(Nullable<int> numTransaccion)
        {
            return database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
        }

        protected Factura(SerializationInfo info, StreamingContext context)
        {
        }

        /// <summary>
        /// Writes fourteen named values, including err, so err's type must also be serializable for
        /// the formatter to succeed. A_facturaE is not part of the serialized state.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Lo que se serializa
            info.AddValue("Id", A_id);
            info.AddValue("ConsumoTotal", A_consumoTotal);
            info.AddValue("ImporteConsumo", A_importeConsumo);
            info.AddValue("ImporteGasto", A_importeGasto);
            info.AddValue("Numero", A_numero);
            info.AddValue("TotalFactura", A_totalFactura);
            info.AddValue("Facturacion", A_idFacturacion);
            info.AddValue("Usuario", A_idUsuario);
            info.AddValue("Iva", A_iva);
            info.AddValue("Porcentaje", A_porcentaje);
            info.AddValue("UsuarioConEmail", A_usuario_con_email);
            info.AddValue("EnviadaEmail", A_enviada_email);
            info.AddValue("Error", err);
            info.AddValue("Transaccion", A_numTransaccion);
        }

        /// <summary>
        /// Returns the highest numero across all invoices, read back under the key "max_numero". It
        /// returns 0 when the query finds no rows or the value is empty, for example on an empty
        /// table. Database errors are added to err.
        /// </summary>
        public int GetUltimoNumeroFactura()
        {
            int numero = 0;

            ArrayList lista_query = new ArrayList();

            database.SetSelect("max(numero)");
            database.SetFrom("factura", "", "");

            lista_query = database.EjecutaSelect();

            this.err.AddListaErrores(database.GetError().GetLista());

            if (lista_query.Count > 0)
            {
                Hashtable lista_nueva;

                lista_nueva = Utilidades.LeerArray(lista_query);
                if (lista_nueva["max_numero"].ToString().Length > 0)
                {
                    numero = int.Parse(lista_nueva["max_numero"].ToString());
                }
            }

            return numero;
        }

        /// <summary>
        /// Builds the whole Facturae document in memory and always returns true. Errors surface as
        /// exceptions. It needs A_id, A_idUsuario, A_idFacturacion and A_totalFactura set, because
        /// .Value on any of them while null throws InvalidOperationException.
        /// </summary>
        public Boolean GenerarFacturaElectronica()
        {
            _logger.Info("Dentro del método GenerarFacturaElectronica");
            // Obter datos de la comunidad

            _logger.Debug("Recuperando datos del Usuario de la factura");
            Usuario usu = new Usuario();  // Datos de Usuario
            // The new Usuario created on the line above is replaced by the one loaded through
            // UsuarioManager together with its FACe data.
            usu = (Usuario)new UsuarioManager().LoadUsuarioByIdWithFACe(A_idUsuario.Value);
            _logger.Debug("Cargar Datos de Facturacion");
            Facturacion fac = new Facturacion();
            // The result of LoadFacturacion is not checked, and the dates read from fac later are
            // parsed with DateTime.Parse.
            fac.LoadFacturacion(this.A_idFacturacion);

            // Inicializar objeto de facturae
            _logger.Debug("Crear Objeto Facturae");
            A_facturaE = new Facturae();

            // Rellenar nodo FileHeader
            _logger.Debug("Rellenar FileHeader Facturae");
            A_facturaE.FileHeader = new FileHeaderType();

            _logger.Debug("Rellenar FileHeader Facturae A");
            A_facturaE.FileHeader.SchemaVersion = SchemaVersionType.Item32;
            _logger.Debug("Rellenar FileHeader Facturae B");
            A_facturaE.FileHeader.Modality = ModalityType.I;
            _logger.Debug("Rellenar FileHeader Facturae C");
            A_facturaE.FileHeader.InvoiceIssuerType = InvoiceIssuerTypeType.EM;
            _logger.Debug("Rellenar FileHeader Facturae D");

            // FileHeader: Batch
            BatchType batch = new BatchType();

            // FileHeader: Batch: Código de identificación de la remesa
            batch.BatchIdentifier = usu.GetNif() + this.A_numero + System.DateTime.Now.ToString("yyddMMHHmmss");
            // Matches the single invoice placed in Invoices at the end of this method.
            batch.InvoicesCount = 1;  // Actualmente es una factura

            _logger.Debug("Rellenar FileHeader Facturae E");
            // The batch identifier above joins the user's NIF, the invoice number and a timestamp
            // laid out as two-digit year, day, month, hour, minute and second. A null number adds
            // nothing to it.
            A_facturaE.FileHeader.Batch = batch;

            _logger.Debug("Amount para Totales FileHeader Facturae");
            AmountType importeTotales = new AmountType();
            _logger.Debug("Amount Totales con el nuevo tipo de dos decimales double");
            // A single AmountType instance is shared by the three batch totals, so all three
            // always carry A_totalFactura.
            importeTotales.TotalAmount = new DoubleTwoDecimalType(Convert.ToDouble(this.A_totalFactura.Value));
            A_facturaE.FileHeader.Batch.TotalInvoicesAmount = importeTotales;
            A_facturaE.FileHeader.Batch.TotalOutstandingAmount = importeTotales;
            A_facturaE.FileHeader.Batch.TotalExecutableAmount = importeTotales;
            A_facturaE.FileHeader.Batch.InvoiceCurrencyCode = CurrencyCodeType.EUR;  // Por ahora solo Euros

            _logger.Debug("Cargar Datos de Comunidad");
            Comunidad com = new Comunidad();
            // The community supplies the seller side: its NIF, its name as both corporate and
            // trade name, and its address.
            com.LoadComunidad();

            // Rellenar Seccion de Parties
            // SellerParty
            _logger.Debug("Seccion SellerParty");
            BusinessType sellerParty = new BusinessType();

            _logger.Debug("Seccion SellerParty A");
            sellerParty.TaxIdentification = new TaxIdentificationType();
            // The seller is always written as a legal, resident entity.
            sellerParty.TaxIdentification.PersonTypeCode = PersonTypeCodeType.J;  // Juridica
            _logger.Debug("Seccion SellerParty B");
            sellerParty.TaxIdentification.ResidenceTypeCode = ResidenceTypeCodeType.R;
            _logger.Debug("Seccion SellerParty C");
            sellerParty.TaxIdentification.TaxIdentificationNumber = com.GetNif();

            _logger.Debug("Seccion LegalEnitity");
            LegalEntityType legalEntity = new LegalEntityType();
            legalEntity.CorporateName = com.GetNombre();
            legalEntity.TradeName = com.GetNombre();

            // Sección: AddressType
            _logger.Debug("Generando tipo AddressType para SellerParty");
            AddressType addressSellerType = new AddressType();
            addressSellerType.Address = com.GetDomicilio();
            addressSellerType.PostCode = com.GetCodigoPostal().GetCodigo();
            addressSellerType.Town = com.GetMunicipio().GetNombre();
            addressSellerType.Province = com.GetMunicipio().GetProvincia().GetNombre();

            addressSellerType.CountryCode = (CountryType)191;  // Por ahora solo España
            legalEntity.Item = addressSellerType;
            sellerParty.Item = legalEntity;

            _logger.Debug("Asignar objeto a SellerParty");
            A_facturaE.Parties = new PartiesType();
            A_facturaE.Parties.SellerParty = sellerParty;

            // BuyerParty
            _logger.Debug("Creando objeto BusinessType");
            BusinessType buyerParty = new BusinessType();
            // TaxIdentification
            _logger.Debug("Asignar valor TaxIdentification");
            buyerParty.TaxIdentification = new TaxIdentificationType();
            //   Seccion centros administrativas
            if (usu.GetAdministracion())
            {
                buyerParty.TaxIdentification.PersonTypeCode = PersonTypeCodeType.J;  // Juridica por ser administración
            }
            else
            {
                buyerParty.TaxIdentification.PersonTypeCode = PersonTypeCodeType.F;
            }
            buyerParty.TaxIdentification.ResidenceTypeCode = ResidenceTypeCodeType.U;
            buyerParty.TaxIdentification.TaxIdentificationNumber = usu.GetNif();

            _logger.Debug("Comprobar si el usuario es Administracion");
            // An administration buyer gets three administrative centres built from its FACe units.
            if (usu.GetAdministracion())
            {
                UsuarioFACe unidadT = usu.GetUnidadTramitadora();
                // Each centre object is created before its null check, so a missing unit still
                // leaves an empty centre in its slot.
                AdministrativeCentreType centroT = new AdministrativeCentreType();
                if (unidadT != null)
                {
                    _logger.Debug("Asignar Unidad Tramitadora");
                    centroT.CentreCode = unidadT.GetCodigo();
                    centroT.RoleTypeCode = RoleTypeCodeType.Item03;
                    centroT.RoleTypeCodeSpecified = true;
                    centroT.Name = "Unidad Tramitadora";
                    AddressType dir1 = new AddressType();
                    dir1.Address = unidadT.GetDireccion();
                    dir1.PostCode = unidadT.GetCP();
                    dir1.Town = unidadT.GetPoblacion();
                    dir1.Province = unidadT.GetProvincia();
                    dir1.CountryCode = (CountryType)191;  // Por ahora solo España
                    centroT.Item = dir1;
                }
                UsuarioFACe oficinaC = usu.GetOficinaContable();
                AdministrativeCentreType centroC = new AdministrativeCentreType();
                if (oficinaC != null)
                {
                    _logger.Debug("Asignar Oficina Contable");
                    centroC.CentreCode = oficinaC.GetCodigo();
                    centroC.RoleTypeCode = RoleTypeCodeType.Item01;
                    centroC.RoleTypeCodeSpecified = true;
                    centroC.Name = "Oficina Contable";
                    AddressType dir2 = new AddressType();
                    dir2.Address = oficinaC.GetDireccion();
                    dir2.PostCode = oficinaC.GetCP();
                    dir2.Town = oficinaC.GetPoblacion();
                    dir2.Province = oficinaC.GetProvincia();
                    dir2.CountryCode = (CountryType)191;  // Por ahora solo España
                    centroC.Item = dir2;
                }
                UsuarioFACe organoG = usu.GetOrganoGestor();
                AdministrativeCentreType centroG = new AdministrativeCentreType();
                if (organoG != null)
                {
                    _logger.Debug("Asignar Organo Gestor");
                    centroG.CentreCode = organoG.GetCodigo();
                    centroG.RoleTypeCode = RoleTypeCodeType.Item02;
                    centroG.RoleTypeCodeSpecified = true;
                    centroG.Name = "Organo Gestor";
                    AddressType dir3 = new AddressType();
                    dir3.Address = organoG.GetDireccion();
                    dir3.PostCode = organoG.GetCP();
                    dir3.Town = organoG.GetPoblacion();
                    dir3.Province = organoG.GetProvincia();
                    dir3.CountryCode = (CountryType)191;  // Por ahora solo España
                    centroG.Item = dir3;
                }
                _logger.Debug("Asignar Valores de Centros Administrativos");
                // The array always holds three entries in the order processing unit, accounting
                // office, managing body, whichever of them had data.
                AdministrativeCentreType[] centros = new AdministrativeCentreType[3];
                centros[0] = centroT;
                centros[1] = centroC;
                centros[2] = centroG;
                buyerParty.AdministrativeCentres = centros;
                // An administration buyer is named by Apellido1 as both corporate and trade name,
                // with the user's own address.
                LegalEntityType legalEntityA = new LegalEntityType();
                legalEntityA.CorporateName = usu.GetApellido1();
                legalEntityA.TradeName = usu.GetApellido1();

                // Sección: AddressType
                AddressType addressType = new AddressType();
                addressType.Address = usu.GetCalleNumero();
                addressType.PostCode = usu.GetCodigoPostal();
                addressType.Town = usu.GetMunicipio().GetNombre();
                addressType.Province = usu.GetMunicipio().GetProvincia().GetNombre();

                addressType.CountryCode = (CountryType)191;  // Por ahora solo España
                legalEntityA.Item = addressType;
                _logger.Debug("Asignar BuyerParty Administrative");
                A_facturaE.Parties.BuyerParty = buyerParty;
                A_facturaE.Parties.BuyerParty.Item = legalEntityA;
            }
            else  // No es administracion
            {
                // Comprobamos si es Persona Fisica o Juridica para escribirlo en el tipo que corresponde
                // Si apellido2 es menor que 1 entonces es juridica
                if (usu.GetApellido2().Length > 0)  // Es persona fisica
                {
                    // A non-empty second surname is what marks an individual. Otherwise the buyer
                    // is written as a legal entity named by Apellido1.
                    IndividualType individualType = new IndividualType();
                    individualType.Name = usu.GetNombre();
                    individualType.FirstSurname = usu.GetApellido1();
                    individualType.SecondSurname = usu.GetApellido2();
                    // Sección: AddressType
                    AddressType addressType = new AddressType();
                    addressType.Address = usu.GetCalleNumero();
                    addressType.PostCode = usu.GetCodigoPostal();
                    addressType.Town = usu.GetMunicipio().GetNombre();
                    addressType.Province = usu.GetMunicipio().GetProvincia().GetNombre();

                    addressType.CountryCode = (CountryType)191;  // Por ahora solo España
                    individualType.Item = addressType;
                    _logger.Debug("Asignar BuyerParty Individual");
                    A_facturaE.Parties.BuyerParty = buyerParty;
                    A_facturaE.Parties.BuyerParty.Item = individualType;
                }
                else  // Es Juridica
                {
                    LegalEntityType legalTypeJ = new LegalEntityType();

                    legalTypeJ.CorporateName = usu.GetApellido1();
                    legalTypeJ.TradeName = usu.GetApellido1();

                    // Sección: AddressType
                    AddressType addressTypeJ = new AddressType();
                    addressTypeJ.Address = usu.GetCalleNumero();
                    addressTypeJ.PostCode = usu.GetCodigoPostal();
                    addressTypeJ.Town = usu.GetMunicipio().GetNombre();
                    addressTypeJ.Province = usu.GetMunicipio().GetProvincia().GetNombre();

                    addressTypeJ.CountryCode = (CountryType)191;  // Por ahora solo España
                    legalTypeJ.Item = addressTypeJ;
                    _logger.Debug("Asignar BuyerParty Juridica no Administrative");
                    A_facturaE.Parties.BuyerParty = buyerParty;
                    A_facturaE.Parties.BuyerParty.Item = legalTypeJ;
                }
            }


            // Seccion de Invoices
            _logger.Debug("Generar seccion Invoices");
            InvoiceType invoice = new InvoiceType();

            // Seccion Header
            _logger.Debug("Datos de InvoiceHeader");
            invoice.InvoiceHeader = new InvoiceHeaderType();
            // A null invoice number becomes an empty string here.
            invoice.InvoiceHeader.InvoiceNumber = this.A_numero.ToString();
            invoice.InvoiceHeader.InvoiceDocumentType = InvoiceDocumentTypeType.FC;
            invoice.InvoiceHeader.InvoiceClass = InvoiceClassType.OO;

            // Seccion de InvoiceIssueData
            _logger.Debug("Datos de InvoiceIssueData");
            invoice.InvoiceIssueData = new InvoiceIssueDataType();
            // The billing run's date strings are parsed with the current culture, and text that
            // does not parse throws FormatException.
            invoice.InvoiceIssueData.IssueDate = DateTime.Parse(fac.GetFechaEmision());
            invoice.InvoiceIssueData.InvoicingPeriod = new PeriodDates();
            invoice.InvoiceIssueData.InvoicingPeriod.StartDate = DateTime.Parse(fac.GetFechaInicio());
            invoice.InvoiceIssueData.InvoicingPeriod.EndDate = DateTime.Parse(fac.GetFechaFin());
            // The operation date is the moment of generation, not a date taken from the billing
            // run.
            invoice.InvoiceIssueData.OperationDate = DateTime.Now;  // Del momento actual ese año
            invoice.InvoiceIssueData.InvoiceCurrencyCode = CurrencyCodeType.EUR;
            invoice.InvoiceIssueData.TaxCurrencyCode = CurrencyCodeType.EUR;
            invoice.InvoiceIssueData.LanguageName = LanguageCodeType.es;

            // TaxesOutputs
            _logger.Debug("Escribiendo TaxOutputType");
            TaxOutputType taxOutputType = new TaxOutputType();
            // The invoice-level tax entry uses rate 0 and amount 0, with the whole total as the
            // taxable base.
            taxOutputType.TaxTypeCode = TaxTypeCodeType.Item01;  // IVA en texto no sujeto iva según manual facturae
            taxOutputType.TaxRate = new DoubleTwoDecimalType(Convert.ToDouble("0.00"));
            taxOutputType.TaxableBase = new AmountType();
            taxOutputType.TaxableBase.TotalAmount = new DoubleTwoDecimalType(Convert.ToDouble(this.A_totalFactura.Value));
            taxOutputType.TaxAmount = new AmountType();
            taxOutputType.TaxAmount.TotalAmount = new DoubleTwoDecimalType(Convert.ToDouble("0.00"));

            _logger.Debug("Asignar array impuestos");
            invoice.TaxesOutputs = new TaxOutputType[1];
            invoice.TaxesOutputs[0] = taxOutputType;

            // Sección totales de la factura
            _logger.Debug("Seccion InvoiceTotals");
            invoice.InvoiceTotals = new InvoiceTotalsType();
            // With discounts, surcharges, taxes and withholdings all 0, every total here equals
            // A_totalFactura.
            invoice.InvoiceTotals.TotalGrossAmount = new DoubleTwoDecimalType(Convert.ToDouble(this.A_totalFactura.Value));
            invoice.InvoiceTotals.TotalGeneralDiscounts = new DoubleTwoDecimalType(Convert.ToDouble("0.00"));
            invoice.InvoiceTotals.TotalGeneralDiscountsSpecified = true;
            invoice.InvoiceTotals.TotalGeneralSurcharges = new DoubleTwoDecimalType(Convert.ToDouble("0.00"));
            invoice.InvoiceTotals.TotalGeneralSurchargesSpecified = true;
            invoice.InvoiceTotals.TotalGrossAmountBeforeTaxes = new DoubleTwoDecimalType(Convert.ToDouble(this.A_totalFactura.Value));
            invoice.InvoiceTotals.TotalTaxOutputs = new DoubleTwoDecimalType(Convert.ToDouble("0.00"));
            invoice.InvoiceTotals.TotalTaxesWithheld = new DoubleTwoDecimalType(Convert.ToDouble("0.00"));
            invoice.InvoiceTotals.InvoiceTotal = new DoubleTwoDecimalType(Convert.ToDouble(this.A_totalFactura.Value));
            invoice.InvoiceTotals.TotalOutstandingAmount = new DoubleTwoDecimalType(Convert.ToDouble(this.A_totalFactura.Value));
            invoice.InvoiceTotals.TotalExecutableAmount = new DoubleTwoDecimalType(Convert.ToDouble(this.A_totalFactura.Value));

            // Seccion de ListItems con Detalle de la Facturación
            _logger.Debug("Seccion InvoiceLines");

            // Sección de InvoiceLines, no puede haber una factura sin items usar List para separar por tipos todas las lineas y luego sumar
            List<InvoiceLineType> listItems = new List<InvoiceLineType>();

            // Lines are collected in a fixed order that the XML keeps: concessions, meters,
            // proportional consumption expenses, special use expenses, then user expenses. A null
            // array from either of the first two sources skips that source.
            FacturacionConcesiones[] listaConcesionF = this.GetListaConcesionesFactura();
            _logger.Debug("Recuperado concesiones factura");
            if (listaConcesionF != null)
            {
                _logger.Debug("Hay concesiones Factura");
                for (int i1 = 0; i1 < listaConcesionF.Length; i1++)
                {
                    FacturacionConcesiones concesion = listaConcesionF[i1];
                    InvoiceLineType concesionLinea = new InvoiceLineType();
                    concesionLinea.ItemDescription = concesion.GetTipoUso();
                    concesionLinea.Quantity = (double)new DoubleOneDecimalType(Convert.ToDouble(concesion.GetConsumo()));
                    concesionLinea.UnitOfMeasure = UnitOfMeasureType.Item33;  // Seleccionado m3
                    concesionLinea.UnitOfMeasureSpecified = true;
                    concesionLinea.UnitPriceWithoutTax = new DoubleSixDecimalType(Convert.ToDouble(concesion.GetPrecio()));
                    concesionLinea.TotalCost = new DoubleSixDecimalType(Convert.ToDouble(concesion.GetImporte()));
                    concesionLinea.GrossAmount = new DoubleSixDecimalType(Convert.ToDouble(concesion.GetImporte()));
                    concesionLinea.TaxesOutputs = new InvoiceLineTypeTax[1];
                    // Every line gets a single zero-rate tax entry with the line amount as its
                    // base. It is built by GetTaxesOutputsInvoiceLines.
                    concesionLinea.TaxesOutputs[0] = this.GetTaxesOutputsInvoiceLines(new DoubleTwoDecimalType(concesion.GetImporte()));
                    concesionLinea.SpecialTaxableEvent = this.GetSpecialTaxableEvent();
                    listItems.Add(concesionLinea);
                }
            }

            FacturacionContadores[] listaContadorF = this.GetListaContadoresFactura();
            _logger.Debug("Recuperado contadores factura");
            if (listaContadorF != null)
            {
                _logger.Debug("Hay contadores Factura");
                for (int i1 = 0; i1 < listaContadorF.Length; i1++)
                {
                    FacturacionContadores contador = listaContadorF[i1];
                    InvoiceLineType contadorLinea = new InvoiceLineType();
                    contadorLinea.ItemDescription = contador.GetTipoUso();
                    // Meter lines are built the same way as concession lines, with m3 as the unit.
                    contadorLinea.Quantity = (double)new DoubleOneDecimalType(Convert.ToDouble(contador.GetConsumo()));
                    contadorLinea.UnitOfMeasure = UnitOfMeasureType.Item33;  // Seleccionado m3
                    contadorLinea.UnitOfMeasureSpecified = true;
                    contadorLinea.UnitPriceWithoutTax = new DoubleSixDecimalType(Convert.ToDouble(contador.GetPrecio()));
                    contadorLinea.TotalCost = new DoubleSixDecimalType(Convert.ToDouble(contador.GetImporte()));
                    contadorLinea.GrossAmount = new DoubleSixDecimalType(Convert.ToDouble(contador.GetImporte()));
                    contadorLinea.TaxesOutputs = new InvoiceLineTypeTax[1];
                    contadorLinea.TaxesOutputs[0] = this.GetTaxesOutputsInvoiceLines(new DoubleTwoDecimalType(contador.GetImporte()));
                    contadorLinea.SpecialTaxableEvent = this.GetSpecialTaxableEvent();
                    listItems.Add(contadorLinea);
                }
            }

            // Gastos proporcionales de aplicación especial al consumo
            ArrayList gtoConsumo = this.GetGastosProporcionalesConsumo();
            _logger.Debug("Recuperado gastos proporcionales consumo");
            // Each entry is a hashtable read by the keys nombre, consumo, precio and total, and
            // the text is parsed with the current culture.
            if (gtoConsumo.Count > 0)
            {
                _logger.Debug("Hay gastos proporcionales consumo");
                for (int i1 = 0; i1 < gtoConsumo.Count; i1++)
                {
                    Hashtable lista_nueva;  // esta es para cargar un nodo gasto especial por consumo
                    lista_nueva = (Hashtable)gtoConsumo[i1];

                    InvoiceLineType listaLinea = new InvoiceLineType();
                    listaLinea.ItemDescription = lista_nueva["nombre"].ToString();
                    listaLinea.Quantity = (double)new DoubleOneDecimalType(double.Parse(lista_nueva["consumo"].ToString()));
                    listaLinea.UnitOfMeasure = UnitOfMeasureType.Item33;  // Seleccionado m3
                    listaLinea.UnitOfMeasureSpecified = true;
                    // The stored price is divided by 1000, so a precio of 1.5 becomes a unit price
                    // of 0.0015.
                    listaLinea.UnitPriceWithoutTax = new DoubleSixDecimalType(double.Parse(lista_nueva["precio"].ToString()) / 1000);  // Lo paso a litros el precio consumo
                    listaLinea.TotalCost = new DoubleSixDecimalType(double.Parse(lista_nueva["total"].ToString()));
                    listaLinea.GrossAmount = new DoubleSixDecimalType(double.Parse(lista_nueva["total"].ToString())); ;
                    listaLinea.TaxesOutputs = new InvoiceLineTypeTax[1];
                    listaLinea.TaxesOutputs[0] = this.GetTaxesOutputsInvoiceLines(new DoubleTwoDecimalType(double.Parse(lista_nueva["total"].ToString())));
                    listaLinea.SpecialTaxableEvent = this.GetSpecialTaxableEvent();
                    listItems.Add(listaLinea);
                }
            }

            // Hacer los Gastos espaciales de uso
            FacturacionGastoUsoManager factGUM = new FacturacionGastoUsoManager();
            // The empty second argument is passed as the selection to
            // GetGastosEspecialesFacturacionBySel.
            ArrayList listaGUso = factGUM.GetGastosEspecialesFacturacionBySel(this.A_idFacturacion.Value, "");
            _logger.Debug("Recuperado Gastos especiales de uso " + listaGUso.Count);
            if (listaGUso.Count > 0)
            {
                for (int i1 = 0; i1 < listaGUso.Count; i1++)
                {
                    _logger.Debug("Hay gastos especiales de uso");
                    Hashtable item = (Hashtable)listaGUso[i1];
                    // Each special expense is looked up for this user by its id and payer type.
                    // The result is read by position: entries 0 and 1 form the description, 2 is
                    // the quantity, 3 the unit price and 4 the total. A non-empty result therefore
                    // needs at least five entries.
                    ArrayList listaIGU = this.GetGastosUsos(factGUM, int.Parse(item["id"].ToString()), item["tipo_pagador"].ToString());
                    if (listaIGU.Count > 0)
                    {
                        InvoiceLineType listaLinea = new InvoiceLineType();
                        listaLinea.ItemDescription = listaIGU[0].ToString() + " " + listaIGU[1].ToString();
                        listaLinea.Quantity = (double)new DoubleOneDecimalType(double.Parse(listaIGU[2].ToString()));  // Cantidad
                        listaLinea.UnitOfMeasure = UnitOfMeasureType.Item05;  // Seleccionado otros
                        listaLinea.UnitOfMeasureSpecified = true;
                        listaLinea.UnitPriceWithoutTax = new DoubleSixDecimalType(double.Parse(listaIGU[3].ToString()));
                        listaLinea.TotalCost = new DoubleSixDecimalType(double.Parse(listaIGU[4].ToString()));
                        listaLinea.GrossAmount = new DoubleSixDecimalType(double.Parse(listaIGU[4].ToString())); ;
                        listaLinea.TaxesOutputs = new InvoiceLineTypeTax[1];
                        listaLinea.TaxesOutputs[0] = this.GetTaxesOutputsInvoiceLines(new DoubleTwoDecimalType(double.Parse(listaIGU[4].ToString())));
                        listaLinea.SpecialTaxableEvent = this.GetSpecialTaxableEvent();
                        listItems.Add(listaLinea);
                    }
                }
            }

            // Recuperar Gastos de uso de usuario si tuviéramos
            ArrayList gtoUsuario = this.GetGastosUsuario();
            _logger.Debug("Recuperado Gastos de usuario");
            if (gtoUsuario.Count > 0)
            {
                _logger.Debug("Hay Gastos de usuario");
                for (int i1 = 0; i1 < gtoUsuario.Count; i1++)
                {
                    // User expense rows are read by the gasto_aplicacion_usuario_ keys for
                    // concept, quantity, price and total, and use the "other" unit code.
                    Hashtable lista_nueva;  // esta es para cargar un nodo gasto de usuario
                    lista_nueva = (Hashtable)gtoUsuario[i1];

                    InvoiceLineType listaLinea = new InvoiceLineType();
                    listaLinea.ItemDescription = lista_nueva["gasto_aplicacion_usuario_concepto"].ToString();
                    listaLinea.Quantity = (double)new DoubleOneDecimalType(double.Parse(lista_nueva["gasto_aplicacion_usuario_cantidad"].ToString()));
                    listaLinea.UnitOfMeasure = UnitOfMeasureType.Item05;  // Seleccionado otros
                    listaLinea.UnitOfMeasureSpecified = true;
                    listaLinea.UnitPriceWithoutTax = new DoubleSixDecimalType(double.Parse(lista_nueva["gasto_aplicacion_usuario_precio"].ToString()));
                    listaLinea.TotalCost = new DoubleSixDecimalType(double.Parse(lista_nueva["gasto_aplicacion_usuario_total"].ToString()));
                    listaLinea.GrossAmount = new DoubleSixDecimalType(double.Parse(lista_nueva["gasto_aplicacion_usuario_total"].ToString())); ;
                    listaLinea.TaxesOutputs = new InvoiceLineTypeTax[1];
                    listaLinea.TaxesOutputs[0] = this.GetTaxesOutputsInvoiceLines(new DoubleTwoDecimalType(double.Parse(lista_nueva["gasto_aplicacion_usuario_total"].ToString())));
                    listaLinea.SpecialTaxableEvent = this.GetSpecialTaxableEvent();
                    listItems.Add(listaLinea);
                }
            }

            // Asignar array de objectos InvoiceLines recorriendo la lista de todos los elementos
            _logger.Debug("Asignar ItemInvoiceLines recorriendo la lista de todos los elementos");
            // If no source produced any line, Items is an empty array rather than null.
            InvoiceLineType[] itemsFactura = new InvoiceLineType[listItems.Count];
            for (int i1 = 0; i1 < listItems.Count; i1++)
            {
                itemsFactura[i1] = listItems[i1];
            }
            invoice.Items = itemsFactura;

            // Seccion de como y cuanto pagar
            _logger.Debug("Seccion Detalles de Pago");
            // Payment details are written only for a positive total. A zero or negative total
            // leaves PaymentDetails unset.
            if (this.A_totalFactura.Value > 0.0)
            {
                InstallmentType pago = new InstallmentType();

                pago.InstallmentDueDate = DateTime.Parse(fac.GetFechaVencimiento());
                pago.InstallmentAmount = new DoubleTwoDecimalType(Convert.ToDouble(this.A_totalFactura.Value));
                pago.PaymentMeans = PaymentMeansType.Item04;  // 04	Adeudo en cuenta

                BancoComunidadManager banComM = new BancoComunidadManager();
                // The payment account is the community's principal bank account.
                BancoComunidad banCom = (BancoComunidad)banComM.GetBancoPrincipal();

                pago.AccountToBeCredited = new AccountType();
                pago.AccountToBeCredited.ItemElementName = ItemChoiceType.IBAN;

                // Joins the five account parts in this order with no separators.
                pago.AccountToBeCredited.Item = banCom.GetIban()
                                                + banCom.GetBanco().GetEntidad() + banCom.GetSucursal() + banCom.GetDigitoControl()
                                                + banCom.GetCuentaCorriente();

                invoice.PaymentDetails = new InstallmentType[1];
                invoice.PaymentDetails[0] = pago;

            }

            // Asignar Invoice al objeto Facturae
            _logger.Debug("Asignar Seccion Invoices");
            A_facturaE.Invoices = new InvoiceType[1];
            A_facturaE.Invoices[0] = invoice;
            return true;
        }

        /// <summary>
        /// Writes A_facturaE to the temp path as "face_" plus the invoice number plus a
        /// ddMMyyyy_HHmmss timestamp plus ".xml". For example, invoice 42 gives "face_42_" followed
        /// by the timestamp. It returns only the file name, and FirmarFacturaElectronica adds the
        /// temp path itself.
        /// </summary>
        public String SaveFacturaElectronica()
        {
            // Escribimos el fichero XML
            string idXml = "face_" + this.A_numero.ToString() + "_" + System.DateTime.Now.ToString("ddMMyyyy_HHmmss");
            string nombreFicheroXml = idXml + ".xml";
            string nombreXml = Utilidades.GetPathTmp() + nombreFicheroXml;
            XmlSerializer fichero = new XmlSerializer(typeof(Facturae));
            // FileMode.Create overwrites an existing file, so two saves of the same invoice within
            // one second share one file.
            FileStream file = new FileStream(nombreXml, FileMode.Create); ;
            fichero.Serialize(file, this.A_facturaE);
            file.Close();

            return idXml + ".xml";
        }

        /// <summary>
        /// Signs the XML named by fichero in the temp path, saves the result under the same name
        /// with ".xsig" appended, deletes the unsigned file and returns the new name without its
        /// path. ficheroOutput holds that bare name and ficheroOutPut the full path.
        /// </summary>
        public String FirmarFacturaElectronica(String fichero, X509Certificate2 certificate)
        {
            _logger.Debug("Entro en firmar fichero de factura electronica " + fichero);
            string pathFichero = Utilidades.GetPathTmp() + fichero;
            string ficheroOutput = fichero + ".xsig";
            string ficheroOutPut = Utilidades.GetPathTmp() + fichero + ".xsig";
            // Firma el documento
            _logger.Debug("Fichero facturae creado asignarle firma electrónica");
            XadesService sign = new XadesService();

            // Parámetros de firma
            SignatureParameters parameters = new SignatureParameters();
            // The signature policy is given as a fixed identifier and hash pair. The hash has to
            // match the policy document the identifier names.
            parameters.SignaturePolicyInfo = new SignaturePolicyInfo();
            parameters.SignaturePolicyInfo.PolicyIdentifier = "http://www.facturae.es/politica_de_firma_formato_facturae/politica_de_firma_formato_facturae_v3_1.pdf";
            parameters.SignaturePolicyInfo.PolicyHash = "Ohixl6upD6av8N7pEvDABhEL6hM="; // Este HASH está en politica de firma v.3.1, puede cambiar en futuras
            // Enveloped packaging puts the signature inside the signed XML document itself.
            parameters.SignaturePackaging = SignaturePackaging.ENVELOPED; // Firma enveloped dentro del propio fichero
            parameters.InputMimeType = "text/xml";
            parameters.SignerRole = new SignerRole();
            parameters.SignerRole.ClaimedRoles.Add("emisor");
            parameters.Signer = new Signer(certificate);

            // Abrir / Cerrar fichero
            using (FileStream fos = new FileStream(pathFichero, FileMode.Open))
            {
                // Firmar y guardar resultado
                _logger.Debug("Crear el nuevo fichero firma electrónica");
                // Signing reads from the open input stream, and the signed document is saved
                // before the using block closes it.
                SignatureDocument doc = sign.Sign(fos, parameters);
                doc.Save(ficheroOutPut);
            }

            // The unsigned file is deleted only after its stream has closed. If signing throws,
            // this line is not reached and the unsigned file stays in the temp path.
            File.Delete(pathFichero);
            return ficheroOutput;

        }

        /// <summary>
        /// Builds the per-line tax entry with rate 0, tax 0, equivalence surcharge 0 and surcharge
        /// amount 0. The given amount is the taxable base.
        /// </summary>
        private InvoiceLineTypeTax GetTaxesOutputsInvoiceLines(DoubleTwoDecimalType totalAmount)
        {
            InvoiceLineTypeTax taxOutputType = new InvoiceLineTypeTax();
            taxOutputType.TaxTypeCode = TaxTypeCodeType.Item01;  // IVA en texto no sujeto iva según manual facturae
            taxOutputType.TaxRate = new DoubleTwoDecimalType(Convert.ToDouble("0.00"));
            taxOutputType.TaxableBase = new AmountType();
            taxOutputType.TaxableBase.TotalAmount = totalAmount;
            taxOutputType.TaxAmount = new AmountType();
            taxOutputType.TaxAmount.TotalAmount = new DoubleTwoDecimalType(Convert.ToDouble("0.00"));
            taxOutputType.EquivalenceSurcharge = new DoubleTwoDecimalType(Convert.ToDouble("0.00"));
            taxOutputType.EquivalenceSurchargeSpecified = true;
            taxOutputType.EquivalenceSurchargeAmount = new AmountType();
            taxOutputType.EquivalenceSurchargeAmount.TotalAmount = new DoubleTwoDecimalType(Convert.ToDouble("0.00"));
            return taxOutputType;
        }

        /// <summary>
        /// Reads the reason text from Factura_conf.xml on every call, so an invoice with five lines
        /// reads the file five times.
        /// </summary>
        private SpecialTaxableEventType GetSpecialTaxableEvent()
        {
            string file = "Factura_conf.xml";
            _logger.Debug("Recuperar cadena de txt no sujeto iva");
            string textoNoSujetoIva = Utilidades.GetCadenaXml(file, "es", "TxtNoSujetoIva");
            _logger.Debug("Recuperada la cadena correctamente");

            SpecialTaxableEventType setCode = new SpecialTaxableEventType();
            setCode.SpecialTaxableEventCode = SpecialTaxableEventCodeType.Item02;
            setCode.SpecialTaxableEventReason = textoNoSujetoIva;
            return setCode;
        }

        /// <summary>
        /// Loads the concession lines of this invoice by A_id, ordered by tipo_uso. A null A_id
        /// throws at .Value.
        /// </summary>
        private FacturacionConcesiones[] GetListaConcesionesFactura()
        {
            // Recuperar concesiones ListaPadre
            ListaFacturacionConcesiones listaPadreFact = new ListaFacturacionConcesiones();
            listaPadreFact.SetWhere("id_factura = " + this.A_id.Value.ToString());
            listaPadreFact.SetOrderBy("tipo_uso");
            listaPadreFact.EjecutaSelect();
            FacturacionConcesiones[] usosConcesiones = new FacturacionConcesiones[0];
            usosConcesiones = listaPadreFact.LoadFacturacionConcesiones();

            return usosConcesiones;
        }

        /// <summary>
        /// Works the same way as the concession lookup, but for meter lines.
        /// </summary>
        private FacturacionContadores[] GetListaContadoresFactura()
        {
            // Recuperar contadores ListaPadre
            ListaFacturacionContadores listaPadreFact = new ListaFacturacionContadores();
            listaPadreFact.SetWhere("id_factura = " + this.A_id.Value.ToString());
            listaPadreFact.SetOrderBy("tipo_uso");
            listaPadreFact.EjecutaSelect();
            FacturacionContadores[] usosContadores = new FacturacionContadores[0];
            usosContadores = listaPadreFact.LoadFacturacionContadores();

            return usosContadores;
        }

        /// <summary>
        /// Fetches the proportional consumption expenses for this billing run and user as a list of
        /// hashtables.
        /// </summary>
        private ArrayList GetGastosProporcionalesConsumo()
        {
            // Gastos proporcionales de consumo
            FacturacionGastoDerramaManager factGDM = new FacturacionGastoDerramaManager();
            ArrayList logub = factGDM.GetGastosAplicacionPorGastoDerramaConsumo(this.A_idFacturacion.Value, this.A_idUsuario.Value);

            return logub;

        }

        /// <summary>
        /// Uses the manager passed in by the caller instead of creating a new one, and returns the
        /// positional list that the special use lines read.
        /// </summary>
        private ArrayList GetGastosUsos(FacturacionGastoUsoManager factGastoUsoM, int idGastoUso, string tipoPagador)
        {
            // Gastos especiales de uso aplicados al usuario
            ArrayList logub = factGastoUsoM.GetGastoEspecialUsoAplicadoUsuarioFacturacion(this.A_idFacturacion.Value, idGastoUso, tipoPagador, this.A_idUsuario.Value);

            return logub;
        }

        /// <summary>
        /// Fetches the user-specific expenses for this billing run and user. Both ids must be set,
        /// or .Value throws.
        /// </summary>
        private ArrayList GetGastosUsuario()
        {
            // Gastos especiales de usuario
            FacturacionGastoUsuarioManager factGUsuarioM = new FacturacionGastoUsuarioManager();
            ArrayList logub = factGUsuarioM.GetGastosAplicacionPorGastoEspecialUsuario(this.A_idFacturacion.Value, this.A_idUsuario.Value);

            return logub;
        }

    }
}
