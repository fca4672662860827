using System;
using System.Collections;

using System.Data.SqlClient;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace QUAVALIO
{
    /// <summary>
    /// Conjunto de funciones de acceso y persistencia de la entidad suelo.
    /// </summary>
    [Serializable()]
    public class Suelo : CapaNegocioBase, ISerializable
    {
        /// <summary>
        /// Tamaño del atributo
        /// </summary>
        private static int? A_Nombre_Tamanyo;

        /// <summary>
        /// Tamaño del atributo
        /// </summary>
        private static int? A_Salinidad_Tamanyo;

        /// <summary>
        /// Tamaño del atributo
        /// </summary>
        private static int? A_Capacidad_Tamanyo;

        /// <summary>
        /// Tamaño del atributo
        /// </summary>
        private static int? A_RoAparente_Tamanyo;

        /// <summary>
        /// Tamaño del atributo
        /// </summary>
        private static int? A_Profundidad_Tamanyo;

        /// <summary>
        /// Tamaño del atributo
        /// </summary>
        private static int? A_PuntoMarchitez_Tamanyo;

        /// <summary>
        /// Tamaño del atributo
        /// </summary>
        private static int? A_VolElemGruesos_Tamanyo;

        /// <summary>
        /// Tamaño del atributo
        /// </summary>
        private static int? A_Unidad_Tamanyo;

        /// <summary>
        /// Indica si los tamaños de los atributos ya se han leído
        /// </summary>
        private static bool check_init;

        /// <summary>
        /// Lee del archivo de configuración los parámetros de inicialización de los atributos del objeto
        /// </summary>
        private void InitParameters()
        {
            if (!check_init)
            {
                string burl = "Suelo_conf.xml";

                A_Nombre_Tamanyo = Utilidades.GetVariableXml(burl, "Nombre", "tamanyo");
                A_Salinidad_Tamanyo = Utilidades.GetVariableXml(burl, "Salinidad", "tamanyo");
                A_Capacidad_Tamanyo = Utilidades.GetVariableXml(burl, "Capacidad", "tamanyo");
                A_RoAparente_Tamanyo = Utilidades.GetVariableXml(burl, "RoAparente", "tamanyo");
                A_Profundidad_Tamanyo = Utilidades.GetVariableXml(burl, "Profundidad", "tamanyo");
                A_PuntoMarchitez_Tamanyo = Utilidades.GetVariableXml(burl, "PuntoMarchitez", "tamanyo");
                A_VolElemGruesos_Tamanyo = Utilidades.GetVariableXml(burl, "VolElemGruesos", "tamanyo");
                A_Unidad_Tamanyo = Utilidades.GetVariableXml(burl, "Unidad", "tamanyo");
                
                check_init = true;
                
            }
        }

        /// <summary>
        /// Atributo
        /// </summary>
        private string A_Salinidad = "";

        /// <summary>
        /// Atributo
        /// </summary>
        private string A_Unidad = "";

        /// <summary>
        /// Atributo
        /// </summary>
        private string A_Capacidad = "";

        /// <summary>
        /// Atributo
        /// </summary>
        private double? A_Crad = null;

        /// <summary>
        /// Atributo
        /// </summary>
        private string A_RoAparente = "";

        /// <summary>
        /// Atributo
        /// </summary>
        private string A_Profundidad = "";

        /// <summary>
        /// Atributo
        /// </summary>
        private string A_PuntoMarchitez = "";

        /// <summary>
        /// Atributo
        /// </summary>
        private int? A_Id = null;

        /// <summary>
        /// Atributo
        /// </summary>
        private string A_Nombre = "";

        /// <summary>
        /// Atributo
        /// </summary>
        private string A_VolElemGruesos = "";


        /// <summary>
        /// Constructor de deserialización.
        /// </summary>            
        protected Suelo (SerializationInfo info, StreamingContext context)
        {
        }

        /// <summary>            
        /// Serialización del objeto.            
        /// </summary>            
        /// <param name="info"></param>            
        /// <param name="context"></param>            
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Salinidad", A_Salinidad);

            info.AddValue("Unidad", A_Unidad);

            info.AddValue("Capacidad", A_Capacidad);

            info.AddValue("Crad", A_Crad);

            info.AddValue("RoAparente", A_RoAparente);

            info.AddValue("Profundidad", A_Profundidad);

            info.AddValue("PuntoMarchitez", A_PuntoMarchitez);

            info.AddValue("Nombre", A_Nombre);

            info.AddValue("VolElemGruesos", A_VolElemGruesos);

            info.AddValue("Error", err);

            info.AddValue("Id", A_Id);

        }

        /// <summary>
        /// Establece el valor del atributo Salinidad
        /// </summary>
        /// <param name="p_Salinidad"></param>
        /// <returns></returns>
        public bool SetSalinidad(string p_Salinidad)
        {
            if ((p_Salinidad.Length <= A_Salinidad_Tamanyo) && (A_Salinidad_Tamanyo != null))
            {
                A_Salinidad = p_Salinidad;
                return true;
            }
            else
            {
                err.SetCodigo("Suelo-SetSalinidad-1");
                return false;
            }
        }

        /// <summary>
        /// Recupera el valor del atributo Salinidad
        /// </summary>
        /// <returns></returns>
        public string GetSalinidad()
        {
            return A_Salinidad;
        }

        /// <summary>
        /// Establece el valor del atributo Crad
        /// </summary>
        /// <param name="p_Crad"></param>
        /// <returns></returns>
        public bool SetCrad(double? p_Crad)
        {
            if (p_Crad != null)
            {
                A_Crad = p_Crad;
                return true;
            }
            else
            {
                err.SetCodigo("Suelo-SetCrad-1");
                return false;
            }
        }

        /// <summary>
        /// Recupera el valor del atributo Crad
        /// </summary>
        /// <returns></returns>
        public double? GetCrad()
        {
            return A_Crad;
        }

        /// <summary>
        /// Establece el valor del atributo Unidad
        /// </summary>
        /// <param name="p_Unidad"></param>
        /// <returns></returns>
        public bool SetUnidad(string p_Unidad)
        {
            if ((p_Unidad.Length <= A_Unidad_Tamanyo) && (A_Unidad_Tamanyo != null))
            {
                A_Unidad = p_Unidad;
                return true;
            }
            else
            {
                err.SetCodigo("Suelo-SetUnidad-1");
                return false;
            }
        }

        /// <summary>
        /// Recupera el valor del atributo Unidad
        /// </summary>
        /// <returns></returns>
        public string GetUnidad()
        {
            return A_Unidad;
        }

        /// <summary>
        /// Establece el valor del atributo Capacidad
        /// </summary>
        /// <param name="p_Capacidad"></param>
        /// <returns></returns>
        public bool SetCapacidad(string p_Capacidad)
        {
            if ((p_Capacidad.Length <= A_Capacidad_Tamanyo) && (A_Capacidad_Tamanyo != null))
            {
                A_Capacidad = p_Capacidad;
                return true;
            }
            else
            {
                err.SetCodigo("Suelo-SetCapacidad-1");
                return false;
            }
        }

        /// <summary>
        /// Recupera el valor del atributo Capacidad
        /// </summary>
        /// <returns></returns>
        public string GetCapacidad()
        {
            return A_Capacidad;
        }

        /// <summary>
        /// Establece el valor del atributo RoAparente
        /// </summary>
        /// <param name="p_RoAparente"></param>
        /// <returns></returns>
        public bool SetRoAparente(string p_RoAparente)
        {
            if ((p_RoAparente.Length <= A_RoAparente_Tamanyo) && (A_RoAparente_Tamanyo != null))
            {
                A_RoAparente = p_RoAparente;
                return true;
            }
            else
            {
                err.SetCodigo("Suelo-SetRoAparente-1");
                return false;
            }
        }

        /// <summary>
        /// Recupera el valor del atributo RoAparente
        /// </summary>
        /// <returns></returns>
        public string GetRoAparente()
        {
            return A_RoAparente;
        }

        /// <summary>
        /// Establece el valor del atributo Profundidad
        /// </summary>
        /// <param name="p_Profundidad"></param>
        /// <returns></returns>
        public bool SetProfundidad(string p_Profundidad)
        {
            if ((p_Profundidad.Length <= A_Profundidad_Tamanyo) && (A_Profundidad_Tamanyo != null))
            {
                A_Profundidad = p_Profundidad;
                return true;
            }
            else
            {
                err.SetCodigo("Suelo-SetProfundidad-1");
                return false;
            }
        }

        /// <summary>
        /// Recupera el valor del atributo Profundidad
        /// </summary>
        /// <returns></returns>
        public string GetProfundidad()
        {
            return A_Profundidad;
        }

        /// <summary>
        /// Establece el valor del atributo PuntoMarchitez
        /// </summary>
        /// <param name="p_PuntoMarchitez"></param>
        /// <returns></returns>
        public bool SetPuntoMarchitez(string p_PuntoMarchitez)
        {
            if ((p_PuntoMarchitez.Length <= A_PuntoMarchitez_Tamanyo) && (A_PuntoMarchitez_Tamanyo != null))
            {
                A_PuntoMarchitez = p_PuntoMarchitez;
                return true;
            }
            else
            {
                err.SetCodigo("Suelo-SetPuntoMarchitez-1");
                return false;
            }
        }

        /// <summary>
        /// Recupera el valor del atributo PuntoMarchitez
        /// </summary>
        /// <returns></returns>
        public string GetPuntoMarchitez()
        {
            return A_PuntoMarchitez;
        }

        /// <summary>
        /// Establece el valor del atributo Id
        /// </summary>
        /// <param name="p_Id"></param>
        /// <returns></returns>
        public bool SetId(int? p_Id)
        {
            if (p_Id != null)
            {
                A_Id = p_Id;
                return true;
            }
            else
            {
                err.SetCodigo("Suelo-SetId-1");
                return false;
            }
        }

        /// <summary>
        /// Recupera el valor del atributo Id
        /// </summary>
        /// <returns></returns>
        public int? GetId()
        {
            return A_Id;
        }

        /// <summary>
        /// Establece el valor del atributo Nombre
        /// </summary>
        /// <param name="p_Nombre"></param>
        /// <returns></returns>
        public bool SetNombre(string p_Nombre)
        {
            if ((p_Nombre.Length <= A_Nombre_Tamanyo) && (A_Nombre_Tamanyo != null))
            {
                A_Nombre = p_Nombre;
                return true;
            }
            else
            {
                err.SetCodigo("Suelo-SetNombre-1");
                return false;
            }
        }

        /// <summary>
        /// Recupera el valor del atributo Nombre
        /// </summary>
        /// <returns></returns>
        public string GetNombre()
        {
            return A_Nombre;
        }

        /// <summary>
        /// Establece el valor del atributo VolElemGruesos
        /// </summary>
        /// <param name="p_VolElemGruesos"></param>
        /// <returns></returns>
        public bool SetVolElemGruesos(string p_VolElemGruesos)
        {
            if ((p_VolElemGruesos.Length <= A_VolElemGruesos_Tamanyo) && (A_VolElemGruesos_Tamanyo != null))
            {
                A_VolElemGruesos = p_VolElemGruesos;
                return true;
            }
            else
            {
                err.SetCodigo("Suelo-SetVolElemGruesos-1");
                return false;
            }
        }

        /// <summary>
        /// Recupera el valor del atributo VolElemGruesos
        /// </summary>
        /// <returns></returns>
        public string GetVolElemGruesos()
        {
            return A_VolElemGruesos;
        }


        /// <summary>
        /// Constructor por defecto.
        /// </summary>            
        public Suelo()            
        {
            InitParameters();
        }

        /// <summary>
        /// Escapa las comillas simples de un valor de texto para la consulta
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        private static string EscaparSql(string valor)
        {
            if (valor == null)
            {
                return "";
            }

            return valor.Replace("'", "''");
        }

        /// <summary>            
        /// Comprueba si existe suelo en la base de datos
        /// </summary>            
        /// <param name="p_where"></param>            
        /// <returns></returns>            
        private bool ExisteSueloByWhere(string p_where)
        {
            database.SetSelect("id");

            database.SetFrom("suelo", "", "");

            database.SetWhere(p_where);
            ArrayList datos = database.EjecutaSelect();

            err.AddListaErrores(database.GetError().GetLista());

            if (Utilidades.TieneElementos(datos))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>            
        /// Comprueba si existe suelo en la base de datos
        /// </summary>            
        /// <param name="nombre"></param>            
        /// <returns></returns>            
        private bool ExisteSuelo(string nombre)
        {
            return ExisteSueloByWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
        }

        /// <summary>            
        /// Comprueba si existe suelo en la base de datos
        /// </summary>            
        /// <param name="id"></param>            
        /// <returns></returns>            
        private bool ExisteSuelo(int? id)
        {
            if (id != null)
            {
                return ExisteSueloByWhere("id = " + id);
            }
            else
            {
                err.SetCodigo("Suelo-ExisteSuelo-1");
                return false;
            }
        }

        /// <summary>
        /// Lee los datos de un suelo de la BD con el where proporcionado
        /// </summary>
        /// <param name="p_where"></param>
        /// <returns></returns>
        private bool LoadSueloByWhere(string p_where)
        {
            database.SetSelect("capacidad, crad, nombre, id, profundidad, punto_marchitez, ro_aparente, salinidad, unidad, vol_elem_gruesos");

            database.SetFrom("suelo", "", "");

            database.SetWhere(p_where);
            ArrayList datos = database.EjecutaSelect();

            err.AddListaErrores(database.GetError().GetLista());

            return LoadSuelo(Utilidades.LeerArray(datos));
        }

        /// <summary>            
        /// Lee los datos de un suelo de la BD            
        /// </summary>            
        /// <param name="id"></param>            
        /// <returns></returns>            
        public bool LoadSuelo(int? id)
        {
            if (id != null)
            {
                if (ExisteSuelo(id))
                {
                    return LoadSueloByWhere("id = " + id);
                }
                else
                {
                    err.SetCodigo("Suelo-LoadSuelo-int?-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("Suelo-LoadSuelo-int?-2");
                return false;
            }
        }

        /// <summary>            
        /// Lee los datos de un suelo de la BD            
        /// </summary>            
        /// <param name="nombre"></param>            
        /// <returns></returns>            
        public bool LoadSuelo(string nombre)
        {
            if (nombre.Length > 0)
            {
                if (ExisteSuelo(nombre))
                {
                    return LoadSueloByWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
                }
                else
                {
                    err.SetCodigo("Suelo-LoadSuelo-string-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("Suelo-LoadSuelo-string-2");
                return false;
            }
        }

        /// <summary>
        /// Inicializa los atributos del suelo con los datos proporcionados
        /// </summary>
        /// <param name="datos"></param>
        public bool LoadSuelo(Hashtable datos)
        {
            CleanSuelo();

            A_Capacidad = datos["capacidad"].ToString();

            if (datos["crad"].ToString().Length > 0)
            {
                A_Crad = double.Parse(datos["crad"].ToString());
            }

            A_Nombre = datos["nombre"].ToString();

            if (datos["id"].ToString().Length > 0)
            {
                A_Id = (int?)datos["id"];
            }

            A_Profundidad = datos["profundidad"].ToString();

            A_PuntoMarchitez = datos["punto_marchitez"].ToString();

            A_RoAparente = datos["ro_aparente"].ToString();

            A_Salinidad = datos["salinidad"].ToString();

            A_Unidad = datos["unidad"].ToString();

            A_VolElemGruesos = datos["vol_elem_gruesos"].ToString();

            return true;
        }

        /// <summary>
        /// Limpia el objeto de valores y errores
        /// </summary>
        public void CleanSuelo() 
        {
            err.Clean();

            A_Capacidad = "";

            A_Crad = null;

            A_Nombre = "";

            A_Id = null;

            A_Profundidad = "";

            A_PuntoMarchitez = "";

            A_RoAparente = "";

            A_Salinidad = "";

            A_Unidad = "";

            A_VolElemGruesos = "";
        }

        /// <summary>            
        /// Almacena los datos del suelo en la BD            
        /// </summary>            
        /// <returns></returns>            
        public bool SaveSuelo()
        {
            if (A_Capacidad != "" && A_Crad != null && A_Nombre != "" && A_Profundidad != "" && A_PuntoMarchitez != "" && A_RoAparente != "" && A_Salinidad != "" && A_Unidad != "" && A_VolElemGruesos != "")
            {
                if (A_Id == null)
                {
                    if (!ExisteSuelo(A_Nombre))
                    {
                        database.SetInsert("suelo");

                        database.SetInsertCampos("capacidad, crad, nombre, profundidad, punto_marchitez, ro_aparente, salinidad, unidad, vol_elem_gruesos");

                        database.SetInsertValores("'" + EscaparSql(A_Capacidad) + "'," + Utilidades.ConvertirFloatDB((double)A_Crad) + ",'" + EscaparSql(A_Nombre) + "','" + EscaparSql(A_Profundidad) + "','" + EscaparSql(A_PuntoMarchitez) + "','" + EscaparSql(A_RoAparente) + "','" + EscaparSql(A_Salinidad) + "','" + EscaparSql(A_Unidad) + "','" + EscaparSql(A_VolElemGruesos) + "'");

                        A_Id = database.EjecutaInsert();

                        if (A_Id == -1)
                        {
                            err.AddListaErrores(database.GetError().GetLista());

                            A_Id = null;

                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        err.SetCodigo("Suelo-SaveSuelo-1");
                        return false;
                    }
                }
                else
                {
                    if (ExisteSuelo(A_Id))
                    {
                        database.SetUpdate("suelo");

                        database.SetModificaciones("capacidad = '" + EscaparSql(A_Capacidad) + "', crad = " + Utilidades.ConvertirFloatDB((double)A_Crad) + ", nombre = '" + EscaparSql(A_Nombre) + "', profundidad = '" + EscaparSql(A_Profundidad) + "', punto_marchitez = '" + EscaparSql(A_PuntoMarchitez) + "', ro_aparente = '" + EscaparSql(A_RoAparente) + "', salinidad = '" + EscaparSql(A_Salinidad) + "', unidad = '" + EscaparSql(A_Unidad) + "', vol_elem_gruesos = '" + EscaparSql(A_VolElemGruesos) + "'");

                        database.SetWhere("id = " + A_Id);

                        if (database.EjecutaUpdate() == -1)
                        {
                            err.AddListaErrores(database.GetError().GetLista());

                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        err.SetCodigo("Suelo-SaveSuelo-2");
                        return false;
                    }
                }
            }
            else
            {
                err.SetCodigo("Suelo-SaveSuelo-3");
                return false;
            }
        }
    }
}
