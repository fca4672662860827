/*
 * Exposes water-price operations as SOAP remoting methods. Each call builds a fresh PrecioAgua,
 * fills it through its setters or loaders, and returns the object on success or its GetError()
 * result on failure, so callers must check the returned type. Saving works as an upsert keyed by
 * water type and use type. Listing delegates to ListaPreciosAgua with an optional filter. Only the
 * static logger is shared between calls.
 */
using System;
using log4net;
using log4net.Config;

namespace QUAVALIO
{
 /// <summary>
 /// Summary description for PrecioAguaManager.
 /// </summary>
 [System.Runtime.Remoting.Metadata.SoapType (XmlNamespace="uri:PrecioAguaManager")]
 public class PrecioAguaManager : MarshalByRefObject
 {
  private static readonly log4net.ILog _logger=LogManager.GetLogger("PrecioAguaManager");
  public PrecioAguaManager()
  {
  }
	
  [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:PrecioAguaManager/LoadPrecioAgua")]
  public object LoadPrecioAgua(int? id)
  {
   {			
    PrecioAgua p=new PrecioAgua();
    // Returns either the loaded PrecioAgua or the error object, hence the object return type.
    if (p.LoadPrecioAgua(id))
    {
     return p;
    }
    else
    {
     return p.GetError();
    }
   }
  }

  [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:PrecioAguaManager/SavePrecioAgua")]
  public object SavePrecioAgua(int tipoAgua, double precio, string tipoUso)
  {
   bool ok;
   _logger.Info ("Entro en grabar precio de agua nuevo "+tipoAgua+" - "+precio+" - "+tipoUso);
   {			
    PrecioAgua p=new PrecioAgua();
    // SetTipoUso must run first so GetTipoUso can supply the lookup key; when no matching record
    // loads, the else branch builds a new one.
    if(p.SetTipoUso(tipoUso) && p.LoadPrecioAgua(tipoAgua,p.GetTipoUso()))
    {
     ok=p.SetPrecio(precio);
     if (ok)
     {
      ok=p.SavePrecioAgua();
      if (ok)
      {
       _logger.Info ("se ha actualizado el precio de agua existente");
       return p;
      }
     }
     // A failed price set or save here falls through to the shared error return below.
     _logger.Info ("Error en la actualización del precio de agua");
    }
    else
    {
     // The && chain stops at the first failing setter, so the later setters are skipped.
     ok=p.SetTipoAgua(tipoAgua) && p.SetPrecio(precio) && p.SetTipoUso(tipoUso);
     if (ok)
     {
      ok=p.SavePrecioAgua();
      if(ok)
      {
       _logger.Info ("grabación buena de nuevo precio de agua");
       return p;
      }
     }
     _logger.Info ("Error en la grabación de precio de agua");
    }
    return p.GetError();
   }
  }
	
  [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:PrecioAguaManager/UpdatePrecioAgua")]
  public object UpdatePrecioAgua(int id, double precio, int idTipoAgua)
  {
   bool ok;
   {			
    PrecioAgua p=new PrecioAgua();
    // The record is not loaded first; only the id, price and water type are set before saving.
    ok = p.SetId(id) && p.SetPrecio(precio) && p.SetTipoAgua(idTipoAgua);
    if (ok)
    {
     ok=p.SavePrecioAgua();
     if(ok)
     {
      return p;
     }
    }
    return p.GetError();
   }
  }

  [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:PrecioAguaManager/DeletePrecioAgua")]
  public bool DeletePrecioAgua(int id)
  {
   PrecioAgua p=new PrecioAgua();
   // An id that fails to load returns false without attempting the delete.
   bool ok=p.LoadPrecioAgua(id);
   if (ok)
   {
    ok=p.DeletePrecioAgua ();
    return ok;
   }
   else 
   {
    return ok;
   }
  }
	
  [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:PrecioAguaManager/GetLista")]
  public PrecioAgua [] GetLista (string where)
  {		
   ListaPreciosAgua lp=new ListaPreciosAgua();			
   // A null where throws here; an empty string leaves the list unfiltered.
   if (where.Length > 0)
   {
    lp.SetWhere (where);
   }
   lp.EjecutaSelect();		
   PrecioAgua[] p= lp.LoadPreciosAgua ();
   return p;
  }
 }
}
