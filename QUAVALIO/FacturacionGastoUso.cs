/*
 * Serializable class deriving from CapaNegocioBase that implements ISerializable, with a
 * parameterless constructor and the constructor the formatter calls during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    [Serializable]
    public class FacturacionGastoUso : CapaNegocioBase, ISerializable
    {
        #region CONSTRUCTORES
        public FacturacionGastoUso()
        {

        }
        #endregion

        #region SERIALIZACION
        /// <summary>
        /// Being virtual lets derived classes override this to add their own values.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        /// <summary>
        /// Being protected lets subclasses chain to this deserialization constructor.
        /// </summary>
        protected FacturacionGastoUso(SerializationInfo info, StreamingContext context)
        {
        }
        #endregion
    }
}
