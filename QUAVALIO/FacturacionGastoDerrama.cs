/*
 * Serializable business-layer class with no state of its own; its ISerializable members neither
 * write nor read any values.
 */
using System;
using System.Runtime.Serialization; // Para ISerializable

namespace QUAVALIO //NAMESPACE
{
    #region Classes

    [Serializable]
    public class FacturacionGastoDerrama : CapaNegocioBase, ISerializable
    {        
        #region Public Virtual Methods

        /// <summary>
        /// Adds nothing to info; being virtual, derived classes can override it to write their own
        /// values.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
        #endregion

        #region Constructors
        public FacturacionGastoDerrama() : base()
        {
        }
        /// <summary>
        /// Used during deserialization; it reads nothing from info and implicitly runs the
        /// parameterless base constructor.
        /// </summary>
        protected FacturacionGastoDerrama(SerializationInfo info, StreamingContext context)
        {
        }
        #endregion
        
    } // CLASE
    #endregion

} // NAMESPACE
