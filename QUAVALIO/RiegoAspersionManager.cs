/*
 * Exposes load, save, update and delete of irrigation sprinkler records as SOAP-callable methods
 * on a remotable object. Each call builds a fresh RiegoAspersion, lets it do the persistence, and
 * replies with either the entity (or true for delete) or whatever its GetError returns, which is
 * why the methods return object. Save and update share InsertarSet, which turns the string form
 * values into typed setter calls. Update loads before InsertarSet runs, so a field sent as empty
 * keeps its stored value; save starts from a new instance instead.
 */
using log4net;
using System;
using System.Xml.Serialization;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
namespace QUAVALIO
{
    [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:RiegoAspersionManager")]
    public class RiegoAspersionManager : MarshalByRefObject
    {
        private static readonly ILog _logger = LogManager.GetLogger("RiegoAspersionManager");

        public RiegoAspersionManager()
        { }

        [SoapMethod(SoapAction = "uri:RiegoAspersionManager/LoadRiegoAspersion")]
        public object LoadRiegoAspersion(string id)
        {
            RiegoAspersion riego = new RiegoAspersion();

            if (riego.LoadRiegoAspersion(Int32.Parse(id)))
            {
                return riego;
            }
            else
            {
                return riego.GetError();
            }
        }

        [SoapMethod(SoapAction = "uri:RiegoAspersionManager/SaveRiegoAspersion")]
        public object SaveRiegoAspersion(string Altura, bool Bombeo, string CaudalNominal, string DiametroBoqGrande,
                        string DiametroBoqPeque, string Eficiencia, bool InyeccionFertilizante, string mEntreAspersores,
                        string mEntreLineas, string Parcela, string PresionNominal, bool Programador, bool Triangular)
        {

            // A new instance means any field sent as empty keeps whatever the RiegoAspersion
            // constructor leaves in it.
            RiegoAspersion riego = new RiegoAspersion();

            riego = InsertarSet(riego, Altura, Bombeo, CaudalNominal, DiametroBoqGrande, DiametroBoqPeque, Eficiencia, InyeccionFertilizante, mEntreAspersores, mEntreLineas, Parcela, PresionNominal, Programador, Triangular);

            if (riego.SaveRiegoAspersion())
            {
                return riego;
            }
            return riego.GetError();
        }

        /// <summary>
        /// Each string field reaches its setter only when non-empty, and a null string throws at
        /// its Length check. Decimal fields are parsed with the invariant culture, so "1.5" means
        /// 1.5 whatever the server locale. Integer fields use Int32.Parse with the current culture,
        /// so Eficiencia "85" sets 85 while "85.5" throws FormatException. The same instance is
        /// returned after setting.
        /// </summary>
        private RiegoAspersion InsertarSet(RiegoAspersion riego, string Altura, bool Bombeo, string CaudalNominal, string DiametroBoqGrande,
                        string DiametroBoqPeque, string Eficiencia, bool InyeccionFertilizante, string mEntreAspersores,
                        string mEntreLineas, string Parcela, string PresionNominal, bool Programador, bool Triangular)
        {

            if (Altura.Length > 0)
            {
                riego.SetAltura(double.Parse(Altura, System.Globalization.CultureInfo.InvariantCulture));
            }
            // Booleans have no empty form, so they are always written, even on update, where they
            // overwrite the loaded values.
            riego.SetBombeo(Bombeo);
            if (CaudalNominal.Length > 0)
            {
                riego.SetCaudalNominal(Int32.Parse(CaudalNominal));
            }
            if (DiametroBoqGrande.Length > 0)
            {
                riego.SetDiametroBoqGrande(double.Parse(DiametroBoqGrande, System.Globalization.CultureInfo.InvariantCulture));
            }
            if (DiametroBoqPeque.Length > 0)
            {
                riego.SetDiametroBoqPeque(double.Parse(DiametroBoqPeque, System.Globalization.CultureInfo.InvariantCulture));
            }
            if (Eficiencia.Length > 0)
            {
                riego.SetEficiencia(Int32.Parse(Eficiencia));
            }
            riego.SetInyeccionFertilizante(InyeccionFertilizante);
            if (mEntreAspersores.Length > 0)
            {
                riego.SetmEntreAspersores(Int32.Parse(mEntreAspersores));
            }
            if (mEntreLineas.Length > 0)
            {
                riego.SetmEntreLineas(Int32.Parse(mEntreLineas));
            }
            if (Parcela.Length > 0)
            {
                riego.SetParcela(Int32.Parse(Parcela));
            }
            if (PresionNominal.Length > 0)
            {
                riego.SetPresionNominal(double.Parse(PresionNominal, System.Globalization.CultureInfo.InvariantCulture));
            }
            riego.SetProgramador(Programador);
            riego.SetTriangular(Triangular);
            
            return riego;
        }

        [SoapMethod(SoapAction = "uri:RiegoAspersionManager/UpdateRiegoAspersion")]
        public object UpdateRiegoAspersion(int id, string Altura, bool Bombeo, string CaudalNominal, string DiametroBoqGrande,
                        string DiametroBoqPeque, string Eficiencia, bool InyeccionFertilizante, string mEntreAspersores,
                        string mEntreLineas, string Parcela, string PresionNominal, bool Programador, bool Triangular)
        {
            RiegoAspersion riego = new RiegoAspersion();

            // If the load fails, nothing is set or saved and the error is returned. A failed save
            // also falls through to GetError.
            if (riego.LoadRiegoAspersion(id))
            {
                riego = InsertarSet(riego, Altura, Bombeo, CaudalNominal, DiametroBoqGrande, DiametroBoqPeque, Eficiencia, InyeccionFertilizante, mEntreAspersores, mEntreLineas, Parcela, PresionNominal, Programador, Triangular);

                if (riego.SaveRiegoAspersion())
                {
                    return riego;
                }
            }

            return riego.GetError();
        }

        [SoapMethod(SoapAction = "uri:RiegoAspersionManager/DeleteRiegoAspersion")]
        public object DeleteRiegoAspersion(int id)
        {
            RiegoAspersion riego = new RiegoAspersion();

            // The load result is not checked. Whether DeleteRiegoAspersion succeeds alone decides
            // between true and the error.
            riego.LoadRiegoAspersion(id);

            if (riego.DeleteRiegoAspersion())
            {
                return true;
            }
            else
            {
                return riego.GetError();
            }
        }
    }
}
