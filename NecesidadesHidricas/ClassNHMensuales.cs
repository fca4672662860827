/*
 * Holds season-to-date totals per calendar month plus one final total. Months 1 to 12 map to array
 * slots 0 to 11, so any other month number throws. Every slot starts as an empty ClassNHTotales,
 * so a month that never receives data reads back as that empty object rather than null.
 */
using System;

namespace NecesidadesHidricas
{
    [Serializable()]
    public class ClassNHMensuales
    {
        private ClassNHTotales[] nh_Mensuales = new ClassNHTotales[12];
        private ClassNHTotales nh_final = new ClassNHTotales();

        public ClassNHMensuales()
        {
            for (int i = 0; i < 12; i++)
            {
                nh_Mensuales[i] = new ClassNHTotales();
            }
        }

        public ClassNHTotales[] GetArrayNHMensuales()
        {
            return nh_Mensuales;
        }

        public ClassNHTotales GetMesNHMensuales(int mes)
        {
            int pos = mes - 1;
            return nh_Mensuales[pos];
        }

        public void SetMesNHMensuales(int mes, ClassNHTotales datosNH)
        {
            int pos = mes - 1;
            nh_Mensuales[pos] = datosNH;
        }

        public void SetNHFinal(ClassNHTotales datosFinal)
        {
            nh_final = datosFinal;
        }

        public ClassNHTotales GetNHFinal()
        {
            return nh_final;
        }

    }
}
