/*
 * Serializable type deriving from CapaNegocioBase with no state of its own; its custom
 * serialization members store and restore nothing.
 */
using System;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    [Serializable]
    public class FacturacionGastoParcela : CapaNegocioBase, ISerializable
    {
        public FacturacionGastoParcela()
            : base()
        {
        }


        //Serialización
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
        /// <summary>
        /// Implicitly calls the parameterless base constructor.
        /// </summary>
        protected FacturacionGastoParcela(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
