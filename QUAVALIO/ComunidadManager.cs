/*
 * Exposes community (Comunidad) record operations as SOAP-addressable remoting methods on a
 * MarshalByRefObject. Each public method creates a fresh Comunidad or list object, hands the load,
 * save or query to it, and returns either that object or its error object, so the runtime type of
 * the returned Object tells callers whether the call worked. Save and update share InsertarSet to
 * copy the incoming strings onto the entity, and they save only when its error list is empty.
 * GetEstacionByComunidad skips the entity classes and queries the database layer directly for a
 * station id.
 */
using System;
using System.Runtime.Remoting.Proxies;
using System.Collections;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Activation;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
namespace QUAVALIO {
[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:ComunidadManager")]
public class ComunidadManager : MarshalByRefObject {
public ComunidadManager() {
}
[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ComunidadManager/LoadComunidadById")]
public  Object LoadComunidadById(int? id) {
	Comunidad objCom = new Comunidad();
	if(objCom.LoadComunidad(id))
		return objCom;
	else {
		return objCom.GetError();
	}
}
[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ComunidadManager/LoadComunidad")]
public  Object  LoadComunidad() {
	Comunidad objCom = new Comunidad();
	if(objCom.LoadComunidad())
		return objCom;
	else {
		return objCom.GetError();
	}
}
[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ComunidadManager/LoadComunidadByNombre")]
public  Object LoadComunidadByNombre(string nombre) {
	Comunidad objCom = new Comunidad();
	if(objCom.LoadComunidad(nombre))
		return objCom;
	else {
		return objCom.GetError();
	}
}
/// <summary>
/// Copies the incoming values onto the given entity and returns that same instance. ClaveCador,
/// Municipio and Estacion are parsed with int.Parse only when non-empty. An empty string therefore
/// leaves the entity's current value in place, which keeps loaded values during an update.
/// Non-numeric text throws a FormatException instead of being added to the error list.
/// </summary>
Comunidad InsertarSet(Comunidad obj_comunidad,string ClaveCador,string CodigoPostal,string Domicilio,string Municipio,string Nif,string Nombre,string Telefono,string Estacion,string email,string servidor_smtp,string password_email,string user_email,int puerto_smtp) {
	if(ClaveCador.Length>0){obj_comunidad.SetClaveCador(int.Parse(ClaveCador));}
	obj_comunidad.SetCodigoPostal(CodigoPostal);
	obj_comunidad.SetDomicilio(Domicilio);
	if(Municipio.Length>0){obj_comunidad.SetMunicipio(int.Parse(Municipio));}
	obj_comunidad.SetNif(Nif);
	obj_comunidad.SetNombre(Nombre);
	obj_comunidad.SetTelefono(Telefono);
	obj_comunidad.SetEmail(email);
	obj_comunidad.SetServerSmtp(servidor_smtp);
	obj_comunidad.SetUserEmail(user_email);
	obj_comunidad.SetPasswordEmail(password_email);
	obj_comunidad.SetPuertoSmtp(puerto_smtp);
	if(Estacion.Length>0){obj_comunidad.SetEstacion(int.Parse(Estacion));}
	return obj_comunidad;
}
[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ComunidadManager/SaveComunidad")]
public  Object  SaveComunidad(string ClaveCador,string CodigoPostal,string Domicilio,string Municipio,string Nif,string Nombre,string Telefono,string Estacion,string email,string servidor_smtp,string password_email,string user_email,int puerto_smtp) {
	Comunidad objComunidad = new Comunidad();
	objComunidad = InsertarSet(objComunidad,ClaveCador,CodigoPostal,Domicilio,Municipio,Nif,Nombre,Telefono,Estacion,email,servidor_smtp,password_email,user_email,puerto_smtp);

	// The && short-circuits, so SaveComunidad runs only when no errors are already listed.
	// Otherwise the error object goes back to the caller.
	if(objComunidad.GetError().GetLista().Count==0 && objComunidad.SaveComunidad())
		return objComunidad;
	else{
		return objComunidad.GetError();}
}
[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ComunidadManager/UpdateComunidad")]
public  Object UpdateComunidad(int id,string ClaveCador,string CodigoPostal,string Domicilio,string Municipio,string Nif,string Nombre,string Telefono,string Estacion,string email,string servidor_smtp,string password_email,string user_email,int puerto_smtp) {
	Comunidad objComunidad = new Comunidad();
	// The record must load first. If loading fails, no values are applied and the error object is
	// returned below.
	if(objComunidad.LoadComunidad(id)){
		objComunidad = InsertarSet(objComunidad,ClaveCador,CodigoPostal,Domicilio,Municipio,Nif,Nombre,Telefono,Estacion,email,servidor_smtp,password_email,user_email,puerto_smtp);
		if(objComunidad.GetError().GetLista().Count==0 && objComunidad.SaveComunidad()){
			return objComunidad;
		}
	}
	return objComunidad.GetError();
}
[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ComunidadManager/GetBancosComunidad")]
public  Object GetBancosComunidad(int id) {
	ListaBancosComunidad objListaBancosComunidad = new ListaBancosComunidad();
	// Because id is an int, the filter text is always numeric, for example "id_comunidad = 7".
	objListaBancosComunidad.SetWhere("id_comunidad = "+id);
	if(objListaBancosComunidad.EjecutaSelect()){
		BancoComunidad[] objListaBco = objListaBancosComunidad.LoadBancosComunidad();
		return objListaBco;
	}
	else
		return objListaBancosComunidad.GetError();
}
[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ComunidadManager/GetEstacionByComunidad")]
public  int GetEstacionByComunidad() {
	int estacion=0;
	CapaNegocioBase objCom = new CapaNegocioBase();
	objCom.database.SetSelect("comunidad.id_estacion");
	string tablas = "comunidad";
	// No filter is set, so the select reads id_estacion from the comunidad table without
	// restricting rows.
	objCom.database.SetFrom(tablas,"","");
	ArrayList listaResultados = objCom.database.EjecutaSelect();
	Hashtable resultados = Utilidades.LeerArray(listaResultados);
	// When the id_estacion value converts to an empty string, estacion keeps its default of 0.
	if(resultados["id_estacion"].ToString().Length > 0){
		estacion = int.Parse(resultados["id_estacion"].ToString());
	}
	return estacion;
}
}}
