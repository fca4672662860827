/*
 * Exposes loading of an IndicadorSuperficie to remote callers by reference, returning either the
 * loaded object or its GetError result.
 */
using System;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
	[SoapType(XmlNamespace="uri:IndicadorSuperficieManager")]
	public class IndicadorSuperficieManager:MarshalByRefObject
	{
		public IndicadorSuperficieManager()
		{
		}

		[SoapMethod(SoapAction="uri:IndicadorSuperficieManager/LoadIndicadorSuperficie")]
		public object LoadIndicadorSuperficie()
		{
				IndicadorSuperficie obj = new IndicadorSuperficie();
// Because both outcomes share the object return type, callers must check the runtime type to tell
// an error from a loaded IndicadorSuperficie.
if (obj.LoadIndicadorSuperficie() == false)
return obj.GetError();
else
return obj;
		}
	}
}
