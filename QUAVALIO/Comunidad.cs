/*
 * Holds one community record, with its contact, address and mail server settings, and validates
 * values as they are set before reading or writing them in the comunidad table. Each setter checks
 * its input against a helper object or a configured field size. On failure it records an error
 * code in the inherited err and returns false instead of throwing. The LoadComunidad overloads
 * build a WHERE clause and run a select that leaves its rows in rs_query, then copy that result
 * into the fields and into the station and municipality objects. SaveComunidad inserts a new row
 * when no id is held and otherwise updates the row with that id.
 */
namespace QUAVALIO
{
    using System;
    using System.Collections;
    using System.Runtime.Serialization;

    /// <summary>
    /// Serialized through ISerializable, so GetObjectData and the protected constructor must agree
    /// on the key names. err, database and rs_query are not declared here and come from
    /// CapaNegocioBase.
    /// </summary>
    [Serializable()]
    public class Comunidad : CapaNegocioBase , ISerializable {

        //Atributos que contendrán los tamaños de campo_nombredb
        private static int? A_Nombre_Tamanyo;
        /// <summary>
        /// Both size limits are static and shared by every instance. They stay null until
        /// InitParameters reads them; SetNombre and SetDomicilio compare against them.
        /// </summary>
        private static int? A_Domicilio_Tamanyo;
 		//Atributos
        private int? A_ClaveCador = null;
        private string A_Nif = "";
        private string A_Telefono = "";
        private string A_Nombre = "";
        private string A_Domicilio = "";
        private string A_Email = "";
        private string A_User_Email = "";
        private string A_Server_Smtp = "";
        private string A_Password_Email = "";
        private int A_Puerto_Smtp = 587;
        private int? A_Id = null;

        /// <summary>
        /// The helper objects are created only by the public constructor. The station and
        /// municipality objects hold related rows loaded by id. The NIF and telephone objects only
        /// validate; the accepted strings are kept in A_Nif and A_Telefono.
        /// </summary>
        private Estacion     A_Objeto_Estacion;
        private CodigoPostal A_Objeto_CodigoPostal;
        private Municipio    A_Objeto_Municipio;
        private Nif          A_Objeto_Nif;
        private Telefono     A_Objeto_Telefono;

        /// <summary>
        /// Static flag, so the XML configuration is read once per process by the first instance
        /// constructed through the public constructor.
        /// </summary>
        private static bool check_init = false;
        private void InitParameters()
        {
            // After the first call this is false, so the file is not read again, even if it
            // changes.
            if (!check_init)
            {
                A_Nombre_Tamanyo = Utilidades.GetVariableXml("Comunidad_conf.xml", "Nombre", "tamanyo");
                A_Domicilio_Tamanyo = Utilidades.GetVariableXml("Comunidad_conf.xml", "Domicilio", "tamanyo");
                check_init = true;
            }
        }
        //metodos
        // The postal code and the station are sent as their code and id only, so their objects are
        // not rebuilt here.
        protected Comunidad(SerializationInfo info, StreamingContext context)
        {
            // Each key read here must match a name written in GetObjectData; the CodigoPostal and
            // Ref_Estacion values written there are not read back.
            A_Objeto_Municipio = (Municipio)info.GetValue("Ref_Municipio", typeof(Municipio));
            A_ClaveCador = (int?)info.GetValue("ClaveCador", typeof(int?));
            A_Nif = info.GetString("Nif");
            A_Telefono = info.GetString("Telefono");
            A_Nombre = info.GetString("Nombre");
            A_Domicilio = info.GetString("Domicilio");
            A_Email = info.GetString("Email");
            A_Server_Smtp = info.GetString("ServerSmtp");
            A_User_Email = info.GetString("UserEmail");
            A_Password_Email = info.GetString("PasswordEmail");
            A_Puerto_Smtp = info.GetInt32("PuertoSmtp");
            err = (Error)info.GetValue("Error", typeof(Error));
            A_Id = (int?)info.GetValue("Id", typeof(int?));
        }
        /// <summary>
        /// Calls GetCodigo and GetId on the postal code and station objects, so both objects must
        /// exist when this runs.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Ref_Municipio", A_Objeto_Municipio);
            info.AddValue("ClaveCador", A_ClaveCador);
            info.AddValue("Nif", A_Nif);
            info.AddValue("Telefono", A_Telefono);
            info.AddValue("Nombre", A_Nombre);
            info.AddValue("Domicilio", A_Domicilio);
            info.AddValue("Email", A_Email);
            info.AddValue("ServerSmtp",A_Server_Smtp);
            info.AddValue("UserEmail",A_User_Email);
            info.AddValue("PasswordEmail",A_Password_Email);
            info.AddValue("PuertoSmtp",A_Puerto_Smtp);
            info.AddValue("Error", err);
            info.AddValue("Id", A_Id);
            info.AddValue("CodigoPostal", A_Objeto_CodigoPostal.GetCodigo());
            info.AddValue("Ref_Estacion", A_Objeto_Estacion.GetId());
        }

        public int? GetId()
        {
            return A_Id;
        }
        /// <summary>
        /// Accepts any value without a lookup. A non-null id makes SaveComunidad take the update
        /// path instead of inserting.
        /// </summary>
        public bool SetId(int? id)
        {
            A_Id = id;
            return true;
        }

        /************************Constructores******************************/
        public Comunidad()
        {
            // Sizes are loaded before anything else, so setters called after construction see the
            // configured limits.
            InitParameters();
            A_Objeto_Telefono     = new Telefono("telefonocomunidad");
            A_Objeto_Nif          = new Nif();
            A_Objeto_Estacion     = new Estacion();
            A_Objeto_CodigoPostal = new CodigoPostal();
            A_Objeto_Municipio    = new Municipio();
        }

        //Metodos get set
        public bool SetEstacion(int? idEstacion)
        {
            // A null id gets code -2 without a query; a lookup that finds no station gets code -1.
            if (idEstacion != null)
            {
                if (A_Objeto_Estacion.LoadEstacion(idEstacion, "id"))
                    return true;
                else
                {
                    err.SetCodigo("Comunidad-SetEstacion-int?-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("Comunidad-SetEstacion-int?-2");
                return false;
            }
        }
        public bool SetEstacion(string estacion)
        {
            // An empty name is rejected with code -2 before any lookup is tried.
            if (estacion.Length > 0)
            {
                if (A_Objeto_Estacion.LoadEstacion(estacion))
                    return true;
                else
                {
                    err.SetCodigo("Comunidad-SetEstacion-string-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("Comunidad-SetEstacion-string-2");
                return false;
            }
        }
        public Estacion GetEstacion()
        {
            // A station counts as set only once it has an id; otherwise the caller gets null and
            // must check err.
            if (A_Objeto_Estacion.GetId() != null)
                return A_Objeto_Estacion;
            else
            {
                err.SetCodigo("Comunidad-GetEstacion-1");
                return null;
            }
        }
        public bool SetClaveCador(int? ClaveCador)
        {
            // No validation is done; a null key is stored and later passed to ComprobarNulo when
            // saving.
            A_ClaveCador = ClaveCador;
            return true;
        }
        public int? GetClaveCador()
        {
            return A_ClaveCador;
        }

        public bool SetCodigoPostal(string CodigoPostal)
        {
            // Validation is left to CodigoPostal.SetCodigo; this only maps its failure to an error
            // code.
            if (A_Objeto_CodigoPostal.SetCodigo(CodigoPostal))
                return true;
            else
            {           
                err.SetCodigo("Comunidad-SetCodigoPostal-1");
                return false;
            }
        }
        public CodigoPostal GetCodigoPostal()
        {
              // The postal code counts as present only when its code has at least one character.
              if (A_Objeto_CodigoPostal.GetCodigo().Length != 0)
                return A_Objeto_CodigoPostal;
            else
            {
                err.SetCodigo("Comunidad-GetCodigoPostal-1");
                return null;
            }
        }

        public bool SetMunicipio(int? Municipio)
        {
            // Same pattern as SetEstacion: null input gives code -2, a failed load gives code -1.
            if (Municipio != null)
            {
                if (A_Objeto_Municipio.LoadMunicipio(Municipio))
                    return true;
                else
                {
                    err.SetCodigo("Comunidad-SetMunicipio-int?-1");
                    return false;
                }            
            }
            else
            {
                err.SetCodigo("Comunidad-SetMunicipio-int?-2");
                return false;
            }
        }
        public bool SetMunicipio(string Municipio)
        {
            // Loads by name rather than by id; an empty name gives code -2 without a query.
            if (Municipio.Length > 0)
            {
                if (A_Objeto_Municipio.LoadMunicipio(Municipio))
                    return true;
                else
                {
                    err.SetCodigo("Comunidad-SetMunicipio-string-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("Comunidad-SetMunicipio-string-2");
                return false;
            }
        }
        public Municipio GetMunicipio()
        {
            // Returns null and sets an error code when no municipality has been loaded.
            if (A_Objeto_Municipio.GetId() != null)
                return A_Objeto_Municipio;
            else
            {
                err.SetCodigo("Comunidad-GetMunicipio-1");
                return null;
            }
        }

        public bool SetNif(string aNif)
        {
            // A_Nif is replaced only when the Nif object accepts the value, so a rejected NIF
            // leaves the previous one in place.
            bool ok = A_Objeto_Nif.SetNif(aNif);
            if (ok)
            {
                A_Nif = aNif;
            }
            else
            {
                err.SetCodigo("Comunidad-SetNif-1");
            }
            return ok;
        }
        public string GetNif()
        {
            return A_Nif;
        }

        public bool SetTelefono(string aTelefono)
        {
            // Same rule as SetNif: a rejected number keeps the previous A_Telefono.
            bool ok = A_Objeto_Telefono.SetTelefono(aTelefono);
            if (ok)
            {
                A_Telefono = aTelefono;
            }
            else
            {
                err.SetCodigo("Comunidad-SetTelefono-1");
            }
            return ok;
        }
        public string GetTelefono()
        {
            return A_Telefono;
        }

        public bool SetNombre(string Nombre)
        {
            // The size is a nullable int, so the comparison is lifted. With a size of 50, a
            // 3-character name passes because 3 <= 50. If no size was configured, the comparison
            // is false and every name is rejected.
            if (Nombre.Length <= A_Nombre_Tamanyo)
            {
                A_Nombre = Nombre;
                return true;
            }
            else
            {           
                err.SetCodigo("Comunidad-SetNombre-1");
                return false;
            }
        }
        public string GetNombre()
        {
            return A_Nombre;
        }

        public bool SetDomicilio(string Domicilio)
        {
            // Same lifted comparison as SetNombre, checked against the configured domicilio size.
            if (Domicilio.Length <= A_Domicilio_Tamanyo)
            {
                A_Domicilio = Domicilio;
                return true;
            }
            else
            {           
                err.SetCodigo("Comunidad-SetDomicilio-1");
                return false;
            }
        }
        public string GetDomicilio()
        {
            return A_Domicilio;
        }

        public bool SetEmail(string email)
        {
            // The mail setters do no validation; quotes are escaped only when the values are
            // written in SaveComunidad or UpdateComunidad.
            A_Email = email;
            return true;
        }

        public string GetEmail()
        {
            return A_Email;
        }

        public bool SetServerSmtp(string server)
        {
            A_Server_Smtp = server;
            return true;
        }
        public string GetServerSmtp()
        {
            return A_Server_Smtp;
        }

        public bool SetUserEmail(string user)
        {
            A_User_Email = user;
            return true;
        }
        public string GetUserEmail()
        {
            return A_User_Email;
        }

        public bool SetPasswordEmail(string pass)
        {
            A_Password_Email = pass;
            return true;
        }
        public string GetPasswordEmail()
        {
            return A_Password_Email;
        }

        public bool SetPuertoSmtp(int puerto)
        {
            A_Puerto_Smtp = puerto;
            return true;
        }
        public int GetPuertoSmtp()
        {
            return A_Puerto_Smtp;
        }

        //Duplica las comillas simples de un valor que va entre comillas en la consulta
        private static string EscaparComillas(string valor)
        {
            // Null becomes an empty string, so the quoted SQL value is '' rather than the text
            // null. For example, O'Brien becomes O''Brien.
            if (valor == null)
                return "";
            return valor.Replace("'", "''");
        }
        /***************** Base de datos *****************************/
        public bool LoadComunidad(int? id)
        {
            // The id is concatenated directly, so id 5 gives the filter "id=5".
            if (id != null)
            {
                return LoadComunidadByWhere("id=" + id);
            }
            else
            {
                err.SetCodigo("Comunidad-LoadComunidad-int?-1");
                return false;
            }
        }
        public bool LoadComunidad()
        {
            // Passes an empty filter; which row gets loaded then depends on the database layer and
            // on LeerArray.
            return LoadComunidadByWhere("");
        }
        public bool LoadComunidad(string nombre)
        {
            // The name filter comes from GenerarWhereMayMin on the nombre column.
            return LoadComunidadByWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));            
        }
        private bool LoadComunidadByWhere(string where)
        {
            // Cleaning first means a failed load leaves an empty object with err cleared, apart
            // from the code set below.
            CleanComunidad();
            if (ExisteComunidadByWhere(where))
            {
                // Reads rs_query, which ExisteComunidadByWhere has just filled; both calls must
                // stay in this order.
                Hashtable lista = Utilidades.LeerArray(rs_query);
                A_Id = (int?)lista["id"];
                // Nullable columns are compared by runtime type name against DBNull. When a column
                // is null, the field or related object keeps the empty state set by
                // CleanComunidad.
                if (lista["clave_cador"].GetType().ToString() != "System.DBNull")
                {
                    A_ClaveCador = (int?)lista["clave_cador"];
                }
                if (lista["id_estacion"].GetType().ToString() != "System.DBNull")
                {
                    // The result of these related loads is not checked, so a missing station or
                    // municipality leaves its object empty while the load still returns true.
                    A_Objeto_Estacion.LoadEstacion((int?)lista["id_estacion"], "id");
                }
                if (lista["id_municipio"].GetType().ToString() != "System.DBNull")
                {
                    A_Objeto_Municipio.LoadMunicipio((int?)lista["id_municipio"]);
                }
                // The postal code goes through SetCodigo, and its return value is ignored here.
                A_Objeto_CodigoPostal.SetCodigo(lista["codigo_postal"].ToString());
                A_Domicilio = lista["domicilio"].ToString();
                A_Nif  = lista["nif"].ToString();
                A_Nombre = lista["nombre"].ToString();
                A_Telefono = lista["telefono"].ToString();
                A_Email = lista["email"].ToString();
                A_User_Email = lista["usuario_email"].ToString();
                A_Server_Smtp = lista["servidor_smtp"].ToString();
                A_Password_Email = lista["password_email"].ToString();
                // int.Parse throws if the stored port does not parse as an integer, including an
                // empty string.
                A_Puerto_Smtp = int.Parse(lista["puerto_smtp"].ToString());
                return true;
            }
            else
            {
                err.SetCodigo("Comunidad-LoadComunidad-int?-1");
                return false;
            }
        }
        /// <summary>
        /// Resets every field and helper object to its initial state, including the port default
        /// and the error list.
        /// </summary>
        public void CleanComunidad()
        {
            err.Clean();
            A_Id = null;
            A_ClaveCador = null;
            A_Objeto_Estacion.CleanEstacion();
            A_Objeto_CodigoPostal.CleanCodigoPostal();
            A_Objeto_Municipio.CleanMunicipio();
            A_Objeto_Telefono.CleanTelefono();
            A_Objeto_Nif.CleanNif();
            A_Domicilio = "";
            A_Nif       = "";
            A_Nombre    = "";
            A_Telefono  = "";
            A_Email     = "";
            A_Server_Smtp = "";
            A_Password_Email = "";
            A_User_Email = "";
            A_Puerto_Smtp = 587;
        }
/* ***** Primary Key : Int ***********/

        public bool SaveComunidad()
        {
            // A null id means the record has not been inserted yet, so the insert path is taken.
            if (A_Id == null)
            {
                // Station, municipality, NIF and name are the minimum needed to insert; lacking
                // any of them gives code -2.
                if ((A_Objeto_Estacion.GetId() != null) && (A_Objeto_Municipio.GetId() != null) && 
                    (A_Nif.Length > 0) && (A_Nombre.Length > 0))
                {
                    // A name that already matches an existing row blocks the insert with code -1.
                    // This query also overwrites rs_query.
                    if (!ExisteComunidad(A_Nombre))
                    {
                        database.SetInsert     ("comunidad");
                        database.SetInsertCampos("clave_cador, codigo_postal, domicilio, id_municipio, id_estacion, nif, nombre, telefono," +
                        "email, usuario_email, servidor_smtp, password_email, puerto_smtp");
                        // The order of the values must match the column list given to
                        // SetInsertCampos just above.
                        string valores = Utilidades.ComprobarNulo(A_ClaveCador)                    +","+
                                         Utilidades.ComprobarNulo(A_Objeto_CodigoPostal.GetCodigo())+",";
                        valores += Utilidades.ComprobarNulo(A_Domicilio)                 +","+
                                   Utilidades.ComprobarClaveAjena(A_Objeto_Municipio.GetId());
                        valores += ","+Utilidades.ComprobarClaveAjena(A_Objeto_Estacion.GetId())+","+
                                   Utilidades.ComprobarNulo(A_Nif)                       +","+
                                   Utilidades.ComprobarNulo(A_Nombre)                    +",";
                        // The four mail fields are wrapped in single quotes here and escaped with
                        // EscaparComillas, while the other text fields go through ComprobarNulo.
                        valores += Utilidades.ComprobarNulo(A_Telefono)+ ",'"+
                                   EscaparComillas(A_Email)          + "','"+
                                   EscaparComillas(A_User_Email)     + "','"+
                                   EscaparComillas(A_Server_Smtp)    + "','"+
                                   EscaparComillas(A_Password_Email) + "',"+
                                   A_Puerto_Smtp;

                        database.SetInsertValores(valores);
                        int retorno = database.EjecutaInsert();
                        // EjecutaInsert returns -1 on failure; any other value is stored as the
                        // new id, so a later save takes the update path.
                        if (retorno != -1)
                        {
                            A_Id= retorno;
                            return true;                                   
                        }
                        else
                        {
                            err.AddListaErrores(database.GetError().GetLista());
                            err.SetCodigo("Comunidad-SaveComunidad-3");
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("Comunidad-SaveComunidad-1");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("Comunidad-SaveComunidad-2");
                    return false;
                }
            }
            else
            {
                // With an id already set, the row must still exist; otherwise code -4 is set and
                // nothing is written.
                if (ExisteComunidad(A_Id))
				{
                    return UpdateComunidad();
                }
                else
                {
                    err.SetCodigo("Comunidad-SaveComunidad-4");
                    return false;
                }
            }
        }
/* ***** Primary Key : Int ***********/

        private bool ExisteComunidadByWhere(string where)
        {
            // Stores the select result in rs_query for LoadComunidadByWhere and appends any
            // database errors to err before reporting whether rows came back.
            database.SetSelect ("*");
            database.SetFrom   ("comunidad", "", "");
            database.SetWhere  (where);
            rs_query=database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return Utilidades.TieneElementos(rs_query);
        }

        public bool ExisteComunidad(int? id)
        {
            // A null id returns false with an error code without querying.
            if (id != null)
            {
                return ExisteComunidadByWhere("id = " + id);
            }
            else
            {
                err.SetCodigo("Comunidad-ExisteComunidad-int?-1");
                return false;
            }
        }
        public bool ExisteComunidad(string nombre)
		{
            // Uses the same name filter as LoadComunidad(string), so the duplicate check and the
            // load by name match rows the same way.
            return ExisteComunidadByWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
        }
/* ***** Primary Key : Int ***********/

        public bool UpdateComunidad()
        {
            // The same four required values as an insert are checked. There is no duplicate-name
            // check, so renaming to another row's name is not blocked here.
            if ((A_Objeto_Estacion.GetId() != null)   &&
                (A_Objeto_Municipio.GetId() != null)  &&
                (A_Nif.Length > 0)                    &&
                (A_Nombre.Length > 0))
            {  
                database.SetUpdate("comunidad");
                string mods = "clave_cador=" + Utilidades.ComprobarNulo(A_ClaveCador) + ", codigo_postal=" + Utilidades.ComprobarNulo(A_Objeto_CodigoPostal.GetCodigo()) +
                ", domicilio = "       + Utilidades.ComprobarNulo(A_Domicilio)                                                             + ", id_municipio = " +
                Utilidades.ComprobarClaveAjena(A_Objeto_Municipio.GetId()) + ", id_estacion = " + Utilidades.ComprobarClaveAjena(A_Objeto_Estacion.GetId()) +
                ", nif = " + Utilidades.ComprobarNulo(A_Nif) + ", nombre = " + Utilidades.ComprobarNulo(A_Nombre) + ", telefono = " +
                Utilidades.ComprobarNulo(A_Telefono)+ ", email = '" + EscaparComillas(A_Email) + "', usuario_email = '" + EscaparComillas(A_User_Email) +"'" +
                ", servidor_smtp = '" + EscaparComillas(A_Server_Smtp) + "', password_email = '" + EscaparComillas(A_Password_Email)  + "', puerto_smtp = " +A_Puerto_Smtp;
                database.SetModificaciones(mods);
                // The row is chosen by the held id; UpdateComunidad does not check that the row
                // exists, which SaveComunidad does before calling it.
                database.SetWhere("id = "+A_Id);
                // On failure the database errors are copied into err, but no error code of its own
                // is set.
                if (database.EjecutaUpdate() != -1)
                {
                    return true;
                }
                else
                {
                    err.AddListaErrores(database.GetError().GetLista());				
                    return false;
                }
            }
            else
            {
                err.SetCodigo("Comunidad-UpdateComunidad-1");
                return false;
            }
        }
        public bool SaveComunidad (string nombre , string direccion, string nif, string telefono,
            string municipio, string provincia, string estacion, string email, string servidor_smtp, string password_email, 
        	string user_email, int puerto_smtp)
        {
            // The duplicate check runs before any setter changes the fields.
            bool existe = ExisteComunidad(nombre);
            // Every setter runs even if an earlier one fails, so each failure records its own code
            // and the fields keep whatever was accepted.
            bool ok1    = SetNombre(nombre);
            bool ok2    = SetDomicilio(direccion);
            bool ok3    = SetNif(nif);
            bool ok4    = SetTelefono(telefono);
            bool ok5    = SetMunicipio  (municipio);
            bool ok7    = SetEstacion(estacion); 
            A_Email = email;
            A_Password_Email   = password_email;
            A_Server_Smtp      = servidor_smtp;
            A_User_Email       = user_email;
            A_Puerto_Smtp      = puerto_smtp;             
            // Because && short-circuits, SaveComunidad runs only when the name is new and every
            // setter succeeded. SaveComunidad then checks the name again itself.
            bool saved = (!existe)&&ok1&&ok2&&ok3&&ok4&&ok5&&ok7&&SaveComunidad();
            if (saved)
            {
                return true;
            }
            else
            {
                // This code is set after any code recorded by a setter or by SaveComunidad on the
                // failed path.
                err.SetCodigo("Comunidad-SaveComunidad-string7-1");
                return false;
            }
        }                 		        	         
	}
}
