using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    [Serializable]
    public class TipoCultivo : CapaNegocioBase, ISerializable
    {
        #region parametros configuracion

        private static int? A_Descripcion_Tamanyo = null;
        private static int? A_Nombre_Tamanyo = null;

        private static bool check_init = false;

        /// <summary>
        /// Inicializa los parametros que dependen de la Base de Datos
        /// </summary>
        private void InitParameters()
        {
            if (!check_init)
            {
                string xml = "TipoCultivo_conf.xml";

                A_Descripcion_Tamanyo = Utilidades.GetVariableXml(xml, "Descripcion", "tamanyo");
                A_Nombre_Tamanyo = Utilidades.GetVariableXml(xml, "Nombre", "tamanyo");

                check_init = true;
            }
        }

        #endregion


        #region Variables de la clase

        /// <summary>Identificador temporal del objeto cargado.</summary>
        private int? A_Id = null;

        /// <summary>Descripcion del tipo de cultivo.</summary>
        private string A_Descripcion = "";

        /// <summary>No puede estar vacio.</summary>
        private string A_Nombre = "";

        #endregion


        #region Constructores

        public TipoCultivo():base()
        {
            InitParameters();
        }

        protected TipoCultivo(SerializationInfo info, StreamingContext context)
        {
        }

        #endregion


        #region Serializar

        /// <summary>
        /// Metodo interno de serialización.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", A_Id);
            info.AddValue("Descripcion", A_Descripcion);
            info.AddValue("Nombre", A_Nombre);
            info.AddValue("Error", err);
        }

        #endregion


        #region Sets & Gets

        /// <summary>
        /// Establece el identificador.
        /// </summary>
        /// <param name="id">Identificador.</param>
        /// <returns>True si pudo efectuar la orden.</returns>
        public bool SetId(int? id)
        {
            A_Id = id;
            return true;
        }

        /// <summary>
        /// Retorna el identificador.
        /// </summary>
        /// <returns>Id temporal.</returns>
        public int? GetId()
        {
            return A_Id;
        }


        /// <summary>
        /// Establece la descripción.
        /// </summary>
        /// <param name="p_Descripcion">Descripcion del tipo de cultivo.</param>
        /// <returns>True si se pudo setear correctamente la descripcion.</returns>
        public bool SetDescripcion(string p_Descripcion)
        {
            if (p_Descripcion.Length <= A_Descripcion_Tamanyo)
            {
                A_Descripcion = p_Descripcion;
                return true;
            }
            else
            {
                err.SetCodigo("TipoCultivo-SetDescripcion-1");
                return false;
            }
        }

        /// <summary>
        /// Retorna la descripcion, si no hay nada retornará "".
        /// </summary>
        /// <returns>Retorna la descripcion del cultivo.</returns>
        public string GetDescripcion()
        {
            return A_Descripcion;
        }


        /// <summary>
        /// Establece el nombre del tipo de cultivo.
        /// </summary>
        /// <param name="p_Nombre">Nombre del tipo de cultivo.</param>
        /// <returns>True si se pudo setear correctamente nombre.</returns>
        public bool SetNombre(string p_Nombre)
        {
            if (!ExisteTipoCultivo(p_Nombre))
            {
                if (p_Nombre.Length <= A_Nombre_Tamanyo)
                {
                    A_Nombre = p_Nombre;
                    return true;
                }
                else
                {
                    err.SetCodigo("TipoCultivo-SetNombre-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("TipoCultivo-SetNombre-2");
                return false;
            }
        }

        /// <summary>
        /// Retorna el nombre del tipo de cultivo.
        /// </summary>
        /// <returns>Nombre del tipo de cultivo.</returns>
        public string GetNombre()
        {
            return A_Nombre;
        }

        #endregion


        #region Funciones 

        /// <summary>
        /// Comprueba si existe algun tipo de cultivo que cumpla la condicion.
        /// </summary>
        /// <param name="where">Clausula WHERE ya formada.</param>
        /// <returns>Retorna si existe algun registro que cumpla la condicion.</returns>
        private bool ExisteTipoCultivoByWhere(string where)
        {
            database.SetSelect("id, descripcion, nombre");
            database.SetFrom("tipo_cultivo", "", "");
            database.SetWhere(where);


            bool copia = Utilidades.TieneElementos(database.EjecutaSelect());

            err.AddListaErrores(database.GetError().GetLista());

            return copia;
        }

        /// <summary>
        /// Existencia de un tipo de cultivo por su nombre.
        /// </summary>
        /// <param name="nombre">Nombre del tipo de cultivo que se quiere comprobar.</param>
        /// <returns>Retorna si existe el nombre o no (true si existe).</returns>
        private bool ExisteTipoCultivo(string nombre)
        {
            return ExisteTipoCultivoByWhere(
                Utilidades.GenerarWhereMayMin(nombre, "nombre"));
        }

        /// <summary>
        /// Comprobar si existe un id, puede ser null, ha de comprobarse antes.
        /// </summary>
        /// <param name="id">Id con la referencia.</param>
        /// <returns>Retorna si existe o no un registro en la tabla.</returns>
        private bool ExisteTipoCultivo(int? id)
        {
            if (id != null)
            {
                return ExisteTipoCultivoByWhere(
                    "id = '" + id + "'");
            }

            return false;
        }


        /// <summary>
        /// Guarda la informacion del tipo de cultivo en la base de datos, se utiliza A_Nombre,
        /// A_Descripcion y A_Id, para crear o actualizar un registro, tiene que existir previamente
        /// todas estas variables. A_Nombre no puede estar vacio.
        /// </summary>
        /// <returns>Retorna si se pudo efectuar correctamente la orden.</returns>
        public bool SaveTipoCultivo()
        {
            if (A_Nombre.Length > 0)
            {
                if (A_Id == null && !ExisteTipoCultivo(A_Nombre))
                {
                    database.SetInsert("tipo_cultivo");
                    database.SetInsertCampos(
                        "nombre, descripcion");
                    database.SetInsertValores(
                        Utilidades.ComprobarNulo(A_Nombre) + 
                        "," + 
                        Utilidades.ComprobarNulo(A_Descripcion));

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
                    if (ExisteTipoCultivo(A_Id))
                    {
                        database.SetUpdate("tipo_cultivo");
                        database.SetModificaciones(
                            "nombre = " + 
                                Utilidades.ComprobarNulo(A_Nombre) + ", " + 

                            "descripcion = " + 
                                Utilidades.ComprobarNulo(A_Descripcion));

                        database.SetWhere("id = " + A_Id);

                        if (database.EjecutaUpdate() == -1)
                        {
                            err.AddListaErrores(database.GetError().GetLista());
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("TipoCultivo-SaveTipoCultivo-2");
                        return false;
                    }
                }

                return true;
            }
            else
            {
                err.SetCodigo("TipoCultivo-SaveTipoCultivo-1");
                return false;
            }
        }


        /// <summary>
        /// Carga los datos del tipo de cultivo con las condiciones indicadas por parametro,
        /// seleccionando los campos Id, Nombre, Descripcion
        /// </summary>
        /// <param name="where">Clausula WHERE ya formada.</param>
        /// <returns>True si se pudo efectuar la orden</returns>
        private bool LoadTipoCultivoByWhere(string where)
        {
            database.SetSelect("id, nombre, descripcion");
            database.SetFrom("tipo_cultivo", "", "");
            database.SetWhere(where);

            LoadTipoCultivo(Utilidades.LeerArray(database.EjecutaSelect()));

            err.AddListaErrores(database.GetError().GetLista());

            return true;
        }

        /// <summary>
        /// Carga los datos del tipo de cultivo por el nombre que se ha de proporcionar.
        /// </summary>
        /// <param name="nombre">Nombre del tipo de cultivo.</param>
        /// <returns>True si se pudo efectuar la orden.</returns>
        public bool LoadTipoCultivo(string nombre)
        {
            if (ExisteTipoCultivo(nombre))
            {
                return LoadTipoCultivoByWhere(
                    Utilidades.GenerarWhereMayMin(nombre, "nombre"));
            }
            else
            {
                err.SetCodigo("TipoCultivo-LoadTipoCultivo-string-1");
                return false;
            }
        }

        /// <summary>
        /// Carga los datos del tipo de cultivo por su ID. El id no puede ser null.
        /// </summary>
        /// <param name="id">Identificador a tipo_cultivo.</param>
        /// <returns>True si se pudo efectuar la orden.</returns>
        public bool LoadTipoCultivo(int? id)
        {
            if (id != null)
            {
                if (ExisteTipoCultivo(id))
                {
                    return LoadTipoCultivoByWhere("id = " + id.ToString());
                }
                else
                {
                    err.SetCodigo("TipoCultivo-LoadTipoCultivo-int?-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("TipoCultivo-LoadTipoCultivo-int?-2");
                return false;
            }
        }

        /// <summary>
        /// Carga un tipo de cultivo directamente desde un Array proveniente de una base de datos.
        /// </summary>
        /// <param name="datos">Array con los datos cargados de una base de datos.</param>
        /// <returns>True si se pudo efectuar la orden.</returns>
        public bool LoadTipoCultivo(Hashtable datos)
        {
            CleanTipoCultivo();

            A_Id = (int?)datos["id"];
            A_Descripcion = datos["descripcion"].ToString();
            A_Nombre = datos["nombre"].ToString();

            return true;
        }


        /// <summary>
        /// Limpiar todos los atributos de la clase.
        /// </summary>
        public void CleanTipoCultivo()
        {
            A_Id = null;
            A_Descripcion = "";
            A_Nombre = "";
            err.Clean();
        }

        #endregion
    }
}
