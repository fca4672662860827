/*
 * Exposes one RedHidraulica to remote callers by reference through MarshalByRefObject, with SOAP
 * names on the type and methods; each method forwards to the instance the constructor creates.
 */
using System;
using QUAVALIO;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
    [SoapType(XmlNamespace="uri:RedHidraulicaManager")]
    public class RedHidraulicaManager : MarshalByRefObject
    {
        /// <summary>
        /// Set only in the constructor, so both methods act on the same instance.
        /// </summary>
        RedHidraulica red;
        [SoapMethod(SoapAction="uri:RedHidraulicaManager/LoadRed")]
        public bool LoadRed()
        {
            return red.LoadRed();
        }
        [SoapMethod(SoapAction="uri:RedHidraulicaManager/GetNodos")]
        public NodoLinea[] GetNodos()
        {
            return red.GetNodos();
        }
        /// <summary>
        /// Runs before any method call.
        /// </summary>
        public RedHidraulicaManager():base()
        {
            red= new RedHidraulica ();
        }
    }
}
