/*
 * Exposes, through .NET Remoting with SOAP metadata, one call that fills a ListaBaseComunidades
 * and returns its dropdown list of communities.
 */
using System;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Services;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Collections;

namespace QUAVALIO
{
  [SoapType(XmlNamespace="uri:BaseComunidadManager")]
  public class BaseComunidadManager : System.MarshalByRefObject
  {
    public BaseComunidadManager()
    {
    }

    [SoapMethod(SoapAction="uri:BaseComunidadManager/GetComunidadesDesplegables" )]
    public Object GetComunidadesDesplegables()
    {
      QUAVALIO.ListaBaseComunidades lbc = new QUAVALIO.ListaBaseComunidades();
      lbc.SetWhere("");
      System.Collections.ArrayList col_Comunidades = lbc.LoadBaseComunidadesDesplegable("");
      return col_Comunidades;
    }
  }
}
