/*
 * Exposes file access as a remotable object: one method returns a file's size in bytes, the other
 * returns the bytes between two offsets sent as decimal strings. Being marshaled by reference,
 * calls run where the object lives.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata; 

namespace QUAVALIO
{
	//Clases Proxi - Skeleton

	[SoapType(XmlNamespace ="uri:DescargaManager")]
	public class DescargaManager : MarshalByRefObject	
	{
		[SoapMethod(SoapAction="uri:DescargaManager/GetTamanyoFichero")]
		public int GetTamanyoFichero(string fileName){
			// Loads the whole file into memory only to take its length.
			byte[] contextoByte=File.ReadAllBytes(fileName);			
			return contextoByte.Length;
		}
		
		[SoapMethod(SoapAction="uri:DescargaManager/GetFichero")]
		public byte[] GetFichero(string fileName, string linea_i, string linea_f){

			int i,f,tam;
			i=Int32.Parse(linea_i);
			f=Int32.Parse(linea_f);
			// Example: "10" and "25" give tam 15, meaning bytes 10 through 24.
			tam = f-i;

			byte[] buffer1=new byte[Int32.Parse(linea_i)];
			byte[] buffer =new byte[tam];
			
			// Open file for reading
			System.IO.FileStream _FileStream = new System.IO.FileStream(fileName,System.IO.FileMode.Open,System.IO.FileAccess.Read);
			try
			{    
				// This read consumes the leading bytes so the next read starts at offset i.
				_FileStream.Read(buffer1,0,Int32.Parse(linea_i));
				_FileStream.Read(buffer,0,tam);
			}

			finally
			{
				// Process is done, close the file
				_FileStream.Close();
			}

			return buffer;
		}
	}
}
