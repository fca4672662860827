/*
 * Declares another message-only exception type; its constructor forwards the text unchanged to
 * Exception.
 */
using System;

namespace QUAVALIO
{
    public class Excepcion_SupRiego : Exception
    {
        public Excepcion_SupRiego(string msg) :base(msg)
        {
        }
    }
}
