/*
 * Turns a season of daily weather rows into crop water needs. Callers first pass in the kc
 * reference rows, the weather list, the day-of-year of each phase boundary, kr, the effective-rain
 * percentage and the irrigation efficiency through the setters. CalculaNH_byFechas then walks the
 * rows in list order and picks a kc for each day from its phase. It writes that kc and the
 * resulting ETc back into each ClassMeteo and keeps running totals. Those totals are copied into a
 * ClassNHMensuales at each month end and once more after the last row.
 */
using System.Runtime.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using log4net;
namespace NecesidadesHidricas
{
    [Serializable()]
    public class Calculos : ISerializable
    {
        private static readonly ILog _logger = LogManager.GetLogger("ClassCalculos");

        private ArrayList A_arrayKcRef = new ArrayList();
        private ArrayList A_array = new ArrayList();
        private List<ClassMeteo> A_lstMeteo = new List<ClassMeteo>();
        /// <summary>
        /// Percentage of each day's rainfall counted as useful water; with 75, 8 mm of rain offsets
        /// 6 mm of need.
        /// </summary>
        private double A_lluviaEfectiva = 75;
        /// <summary>
        /// Irrigation efficiency as a percentage; gross need is net need divided by this fraction,
        /// so a value of 0 yields infinity or NaN rather than an exception.
        /// </summary>
        private double A_eficienciaRiego = 90;
        /// <summary>
        /// Phase boundaries are day-of-year numbers compared with ClassMeteo.dia; the phase chain
        /// only lines up when A_fechaInicio ≤ A_fechaFloracion ≤ A_fechaHuesoDuro ≤
        /// A_fechaMaduracion ≤ A_fechaCaidaHoja.
        /// </summary>
        private int A_fechaInicio = 0;
        private int A_fechaFloracion = 0;
        private int A_fechaHuesoDuro = 0;
        private int A_fechaMaduracion = 0;
        private int A_fechaCaidaHoja = 0;
        /// <summary>
        /// Scales kc only in the phase from A_fechaMaduracion to A_fechaCaidaHoja; left at 0, that
        /// phase contributes no ETc.
        /// </summary>
        private double A_kr = 0;
        private int A_idEstacion = 0;
        private int A_idCultivo = 0;

        public Calculos()
        {
        }

        public void SetMeteo(List<ClassMeteo> lst)
        {
            A_lstMeteo = lst;
        }

        public ArrayList GetArray()
        {
            return A_array;
        }

        public void SetIdEstacion(int idEstacion)
        {
            A_idEstacion = idEstacion;
        }

        public void SetIdCultivo(int idCultivo)
        {
            A_idCultivo = idCultivo;
        }

        public void SetArrayKcRef(ArrayList arrayKcRef)
        {
            A_arrayKcRef = arrayKcRef;
        }

        public void SetArray(ArrayList array)
        {
            A_array = array;
        }

        public void SetKr(double kr)
        {
            A_kr = kr;
        }

        public void SetLluviaEfectiva(double lluviaEfectiva)
        {
            A_lluviaEfectiva = lluviaEfectiva;
        }

        public void SetEficienciaRiego(double eficienciaRiego)
        {
            A_eficienciaRiego = eficienciaRiego;
        }

        public void SetFechaInicio(int fechaInicio)
        {
            A_fechaInicio = fechaInicio;
        }

        public void SetFechaFloracion(int fechaFloracion)
        {
            A_fechaFloracion = fechaFloracion;
        }

        public void SetFechaHuesoDuro(int fechaHuesoDuro)
        {
            A_fechaHuesoDuro = fechaHuesoDuro;
        }

        public void SetFechaMaduracion(int fechaMaduracion)
        {
            A_fechaMaduracion = fechaMaduracion;
        }

        public void SetFechaCaidaHoja(int fechaCaidaHoja)
        {
            A_fechaCaidaHoja = fechaCaidaHoja;
        }

        public ClassNHMensuales CalculaNH_byFechas()
        {
            double Kc0 = 0.0;
            double Kc1 = 0.0;
            double Kc2 = 0.0;
            double Kcc = 0.0;
            double kc = 0.0;
            double kcc = 0.0;

            ClassNHMensuales obj = new ClassNHMensuales();
            int Jul;

            DateTime f = DateTime.Now;

            int zz;
            int aux;
            double acumuladoETC = 0.0;
            double acumuladoA = 0.0;
            double etc = 0.0;
            double NHn = 0;
            double NHb = 0;
            double precipitacion = 0.0;
            double precipitacionTot = 0.0;

            bool sobrepasaFinanio = false;

            // A boundary past 365 means the season crosses the year end. Days earlier than
            // A_fechaInicio are then shifted by 365, so with start 300 and A_fechaCaidaHoja 400,
            // day 20 of the next year becomes 385 and falls inside the season.
            if (A_fechaFloracion > 365 || A_fechaHuesoDuro > 365 || A_fechaMaduracion > 365 || A_fechaCaidaHoja > 365)
            {
                sobrepasaFinanio = true;
            }

            try
            {
                // Needs at least three kc rows; fewer throws to the caller.
                Kc0 = double.Parse(((Hashtable)A_arrayKcRef[0])["kc"].ToString());
                // The rows keep the order GetKcRef sorts them in (orden ascending), so the first
                // three are taken as the initial, mid and final kc.
                Kc1 = double.Parse(((Hashtable)A_arrayKcRef[1])["kc"].ToString());
                Kc2 = double.Parse(((Hashtable)A_arrayKcRef[2])["kc"].ToString());

                _logger.Info("KC-inicial " + Kc0.ToString());
                _logger.Info("KC-mediados " + Kc1.ToString());
                _logger.Info("KC-final " + Kc2.ToString());

                foreach (ClassMeteo item in A_lstMeteo)
                {
                    Jul = item.dia;
                    double ET0 = item.et0;
                    f = item.fecha;

                    if (Jul < A_fechaInicio && sobrepasaFinanio)
                    {
                        Jul = Jul + 365;
                    }
                    #region r
                    if (Jul < A_fechaInicio)
                    {
                        Kcc = 0;
                    }
                    else if ((Jul >= A_fechaInicio) && (Jul < A_fechaFloracion))
                    {
                        Kcc = Kc0;
                    }
                    else if ((Jul >= A_fechaFloracion) && (Jul < A_fechaHuesoDuro))
                    {
                        // Linear rise from Kc0 to Kc1: with A_fechaFloracion 100, A_fechaHuesoDuro
                        // 140, Kc0 0.4 and Kc1 0.8, day 120 gives aux 40, zz 20 and kc 0.4 +
                        // 0.4/40*20 = 0.6. aux cannot be 0 here, because an empty phase never
                        // matches this branch.
                        aux = A_fechaHuesoDuro - A_fechaFloracion;
                        zz = Jul - A_fechaFloracion;
                        kc = Kc0 + ((Kc1 - Kc0) / aux * zz);
                        Kcc = kc;
                    }
                    else if ((Jul >= A_fechaHuesoDuro) && (Jul < A_fechaMaduracion))
                    {
                        Kcc = Kc1;
                    }
                    else if ((Jul >= A_fechaMaduracion) && (Jul < A_fechaCaidaHoja))
                    {
                        // Same interpolation from Kc1 towards Kc2, then scaled by A_kr; Kc1 0.8,
                        // Kc2 0.5, a 30-day phase and day 15 give 0.65 before kr is applied.
                        aux = A_fechaCaidaHoja - A_fechaMaduracion;
                        zz = Jul - A_fechaMaduracion;
                        kcc = Kc1 + (((Kc2 - Kc1) / aux) * zz);
                        Kcc = kcc * A_kr;
                    }
                    else if (Jul >= A_fechaCaidaHoja)
                    {
                        Kcc = 0.0;
                    }
                    else
                    {
                        _logger.Info("ERROR NO ESTA DENTRO DE NINGUNA FASE");
                        break;
                    }
                    #endregion
                    // SetMeteo keeps the caller's list, so the objects in that list are updated in
                    // place.
                    item.kc = Kcc;

                    // ETc is rounded to two decimals before it is stored or summed, so the totals
                    // are sums of rounded values.
                    etc = System.Math.Round((ET0 * Kcc), 2);

                    precipitacion = item.precipitacion;

                    // While no ETc has been accumulated yet (the first row, or each row before the
                    // season while kc is 0), the running need is just today's ETc and rain is
                    // ignored, so rain before the season builds no credit.
                    if (acumuladoETC == 0.0)
                    {
                        NHn = etc;
                    }
                    else
                    {
                        // Otherwise the balance carries over: previous 10, ETc 4 and rain 8 at 75%
                        // give 10 + 4 − 6 = 8. A rain surplus is clamped to 0 rather than carried
                        // forward.
                        NHn = NHn + etc - (precipitacion * A_lluviaEfectiva / 100);
                        if (NHn < 0)
                        {
                            NHn = 0;
                        }
                    }
                    // Gross need from net need: 8 with efficiency 90 gives 8*100/90 ≈ 8.89.
                    NHb = NHn * 100 / A_eficienciaRiego;
                    item.etc = etc;
                    acumuladoETC += etc;
                    precipitacionTot += precipitacion;

                    //TENER DIAS DEL MES  PARA  METERLO EN EL ARRAY ACUMULADO
                    int diasMesObj = DateTime.DaysInMonth(item.fecha.Year, item.fecha.Month);
                    int diaObj = item.fecha.Day;
                    int diaMesObj = item.fecha.Month;

                    // A snapshot is stored on each month's last day and also on February 28; in a
                    // leap year the February 29 row then overwrites that slot. Slots are keyed by
                    // month number only, and the values are season-to-date totals, not amounts for
                    // that month alone.
                    if (((diaMesObj == 2) && (diaObj == 28)) || diasMesObj == diaObj)
                    {
                        ClassNHTotales datosTotalesDia = new ClassNHTotales();
                        datosTotalesDia.SetETC(acumuladoETC);
                        datosTotalesDia.SetNHn(NHn);
                        datosTotalesDia.SetNHb(NHb);
                        datosTotalesDia.SetPrecipitacion(precipitacionTot);
                        obj.SetMesNHMensuales(item.fecha.Month, datosTotalesDia);
                        _logger.Info("/************/ ULTIMO DIA DEL MES METO LOS DATOS EN RESULTADO MES " + item.dia.ToString() + ";index mes;" + item.fecha.Month.ToString() + ";FECHA;" + item.fecha.ToShortDateString() + ";PrecipitacioTOT;" + precipitacionTot.ToString() + ";ETCTotal;" + acumuladoETC.ToString() + ";NhnAc;" + NHn.ToString());
                    }

                    _logger.Info("DIA;" + item.dia.ToString() + ";FECHA;" + item.fecha.ToShortDateString() + ";PrecipitacioEfe;" + (precipitacion * A_lluviaEfectiva / 100).ToString() + ";ETC;" + etc.ToString() + ";NhnAc;" + NHn.ToString());
                }

                // After the loop the last totals become the final result and also refill the last
                // row's month slot, so a season ending mid-month still has that month filled. With
                // an empty weather list, f is still DateTime.Now and the current month's slot
                // receives zeros.
                ClassNHTotales datosTotalesDiaNotMes = new ClassNHTotales();
                datosTotalesDiaNotMes.SetETC(acumuladoETC);
                datosTotalesDiaNotMes.SetNHn(NHn);
                datosTotalesDiaNotMes.SetNHb(NHb);
                datosTotalesDiaNotMes.SetPrecipitacion(precipitacionTot);
                obj.SetNHFinal(datosTotalesDiaNotMes);

                _logger.Info("/************/ Meter resultado fina en array del mes " + f.Month.ToString() + ";PrecipitacioTOT;" + precipitacionTot.ToString() + ";ETCTotal;" + acumuladoETC.ToString() + ";NhnAc;" + NHn.ToString());
                ClassNHTotales datosTotales = new ClassNHTotales();
                datosTotales.SetETC(acumuladoETC);
                datosTotales.SetNHn(NHn);
                datosTotales.SetNHb(NHb);
                datosTotales.SetPrecipitacion(precipitacionTot);
                obj.SetMesNHMensuales(f.Month, datosTotales);
            }
            catch
            {
                // Errors from reading the kc rows or from the loop reach the caller unchanged, and
                // no partial result is returned.
                throw;
            }

            return obj;
        }

        #region ISerializable Members

        /// <summary>
        /// Serialization stores and restores nothing, so a deserialized instance holds only the
        /// field initializer values.
        /// </summary>
        protected Calculos(SerializationInfo info, StreamingContext context)
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
        #endregion
    }
}
