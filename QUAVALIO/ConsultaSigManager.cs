/*
 * Exposes two SOAP-callable operations through .NET Remoting; as a MarshalByRefObject, clients
 * call it by reference across the remoting boundary. Each operation returns an object array,
 * either from a fresh helper or as null.
 */
using System;
using System.Xml.Serialization;
 
namespace QUAVALIO
{
	using System;
	using System.Xml.Serialization;
	using System.Runtime.Remoting.Messaging;
	using System.Runtime.Remoting.Metadata;
	using System.Runtime.Remoting.Metadata.W3cXsd2001;
	
	[ System.Runtime.Remoting.Metadata.SoapType( XmlNamespace="uri:ConsultaSigManager" )]
	public class ConsultaSigManager : System.MarshalByRefObject
	{
	   	public ConsultaSigManager() 
		{
		}	
	
	    [SoapMethod( SoapAction="uri:ConsultaSigManager/ConsumoHectarea")]
	    public object[] ConsumoHectarea()
		{
            // A new helper is built on every call, so calls share no state.
            QUAVALIO.ListaSigConsumoHectarea Con = new QUAVALIO.ListaSigConsumoHectarea();
            return(Con.GetConsumoHectarea());
        }

        [SoapMethod(SoapAction = "uri:ConsultaSigManager/IndiceAris")]
        public object[] IndiceAris()    
        {
            // Callers get null here, not an empty array, and must check for it.
            return (null);
        }
	}
}
