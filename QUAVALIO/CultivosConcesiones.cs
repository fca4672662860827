/*
 * Holds a double and an int-keyed dictionary of objects, each exposed through a get/set property
 * with no checks.
 */
using System;
using System.Collections.Generic;

namespace QUAVALIO
{
    public class CultivosConcesiones
    {
        private double _sup;
        /// <summary>
        /// Stays null until the setter assigns it; the setter stores the caller's reference, so
        /// later changes to that dictionary show here.
        /// </summary>
        private Dictionary<int, Object> _concesiones;

        public double sup
        {
            get { return _sup; }
            set { _sup = value; }
        }

        public Dictionary<int, Object> concesiones
        {
            get { return _concesiones; }
            set { _concesiones = value; }
        }
    }
}
