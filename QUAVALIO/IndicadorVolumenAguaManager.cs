/*
 * Serves two remote calls, each of which builds a new IndicadorVolumenAgua, runs one of its load
 * methods, and returns that object on success or its GetError result on failure. No state is kept
 * between calls.
 */
namespace QUAVALIO
{
using System;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;


[SoapType(XmlNamespace="uri:IndicadorVolumenAguaManager")]
public class IndicadorVolumenAguaManager : MarshalByRefObject
{

	public IndicadorVolumenAguaManager() 
	{
	}

	[SoapMethod(SoapAction="uri:IndicadorVolumenAguaManager/LoadIndicadorVolumenContadores")]
	public Object LoadIndicadorVolumenContadores() 
	{
		IndicadorVolumenAgua objIndicadorVolumenAgua = new IndicadorVolumenAgua();
		if (objIndicadorVolumenAgua.LoadIndicadorVolumenContadores())
		{
			return objIndicadorVolumenAgua;
		}
		else
		{
			// Both outcomes are returned as Object, so callers tell success from failure by the
			// runtime type of the result.
			return objIndicadorVolumenAgua.GetError();
		}

	}
	
	[SoapMethod(SoapAction="uri:IndicadorVolumenAguaManager/LoadIndicadorVolumenPeticiones")]
	public Object LoadIndicadorVolumenPeticiones() 
	{
		IndicadorVolumenAgua objIndicadorVolumenAgua = new IndicadorVolumenAgua();
		if (objIndicadorVolumenAgua.LoadIndicadorVolumenPeticiones())
		{
			return objIndicadorVolumenAgua;
		}
		else
		{
			return objIndicadorVolumenAgua.GetError();
		}

	}
}
}
