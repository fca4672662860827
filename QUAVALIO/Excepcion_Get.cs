/*
 * Defines an exception type that carries only a message, passed to Exception's constructor.
 */
using System;

namespace QUAVALIO
{
    public class Excepcion_Get : Exception
    {
        public Excepcion_Get(string msg) : base(msg)
        {
        }
    }
}
