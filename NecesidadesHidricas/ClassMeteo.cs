/*
 * Holds one day's weather row (date, day of year, ET0, rainfall) plus the kc and ETc that Calculos
 * writes back.
 */
using System;

namespace NecesidadesHidricas
{
    public class ClassMeteo
    {
        public DateTime fecha;
        public int dia = 0;
        public double et0 = 0.0;
        public double kc = 0.0;
        public double precipitacion = 0.0;
        public double etc = 0.0;
        public double NHn = 0.0;
        public double NHb = 0.0;

        public ClassMeteo()
        {
        }
    }
}
