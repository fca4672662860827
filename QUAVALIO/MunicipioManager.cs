
using System;
using System.Runtime.Remoting;
using System.Collections;
using System.Data.SqlClient;
using System.Runtime.Remoting.Metadata;
using log4net;

using QUAVALIO;

namespace QUAVALIO
{
    // Especificamos el ambito con el que se le da a conocer el servicio, en este caso es uri:MunicipioManager.
    [ SoapType(XmlNamespace = "uri:MunicipioManager") ] 
    // Clase que deriva de MarshalByRefObject para realizar el paso de objetos como referencias para optimizar
    // el paso de información
    public class MunicipioManager : MarshalByRefObject
    {
        //Definimos el logger para esta clase
        private static readonly ILog _logger = LogManager.GetLogger("MunicipioManager");

        public MunicipioManager()
        {
        }

        // Metodo para obtener una municipio
        [ SoapMethod( SoapAction = "uri:MunicipioManager/LoadMunicipioById") ] //Se especifica la acción dentro del ambito definido
        public Object LoadMunicipioById(int idMunicipio)  //Este metodo recibe el identificador de municipio a cargar.
        {
            Municipio muni = new Municipio();

            if (muni.LoadMunicipio(idMunicipio))
            {
                _logger.Debug("Existe devuelvo el municipio");
                return muni;
            }
            else
            {
                _logger.Debug("Error Devuelvo el error");
                return muni.GetError();
            }
        }
        [SoapMethod(SoapAction = "uri:MunicipioManager/LoadMunicipioByNombre")]
        public Object LoadMunicipioByNombre(String nombreMunicipio)
        {
            Municipio muni = new Municipio();

            if (muni.LoadMunicipio(nombreMunicipio))
            {
                return muni;
            }
            else
            {
                return muni.GetError();
            }            
        }
        // Metodo para guardar un municipio
        [SoapMethod(SoapAction = "uri:MunicipioManager/SaveMunicipio")]
        public Object SaveMunicipio(String nombreMunicipio, String codCatastral, String idProvincia)
        {
            //Creamos un nuevo municipio
            Municipio muni = new Municipio();

            _logger.Debug("Asigno Nombre Municipio " + nombreMunicipio);
            muni.SetNombre(nombreMunicipio);
            _logger.Debug("Asigno Codigo Catastral " + codCatastral);
            muni.SetCodCatastral(codCatastral);
            _logger.Debug("Asigno idProvincia " + idProvincia);
            //Comprobamos si existe provincia y sus datos son validos
            if (idProvincia.Length > 0)
            {
                muni.SetProvincia(Int32.Parse(idProvincia));
            }
            //Guardamos y devolvemos el error o el municipio.
            _logger.Debug("Llamo a grabar municipio");
            if (muni.SaveMunicipio())
            {
                return muni;
            }
            else
            {
                return muni.GetError();
            }
        }

        // Metodo para actualizar un municipio
        [SoapMethod(SoapAction = "uri:MunicipioManager/UpdateMunicipio")]
        public Object UpdateMunicipio(int id,String nombreMunicipio, String codCatastral, String idProvincia)
        {
            //Creamos el municipio y lo cargamos por identificador
            Municipio muni = new Municipio();

            if (muni.LoadMunicipio(id))
            {
                //Asignamos nuevos valores
                muni.SetNombre(nombreMunicipio);
                muni.SetCodCatastral(codCatastral);

                if (idProvincia.Length > 0)
                {
                    muni.SetProvincia(Int32.Parse(idProvincia));
                }
                //Guardamos y devolvemos error o municipio
                if (muni.SaveMunicipio())
                {
                    return muni;
                }
            }

            return muni.GetError();
        }

        //Obtenemos lista de municipios
        [SoapMethod(SoapAction = "uri:MunicipioManager/GetMunicipios")] //Se especifica la acción dentro del ambito definido
        public Object GetMunicipios()
        {
            ListaMunicipios Lista = new ListaMunicipios();

            if (Lista.EjecutaSelect())
            {
                Municipio[] muni = Lista.LoadMunicipios();

                return muni;
            }
            else
            {
                return Lista.GetError();
            }
        }

        //Obtenemos lista de municipios desplegable.
        [ SoapMethod( SoapAction = "uri:MunicipioManager/GetMunicipiosDesplegables") ] //Se especifica la acción dentro del ambito definido
        public Object GetMunicipiosDesplegables()
        {
            ListaMunicipios Lista = new ListaMunicipios();

            Lista.SetWhere(""); //No se especifica where
             // Ejecuta la select indicada
            ArrayList muni = Lista.LoadMunicipiosDesplegable("");

            // Exito ->Ok
            return muni;
        }

        //Obtenemos lista de municipios desplegable con parcelas.
        [SoapMethod(SoapAction = "uri:MunicipioManager/GetMunicipiosWithParcelasDesplegables")] //Se especifica la acción dentro del ambito definido
        public Object GetMunicipiosWithParcelasDesplegables()
        {
            String consulta = "municipio, parcela";
            String condicion = "municipio.id = parcela.id_municipio";

            ListaMunicipios Lista = new ListaMunicipios();

            Lista.SetFrom(consulta, "", "");
            Lista.SetWhere(condicion);
            // Ejecuta la select indicada
            if (Lista.EjecutaSelect())
            {
                Municipio[] muni = Lista.LoadMunicipios();

                // Exito ->Ok
                return muni;
            }
            else
            {
                return Lista.GetError();
            }
        }

        //Obtenemos lista de municipios desplegable con usuarios.
        [SoapMethod(SoapAction = "uri:MunicipioManager/GetMunicipiosUsuariosDesplegables")] //Se especifica la acción dentro del ambito definido
        public Object GetMunicipiosUsuariosDesplegables()
        {
            String consulta = "municipio, usuario";
            String condicion = "municipio.id = usuario.id_municipio";

            ListaMunicipios Lista = new ListaMunicipios();

            Lista.SetFrom(consulta, "", "");
            Lista.SetWhere(condicion);
            // Ejecuta la select indicada
            if (Lista.EjecutaSelect())
            {
                Municipio[] muni = Lista.LoadMunicipios();

                // Exito ->Ok
                return muni;
            }
            else
            {
                return Lista.GetError();
            }
        }
        [ SoapMethod( SoapAction = "uri:MunicipioManager/GetMunicipiosByNombre") ]
        public Object GetMunicipiosByNombre(String nombre)
        {
            ListaMunicipios lista = new ListaMunicipios();
            String nombreSeguro = nombre == null ? null : nombre.Replace("'", "''");
            lista.SetWhere("nombre LIKE '%" + nombreSeguro + "%'");
            // Ejecuta la select indicada
            if (lista.EjecutaSelect())
            {
                Municipio[] muni = lista.LoadMunicipios();
                // Exito ->Ok
                return muni;
            }
            else
            {
                return lista.GetError();
            }
        }
    }
}
