using System; 
using System.Data.OleDb; 
using System.Runtime.Remoting.Lifetime; 
using System.Runtime.Remoting.Messaging; 
using System.Runtime.Remoting.Metadata; 
using System.Runtime.Remoting.Services; 

namespace QUAVALIO 
{
    /// <summary>
    /// Deriving from MarshalByRefObject means remote callers reach this object through a proxy
    /// instead of receiving a copy.
    /// </summary>
    [SoapType(XmlNamespace = "uri:OperacionManager")]
    public class OperacionManager : MarshalByRefObject
    {
        public OperacionManager()
        {
        }
        /// <summary>
        /// The return type is object because the caller gets either the loaded Operacion or
        /// whatever GetError returns, and must check which. The cast widens id to long? and keeps
        /// null as null.
        /// </summary>
        [SoapMethod(SoapAction = "uri:OperacionManager/LoadOperacion")]
        public object LoadOperacion(int? id)
        {
            Operacion negOperacion = new Operacion();
            if (negOperacion.LoadOperacion((long?)id))
            {
                return negOperacion;
            }
            else
            {
                return negOperacion.GetError();
            }
        }
    
        [SoapMethod(SoapAction = "uri:OperacionManager/GetLista")]
        public Operacion[] GetLista(string where)  
        {
            ListaOperacion listOperacion = new ListaOperacion();
            // An empty string leaves SetWhere uncalled, so no filter is set before the select
            // runs.
            if (where.Length > 0)
            {
                listOperacion.SetWhere(where);
            }
            listOperacion.EjecutaSelect();
            Operacion[] arrOperacion = listOperacion.LoadOperacion();
            return arrOperacion; 
        }
}
}
