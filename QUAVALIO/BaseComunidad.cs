/*
 * Holds a community's id and name, filled from a Hashtable by LoadBaseComunidad and written, along
 * with the inherited err, into serialization data as Id, Nombre and Error.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;


namespace QUAVALIO
{
[Serializable]
public class BaseComunidad : CapaNegocioBase ,ISerializable
{
	private int? A_id=null;

	private string A_nombre="";


	public BaseComunidad(){}

	/*LOAD PARA HASH*/

	public bool LoadBaseComunidad(Hashtable hash_valores)
	{
		if (EscribirAtributos(hash_valores))
		{
			return true;
		}
		else
		{
			err.SetCodigo("BaseComunidad-LoadBaseComunidad-Hashtable-1");
			return false;
		}
	}

	private bool EscribirAtributos(Hashtable hash_valores)
	{
		// Needs non-null "id" and "nombre" entries; a non-integer id makes int.Parse throw.
		A_id = int.Parse(hash_valores["id"].ToString());
		A_nombre = hash_valores["nombre"].ToString();
		return true;
	}

	/*SERIALIZACION*/
	protected BaseComunidad(SerializationInfo info, StreamingContext context)
	{}

	virtual public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		// Id is written as null until a load has set it.
		info.AddValue("Id",A_id);
		info.AddValue("Nombre",A_nombre);
		info.AddValue("Error",err);
	}

}/*Cierre BaseComunidad*/

}/*CIERRE QUAVALIO*/
