/*
 * Serves remotable SOAP operations that load, create, update and delete RiegoTablar records, using
 * a new RiegoTablar for each call. Create and update pass their string inputs through InsertarSet,
 * which applies only the non-empty values before saving. Each public method returns the record (or
 * true, for delete) on success and the result of GetError otherwise, so callers receive
 * differently typed objects. Update and delete load by id first, and a failed load skips every
 * later step.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;
using log4net;
using log4net.Layout;
using log4net.Appender;
using System.Globalization;

namespace QUAVALIO
{
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:RiegoTablarManager")]
	public class RiegoTablarManager : MarshalByRefObject
	{
		public RiegoTablarManager()
		{
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:RiegoTablarManager/LoadRiegoTablar")]
		public object LoadRiegoTablar(int id)
		{
			RiegoTablar riegoTablar = new RiegoTablar();
			if(riegoTablar.LoadRiegoTablar(id)) return riegoTablar; 
			return riegoTablar.GetError();
		}

		/// <summary>
		/// Empty strings leave a field unchanged. Non-empty text is parsed by int.Parse or
		/// double.Parse, which throw on non-numeric input, so a bad value fails the call before
		/// anything is saved.
		/// </summary>
		private RiegoTablar InsertarSet(RiegoTablar riego, string AnchoTablarMedio, string Eficiencia, bool Escorrentia, string LongTablarMedio, string Parcela, string PendTablarMedio)
		{
			_logger.Info("Entro en InsertarSet");
			if(AnchoTablarMedio.Length>0)
			{
				_logger.Debug("AnchoTablarMedio " + AnchoTablarMedio);
				riego.SetAnchoTablarMedio(int.Parse(AnchoTablarMedio));
			}
			if(Eficiencia.Length>0)
			{
				_logger.Debug("Eficiencia " + Eficiencia);
				riego.SetEficiencia(int.Parse(Eficiencia));
            }
			// Escorrentia is a bool with no empty state, so it is always written, even on update.
			riego.SetEscorrentia(Escorrentia);
			if(LongTablarMedio.Length>0)
			{
				_logger.Debug("LongTablarMedio " + LongTablarMedio);
				riego.SetLongTablarMedio(int.Parse(LongTablarMedio));
            }
			if(Parcela.Length>0)
			{
				_logger.Debug("Parcela " + Parcela);
				riego.SetParcela(int.Parse(Parcela));
            }
            if (PendTablarMedio.Length > 0)
            {
                _logger.Debug("PendTablarMedio " + PendTablarMedio);
                // The invariant culture reads "0.5" with a dot on any server locale. The integer
                // fields parse with the current culture.
                riego.SetPendTablarMedio(double.Parse(PendTablarMedio, CultureInfo.InvariantCulture));
            }
			return riego;
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:RiegoTablarManager/SaveRiegoTablar")]
		public object SaveRiegoTablar(string AnchoTablarMedio, string Eficiencia, bool Escorrentia, string LongTablarMedio, string Parcela, string PendTablarMedio)
		{
			RiegoTablar riegoTablar = new RiegoTablar();
			InsertarSet(riegoTablar, AnchoTablarMedio, Eficiencia, Escorrentia, LongTablarMedio, Parcela, PendTablarMedio);
			if(riegoTablar.SaveRiegoTablar()) return riegoTablar;
			return riegoTablar.GetError();
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:RiegoTablarManager/UpdateRiegoTablar")]
		public object UpdateRiegoTablar(int id, string AnchoTablarMedio, string Eficiencia, bool Escorrentia, string LongTablarMedio, string Parcela, string PendTablarMedio)
		{
			RiegoTablar riegoTablar = new RiegoTablar();
			if(riegoTablar.LoadRiegoTablar(id)) 
			{
				// Fields sent as empty strings keep their loaded values, which allows a partial
				// update.
				InsertarSet(riegoTablar, AnchoTablarMedio, Eficiencia, Escorrentia, LongTablarMedio, Parcela, PendTablarMedio);
				if(riegoTablar.SaveRiegoTablar()) return riegoTablar;
			}
			return riegoTablar.GetError();
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:RiegoTablarManager/DeleteRiegoTablar")]
		public object DeleteRiegoTablar(int id)
		{
			RiegoTablar riegoTablar = new RiegoTablar();
			if(riegoTablar.LoadRiegoTablar(id)) 
			{
				// Success returns true rather than the deleted record.
				if(riegoTablar.DeleteRiegoTablar()) return true; 
			}
			return riegoTablar.GetError();
		}

		private static readonly ILog _logger =  LogManager.GetLogger("RiegoTablarManager");
	}
}
