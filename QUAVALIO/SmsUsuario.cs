using System;
using System.Collections;
using System.Runtime;
using System.Runtime.Serialization;
using log4net;//se usa para crear el log

namespace QUAVALIO
{
[Serializable()]
public class SmsUsuario : CapaNegocioBase, System.Runtime.Serialization.ISerializable{

    private static readonly ILog _logger = LogManager.GetLogger("SmsUsuario");
    //atributos de la clase
    //id del número de sms
    private int A_Id=0;
    //atributos necesarios para la tabla sms_numeros
    private int A_IdUsuario=0;
    private string A_NumTfno="";

    //contructor
    public SmsUsuario()
    {}

    protected SmsUsuario (SerializationInfo info, StreamingContext context) 
    { 
        A_IdUsuario=info.GetInt32("IdUsuario");
        A_Id=info.GetInt32("Id");
        A_NumTfno=info.GetString("NumeroTelefono");
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context){
        // These key names are the serialized form of the object, so renaming them changes what
        // GetObjectData writes.
        info.AddValue("IdUsuario",A_IdUsuario);
        info.AddValue("Id",A_Id);
        info.AddValue("NumeroTelefono",A_NumTfno);
        
    }

    //modificador de acceso que verifica la existencia de un número de sms de un usuario con el id
    //que se le pasa como parámetro. En el caso de que exista, usa el método LoadSmsUsuario(Hashtable)
    // para cargar en los atributos los datos del número del usuario. Si el número no existe, se
    //registrará el código de error correspondiente.
    /// <param name="id">
    /// A integer that represents the id of the user's sms number
    /// </param>
    public bool LoadSmsUsuario(int id){
        // Clearing first means any failed load leaves Id and IdUsuario at 0 and the number empty,
        // never a previous record's data.
        CleanSmsUsuario();
        // Ids of zero or below are rejected without querying the database and set error code -3.
        if(id>0){
            // The existence query runs first so a missing row gets its own error code (-2),
            // separate from a row that fails to parse.
            if(ExisteSmsUsuario(id)){
                database.SetSelect("sms_numeros.*");
                database.SetFrom("sms_numeros","","");
                // The id is an int, so the concatenated filter holds only digits and a minus sign
                // can't reach here after the check above.
                database.SetWhere("id = "+id.ToString());
                ArrayList datosSmsUsuario=database.EjecutaSelect();
                //Llamamos a la función con el valor devuelto por ejecuta select
                if(!LoadSmsUsuario(Utilidades.LeerArray(datosSmsUsuario))){
                    // The Hashtable overload has already set code -1, and the database's error
                    // list is added on top of it.
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }else{
                    //número recuperado correctamente
                    _logger.Info("Bien recuperado el sms_numeros del Usuario");
                    return true;
                }
            }else{
                //Error número de sms del usuario no existente
                err.SetCodigo("SmsUsuario-LoadSmsUsuario-int?-2");
                _logger.Info("Error al recuperar Banco del Usuario - 2");
                return false;
            }
        }else{
            //Error- el id del número a cargar es incorrecto
            err.SetCodigo("BancoUsuario-LoadBancoUsuario-int?-3");
            _logger.Info("Error al recuperar Banco del ususario -3");
            return false;
        }
    }

    //sobrecarga del modificador de acceso. En este caso, se le pasa como parámetro
    //una tabla Hash con los datos del número de sms del usuario necesarios para cubrir los atributos.
    /// <param name="datos">
    /// *Hashtable con los datos del número de sms del usuario.
    /// </param>
    public bool LoadSmsUsuario(Hashtable datos){

	    try{	
            CleanSmsUsuario();
            // Fields are assigned in this order, so a bad id_usuario or id leaves the phone number
            // set while both ids stay 0.
            A_NumTfno=datos["num_tfno"].ToString();
            A_IdUsuario=Int32.Parse(datos["id_usuario"].ToString());
            A_Id=Int32.Parse(datos["id"].ToString());
            _logger.Info("Recuperados todos los datos de sms del usuario");
        return true;
        }catch{
            err.SetCodigo("SmsUsuario-LoadSmsUsuario-Hashtable-1");
            return false;
        }
    }

//modificador de acceso para acceder a los atributos del objeto sms del usuario


    public string GetNumeroTelefono(){
        return A_NumTfno;
    }
    
    //modificador de acceso que devuelve el valor de la variable de instancia A_IdUsuario
    /// <returns>
    /// An integer that represents the value of the user id
    /// </returns>
    public int GetIdUsuario(){
        return A_IdUsuario;
    }

    public int GetId(){
        return A_Id;
    }

//modificador de acceso para poblar los atributos del objeto sms del usuario 
public bool SetNumeroTelefono(string numeroTelefono){
    // No format check is made here, and the setters always return true.
    A_NumTfno=numeroTelefono;
    return true;
}
    //modificador de acceso para cargar en el atributo A_IdUsuario el id pasado como parámetro.
    /// <param name="p_Usuario">
    /// An integer that represents the user id for the sms number
    /// </param>
    /// <returns>
    /// An boolean representing the result of the population's operation
    /// </returns>

    public bool SetIdUsuario(int p_Usuario){
        A_IdUsuario=p_Usuario;
        return true;
    }

    public bool SetId(int id){
        A_Id=id;
        return true;
    }

    //modificador de acceso privado que verifica la existencia de un número de sms de un usuario
    //para cargarlo en el sistema
    private bool ExisteSmsUsuario(int id){
        database.SetSelect("id");
		database.SetFrom("sms_numeros","","");
		database.SetWhere("id = "+id.ToString());
		ArrayList ElExisteSmsUsuario=database.EjecutaSelect();
        // Any returned row counts as existing, and duplicate ids are not told apart.
        if(ElExisteSmsUsuario.Count>0){
            return true;
        }else{
            return false;
        }
    }
    //modificado de acceso privado que deja limpio de información
    //los atributos del objeto sms del usuario, para proceder a la carga del mismo
    private  void CleanSmsUsuario(){
        A_Id=0;
        A_IdUsuario=0;
        A_NumTfno="";
    }

}
}
