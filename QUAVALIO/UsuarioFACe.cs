/*
 * Holds one address record from the datos_face table, selected by a type code and a user id, and
 * carries it through serialization. The caller sets the type first, through a constructor or
 * SetTipo, because LoadUsuarioFACe filters on it. The load builds a query on the inherited
 * database object and turns the result into a Hashtable with Utilidades.LeerArray.
 * EscribirAtributos then copies the matching columns into the private fields. GetObjectData and
 * the protected constructor write and read the same seven named values.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using QUAVALIO;
using log4net;

namespace QUAVALIO
{
    /// <summary>
    /// Summary description for UsuarioFACe.
    /// </summary>
    [Serializable]
    public class UsuarioFACe : CapaNegocioBase , ISerializable
    {

        /// <summary>
        /// Only EscribirAtributos uses this logger, to write a debug trace on entry.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(UsuarioFACe));
    
        #region ATRIBUTOS PRIVADOS
        // atributos

        private string  A_tipo = "";
        /// <summary>
        /// Fields start as empty strings, so a getter returns "" rather than null until a load or
        /// setter changes it.
        /// </summary>
        private string  A_codigo = "";
        private string  A_direccion = "";
        private string  A_cp = "";
        private string  A_poblacion = "";
        private string  A_provincia = "";
        private string  A_codigopais = "";

        #endregion
        #region CONSTRUCTORES PUBLICOS

        //constructor vacio
        public UsuarioFACe()
        {
        }

        //constructor con parametros
        public UsuarioFACe(
            string tipo,
            string codigo,
            string direccion,
            string cp,
            string poblacion,
            string provincia,
            string codigoPais)
        {			
            // Values are stored exactly as passed, so a null argument stays null.
            A_tipo = tipo;
            A_codigo = codigo;
            A_direccion=direccion;
            A_cp=cp;
            A_poblacion=poblacion;
            A_provincia=provincia;
            A_codigopais=codigoPais;
        }

        //constructor con parametros
        public UsuarioFACe( string tipo)
        {			
            // Only the type is set and the other fields stay "". This is the minimum
            // LoadUsuarioFACe needs, since its query filters on the type.
            A_tipo = tipo;
        }
        #endregion
                       
        #region METODOS PUBLICOS

          //Obtener los datos de un usuario en base a su id
        public bool LoadUsuarioFACe(int idUsuario)
        {
            string strSelect = "*";
            // Single quotes in the type are doubled so it stays one SQL literal, and a null type
            // counts as "". For example, tipo O'X with id 5 gives tipo_codigo ='O''X' AND
            // id_usuario = 5. The id is an int, so it is appended without quotes.
            string strWhere = "tipo_codigo ='"+(A_tipo ?? "").Replace("'", "''") +"' AND id_usuario = "+ idUsuario;	

            // Select, from and where are all set on the shared database object before
            // EjecutaSelect runs. The result goes into the inherited rs_query.
            database.SetSelect(strSelect);
            database.SetFrom("datos_face", "", "");
            database.SetWhere(strWhere);
            rs_query = database.EjecutaSelect();

            // With no matching row the method returns false and leaves every field as it was.
            if(rs_query.Count>0)
            {
                Hashtable hash_valores = Utilidades.LeerArray(rs_query);

                // EscribirAtributos always returns true, so the result depends only on whether a
                // row was found.
                if(EscribirAtributos(hash_valores))  
                    return true;
                else 
                    return false;
            }
            return false;
        }

        #endregion

        #region GET-SET


        public string GetTipo()
        {
            return A_tipo;
        }

        public string GetCodigo()
        {
            return A_codigo;
            
        }

        public string GetDireccion()
        {
            return A_direccion;
            
        }

        public string GetCP()
        {
            return A_cp;
            
        }

        public string GetPoblacion()
        {
            return A_poblacion;
            
        }

        public string GetProvincia()
        {
            return A_provincia;
            
        }

        public string GetCodigoPais()
        {
            return A_codigopais;
            
        }

        public void SetTipo(string value)
        {            
            A_tipo = value;
        }

        public void SetCodigo(string value)
        {            
            A_codigo = value;
        }

        public void SetDireccion(string value)
        {            
            A_direccion = value;
        }

        public void SetCP(string value)
        {            
            A_cp = value;
        }

        public void SetPoblacion(string value)
        {            
            A_poblacion = value;
        }

        public void SetProvincia(string value)
        {            
            A_provincia = value;
        }

        public void SetCodigoPais(string value)
        {            
            A_codigopais = value;
        }

        #endregion
        
        #region METODOS PRIVADOS


        //escribe los valores en los atributos
        private bool EscribirAtributos(Hashtable hash_valores)
        {               
            _logger.Debug("Entro en Escribir Atributos");

            // Each column is copied only if its key is present, so absent columns keep their
            // earlier values. The type is never read back from the row and keeps the value used in
            // the query.
            if(hash_valores.ContainsKey("codigo")) 
            {
                A_codigo=hash_valores["codigo"].ToString();
            }

            if(hash_valores.ContainsKey("direccion")) 
            {
                A_direccion=hash_valores["direccion"].ToString();
            }

            if(hash_valores.ContainsKey("codigo_postal")) 
            {
                A_cp=hash_valores["codigo_postal"].ToString();
            }

            if(hash_valores.ContainsKey("poblacion")) 
            {
                A_poblacion=hash_valores["poblacion"].ToString();                
            }

            if(hash_valores.ContainsKey("provincia")) 
            {
                A_provincia=hash_valores["provincia"].ToString();                
            }

            if(hash_valores.ContainsKey("codigo_pais")) 
            {
                A_codigopais=hash_valores["codigo_pais"].ToString();                
            }
            
            return true;
        }
        #endregion
        #region GETOBJECTDATA
        /// <summary>
        /// Serialization calls this constructor. Each name it reads must match one written in
        /// GetObjectData, and GetString throws if a name is missing.
        /// </summary>
        protected UsuarioFACe(SerializationInfo info, StreamingContext context)
            : base()
        {
            A_tipo = info.GetString("Tipo");
            A_codigo = info.GetString("Codigo");
            A_direccion = info.GetString("Direccion");
            A_cp = info.GetString("CP");
            A_poblacion = info.GetString("Poblacion");
            A_provincia = info.GetString("Provincia");
            A_codigopais = info.GetString("CodigoPais");
        }

        /// <summary>
        /// Sobreescribimos el método de la interfaz ISerializable para indicar los atributos que deseamos serializar
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These seven names are the ones the protected constructor reads back. Renaming one on
            // only one side breaks deserialization.
            info.AddValue("Tipo", A_tipo);
            info.AddValue("Codigo", A_codigo);
            info.AddValue("Direccion", A_direccion);
            info.AddValue("CP", A_cp);
            info.AddValue("Poblacion", A_poblacion);
            info.AddValue("Provincia", A_provincia);
            info.AddValue("CodigoPais", A_codigopais);
            
        }

        #endregion

    }
}
