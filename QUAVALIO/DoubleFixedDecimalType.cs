/*
 * Base for wrappers around a double that subclasses serialize as XML element text through the
 * abstract Value string.
 */
using log4net;
using System.Xml.Serialization;

namespace QUAVALIO
{
    public abstract class DoubleFixedDecimalType
    {

        #region attributes
        private static readonly ILog _logger = LogManager.GetLogger("DoubleFixedDecimalType");
        /// <summary>
        /// Subclasses read and write this directly; parameterless construction leaves it 0.0.
        /// </summary>
        protected double value;

        [XmlText]
        public abstract string Value { get; set; }
        #endregion

        #region constructor
        public DoubleFixedDecimalType()
        {
            this.value = 0.0;
        }

        public DoubleFixedDecimalType(double value)
        {
            this.value = value;
        }
        #endregion
    }
}
