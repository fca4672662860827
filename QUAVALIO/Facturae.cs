/*
 * Maps the electronic invoice onto classes that XmlSerializer turns into XML. A Facturae object
 * holds one file header, the seller and buyer parties and an array of invoices, and each invoice
 * nests its header, issue data, tax summaries, totals, lines and payment installments. Member
 * order fixes element order, each array member becomes a wrapper element with one named child per
 * item, and a null reference member is left out. Fields typed object take their element name from
 * the runtime type of the value, bool fields ending in Specified decide whether their optional
 * partner is written, and amounts go through fixed-decimal wrappers so their text always has the
 * same number of decimals.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace QUAVALIO
{
    // Facturae 3.2 invoice document (root element Facturae in the format's namespace), as built by
    // Factura.GenerarFacturaElectronica and written with XmlSerializer. Only the elements and code
    // values Factura uses are declared; members follow the order of the format's sequences.
    // The format's child elements are unqualified, hence XmlType(Namespace = "") on each type.

    [XmlRoot("Facturae", Namespace = "http://www.facturae.es/Facturae/2009/v3.2/Facturae", IsNullable = false)]
    [XmlType(Namespace = "")]
    public class Facturae
    {
        /// <summary>
        /// Declaration order is the element order in the output: the header, then the parties, then
        /// the invoices.
        /// </summary>
        public FileHeaderType FileHeader;
        public PartiesType Parties;
        /// <summary>
        /// Serialized as an Invoices wrapper element with one Invoice child per array item; a null
        /// array leaves the whole wrapper out.
        /// </summary>
        [XmlArrayItem("Invoice", IsNullable = false)]
        public InvoiceType[] Invoices;
    }

    [XmlType(Namespace = "")]
    public class FileHeaderType
    {
        public SchemaVersionType SchemaVersion;
        public ModalityType Modality;
        public InvoiceIssuerTypeType InvoiceIssuerType;
        public BatchType Batch;
    }

    [XmlType(Namespace = "")]
    public class BatchType
    {
        public string BatchIdentifier;
        /// <summary>
        /// Written as a plain integer; it is set separately from the Invoices array, so the two can
        /// differ unless the builder keeps them equal.
        /// </summary>
        public long InvoicesCount;
        /// <summary>
        /// Each batch amount is an AmountType, so it appears as a nested TotalAmount element and
        /// not as bare text.
        /// </summary>
        public AmountType TotalInvoicesAmount;
        public AmountType TotalOutstandingAmount;
        public AmountType TotalExecutableAmount;
        public CurrencyCodeType InvoiceCurrencyCode;
    }

    [XmlType(Namespace = "")]
    public class AmountType
    {
        /// <summary>
        /// The element text comes from DoubleTwoDecimalType.Value, for example 250 is written as
        /// 250.00.
        /// </summary>
        public DoubleTwoDecimalType TotalAmount;
    }

    [XmlType(Namespace = "")]
    public class PartiesType
    {
        /// <summary>
        /// Seller and buyer share BusinessType, so each holds a tax identification, optional
        /// centres and one LegalEntity or Individual choice.
        /// </summary>
        public BusinessType SellerParty;
        public BusinessType BuyerParty;
    }

    [XmlType(Namespace = "")]
    public class BusinessType
    {
        public TaxIdentificationType TaxIdentification;
        /// <summary>
        /// A null array omits AdministrativeCentres entirely; an empty array writes an empty
        /// wrapper.
        /// </summary>
        [XmlArrayItem("AdministrativeCentre", IsNullable = false)]
        public AdministrativeCentreType[] AdministrativeCentres;
        /// <summary>
        /// The runtime type of Item picks the element: a LegalEntityType value is written as
        /// LegalEntity and an IndividualType value as Individual. A value of any other type makes
        /// serialization throw.
        /// </summary>
        [XmlElement("LegalEntity", typeof(LegalEntityType))]
        [XmlElement("Individual", typeof(IndividualType))]
        public object Item;
    }

    [XmlType(Namespace = "")]
    public class TaxIdentificationType
    {
        /// <summary>
        /// The serializer writes the enum member name as the element text, so the member names F
        /// and J are themselves the written codes.
        /// </summary>
        public PersonTypeCodeType PersonTypeCode;
        public ResidenceTypeCodeType ResidenceTypeCode;
        public string TaxIdentificationNumber;
    }

    [XmlType(Namespace = "")]
    public class AdministrativeCentreType
    {
        public string CentreCode;
        public RoleTypeCodeType RoleTypeCode;
        /// <summary>
        /// RoleTypeCode is written only while this is true; it defaults to false, so setting
        /// RoleTypeCode alone leaves the element out.
        /// </summary>
        [XmlIgnore]
        public bool RoleTypeCodeSpecified;
        public string Name;
        // Address choice of the format: only the Spanish address alternative is used.
        [XmlElement("AddressInSpain", typeof(AddressType))]
        public object Item;
    }

    [XmlType(Namespace = "")]
    public class LegalEntityType
    {
        public string CorporateName;
        public string TradeName;
        /// <summary>
        /// Only AddressType is mapped, so an address of any other type makes serialization throw.
        /// </summary>
        [XmlElement("AddressInSpain", typeof(AddressType))]
        public object Item;
    }

    [XmlType(Namespace = "")]
    public class IndividualType
    {
        public string Name;
        public string FirstSurname;
        public string SecondSurname;
        [XmlElement("AddressInSpain", typeof(AddressType))]
        public object Item;
    }

    [XmlType(Namespace = "")]
    public class AddressType
    {
        public string Address;
        public string PostCode;
        public string Town;
        public string Province;
        public CountryType CountryCode;
    }

    [XmlType(Namespace = "")]
    public class InvoiceType
    {
        /// <summary>
        /// These members follow the format's sequence, so reordering them changes the element order
        /// in every invoice.
        /// </summary>
        public InvoiceHeaderType InvoiceHeader;
        public InvoiceIssueDataType InvoiceIssueData;
        [XmlArrayItem("Tax", IsNullable = false)]
        public TaxOutputType[] TaxesOutputs;
        public InvoiceTotalsType InvoiceTotals;
        [XmlArrayItem("InvoiceLine", IsNullable = false)]
        public InvoiceLineType[] Items;
        [XmlArrayItem("Installment", IsNullable = false)]
        public InstallmentType[] PaymentDetails;
    }

    [XmlType(Namespace = "")]
    public class InvoiceHeaderType
    {
        public string InvoiceNumber;
        public InvoiceDocumentTypeType InvoiceDocumentType;
        public InvoiceClassType InvoiceClass;
    }

    [XmlType(Namespace = "")]
    public class InvoiceIssueDataType
    {
        /// <summary>
        /// DataType date writes only the calendar part, as yyyy-MM-dd, and drops the time of day.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime IssueDate;
        [XmlElement(DataType = "date")]
        public DateTime OperationDate;
        /// <summary>
        /// Both period dates are also written as dates only, with no time of day.
        /// </summary>
        public PeriodDates InvoicingPeriod;
        public CurrencyCodeType InvoiceCurrencyCode;
        public CurrencyCodeType TaxCurrencyCode;
        public LanguageCodeType LanguageName;
    }

    [XmlType(Namespace = "")]
    public class PeriodDates
    {
        [XmlElement(DataType = "date")]
        public DateTime StartDate;
        [XmlElement(DataType = "date")]
        public DateTime EndDate;
    }

    [XmlType(Namespace = "")]
    public class TaxOutputType
    {
        public TaxTypeCodeType TaxTypeCode;
        /// <summary>
        /// The rate is written with two decimals, for example 21 becomes 21.00.
        /// </summary>
        public DoubleTwoDecimalType TaxRate;
        public AmountType TaxableBase;
        public AmountType TaxAmount;
    }

    [XmlType(Namespace = "")]
    public class InvoiceTotalsType
    {
        public DoubleTwoDecimalType TotalGrossAmount;
        public DoubleTwoDecimalType TotalGeneralDiscounts;
        /// <summary>
        /// TotalGeneralDiscounts is written only while this flag is true; otherwise the element is
        /// left out even when its value is set.
        /// </summary>
        [XmlIgnore]
        public bool TotalGeneralDiscountsSpecified;
        public DoubleTwoDecimalType TotalGeneralSurcharges;
        /// <summary>
        /// The same rule applies to TotalGeneralSurcharges: it is written only while this flag is
        /// true.
        /// </summary>
        [XmlIgnore]
        public bool TotalGeneralSurchargesSpecified;
        public DoubleTwoDecimalType TotalGrossAmountBeforeTaxes;
        public DoubleTwoDecimalType TotalTaxOutputs;
        /// <summary>
        /// These remaining totals have no Specified flag, so each is written whenever it is not
        /// null.
        /// </summary>
        public DoubleTwoDecimalType TotalTaxesWithheld;
        public DoubleTwoDecimalType InvoiceTotal;
        public DoubleTwoDecimalType TotalOutstandingAmount;
        public DoubleTwoDecimalType TotalExecutableAmount;
    }

    [XmlType(Namespace = "")]
    public class InvoiceLineType
    {
        public string ItemDescription;
        /// <summary>
        /// Quantity is a plain double, so it is written in the serializer's round-trip form, for
        /// example 2.5, and not with a fixed number of decimals.
        /// </summary>
        public double Quantity;
        public UnitOfMeasureType UnitOfMeasure;
        /// <summary>
        /// UnitOfMeasure is written only while this flag is true.
        /// </summary>
        [XmlIgnore]
        public bool UnitOfMeasureSpecified;
        /// <summary>
        /// Line amounts use six decimals, for example 0.1 becomes 0.100000.
        /// </summary>
        public DoubleSixDecimalType UnitPriceWithoutTax;
        public DoubleSixDecimalType TotalCost;
        public DoubleSixDecimalType GrossAmount;
        [XmlArrayItem("Tax", IsNullable = false)]
        public InvoiceLineTypeTax[] TaxesOutputs;
        public SpecialTaxableEventType SpecialTaxableEvent;
    }

    [XmlType(Namespace = "")]
    public class InvoiceLineTypeTax
    {
        public TaxTypeCodeType TaxTypeCode;
        public DoubleTwoDecimalType TaxRate;
        public AmountType TaxableBase;
        public AmountType TaxAmount;
        public DoubleTwoDecimalType EquivalenceSurcharge;
        /// <summary>
        /// This flag controls only the EquivalenceSurcharge rate; EquivalenceSurchargeAmount below
        /// is left out only when it is null.
        /// </summary>
        [XmlIgnore]
        public bool EquivalenceSurchargeSpecified;
        public AmountType EquivalenceSurchargeAmount;
    }

    [XmlType(Namespace = "")]
    public class SpecialTaxableEventType
    {
        public SpecialTaxableEventCodeType SpecialTaxableEventCode;
        public string SpecialTaxableEventReason;
    }

    [XmlType(Namespace = "")]
    public class InstallmentType
    {
        [XmlElement(DataType = "date")]
        public DateTime InstallmentDueDate;
        public DoubleTwoDecimalType InstallmentAmount;
        /// <summary>
        /// The enum value becomes the text 04 through its XmlEnum name.
        /// </summary>
        public PaymentMeansType PaymentMeans;
        public AccountType AccountToBeCredited;
    }

    [XmlType(Namespace = "")]
    public class AccountType
    {
        /// <summary>
        /// XmlChoiceIdentifier makes the serializer read ItemElementName to decide whether this
        /// single string is written as IBAN or as AccountNumber.
        /// </summary>
        [XmlElement("IBAN", typeof(string))]
        [XmlElement("AccountNumber", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        /// <summary>
        /// It is not written itself. Its default is the first member, IBAN, so an account number
        /// needs this set to AccountNumber.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType ItemElementName;
    }

    /// <summary>
    /// The member names must match the element names given on AccountType.Item for the choice to
    /// resolve.
    /// </summary>
    public enum ItemChoiceType { IBAN, AccountNumber }

    /// <summary>
    /// Amount written with exactly two decimals and a dot, as the format requires. The element
    /// text is the base class's [XmlText] Value; the override is XmlIgnore'd because the .NET
    /// serializer rejects a second text member on a derived type.
    /// </summary>
    public class DoubleTwoDecimalType : DoubleFixedDecimalType
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to read this type back.
        /// </summary>
        public DoubleTwoDecimalType() : base() { }
        /// <summary>
        /// The number is kept in the base class field, and the text is produced only when Value is
        /// read.
        /// </summary>
        public DoubleTwoDecimalType(double value) : base(value) { }

        [XmlIgnore]
        public override string Value
        {
            // F2 rounds to two places and uses the invariant dot with no group separator: 1234.5
            // becomes 1234.50 and 1234.567 becomes 1234.57.
            get { return this.value.ToString("F2", CultureInfo.InvariantCulture); }
            // Reading XML back parses the text with the invariant culture, so 1234.50 becomes
            // 1234.5.
            set { this.value = Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>
    /// Amount written with exactly six decimals and a dot, as the format requires (text member:
    /// see DoubleTwoDecimalType).
    /// </summary>
    public class DoubleSixDecimalType : DoubleFixedDecimalType
    {
        public DoubleSixDecimalType() : base() { }
        public DoubleSixDecimalType(double value) : base(value) { }

        [XmlIgnore]
        public override string Value
        {
            // F6 pads or rounds to six places: 12.5 becomes 12.500000.
            get { return this.value.ToString("F6", CultureInfo.InvariantCulture); }
            set { this.value = Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        }
    }

    // Code lists of the format (only the codes Factura uses).
    public enum SchemaVersionType { [XmlEnum("3.2")] Item32 }
    public enum ModalityType { I }
    public enum InvoiceIssuerTypeType { EM }
    public enum CurrencyCodeType { EUR }
    public enum PersonTypeCodeType { F, J }
    public enum ResidenceTypeCodeType { R, U }
    /// <summary>
    /// The serializer writes 01, 02 or 03, and never the Item names.
    /// </summary>
    public enum RoleTypeCodeType { [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03 }
    public enum InvoiceDocumentTypeType { FC }
    public enum InvoiceClassType { OO }
    public enum LanguageCodeType { es }
    public enum TaxTypeCodeType { [XmlEnum("01")] Item01 }
    /// <summary>
    /// Only the two listed units can be written; casting any other number to this enum makes
    /// serialization throw.
    /// </summary>
    public enum UnitOfMeasureType { [XmlEnum("05")] Item05, [XmlEnum("33")] Item33 }
    public enum PaymentMeansType { [XmlEnum("04")] Item04 }
    public enum SpecialTaxableEventCodeType { [XmlEnum("02")] Item02 }

    // ISO 3166-1 alpha-3 country codes of the format; Factura casts 191, which it means as Spain.
    public enum CountryType { ESP = 191 }
}
