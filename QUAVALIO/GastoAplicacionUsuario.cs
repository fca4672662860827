/*
 * Maps one row of the gasto_aplicacion_usuario table to an object and back. Loading fills the
 * private fields from a query row or a Hashtable, the setters check sizes read once from an XML
 * config, and saving picks an update or an insert depending on whether the id is set. Database
 * work goes through the inherited database helper, and failures are reported by returning false
 * and putting a code or an error list into the inherited err object. When a transaction number is
 * set, writes are only queued on that transaction and take effect after EjecutaTransaccion, or are
 * dropped by CancelaTransaccion, called with the same number. SaveAllUsuarios queues one row per
 * eligible user in a single insert-select.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;

namespace QUAVALIO
{
    [Serializable]
    public class GastoAplicacionUsuario : CapaNegocioBase, ISerializable
    {
        private static readonly ILog _logger = LogManager.GetLogger("GastoAplicacionUsuario");
        /// <summary>
        /// Column limits come from GastoAplicacionUsuario_conf.xml. They are static, so every
        /// instance shares them, and only the first constructor call in the process loads them (see
        /// check_init).
        /// </summary>
        private static int? A_concepto_tamanyo = null;
        private static int? A_precio_tamanyo = null;
        private static int? A_precio_pDecimal = null;
        private static int? A_total_tamanyo = null;
        private static int? A_total_pDecimal = null;
        private static bool check_init = false;
        private double? A_cantidad = null;
        /// <summary>
        /// A lookup by id must return exactly this many rows for SeleccionarFila to accept it, so
        /// zero rows and several rows both fail.
        /// </summary>
        private const int filas_seleccionadas = 1;
        private int? A_id = null;
        private int? A_idGastoEspecialUsuario = null;
        private int? A_idFactura = null;
        private string A_concepto = "";
        private double? A_precio = null;
        private double? A_total = null;
        /// <summary>
        /// Validation and writes use this user's GetId(), not A_id_usuario. A fresh empty Usuario
        /// means no user is set.
        /// </summary>
        private Usuario A_obj_usuario;
        /// <summary>
        /// Controls the sign of the total: when this is false, Insertar and Actualizar store the
        /// total negated. Loading always sets it to true.
        /// </summary>
        private bool A_cargo = false;
        /// <summary>
        /// When this is non-null, Insertar and Actualizar queue their statement on this transaction
        /// instead of running it at once.
        /// </summary>
        private int? A_numTransaccion = null;
        /// <summary>
        /// Holds the raw user id from the last loaded row; only serialization reads it.
        /// </summary>
        private int A_id_usuario = 0;


        public GastoAplicacionUsuario()
        {
            A_obj_usuario = new Usuario();
            InitParameters();
        }

        private void InitParameters()
        {
            String _xml = "GastoAplicacionUsuario_conf.xml";
            // check_init is static, so a second instance skips the XML reads and uses the values
            // the first one stored.
            if (!check_init)
            {
                //	INICIALIZO LOS PARÁMETROS
                A_concepto_tamanyo = Utilidades.GetVariableXml(_xml, "concepto", "tamanyo");
                A_precio_tamanyo = Utilidades.GetVariableXml(_xml, "precio", "tamanyo");
                A_precio_pDecimal = Utilidades.GetVariableXml(_xml, "precio", "parteDecimal");
                A_total_tamanyo = Utilidades.GetVariableXml(_xml, "total", "tamanyo");
                A_total_pDecimal = Utilidades.GetVariableXml(_xml, "total", "parteDecimal");
                check_init = true;
            }
        }

        //		Carga de datos
        public bool LoadGastoAplicacionUsuario(int? id)
        {
            // Clearing first means a failed load leaves the object empty rather than half filled;
            // it also resets err before any new code is set.
            CleanGastoAplicacionUsuario();
            if (id != null)
            {
                // Existe and ConsultaBD each run the same select by id, so a successful load
                // queries the table twice. The codes are -3 for a null id, -2 when no row is found
                // and -1 when the row cannot be mapped.
                if (Existe(id))
                {
                    ArrayList lista = ConsultaBD(id);
                    if (SeleccionarFila(lista))
                    {
                        return true;
                    }
                    //- ERROR SeleccionarFila()
                    err.SetCodigo("GastoAplicacionUsuario-LoadGastoAplicacionUsuario-int?-1");
                    return false;
                }
                //- ERROR	!Existe()
                err.SetCodigo("GastoAplicacionUsuario-LoadGastoAplicacionUsuario-int?-2");
                return false;
            }
            //- ERROR	id == null
            err.SetCodigo("GastoAplicacionUsuario-LoadGastoAplicacionUsuario-int?-3");
            return false;
        }

        public bool LoadGastoAplicacionUsuario(Hashtable hash_valores)
        {
            // Unlike the id overload, nothing here catches exceptions from EscribirAtributos, such
            // as a missing key or a number that does not parse, so they reach the caller.
            CleanGastoAplicacionUsuario();
            if (EscribirAtributos(hash_valores))
            {
                return true;
            }
            //- ERROR EscribirAtributos()
            err.SetCodigo("GastoAplicacionUsuario-LoadGastoAplicacionUsuario-1");
            return false;
        }

        //		PRIVADOS

        //		seleccionar primera fila
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                // Only a result of exactly one row is mapped; an empty or duplicated result
                // returns false without touching the fields.
                if (lista_query.Count == filas_seleccionadas)
                {
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(hash_valores)) return true;

                    return false;
                }
                return false;
            }
            catch
            {


                // Any exception while mapping, such as a missing column key or an unparsable
                // number, becomes false. Fields already written before the failure keep their new
                // values.
                return false;
            }
        }



        //		Escribe el campos en los atributos
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            // Every expected key must be present, because a missing key gives null and ToString
            // throws. id and concepto are always parsed. The other columns are parsed only when
            // their text is non-empty, so an empty value leaves the field as the preceding clean
            // left it, which is null.
            A_id = int.Parse(hash_valores["id"].ToString());
            A_concepto = hash_valores["concepto"].ToString();
            // A row that is read back is always treated as a charge, so a later update keeps the
            // loaded sign of the total unless SetCargo(false) is called.
            A_cargo = true;
            if (hash_valores["cantidad"].ToString().Length > 0)
            {
                // Double.Parse uses the current culture, so the decimal separator in the text must
                // match it.
                A_cantidad = Double.Parse(hash_valores["cantidad"].ToString());
            }
            if (hash_valores["precio"].ToString().Length > 0)
            {
                A_precio = double.Parse(hash_valores["precio"].ToString());
            }
            if (hash_valores["total"].ToString().Length > 0)
            {
                A_total = double.Parse(hash_valores["total"].ToString());
            }
            if (hash_valores["id_gasto_especial_usuario"].ToString().Length > 0)
            {
                A_idGastoEspecialUsuario = int.Parse(hash_valores["id_gasto_especial_usuario"].ToString());
            }
            if (hash_valores["id_usuario"].ToString().Length > 0)
            {
                A_id_usuario = int.Parse(hash_valores["id_usuario"].ToString());
                // The bool returned by LoadUsuario is ignored here; SaveGastoAplicacionUsuario
                // later requires the user's GetId() to be non-null.
                A_obj_usuario.LoadUsuario(A_id_usuario, "id");
            }
            if (hash_valores["id_factura"].ToString().Length > 0)
            {
                A_idFactura = int.Parse(hash_valores["id_factura"].ToString());
            }
            return true;
        }

        //	Get
        public int? GetId()
        {
            return A_id;
        }
        public String GetConcepto()
        {
            return A_concepto;
        }
        public Double? GetCantidad()
        {
            return A_cantidad;
        }
        public Double? GetPrecio()
        {
            return A_precio;
        }
        public Double? GetTotal()
        {
            return A_total;
        }
        public int? GetIdGastoEspecialUsuario()
        {
            return A_idGastoEspecialUsuario;
        }
        public int? GetIdFactura()
        {
            return A_idFactura;
        }
        public int? GetNumTransaccion()
        {
            return A_numTransaccion;
        }
        public Usuario GetUsuario()
        {
            // Returns null and sets an error code when no user with an id is loaded, so callers
            // must check the result before using it.
            if (A_obj_usuario.GetId() != null) return A_obj_usuario;
            //- ERROR A_usuario.GetId()==null
            err.SetCodigo("GastoAplicacionUsuario-GetUsuario-1");
            return null;
        }

        //Save all
        public bool SaveAllUsuarios(int idGastoEspecial, double cantidad, double precio, double total, String concepto, bool cargo, int numTransaccion)
        {
            String sqlConsultaUsuarios = "";

            // ConvertirFloatDB turns the numbers into text because they are placed as literal
            // columns in the select below.
            String precioTemp = Utilidades.ConvertirFloatDB(precio);
            String cantidadTemp = Utilidades.ConvertirFloatDB(cantidad);
            String totalTemp = Utilidades.ConvertirFloatDB(total);

            // Each row of the select puts the same concepto, amounts and special-expense id next
            // to one user's id, so the insert-select creates one row per user. For example, three
            // users whose apellido1 is not '<no asignado>' give three new rows. The select columns
            // must stay in the same order as the insert field list, and id_factura is not part of
            // either list.
            sqlConsultaUsuarios = "select usuario.id,'" + EscaparComillas(concepto) + "'," + cantidadTemp.ToString() + "," + precioTemp.ToString() + "," + totalTemp.ToString() + "," + idGastoEspecial.ToString();
            sqlConsultaUsuarios = sqlConsultaUsuarios + " from usuario";
            sqlConsultaUsuarios = sqlConsultaUsuarios + " where usuario.apellido1 <> '<no asignado>'";

            // The number is stored on the object as well. The statement is only queued, and
            // nothing is written until EjecutaTransaccion runs with the same number.
            A_numTransaccion = numTransaccion;

            database.SetInsert("gasto_aplicacion_usuario");
            database.SetInsertCampos("id_usuario, concepto, cantidad, precio, total, id_gasto_especial_usuario");
            database.SetInsertSelect(sqlConsultaUsuarios);

            object idTransaccion = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));

            // AddQueryToTransaccion signals failure with -1, and the helper's errors are then
            // copied into err.
            if (int.Parse(idTransaccion.ToString()) == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;


        }

        //		El id del gasto será distinto de null cuando exista en la BD
        //dará paso a la actualización de los datos
        public bool SaveGastoAplicacionUsuario()
        {
            _logger.Info("Entro en SaveGastoAplicacionUsuario");
            int? idUsuario = A_obj_usuario.GetId();

            // A save needs cantidad, precio, total, a non-empty concepto, a loaded user and the
            // special-expense id. id_factura is optional and goes through ComprobarClaveAjena.
            if (A_cantidad != null && A_precio != null && A_total != null && A_concepto.Length > 0 && idUsuario != null && A_idGastoEspecialUsuario != null)
            {
                _logger.Debug("comprobado que tengo parametros para grabar");
                // A non-null id means the row should already exist, so it is checked and then
                // updated. A null id means a new row is inserted, and Insertar sets the id.
                if (A_id != null)
                {
                    _logger.Debug("Ya existe el ususuario es una actualizacion");
                    //el gasto existe, comprobamos que este en BD y actualizamos
                    if (Existe(A_id))
                    {
                        _logger.Debug("Antes de llamar a actualizar");
                        if (Actualizar()) return true;
                        else
                        {
                            _logger.Debug("Falla en actualizar");
                            //				ERROR Actualizar()
                            err.SetCodigo("GastoAplicacionUsuario-SaveGastoAplicacionUsuario-1");
                            return false;
                        }
                    }
                    else
                    {
                        _logger.Debug("Falla en la comprobacion de si existe");
                        //				ERROR Existe()
                        err.SetCodigo("GastoAplicacionUsuario-SaveGastoAplicacionUsuario-2");
                        return false;
                    }
                }
                else
                {
                    _logger.Debug("Hay que insertar usuario porque no existe");
                    // el gasto no existe, lo insertamos
                    if (Insertar()) return true;
                    else
                    {
                        _logger.Debug("ha fallado la insercion");
                        //				ERROR Insertar()
                        err.SetCodigo("GastoAplicacionUsuario-SaveGastoAplicacionUsuario-3");
                        return false;
                    }
                }
            }
            else
            {
                // Logs which requirement failed as a series of HasValue flags, together with the
                // concepto text.
                _logger.Debug("falla la comprobacion base " + A_cantidad.HasValue + "--" + A_precio.HasValue + "--" + A_total.HasValue + "--" + A_concepto + "--" + idUsuario.HasValue + "--" + A_idGastoEspecialUsuario.HasValue);
                err.SetCodigo("GastoAplicacionUsuario-SaveGastoAplicacionUsuario-4");
                return false;
            }
        }


        //		Actualizar	Devuelve falso si falla la actualización
        private bool Actualizar()
        {
            int? idUsuario = A_obj_usuario.GetId();
            String modificaciones;

            // Only a positive total is negated for a non-charge, so repeated updates keep it
            // negative: 12.5 becomes -12.5 and -12.5 stays -12.5. A null total fails the
            // comparison and is left alone.
            if (!A_cargo && A_total > 0) A_total = A_total * (-1);
            database.SetUpdate("gasto_aplicacion_usuario");

            // EscaparComillas doubles the quotes in concepto because it sits inside a quoted SQL
            // literal; the numbers go through DoubleToNumeric.
            modificaciones = "concepto = '" + EscaparComillas(A_concepto) + "', cantidad = " + database.DoubleToNumeric(A_cantidad);
            modificaciones = modificaciones + ", precio = " + database.DoubleToNumeric(A_precio) + ", total = ";
            modificaciones = modificaciones + database.DoubleToNumeric(A_total);
            // ComprobarClaveAjena renders each foreign key from the nullable id, including a null
            // id_factura.
            modificaciones = modificaciones + ", id_usuario = " + Utilidades.ComprobarClaveAjena(idUsuario);
            modificaciones = modificaciones + ", id_gasto_especial_usuario = " + Utilidades.ComprobarClaveAjena(A_idGastoEspecialUsuario);
            modificaciones = modificaciones + ", id_factura = " + Utilidades.ComprobarClaveAjena(A_idFactura);
            database.SetModificaciones(modificaciones);

            // A_id is non-null here, because SaveGastoAplicacionUsuario only calls this method
            // after Existe has found the row.
            database.SetWhere("id = " + A_id);

            // With a transaction the update is queued, and -1 from AddQueryToTransaccion means
            // failure. Without one it runs at once, and EjecutaUpdate returns -1 on failure.
            if (A_numTransaccion != null)
            {
                object idTransaccion = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                if (int.Parse(idTransaccion.ToString()) == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }
            else
            {
                if (database.EjecutaUpdate() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// When both cantidad and precio are positive, total is recomputed from them; for example,
        /// 3 × 4.5 gives 13.5. Otherwise cantidad and precio are both set to 0 and total is left as
        /// it was. A null operand makes the comparison false and takes the reset branch.
        /// </summary>
        private void ComprobarCantidadPrecio()
        {
            if (A_cantidad > 0 && A_precio > 0)
            {
                A_total = A_cantidad * A_precio;
            }
            else
            {
                A_cantidad = 0;
                A_precio = 0;
            }
        }

        //		Insertar	Devuelve falso si falla la inserción
        private bool Insertar()
        {
            _logger.Info("Entro en insertar");
            int? idUsuario = A_obj_usuario.GetId();
            String valores;
            object idTransaccion;
            // Unlike Actualizar, the sign is flipped whatever it is: 8 becomes -8, -8 becomes 8,
            // and a null total stays null.
            if (!A_cargo) A_total = A_total * (-1); //porque se le esta cargando asi que en negativo
            _logger.Debug("preparando el insert valor precio " + A_precio);
            database.SetInsert("gasto_aplicacion_usuario");
            database.SetInsertCampos("concepto, cantidad, precio, total, id_usuario, id_gasto_especial_usuario, id_factura");
            // The values must follow the order of the field list above.
            valores = "'" + EscaparComillas(A_concepto) + "'," + database.DoubleToNumeric(A_cantidad) + "," + database.DoubleToNumeric(A_precio);
            String temp_v = valores;
            valores = temp_v + "," + database.DoubleToNumeric(A_total) + "," + Utilidades.ComprobarClaveAjena(idUsuario) + "," + Utilidades.ComprobarClaveAjena(A_idGastoEspecialUsuario);
            valores = valores + "," + Utilidades.ComprobarClaveAjena(A_idFactura);
            database.SetInsertValores(valores);
            _logger.Debug("Insert preparado");
            if (A_numTransaccion != null)
            {
                _logger.Debug("Entro para añadir la transaccion");
                // The value returned by queueing is taken as the new id; -1 still means failure
                // and is checked below.
                idTransaccion = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                A_id = int.Parse(idTransaccion.ToString());
            }
            else
            {
                _logger.Debug("Antes de ejecutar insert");
                A_id = database.EjecutaInsert();
            }
            // On failure the id is reset to null, so the object is still treated as new and a
            // later save tries the insert again.
            if (A_id == -1)
            {
                _logger.Debug("Error despues de ejecutar insert");
                err.AddListaErrores(database.GetError().GetLista());
                A_id = null;
                return false;
            }
            return true;
        }


        //		Eliminar
        public bool DeleteGastoAplicacionUsuario()
        {
            ArrayList lista_respuesta;

            // The delete needs a row found by A_id; otherwise code -2 is set.
            if (Existe(A_id))
            {
                lista_respuesta = ConsultaBD(A_id);
                database.SetDelete("gasto_aplicacion_usuario");
                database.SetWhere("id = " + A_id);
                // The delete runs immediately even when a transaction number is set, because it
                // does not go through AddQueryToTransaccion.
                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("GastoAplicacionUsuario-DeleteGastoAplicacionUsuario-1");
                    return false;
                }
                // On success the fields are cleared and err.Clean resets the error state, which
                // also drops the errors collected by the earlier queries.
                CleanGastoAplicacionUsuario();
                return true;
            }
            //			ERROR Delete() El gasto no existe
            err.SetCodigo("GastoAplicacionUsuario-DeleteGastoAplicacionUsuario-2");
            return false;
        }


        //		Set
        public bool SetIdFactura(int? idFactura)
        {
            // A null invoice id is refused with an error code, whereas SetId and
            // SetIdGastoEspecialUsuario accept null without any check.
            if (idFactura != null)
            {
                A_idFactura = idFactura;
                return true;
            }
            //- ERROR idFactura == null
            err.SetCodigo("GastoAplicacionUsuario-SetFactura-1");
            return false;
        }
        public bool SetUsuario(int? idUsuario)
        {
            // The user is loaded from the database by id, and a failed load is reported as false
            // with an error code.
            if (A_obj_usuario.LoadUsuario(idUsuario, "id"))
            {
                return true;
            }
            //- ERROR LoadUsuario()
            err.SetCodigo("GastoAplicacionUsuario-SetUsuario-1");
            return false;
        }
        public bool SetId(int? id)
        {
            A_id = id;
            return true;
        }
        public bool SetIdGastoEspecialUsuario(int? idGastoEspecialUsuario)
        {
            A_idGastoEspecialUsuario = idGastoEspecialUsuario;
            return true;
        }
        public bool SetConcepto(String concepto)
        {
            // The length is compared with the configured limit. If the limit was not read it is
            // null, the lifted comparison is false, and every text is rejected. A null concepto
            // throws.
            if (concepto.Length <= A_concepto_tamanyo)
            {
                A_concepto = concepto;
                return true;
            }
            // ERROR concepto.Length > tamanyo
            err.SetCodigo("GastoAplicacionUsuario-SetConcepto-1");
            return false;
        }
        public bool SetCantidad(Double? cantidad)
        {
            // Unlike SetPrecio and SetTotal, the quantity gets no format check.
            A_cantidad = cantidad;
            return true;
        }
        public bool SetPrecio(Double? precio)
        {
            // Precio is checked against the configured digits and decimal places before it is
            // stored; a rejected value leaves the old one in place.
            if (Utilidades.ComprobarFormatoNumerico(precio, A_precio_tamanyo, A_precio_pDecimal))
            {
                A_precio = precio;
                return true;
            }
            //- ERROR ComprobarTamanoNumerico()
            err.SetCodigo("GastoAplicacionUsuario-SetPrecio-1");
            return false;
        }
        public bool SetTotal(Double? total)
        {
            if (Utilidades.ComprobarFormatoNumerico(total, A_total_tamanyo, A_total_pDecimal))
            {
                A_total = total;
                return true;
            }
            //- ERROR ComprobarTamanoNumerico()
            err.SetCodigo("GastoAplicacionUsuario-SetTotal-1");
            return false;
        }

        public bool SetCargo(bool cargo)
        {
            // The method returns the flag itself, so SetCargo(false) returns false even though it
            // succeeded.
            A_cargo = cargo;
            return A_cargo;
        }

        public bool SetNumTransaccion(int? numTransaccion)
        {
            // Set this before saving to make Insertar and Actualizar queue their statement; null
            // makes them run at once.
            A_numTransaccion = numTransaccion;
            return true;
        }


        //		Comprueba la existencia del id
        private bool Existe(int? id)
        {
            // Any returned row counts as existing. ConsultaBD has already added the query's
            // database errors to err.
            ArrayList lista_respuesta = ConsultaBD(id);
            if (lista_respuesta.Count > 0) return true;
            return false;
        }


        //		Consulta en la BD
        private ArrayList ConsultaBD(int? id)
        {
            // Seleccionar sets the select and from parts, and the where is set after them, so
            // these steps must run in this order before EjecutaSelect.
            Seleccionar();
            database.SetWhere("id = " + id);
            ArrayList lista_respuesta = database.EjecutaSelect();
            // Errors are appended on every query, including those run only to check existence.
            err.AddListaErrores(database.GetError().GetLista());
            return lista_respuesta;
        }


        private void Seleccionar()
        {
            // EscribirAtributos expects values under these same column names in the Hashtable it
            // receives.
            database.SetSelect("id, concepto, cantidad, precio, total, id_factura, id_usuario, id_gasto_especial_usuario");
            database.SetFrom("gasto_aplicacion_usuario", "", "");
        }


        //		Duplica las comillas simples de un texto para la sentencia SQL
        private static String EscaparComillas(String texto)
        {
            // A null text becomes an empty string, and each single quote is doubled, so it's
            // becomes it''s.
            if (texto == null) return "";
            return texto.Replace("'", "''");
        }


        //		Limpia los valores
        public void CleanGastoAplicacionUsuario()
        {

            // A_cargo is not reset here and keeps its last value. A new Usuario replaces the
            // linked one, so its GetId() is null again.
            A_cantidad = null;
            A_idGastoEspecialUsuario = null;
            A_precio = null;
            A_total = null;

            A_id = null;
            A_concepto = "";
            A_idFactura = null;
            A_obj_usuario = new Usuario();
            A_id_usuario = 0;
            A_numTransaccion = null;
            err.Clean();
        }



        //		PARTE IMPLEMENTADAS DE ISERIALIZABLE

        //Constructor para la deserialización
        protected GastoAplicacionUsuario(SerializationInfo info, StreamingContext context)
        {

        }

        //Utilizado durante la serialización para añadir valores en la clase que se serializarán
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Values are stored under fixed names. The user id comes from A_id_usuario, which only
            // a load fills, while the name comes from the linked user.
            info.AddValue("Id", A_id);
            info.AddValue("Concepto", A_concepto);
            info.AddValue("Cantidad", A_cantidad);
            info.AddValue("Precio", A_precio);
            info.AddValue("Total", A_total);
            info.AddValue("IdGastoEspecialUsuario", A_idGastoEspecialUsuario);
            info.AddValue("IdUsuario", A_id_usuario);
            // nom_ape is built from the first surname, the second surname and the name, separated
            // by single spaces.
            String nom_ape = A_obj_usuario.GetApellido1() + " ";
            nom_ape += A_obj_usuario.GetApellido2() + " ";
            nom_ape += A_obj_usuario.GetNombre();
            info.AddValue("nom_ape", nom_ape);
            info.AddValue("Factura", A_idFactura);
            info.AddValue("Error", err);
        }

        //metodos para trtar la transaccion
        public bool EjecutaTransaccion(int? numTransaccion)
        {
            // numTransaccion must have a value, because a null number becomes an empty string and
            // int.Parse throws FormatException. The number is passed to the database helper to run
            // the statements queued under it.
            return database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
        }

        public bool CancelaTransaccion(int? numTransaccion)
        {
            // This has the same precondition as EjecutaTransaccion and passes the number to the
            // helper to drop the queued statements instead.
            return database.CancelaTransaccion(int.Parse(numTransaccion.ToString()));
        }

    }
}
