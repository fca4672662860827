/*
 * Base class for business-layer objects. Its constructor first names the current thread, using the
 * call-context "ClientID" or a per-thread fallback, then takes the shared configuration singleton
 * and opens two handles: a default one in database and one named "bases". Derived classes work
 * through the public database field and the protected err. SetBaseDatosActiva swaps only database.
 * The historic variant connects to "ador2historico" and keeps the error and switching members, but
 * does no thread naming.
 */
using System;
using System.Data;

namespace QUAVALIO
{
    [Serializable]
    public class CapaNegocioBase
    {
        /// <summary>
        /// Not serialized: deserialization runs no constructor, so on a deserialized copy conf,
        /// database and bases stay null until reassigned.
        /// </summary>
        [NonSerialized] private Configuracion conf;
        protected Error err = new Error();
        //values to use on queries.
        protected System.Collections.ArrayList rs_query = null;
        //AccesoDB referenced by all the Bean classes
        [NonSerialized]
        public AccesoDB database = null;
        [NonSerialized]
        public AccesoDB bases = null;
        private static readonly log4net.ILog _logger =
           log4net.LogManager.GetLogger(typeof(CapaNegocioBase));

        public CapaNegocioBase()
        {
            _logger.Info("antes de inicializar THREAD NAME");
            int managedThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            _logger.Info("Id managed thread "+ managedThreadId);
            // A thread's name can be set only once, so a thread that is already named, for example
            // one being reused, keeps its name instead of throwing on reassignment.
            if (System.Threading.Thread.CurrentThread.Name == null) { 
                _logger.Info("inicializo THREAD NAME");
                var ojbClientID = System.Runtime.Remoting.Messaging.CallContext.GetData("ClientID");
                if (ojbClientID != null)
                {
                    _logger.Info("Id managed thread ojbClientID" + managedThreadId);
                    System.Threading.Thread.CurrentThread.Name = ojbClientID.ToString();                    
                    _logger.Info("THREAD NAME " + System.Threading.Thread.CurrentThread.Name);
                }
                else
                {
                    _logger.Info("Id managed thread checkTask" + managedThreadId);
                    // With no ClientID in the call context, managed thread id 12 gives the name
                    // "checkTask_12".
                    System.Threading.Thread.CurrentThread.Name = "checkTask_"+ managedThreadId;
                    _logger.Info("THREAD NAME " + System.Threading.Thread.CurrentThread.Name);
                }
                _logger.Info("inicializado THREAD NAME");
            }
            _logger.Info("fin de inicializacion THREAD NAME");
            // conf must be assigned before the two conexion calls below, which go through it.
            conf = Configuracion.Instance;
            _logger.Info("recuperado objeto configuracion");
            database = conf.conexion();
            bases = conf.conexion("bases");
            _logger.Info("recuperada conexion a la base de datos");
        }
        
       ~CapaNegocioBase()
       {

       }
        
        public Error GetError()
        {
            return err;
        }

        public void SetError(string codigo, string descripcion)
        {
            err.SetCodigo(codigo);
            err.SetDescripcion(descripcion);
        }
        public void SetBaseDatosActiva(string nombre)
        {
            // Only database is repointed; bases keeps the "bases" connection opened in the
            // constructor.
            database = conf.conexion(nombre);
        }
        public string GetBaseDatosActiva()
        {
            return conf.GetBaseDeDatos();
        }

        public Configuracion GetConfiguracion()
        {
            return conf;
        }
    }
    //Refactorizacion historico
    public class CapaNegocioBaseHistorico
    {
        public AccesoDB database;
        private Configuracion conf;
        //one error for all transactions
        protected Error err = new Error();

        public CapaNegocioBaseHistorico()
        {
            conf = Configuracion.Instance;
            // Unlike the base class, this class starts directly on the "ador2historico" connection
            // and opens no second handle.
            database = conf.conexion("ador2historico");
        }
        
        public Error GetError()
        {
            return err;
        }
        
        public void SetBaseDatosActiva(string nombre)
        {
            database = conf.conexion(nombre);
        }

    }
}
