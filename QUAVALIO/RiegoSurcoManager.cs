/*
 * Exposes loading, creating, updating and deleting of a RiegoSurco record as SOAP-annotated
 * remoting calls. Each public method builds a fresh RiegoSurco and calls its load, save or delete
 * methods. On success it returns the entity, or true for delete; on failure it returns whatever
 * GetError gives, so callers receive an untyped object. Save and update share InsertarSet, which
 * turns the string arguments into typed values.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using log4net;
using log4net.Config;
using System.Globalization;

namespace QUAVALIO
{
	[SoapType(XmlNamespace="uri:RiegoSurcoManager")]
	public class RiegoSurcoManager : MarshalByRefObject
	{
		public RiegoSurcoManager()
		{
		}
		#region Métodos Públicos

		private static readonly ILog _logger=LogManager.GetLogger("RiegoGoteoManager");

		// Cargar los datos de un Objeto RiegoSurco		
		[SoapMethod(SoapAction="uri:RiegoSurcoManager/LoadRiegoSurco")]
		public object LoadRiegoSurco(int id)
		{
			RiegoSurco t = new RiegoSurco();
			if (t.LoadRiegoSurco(id))
			{
				return t;
			}
			else
			{
				return t.GetError();
			}
		}
		
		#region Insertar, Actualizar, Borrar
		
		/// <summary>
		/// A blank string skips its setter, so on update the loaded value stays in place, while
		/// Escorrentia is always applied. A null string throws on Length, and int.Parse throws
		/// FormatException on non-numeric text such as "12a".
		/// </summary>
		private RiegoSurco InsertarSet (RiegoSurco riego,String Eficiencia, Boolean Escorrentia, String EspEntreSurcos, String LongMediaSurcos, String Parcela,String PendienteSurco)
		{
			
			if (Eficiencia.Length > 0)
			{
				riego.SetEficiencia(int.Parse(Eficiencia));
			}
			riego.SetEscorrentia(Escorrentia);			
			if (EspEntreSurcos.Length > 0)
			{
				// Parsing with the invariant culture makes "0.75" read as 0.75 whatever the
				// server's regional settings are.
				riego.SetEspEntreSurcos(double.Parse(EspEntreSurcos,CultureInfo.InvariantCulture));
			}
			if (LongMediaSurcos.Length > 0)
			{
				riego.SetLongMediaSurco(int.Parse(LongMediaSurcos));
			}
			if (Parcela.Length > 0)
			{
				riego.SetParcela(int.Parse(Parcela));
			}
			if (PendienteSurco.Length > 0)
			{
				riego.SetPendSurco(double.Parse(PendienteSurco,CultureInfo.InvariantCulture));
			}
			
			return riego;
		}
		
		[SoapMethod(SoapAction="uri:RiegoSurcoManager/SaveRiegoSurco")]
		public object SaveRiegoSurco(String Eficiencia, Boolean Escorrentia, String EspEntreSurcos, String LongMediaSurcos, String Parcela,String PendienteSurco)
		{
			RiegoSurco riego = new RiegoSurco();
			
			riego=InsertarSet(riego,Eficiencia,Escorrentia,EspEntreSurcos,LongMediaSurcos,Parcela,PendienteSurco);
			
			if (riego.SaveRiegoSurco())
			{
				return riego;
			}
			else
				return riego.GetError();
		}
		[SoapMethod(SoapAction="uri:RiegoSurcoManager/UpdateRiegoSurco")]
		public object UpdateRiegoSurco(int id, String Eficiencia, Boolean Escorrentia, String EspEntreSurcos, String LongMediaSurcos, String Parcela, String PendienteSurco)
		{
			RiegoSurco riego = new RiegoSurco();
			
			// Loading first means InsertarSet edits the stored record rather than a blank one, and
			// a failed load returns its error before any save is attempted.
			if (!riego.LoadRiegoSurco(id))
			{
				return riego.GetError();
			}
			
			riego=InsertarSet(riego,Eficiencia,Escorrentia,EspEntreSurcos,LongMediaSurcos,Parcela,PendienteSurco);
			
			if (riego.SaveRiegoSurco())
			{
				return riego;
			}
			else
				return riego.GetError();
		}
		[SoapMethod(SoapAction="uri:RiegoSurcoManager/DeleteRiegoSurco")]
		public object DeleteRiegoSurco(int id)
		{
			RiegoSurco riego = new RiegoSurco();
			
			riego.LoadRiegoSurco(id);
			
			// Success is reported as a plain true rather than the entity, unlike load, save and
			// update.
			if (riego.DeleteRiegoSurco())
			{
				return true;
			}
			else
			{
				return riego.GetError();
			}
		}
		
		#endregion
		#endregion
	}
}
