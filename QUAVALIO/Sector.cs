using System;
using System.Collections; //Para hastables o vectores multidimensionales

namespace QUAVALIO
{
    /// <summary>
    ///Versión 1.0
    /// Clase Sector, entidad del Modelo (en el patrón MVC)
    /// relativa a la manipulación de los datos de la tabla sector
    /// </summary>
    [Serializable]
    public class Sector : CapaNegocioBase, System.Runtime.Serialization.ISerializable
    {

        /******************************** PROPIEDADES DE LA CLASE **************************/

        //Identificador de un sector
        private int? A_Id = null;
        //Nombre del sector
        private string A_Nombre = "";

        //Longitudes maximas de los atributos de la clase
        static int? A_Nombre_Tamanyo;

        private static bool check_init = false; //Comprobacion de ejecucion ya iniciada
        private void InitParameters()
        {
            //Comprobamos que estemos en la primera instancia de base_de_datos
            if (check_init == false)
            {
                A_Nombre_Tamanyo = Utilidades.GetVariableXml("Sector_conf.xml", "Nombre", "tamanyo");

                check_init = true;//Indicamos que ya se ha realiazado la ejecución
            }
        }

        /******************************** METODOS DE LA CLASE ******************************/

        #region Accesor/Mutador

        /// <param name="id">
        /// id del sector
        /// </param>
        public bool SetId(int? id)
        {
            A_Id = id;
            return true;
        }
        /// <summary>
        /// Metodo que devuelve el Id de una sector.
        /// </summary>
        /// <returns>
        /// El identificador de un sector
        /// </returns>
        public int? GetId()
        {
            return A_Id;
        }
        /// <summary>
        /// Metodo que permite asignar el nombre del sector.
        /// </summary>
        /// <param name="p_Nombre">
        /// Nombre del sector
        /// </param>
        public bool SetNombre(String p_Nombre)
        {
            #region Control de datos de entrada

            //Comprobamos que no se supere el tamanyo maximo permitido por el campo nombre de la tabla sector
            if (p_Nombre.Length <= A_Nombre_Tamanyo)
            {
                #endregion

                A_Nombre = p_Nombre;

                return true;
            }
            else
            {
                err.SetCodigo("Sector-SetNombre-1");//error excedida longitud del parametro p_Nombre

                return false;
            }
        }

        /// <summary>
        /// Metodo que devuelve el nombre de un sector.
        /// </summary>
        /// <returns>
        /// El nombre de un sector
        /// </returns>
        public String GetNombre()
        {
            return A_Nombre;
        }

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor de la clase que prepara los campos necesarios
        /// </summary>
        public Sector()
            : base() // invoca el constructor de la clase padre
        {
            InitParameters();
        }

        #endregion

        #region Serializar/Deserializar

        protected Sector(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }

        //Serializa todo el objeto para poder ser llamado entre paginas o sesiones
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Id", A_Id);
            info.AddValue("Nombre", A_Nombre);
            info.AddValue("Error", err);
        }

        #endregion

        #region Guardar

        /// <summary>
        /// Metodo que determina si existe un sector a partir del filtrado introducido por parametro
        /// </summary>
        /// <param name="where">
        /// condicion where
        /// </param>
        /// <returns>
        /// Retorna "verdadero" si existe el sector y "falso" en caso contrario
        /// </returns>
        private bool ExisteSectorByWhere(String where)
        {

            database.SetSelect("id, nombre");
            database.SetFrom("Sector", "", "");
            database.SetWhere(where);

            //Comprobamos si existe o no
            return Utilidades.TieneElementos(database.EjecutaSelect());

        }
        /// <summary>
        /// Metodo que determina si existe un sector a partir de su nombre
        /// </summary>
        /// <param name="nombre">
        /// nombre del sector
        /// </param>
        /// <returns>
        /// Retorna "verdadero" si existe el sector y "falso" en caso contrario
        /// </returns>
        private bool ExisteSector(String nombre)
        {

            return ExisteSectorByWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
        }


        /// <summary>
        /// Metodo que determina si existe un sector a partir de su identificador
        /// </summary>
        /// <param name="id">
        /// Identificador del sector a consultar
        /// </param>
        /// <returns>
        /// Retorna "verdadero" si existe el sector y "falso" en caso contrario
        /// </returns>
        private bool ExisteSector(int? id)
        {

            if (id != null)
            {

                String where = "id = '" + id + "'";

                return ExisteSectorByWhere(where);
            }
            else
            {
                return false;
            }
        }


        public bool SaveSector()
        {

            if (A_Nombre.Length > 0 && (!ExisteSector(A_Nombre)))
            {
                //si no existe, lo creamos.
                if (A_Id == null)
                {

                    database.SetInsert("sector");
                    database.SetInsertCampos("nombre");
                    database.SetInsertValores(Utilidades.ComprobarNulo(A_Nombre));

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
                    //si existe, lo modificamos
                    if (ExisteSector(A_Id))
                    {

                        database.SetUpdate("Sector");
                        database.SetModificaciones("nombre = " + Utilidades.ComprobarNulo(A_Nombre));
                        database.SetWhere("id = " + A_Id);

                        if (database.EjecutaUpdate() == -1)
                        {
                            err.AddListaErrores(database.GetError().GetLista());

                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("Sector-SaveSector-2");//error no existe el sector a modificar
                        return false;
                    }


                }

                return true;
            }
            else
            {
                err.SetCodigo("Sector-SaveSector-1");//error datos incorrectos en el guardado

                return false;
            }
        }

        #endregion

        #region Cargar

        /// <summary>
        /// Metodo que carga los datos de un sector
        /// </summary>
        /// <param name="where">
        /// condicion where del sector a cargar
        /// </param>
        /// <returns>
        /// Retorna verdadero o falso segun la ejecución
        /// </returns>
        private bool LoadSectorByWhere(string where)
        {
            database.SetSelect("id, nombre");
            database.SetFrom("Sector", "", "");

            database.SetWhere(where);

            LoadSector(Utilidades.LeerArray(database.EjecutaSelect()));

            err.AddListaErrores(database.GetError().GetLista());

            return true;


        }

        /// <summary>
        /// Metodo que carga los datos de un sector buscandolo por su nombre.
        /// </summary>
        /// <param name="nombre">
        /// Nombre del sector que queremos cargar
        /// </param>
        /// <returns>
        /// True si la carga ha sido correcta
        /// </returns>
        public bool LoadSector(string nombre)
        {

            if (ExisteSector(nombre))
            {

                string where = Utilidades.GenerarWhereMayMin(nombre, "nombre");

                return LoadSectorByWhere(where);

            }
            else
            {
                err.SetCodigo("Sector-LoadSector-string-1");//error no existe el sector especificado

                return false;
            }
        }

        /// <summary>
        /// Metodo que carga los datos de un sector buscandolo por su ID.
        /// </summary>
        /// <param name="id">
        /// ID del sector que queremos cargar
        /// </param>
        /// <returns>
        /// True si la carga ha sido correcta
        /// </returns>
        public bool LoadSector(int? id)
        {

            if (id != null)
            {
                if (ExisteSector(id))
                {

                    return LoadSectorByWhere("id = " + id);

                }
                else
                {
                    err.SetCodigo("Sector-LoadSector-int?-1");//error no existe el sector especificado

                    return false;
                }
            }
            else
            {
                err.SetCodigo("Sector-LoadSector-int?-2");//error datos incorrectos

                return false;
            }
        }

        /// <summary>
        /// Metodo que carga los campos de la clase sector con un hashtable con los datos necesarios del sector.
        /// </summary>
        /// <param name="datos">
        /// Datos necesarios
        /// </param>
        /// <returns>
        /// Retorna "verdadero" si se ha realizado la operación correctamente
        /// </returns>
        public bool LoadSector(Hashtable datos)
        {
            CleanSector();

            A_Id = (int?)datos["id"];
            A_Nombre = datos["nombre"].ToString();
            
            return true;
        }

        #endregion

        #region Limpiar

        /// <summary>
        /// Metodo para reiniciar los campos de la clase sector
        /// </summary>
        public void CleanSector()
        {

            A_Id = null;
            A_Nombre = "";
            err.Clean();//Limpiamos los errores
        }
        #endregion

    }
}
