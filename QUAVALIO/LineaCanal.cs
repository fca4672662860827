using System;
using System.Collections;
using log4net;

namespace QUAVALIO
{
    [Serializable()]
    public class LineaCanal : LineaHidraulica, System.Runtime.Serialization.ISerializable
    {
        private static readonly ILog _logger = LogManager.GetLogger("LineaCanal");

        /*
         * Parámetros de validaciones obtenidos del fichero de configuración LineaCanal_conf.xml
         */
        //Base
        private static int? A_Base_Tamanyo;
        private static int? A_Base_PDecimal;
        private static int? A_Base_RSuperior;
        //Capacidad
        private static int? A_Capacidad_Tamanyo;
        private static int? A_Capacidad_PDecimal;
        private static int? A_Capacidad_RSuperior;
        //MaxCalado
        private static int? A_MaxCalado_Tamanyo;
        private static int? A_MaxCalado_PDecimal;
        private static int? A_MaxCalado_RSuperior;
        private static int? A_MaxCalado_RInferior;
        //Pendiente
        private static int? A_Pendiente_Tamanyo;
        private static int? A_Pendiente_PDecimal;
        private static int? A_Pendiente_RSuperior;
        //Talud
        private static int? A_Talud_Tamanyo;
        private static int? A_Talud_PDecimal;
        private static int? A_Talud_RSuperior;
        private static int? A_Talud_RInferior;

        private static String A_ElementoRed_Denominacion;

        //Base
        private double? A_Base;
        //Capacidad
        private double? A_Capacidad;
        //MaxCalado
        private double? A_MaxCalado;
        //Pendiente
        private double? A_Pendiente;
        //Talud
        private double? A_Talud;

        /*
         * Parámetros de control de estado.
         * check_init -> Comprueba si ya se han cargado los parámetros del fichero de configuración para una nueva instancia de la clase.
         */
        private static bool check_init = false;

        /// <summary>
        /// Limits are static and read from LineaCanal_conf.xml only once per process, on the first
        /// instance built. Later instances reuse them, so edits to the file are not seen until
        /// restart.
        /// </summary>
        private void InitParameters()
        {
            // check_init is set only after every value has been read, so if a read throws, the
            // next constructor tries the whole file again.
            if (!check_init)
            {
                String nombreFichero = "LineaCanal_conf.xml";
                //Base
                A_Base_Tamanyo = Utilidades.GetVariableXml(nombreFichero, "Base", "tamanyo");
                A_Base_PDecimal = Utilidades.GetVariableXml(nombreFichero, "Base", "parteDecimal");
                A_Base_RSuperior = Utilidades.GetVariableXml(nombreFichero, "Base", "rangoSuperior");
                //Capacidad
                A_Capacidad_Tamanyo = Utilidades.GetVariableXml(nombreFichero, "Capacidad", "tamanyo");
                A_Capacidad_PDecimal = Utilidades.GetVariableXml(nombreFichero, "Capacidad", "parteDecimal");
                A_Capacidad_RSuperior = Utilidades.GetVariableXml(nombreFichero, "Capacidad", "rangoSuperior");
                //MaxCalado
                A_MaxCalado_Tamanyo = Utilidades.GetVariableXml(nombreFichero, "MaxCalado", "tamanyo");
                A_MaxCalado_PDecimal = Utilidades.GetVariableXml(nombreFichero, "MaxCalado", "parteDecimal");
                A_MaxCalado_RSuperior = Utilidades.GetVariableXml(nombreFichero, "MaxCalado", "rangoSuperior");
                A_MaxCalado_RInferior = Utilidades.GetVariableXml(nombreFichero, "MaxCalado", "rangoInferior");
                //Pendiente
                A_Pendiente_Tamanyo = Utilidades.GetVariableXml(nombreFichero, "Pendiente", "tamanyo");
                A_Pendiente_PDecimal = Utilidades.GetVariableXml(nombreFichero, "Pendiente", "parteDecimal");
                A_Pendiente_RSuperior = Utilidades.GetVariableXml(nombreFichero, "Pendiente", "rangoSuperior");
                //Talud
                A_Talud_Tamanyo = Utilidades.GetVariableXml(nombreFichero, "Talud", "tamanyo");
                A_Talud_PDecimal = Utilidades.GetVariableXml(nombreFichero, "Talud", "parteDecimal");
                A_Talud_RSuperior = Utilidades.GetVariableXml(nombreFichero, "Talud", "rangoSuperior");
                A_Talud_RInferior = Utilidades.GetVariableXml(nombreFichero, "Talud", "rangoInferior");
                //
                A_ElementoRed_Denominacion = Utilidades.GetCadenaXml(nombreFichero, "ElementoRed", "Denominacion");
                //
                check_init = true;
            }
        }

        public double? GetBase()
        {
            return A_Base;
        }

        /// <summary>
        /// A null value is accepted and leaves any earlier A_Base unchanged, so null never clears
        /// the field. Code 1 means a bad format and code 2 means out of range; format is checked
        /// first.
        /// </summary>
        public bool SetBase(double? p_Base)
        {
            if (p_Base == null)
            {
                //el campo no es obligatorio, si no tiene valor (caso null) no se comprueba
                return true;
            }
            else
            {
                bool checkFormato = Utilidades.ComprobarFormatoNumerico(p_Base, A_Base_Tamanyo, A_Base_PDecimal);
                if (checkFormato == true)
                {
                    // The upper bound is exclusive. With rangoSuperior 100, 99.9 is stored and 100
                    // fails with code 2. If the bound is null, the lifted comparison is false and
                    // every value fails.
                    if (p_Base < A_Base_RSuperior)
                    {
                        A_Base = p_Base;
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("LineaCanal-SetBase-2");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("LineaCanal-SetBase-1");
                    return false;
                }
            }
        }

        public double? GetCapacidad()
        {
            return A_Capacidad;
        }

        /// <summary>
        /// Same rules as SetBase: null is accepted without change, format is checked before range,
        /// and the upper bound is exclusive.
        /// </summary>
        public bool SetCapacidad(double? p_Capacidad)
        {
            if (p_Capacidad == null)
            {
                //el campo no es obligatorio, si no tiene valor (caso null) no se comprueba
                return true;
            }
            else
            {
                bool checkFormato = Utilidades.ComprobarFormatoNumerico(p_Capacidad, A_Capacidad_Tamanyo, A_Capacidad_PDecimal);
                if (checkFormato == true)
                {
                    if (p_Capacidad < A_Capacidad_RSuperior)
                    {
                        A_Capacidad = p_Capacidad;
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("LineaCanal-SetCapacidad-2");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("LineaCanal-SetCapacidad-1");
                    return false;
                }
            }
        }

        /// <summary>
        /// Null is accepted without change. Unlike Base, Capacidad and Pendiente, this range has a
        /// lower bound as well.
        /// </summary>
        public bool SetMaxCalado(double? p_MaxCalado)
        {
            if (p_MaxCalado == null)
            {
                //el campo no es obligatorio, si no tiene valor (caso null) no se comprueba
                return true;
            }
            else
            {
                bool checkFormato = Utilidades.ComprobarFormatoNumerico(p_MaxCalado, A_MaxCalado_Tamanyo, A_MaxCalado_PDecimal);
                if (checkFormato == true) //Formato
                {
                    // Both bounds are inclusive. With limits 0 and 5, both 0 and 5 are stored. A
                    // null bound on either side rejects every value.
                    if (p_MaxCalado >= A_MaxCalado_RInferior && p_MaxCalado <= A_MaxCalado_RSuperior)
                    {
                        A_MaxCalado = p_MaxCalado;
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("LineaCanal-SetMaxCalado-2");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("LineaCanal-SetMaxCalado-1");
                    return false;
                }
            }
        }

        public double? GetMaxCalado()
        {
            return A_MaxCalado;
        }

        /// <summary>
        /// Same rules as SetBase: null keeps the previous value, and the upper bound is exclusive.
        /// </summary>
        public bool SetPendiente(double? p_Pendiente)
        {
            if (p_Pendiente == null)
            {
                //el campo no es obligatorio, si no tiene valor (caso null) no se comprueba
                return true;
            }
            else
            {
                bool checkFormato = Utilidades.ComprobarFormatoNumerico(p_Pendiente, A_Pendiente_Tamanyo, A_Pendiente_PDecimal);
                if (checkFormato == true)
                {
                    if (p_Pendiente < A_Pendiente_RSuperior)
                    {
                        A_Pendiente = p_Pendiente;
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("LineaCanal-SetPendiente-2");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("LineaCanal-SetPendiente-1");
                    return false;
                }
            }
        }

        public double? GetPendiente()
        {
            return A_Pendiente;
        }

        /// <summary>
        /// Null keeps the previous value. Both rangoInferior and rangoSuperior apply, and both are
        /// inclusive.
        /// </summary>
        public bool SetTalud(double? p_Talud)
        {
            if (p_Talud == null)
            {
                //el campo no es obligatorio, si no tiene valor (caso null) no se comprueba
                return true;
            }
            else
            {
                bool checkFormato = Utilidades.ComprobarFormatoNumerico(p_Talud, A_Talud_Tamanyo, A_Talud_PDecimal);
                if (checkFormato == true) //Formato
                {
                    if (p_Talud >= A_Talud_RInferior && p_Talud <= A_Talud_RSuperior)
                    {
                        A_Talud = p_Talud;
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("LineaCanal-SetTalud-2");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("LineaCanal-SetTalud-1");
                    return false;
                }
            }
        }

        public double? GetTalud()
        {
            return A_Talud;
        }

        /*
         * Constructor auxiliar para la serialización remota
         */
        protected LineaCanal(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {

        }

        public LineaCanal()
        {
            // Limits must be loaded before any setter runs. A setter that compares against a bound
            // that was never loaded gets a null bound, the comparison is false, and the value is
            // rejected.
            InitParameters();
            // Uses the denomination loaded by InitParameters, so this call must stay after it.
            SetElementoRed(A_ElementoRed_Denominacion);
        }

        /*
         * Serializa los datos de instancia de la clase para poder serializarla remotamente
         */
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The base class writes its own entries first. The keys added here must not clash with
            // the names it uses.
            base.GetObjectData(info, context);
            info.AddValue("Id_Linea", A_Id);
            info.AddValue("Base", A_Base);
            info.AddValue("Capacidad", A_Capacidad);
            info.AddValue("MaxCalado", A_MaxCalado);
            info.AddValue("Pendiente", A_Pendiente);
            info.AddValue("Talud", A_Talud);
        }

        /// <summary>
        /// Guarda los datos en la base de datos.
        /// </summary>
        /// <returns>true si no hay ningún problema, false si ha habido algún problema</returns>
        public bool SaveLineaCanal()
        {
            // The general line record is saved first, and this row reuses its A_Id. If that save
            // fails, nothing is written to linea_canal.
            if (SaveLineaHidraulica() == false)
            {
                err.SetCodigo("LineaCanal-SaveLineaCanal-2");
                return false;
            }
            else
            {
                // A_nuevo decides between INSERT and UPDATE. Load and a finished insert set it to
                // false, and CleanLineaCanal sets it back to true.
                if (A_nuevo == true)
                {
                    database.SetInsert("linea_canal");
                    database.SetInsertCampos("id_linea, base, capacidad, maxcalado, pendiente, talud");
                    database.SetInsertValores(Utilidades.ComprobarNulo(A_Id) + "," + database.DoubleToNumeric(A_Base) + "," + database.DoubleToNumeric(A_Capacidad) + "," + database.DoubleToNumeric(A_MaxCalado) + "," + database.DoubleToNumeric(A_Pendiente) + "," + database.DoubleToNumeric(A_Talud));
                    // A return of -1 means failure. The general line data just saved is then
                    // deleted and A_Id cleared, so a later save tries both INSERTs again.
                    if (database.EjecutaInsert() == -1)
                    {
                        // Database errors are added to err rather than replacing it, so codes
                        // already set are kept.
                        err.AddListaErrores(database.GetError().GetLista());
                        DeleteLineaHidraulica();
                        A_Id = null;
                        return false; //error
                    }
                    else
                    {
                        A_nuevo = false;
                        return true; //inserción correcta
                    }
                }//A_nuevo
                else
                {
                    //UPDATE
                    if (ExisteLineaCanal(A_Id) == true)
                    {
                        database.SetUpdate("linea_canal");
                        database.SetModificaciones(
                            "capacidad = " + database.DoubleToNumeric(A_Capacidad) +
                            ", base = " + database.DoubleToNumeric(A_Base) +
                            ", maxcalado = " + database.DoubleToNumeric(A_MaxCalado) +
                            ", pendiente = " + database.DoubleToNumeric(A_Pendiente) +
                            ", talud = " + database.DoubleToNumeric(A_Talud)
                            );
                        // A_Id is joined into the WHERE text as it stands, without quotes.
                        database.SetWhere("id_linea = " + A_Id);
                        if (database.EjecutaUpdate() == -1)
                        {
                            err.AddListaErrores(database.GetError().GetLista());
                            return false; //error
                        }
                        return true; //actualización correcta
                    }
                    else
                    {
                        err.SetCodigo("LineaCanal-SaveLineaCanal-1");
                        // The method returns false with code 1; the general line data is kept.
                        return false; //El lineaCanal no existe
                    }
                }//UPDATE
            }
        }

        /// <summary>
        /// Método privado que carga a partir de una cláusula where.
        /// </summary>
        /// <param name="where">cláusula donde seleccionara los registros</param>
        /// <returns></returns>
        private bool LoadLineaCanalByWhere(String where)
        {
            // The column list must match the keys that LoadLineaCanal(Hashtable) reads.
            database.SetSelect("id_linea, base, capacidad, maxcalado, pendiente, talud");
            database.SetFrom("linea_canal", "", "");
            database.SetWhere(where);
            // Only the array returned by LeerArray is used, and the boolean result of the load is
            // returned.
            bool exitoCarga = LoadLineaCanal(Utilidades.LeerArray(database.EjecutaSelect()));
            err.AddListaErrores(database.GetError().GetLista());
            // Returns the result of the load. The database errors are also added to err.
            return exitoCarga;
        }

        /// <summary>
        /// Método privado que asigna valores a los atributos de la clase.
        /// </summary>
        /// <param name="datos">Colección que contiene los datos a asignar</param>
        /// <returns></returns>
        private bool LoadLineaCanal(System.Collections.Hashtable datos)
        {
            // Clearing runs first, so a failed load leaves every field null, A_nuevo true and err
            // emptied apart from the new code.
            CleanLineaCanal();
            // The general line data must load first. If it does not, no field of this class is
            // filled.
            if (LoadLineaHidraulica((int?)datos["id_linea"]) == true)
            {
                A_Id = (int?)datos["id_linea"];
                // An empty column text means the column had no value, and the field stays null
                // from CleanLineaCanal.
                if (datos["base"].ToString().Length > 0)
                {
                    // Double.Parse uses the current culture, so the decimal separator in the
                    // database text must match the culture of the running thread.
                    A_Base = Double.Parse(datos["base"].ToString()); 
                }
                if (datos["capacidad"].ToString().Length > 0)
                {
                    A_Capacidad = Double.Parse(datos["capacidad"].ToString()); 
                }
                if (datos["maxcalado"].ToString().Length > 0)
                {
                    A_MaxCalado = Double.Parse(datos["maxcalado"].ToString());
                }
                if (datos["pendiente"].ToString().Length > 0)
                {
                    A_Pendiente = Double.Parse(datos["pendiente"].ToString()); 
                }
                if (datos["talud"].ToString().Length > 0)
                {
                    A_Talud = Double.Parse(datos["talud"].ToString()); 
                }
                // Marks the object as loaded, so the next SaveLineaCanal runs an UPDATE.
                A_nuevo = false;
                return true;
            }
            else
            {
                err.SetCodigo("LineaCanal-LoadLineaCanal-1");
                return false;
            }
        }

        /// <summary>
        /// Método público que carga los datos de la clase a partir de su primary key.
        /// </summary>
        /// <param name="p_id">parámatro por el que se seleccionará</param>
        /// <returns></returns>
        public bool LoadLineaCanal(int? p_id)
        {
            // Two queries run: an existence check, then the select itself.
            if (ExisteLineaCanal(p_id) == true)
            {
                return LoadLineaCanalByWhere("id_linea = " + p_id);
            }
            else
            {
                err.SetCodigo("LineaCanal-LoadLineaCanal-1");
                return false; //El modelo no existe
            }
        }

        /// <summary>
        /// Método privado que limpia los atributos de la clase y el objeto Error
        /// </summary>
        private void CleanLineaCanal()
        {
            A_Id = null;

            //Base
            A_Base = null;
            //Capacidad
            A_Capacidad = null;
            //MaxCalado
            A_MaxCalado = null;
            //Pendiente
            A_Pendiente = null;
            //Talud
            A_Talud = null;

            // A cleared object counts as new, so saving it runs an INSERT.
            A_nuevo = true;
            //
            err.Clean();
        }

        /// <summary>
        /// Método público que borra el lineaCanal cuyos atributos estan asignados.
        /// </summary>
        /// <returns></returns>
        public bool DeleteLineaCanal()
        {
            _logger.Debug("Entro en delete Linea Canal");
            // A null A_Id fails straight away with code 1, without querying the database; a line
            // still linked in the network is refused before anything is deleted (the general line
            // data refuses those).
            if (A_Id != null && ExisteLineaCanal(A_Id) == true && GetPadres().Length == 0 && GetHijos().Length == 0)
            {
                // The linea_canal row is deleted before the general line data. The general line
                // data is removed only if this delete succeeds.
                database.SetDelete("linea_canal");
                database.SetWhere("id_linea = " + A_Id);
                if (database.EjecutaDelete() == -1)
                {
                    _logger.Debug("Error delete Linea Canal");
                    err.AddListaErrores(database.GetError().GetLista());
                    return false; //error
                }
                else
                {
                    _logger.Debug("Intento borrar la linea Hidraulica");
                    // The result of the whole delete is the result of deleting the general line
                    // data.
                    return DeleteLineaHidraulica();
                } //borrado correcto
            }
            else
            {
                err.SetCodigo("LineaCanal-DeleteLineaCanal-1");
                return false; //El modelo no existe
            }
        }

        /// <summary>
        /// Consulta la BD buscando un Linea de Canal que cumpla la clausula where pasada por parámetro.
        /// </summary>
        /// <param name="where">cláusula where, ej: id_linea = '16'</param>
        /// <returns>devuelve true si existe, false en caso contrario</returns>
        private bool ExisteLineaCanalByWhere(String where)
        {
            database.SetSelect("id_linea");
            database.SetFrom("linea_canal", "", "");
            database.SetWhere(where);
            //
            bool exitoOperacion = Utilidades.TieneElementos(database.EjecutaSelect());
            //
            err.AddListaErrores(database.GetError().GetLista());
            //
            return exitoOperacion;
        }

        /// <summary>
        /// Método que comprueba si el lineaCanal ya existe en la base de datos.
        /// </summary>
        /// <param name="id">id de Lineacanal a comprobar</param>
        /// <returns></returns>
        private bool ExisteLineaCanal(int? id)
        {
            // A null id returns false without any database call.
            if (id != null)
            {
                // Unlike the other WHERE clauses, the id is wrapped in quotes here.
                return ExisteLineaCanalByWhere("id_linea = '" + id + "'");
            }
            else
                return false;
        }
    }
}
