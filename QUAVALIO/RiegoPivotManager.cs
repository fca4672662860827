/*
 * Remoting server object that exposes create, read, update and delete operations on RiegoPivot
 * records through SOAP actions. Each call builds a fresh RiegoPivot, runs one persistence step on
 * it, and returns either that object or its GetError result. SaveRiegoPivot and UpdateRiegoPivot
 * share InsertarSet, which turns the incoming string fields into typed setter calls.
 */
using System;
using System.Globalization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata;


namespace QUAVALIO
{
  /// <summary>
  /// Remoting server object that exposes the RiegoPivot object
  /// </summary>
  [SoapType(XmlNamespace = "uri:RiegoPivotManager")]
  public class RiegoPivotManager : MarshalByRefObject
  {
    /// <summary>
    /// Default constructor for the server MBRO.
    /// </summary>
    public RiegoPivotManager()
    {
    }


    /// <summary>
    /// Return a RiegoPivot object for the specific ID.
    /// </summary>
    [SoapMethod(SoapAction="uri:RiegoPivotManager/LoadRiegoPivot")]
    public object LoadRiegoPivot(int id)
    {
      // The return type is object, so the caller gets either the loaded RiegoPivot or whatever
      // GetError yields and must check the runtime type to tell the two apart.
      RiegoPivot RiegoPivot = new RiegoPivot();

      if (RiegoPivot.LoadRiegoPivot(id))
      {
        return RiegoPivot;
      }
      else
      {
        return RiegoPivot.GetError();
      }
    }

    
    /// <summary>
    /// Copies the request fields onto riego. An empty string skips that field, so UpdateRiegoPivot
    /// keeps the loaded value, while both flags and TipoBoquilla are always set. Non-numeric text
    /// makes Parse throw to the caller.
    /// </summary>
    private RiegoPivot InsertarSet(RiegoPivot riego, string AlturaBoquilla, bool Bombeo, string Eficiencia, bool InyeccionFertilizante, string Longitud, string NumeroTorres, string Parcela, string TipoBoquilla)
    {
      if (AlturaBoquilla.Length > 0)
      {
        // The invariant culture makes "1.5" read as 1.5 on any server locale, whereas the int
        // fields below are parsed with the current culture.
        riego.SetAlturaBoquilla(double.Parse(AlturaBoquilla, CultureInfo.InvariantCulture));
      }


      riego.SetBombeo(Bombeo);


      if (Eficiencia.Length > 0)
      {
        riego.SetEficiencia(int.Parse(Eficiencia));
      }


      riego.SetInyeccionFertilizante(InyeccionFertilizante);


      if (Longitud.Length > 0)
      {
        riego.SetLongitud(int.Parse(Longitud));
      }


      if (NumeroTorres.Length > 0)
      {
        riego.SetNumeroTorres(int.Parse(NumeroTorres));
      }


      if (Parcela.Length > 0)
      {
        riego.SetParcela(int.Parse(Parcela));
      }


      riego.SetTipoBoquilla(TipoBoquilla);

      return riego;
    }


    /// <summary>
    /// Saves a new RiegoPivot object.
    /// </summary>
    [SoapMethod(SoapAction="uri:RiegoPivotManager/SaveRiegoPivot")]
    public object SaveRiegoPivot(string AlturaBoquilla, bool Bombeo, string Eficiencia, bool InyeccionFertilizante, string Longitud, string NumeroTorres, string Parcela, string TipoBoquilla)
    {
      RiegoPivot _riego = new RiegoPivot();
      // InsertarSet returns the same instance it was given, so this assignment leaves _riego
      // pointing at the same object.
      _riego = InsertarSet(_riego, AlturaBoquilla, Bombeo, Eficiencia, InyeccionFertilizante, Longitud, NumeroTorres, Parcela, TipoBoquilla);

      if (_riego.SaveRiegoPivot())
      {
        return _riego;
      }
      else
      {
        return _riego.GetError();
      }
    }


    [SoapMethod(SoapAction = "uri:RiegoPivotManager/UpdateRiegoPivot")]
    public object UpdateRiegoPivot(int id, string AlturaBoquilla, bool Bombeo, string Eficiencia, bool InyeccionFertilizante, string Longitud, string NumeroTorres, string Parcela, string TipoBoquilla)
    {
      RiegoPivot _riego = new RiegoPivot();

      // Fields are applied only after a successful load, so empty inputs keep the stored values; a
      // failed load and a failed save both fall through to GetError.
      if (_riego.LoadRiegoPivot(id))
      {
        _riego = InsertarSet(_riego, AlturaBoquilla, Bombeo, Eficiencia, InyeccionFertilizante, Longitud, NumeroTorres, Parcela, TipoBoquilla);
        if (_riego.SaveRiegoPivot())
        {
          return _riego;
        }
      }
          
      return _riego.GetError();
    }


    /// <summary>
    /// Deletes a RiegoPivot Object
    /// </summary>
    [SoapMethod(SoapAction="uri:RiegoPivotManager/DeleteRiegoPivot")]
    public object DeleteRiegoPivot(int id)
    {
      RiegoPivot RiegoPivot = new RiegoPivot();
      RiegoPivot.LoadRiegoPivot(id);

      if (RiegoPivot.DeleteRiegoPivot())
      {
        // On success the caller receives a boxed true rather than the RiegoPivot.
        return true;
      }
      else
      {
        return RiegoPivot.GetError();
      }
    }

    private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("RiegoPivotManager");
  } // RiegoPivotManager
}
