/*
 * Wraps a double that XmlSerializer writes as invariant-culture text with one decimal place, and
 * converts implicitly to and from double.
 */
using log4net;
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace QUAVALIO
{
    public class DoubleOneDecimalType : DoubleFixedDecimalType
    {
        private static readonly ILog _logger = LogManager.GetLogger("DoubleOneDecimalType");

        #region constructor
        public DoubleOneDecimalType() : base() { }
        public DoubleOneDecimalType(double value) : base(value) { }
        #endregion

        #region overrides
       
        /// <summary>
        /// A null wrapper throws here because o is dereferenced.
        /// </summary>
        public static implicit operator double(DoubleOneDecimalType o)
        {
            return o.value;
        }
        public static implicit operator DoubleOneDecimalType(double value)
        {
            return new DoubleOneDecimalType(value);
        }

        [XmlText]
        public override string Value
        {
            get
            {
                _logger.Info("entro aqui para escribir valor con dos decimales");
                // F1 rounds to one decimal with a dot, e.g. 3.14159 becomes "3.1".
                return this.value.ToString("F1", CultureInfo.InvariantCulture);
            }
            set
            {
                // Parses with a dot separator and keeps full precision; rounding happens only when
                // Value is read.
                this.value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }
        #endregion
    }
}
