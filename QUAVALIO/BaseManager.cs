/*
 * Exposes community database records (database name, community id, fiscal year and description) as
 * remote SOAP operations. Each method builds a new Base, ListaBases or CapaNegocioBase, makes one
 * call on it and returns the result, so no state is kept between calls. Lookup methods return
 * either the loaded data or the object from GetError, so callers must check the returned type.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace QUAVALIO
{
  [SoapType(XmlNamespace="uri:BaseManager")]
  public class BaseManager : MarshalByRefObject
  {
    public BaseManager()
    {
    }

    [SoapMethod(SoapAction="uri:BaseManager/GetBaseDeDatosActiva")]
    public String GetBaseDeDatosActiva()
    {
      CapaNegocioBase cn = new CapaNegocioBase();
      return cn.GetBaseDatosActiva();
    }

    [SoapMethod(SoapAction="uri:BaseManager/LoadBase")]
    public object LoadBase(string id)
    {
      Base b = new Base();
      if (b.LoadBase(id))
        return b;
      else
        return b.GetError();
    }

    [SoapMethod(SoapAction="uri:BaseManager/ExisteBase")]
    public bool ExisteBase(string nombreBD)
    {
      // Quotes are doubled so the name stays inside the SQL literal, and null becomes an empty
      // name; for example O'Hara gives nombrebd = 'O''Hara'.
      string consulta= @"nombrebd = '" + (nombreBD ?? "").Replace("'", "''") + "'";
      Base b = new Base();
      
      if (b.ExisteBaseByWhere(consulta))
        return true;
      else
        return false;
    }

    [SoapMethod(SoapAction="uri:BaseManager/GetListaByIdComunidad")]
    public object GetListaByIdComunidad(string id)
    {
      long idComunidad;
      // A failed parse leaves idComunidad at 0, so a non-numeric id filters on comunidad.id = 0
      // instead of throwing, and only a number reaches the SQL text.
      long.TryParse(id, out idComunidad);
      ListaBases lista = new ListaBases();
      lista.SetSelect("bases_comunidad.id, bases_comunidad.id_comunidad, bases_comunidad.ejercicio, bases_comunidad.descripcion, bases_comunidad.nombrebd, comunidad.nombre");
      lista.SetFrom("bases_comunidad,comunidad","","");
      // The first condition joins the two tables listed in SetFrom, and the second keeps only one
      // community.
      lista.SetWhere("bases_comunidad.id_comunidad = comunidad.id AND comunidad.id = " + idComunidad.ToString());
      if (lista.EjecutaSelect())
      { 
        Base[] bases = lista.LoadBases();
        return bases;
      }
      else
        return lista.GetError();
    }
     
    [SoapMethod(SoapAction="uri:BaseManager/GetLista")]
    public object GetLista()
    {
      ListaBases lista = new ListaBases();
       lista.SetSelect("bases_comunidad.id, bases_comunidad.id_comunidad, bases_comunidad.ejercicio, bases_comunidad.descripcion, bases_comunidad.nombrebd, comunidad.nombre");
      lista.SetFrom("bases_comunidad,comunidad","","");
      // With only the join condition, this returns every base that is linked to an existing
      // community.
      lista.SetWhere("bases_comunidad.id_comunidad = comunidad.id");
      if (lista.EjecutaSelect())
      { 
        Base[] bases = lista.LoadBases();
        return bases;
      }
      else
        return lista.GetError();
    }

    [SoapMethod(SoapAction="uri:BaseManager/SetBaseDeDatos")]
    public object SetBaseDeDatos(string nombre)
    {
      Base b = new Base();
      b.SeleccionarBase(nombre);
      // The outcome of SeleccionarBase is not inspected, so this always returns true.
      return true;
    }

    [SoapMethod(SoapAction="uri:BaseManager/InsertarNombreBDHistorica")]
    public bool InsertarNombreBDHistorica(string nombreBD, int idComunidad, string descripcion, int ejercicio)
    {
      Base b = new Base();
      b.SetNombreBd(nombreBD);
      b.SetIdComunidad(idComunidad.ToString());
      b.SetDescripcion(descripcion);
      b.SetEjercicio(ejercicio.ToString());

      if (b.InsertBaseComunidad())
        return true;
      else
        return false;
    }
  }
}
