/*
 * Exposes create, load, update and delete for RiegoRanger records as SOAP-callable methods on a
 * remotable object. Each public method builds a new RiegoRanger, runs one or two of its Load, Save
 * or Delete calls, and returns the entity (or true for a delete) on success, otherwise whatever
 * GetError returns. The return type is object, so callers must check the runtime type to tell
 * success from error. Save and update share InsertarSet, which turns text fields into typed values
 * and skips blank ones.
 */
using System;
using System.Globalization;
using System.Runtime.Remoting.Metadata;
using log4net;

namespace QUAVALIO
{
    [SoapType(XmlNamespace = "uri:RiegoRangerManager")]
    public class RiegoRangerManager : MarshalByRefObject
    {
        /// <summary>
        /// Static, so every instance of the manager writes to the same named logger.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("RiegoRangerManager");

        /// <summary>
        ///     Constructor
        /// </summary>
        public RiegoRangerManager()
        {
        }

        /// <summary>
        ///     Carga un RiegoRanger en función del ID facilitado como parámetro.
        /// </summary>
        /// <param name="id">Identificador de RiegoRanger</param>
        [SoapMethod(SoapAction = "uri:RiegoRangerManager/LoadRiegoRanger")]
        public object LoadRiegoRanger(int id)
        {
            var riego = new RiegoRanger();
            // LoadRiegoRanger reports success as a bool; on false the entity's GetError result is
            // returned in place of the record.
            if (riego.LoadRiegoRanger(id))
                return riego;

            return riego.GetError();
        }

        /// <summary>
        ///     Da valor a los campos de la Clase RiegoRanger
        /// </summary>
        private RiegoRanger InsertarSet(RiegoRanger riego, string AlturaBoquilla,
            bool Bombeo,
            string DiametroBoquilla,
            string Eficiencia,
            bool InyeccionFertilizante,
            string Longitud,
            string NumeroTorres,
            string Parcela,
            string TipoBoquilla)
        {
            _logger.Info("Entro en InsertarSet");
            if (AlturaBoquilla.Length > 0)
            {
                _logger.Debug("AlturaBoquilla " + AlturaBoquilla);
                // Invariant culture means "2.5" is read as 2.5 whatever the server locale.
                riego.SetAlturaBoquilla(double.Parse(AlturaBoquilla, CultureInfo.InvariantCulture));
            }
            // Booleans cannot be left blank, so they are always applied, even on update.
            riego.SetBombeo(Bombeo);
            if (DiametroBoquilla.Length > 0)
            {
                _logger.Debug("DiametroBoquilla " + DiametroBoquilla);
                riego.SetDiametroBoquilla(double.Parse(DiametroBoquilla, CultureInfo.InvariantCulture));
            }
            if (Eficiencia.Length > 0)
            {
                _logger.Debug("Eficiencia " + Eficiencia);
                // No culture is passed here, so parsing uses the current culture; non-numeric text
                // such as "abc" throws FormatException, which escapes the SOAP method instead of
                // going through GetError.
                riego.SetEficiencia(int.Parse(Eficiencia));
            }
            riego.SetInyeccionFertilizante(InyeccionFertilizante);
            if (Longitud.Length > 0)
            {
                _logger.Debug("Longitud " + Longitud);
                riego.SetLongitud(int.Parse(Longitud));
            }
            if (NumeroTorres.Length > 0)
            {
                _logger.Debug("NumeroTorres " + NumeroTorres);
                riego.SetNumeroTorres(int.Parse(NumeroTorres));
            }
            if (Parcela.Length > 0)
            {
                _logger.Debug("Parcela " + Parcela);
                riego.SetParcela(int.Parse(Parcela));
            }
            // Always applied, even when empty, unlike the numeric fields above.
            riego.SetTipoBoquilla(TipoBoquilla);
            _logger.Info("Fin InsertarSet");
            return riego;
        }

        /// <summary>
        ///     Almacena un RiegoRanger en la Base de datos en función de los parámetros facilitados como
        ///     parámetros.
        /// </summary>
        [SoapMethod(SoapAction = "uri:RiegoRangerManager/SaveRiegoRanger")]
        public object SaveRiegoRanger(
            string AlturaBoquilla,
            bool Bombeo,
            string DiametroBoquilla,
            string Eficiencia,
            bool InyeccionFertilizante,
            string Longitud,
            string NumeroTorres,
            string Parcela,
            string TipoBoquilla
            )
        {
            _logger.Info("Entro en saveRiegoRanger");
            var riego = new RiegoRanger();
            _logger.Info("Antes de llamar a InsertarSet");
            // Passes the fresh entity, so blank fields keep the values a new RiegoRanger starts
            // with.
            riego = InsertarSet(riego, AlturaBoquilla,
                                Bombeo,
                                DiametroBoquilla,
                                Eficiencia,
                                InyeccionFertilizante,
                                Longitud,
                                NumeroTorres,
                                Parcela,
                                TipoBoquilla);
            _logger.Info("LLamo a SaveRiegoRanger");
            // On failure the entity's own GetError result is returned, not an exception.
            if (riego.SaveRiegoRanger())
            {
                _logger.Info("Grabado bien devuelvo el tipo de Riego");
                return riego;
            }
            _logger.Info("Grabado Mal devuelvo Error");
            return riego.GetError();
        }

        /// <summary>
        ///     Actualiza un RiegoRanger en función de los parámetros facilitados como parámetros.
        /// </summary>
        [SoapMethod(SoapAction = "uri:RiegoRangerManager/UpdateRiegoRanger")]
        public object UpdateRiegoRanger(
            int id,
            string AlturaBoquilla,
            bool Bombeo,
            string DiametroBoquilla,
            string Eficiencia,
            bool InyeccionFertilizante,
            string Longitud,
            string NumeroTorres,
            string Parcela,
            string TipoBoquilla
            )
        {
            var riego = new RiegoRanger();
            // Loading first means blank fields in InsertarSet keep their stored values, so callers
            // can send only the fields they want changed. If the load fails, nothing is set or
            // saved.
            if (riego.LoadRiegoRanger(id))
            {
                riego = InsertarSet(riego, AlturaBoquilla,
                                    Bombeo,
                                    DiametroBoquilla,
                                    Eficiencia,
                                    InyeccionFertilizante,
                                    Longitud,
                                    NumeroTorres,
                                    Parcela,
                                    TipoBoquilla);
                if (riego.SaveRiegoRanger())
                    return riego;
            }
            // Reached both when the load fails and when the save fails.
            return riego.GetError();
        }

        /// <summary>
        ///     Elimina un RiegoRanger de la BD en función del ID facilitado como parámetro.
        /// </summary>
        /// <param name="id">Identificador de RiegoRanger</param>
        [SoapMethod(SoapAction = "uri:RiegoRangerManager/DeleteRiegoRanger")]
        public object DeleteRiegoRanger(int id)
        {
            var riego = new RiegoRanger();
            if (riego.LoadRiegoRanger(id))
            {
                // Success yields the boolean true rather than the entity, unlike the other
                // methods.
                if (riego.DeleteRiegoRanger())
                    return true;
            }
            // Covers both a failed load and a failed delete.
            return riego.GetError();
        }
    }
}
