/*
 * Serves as a SOAP-mapped remoting endpoint that loads an IndicadorCultivo by id, returning the
 * loaded object on success or its GetError result otherwise.
 */
using System;

namespace QUAVALIO 
{	  
  [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:IndicadorCultivoManager")]
  public class IndicadorCultivoManager : MarshalByRefObject
  {
    public IndicadorCultivoManager()
    {
    }
	
    [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:IndicadorCultivoManager/LoadIndicadorCultivo")]
	public Object LoadIndicadorCultivo(int id)
	{
	  IndicadorCultivo indicadorcultivo = new IndicadorCultivo();
	  // Returning Object lets one call yield either result, so callers must check the runtime
	  // type.
	  if (indicadorcultivo.LoadIndicadorCultivo(id)) 
		return indicadorcultivo;
      else
	    return indicadorcultivo.GetError();	  
    }
   }
} 
