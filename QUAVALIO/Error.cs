/*
 * Collects error strings in one ArrayList that callers append to, read back and clear, and carries
 * that list through .NET serialization under the key "listaError". Codes and descriptions go into
 * the same list in call order.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
namespace QUAVALIO
{
	[Serializable]
	[KnownType(typeof(ArrayList))]
	public class Error : ISerializable
	{
		private ArrayList listaError= new ArrayList(); 
 

		public Error(){}

		//Deserialization constructor.
		public Error(SerializationInfo info, StreamingContext context) 
		{            
			// If info is null or the stored value is not an ArrayList, the empty list from the
			// field initializer stays.
			if (info != null)
			{
				ArrayList stored = info.GetValue("listaError", typeof(ArrayList)) as ArrayList;
				if (stored != null)
				{
					listaError = stored;
				}
			}
		}

		// Implement this method to serialize data. The method is called 
		// on serialization.
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			info.AddValue("listaError",listaError);
		}



		public void AddListaErrores(ArrayList lista_aux)
		{
		    if(lista_aux.Count>0) 
			{  
				listaError.AddRange(lista_aux);  
			}	
		}

		public bool SetCodigo(string p_codigo)
		{
		    // Always returns true.
		    listaError.Add(p_codigo);
			return true;
				
		}

		public bool SetDescripcion(string p_descripcion)
		{
		    listaError.Add(p_descripcion);
			return true;
				
		}


		public ArrayList GetLista()
		{
		  // Returns the field itself, so caller edits change this object's errors.
		  return listaError;
		}

		public void Clean()
		{
		  listaError.Clear();
		}
    }
}
