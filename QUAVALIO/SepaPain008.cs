/*
 * Declares the XmlSerializer object model of a pain.008.001.02 direct-debit message. Document
 * holds one CustomerDirectDebitInitiationV02, which holds a group header and repeated PmtInf
 * blocks, and each block holds its DrctDbtTxInf transactions. Fields are written in declaration
 * order, so reordering them reorders the XML elements. Each bool named ...Specified and marked
 * XmlIgnore follows the serializer's convention: its element is written only when the flag is
 * true. The party, account, agent, amount and remittance types after the second marker are also
 * used by the pain.001 types.
 */
using System;
using System.Xml.Serialization;

namespace QUAVALIO.Pain008
{
    // SEPA direct-debit initiation message, ISO 20022 pain.008.001.02, as built by
    // Norma19.CrearFicheroNorma19SEPAISO20022XML and written with XmlSerializer. Its own namespace
    // keeps this Document apart from the pain.001 one (QUAVALIO.Pain001) and from iTextSharp's.

    [XmlRoot("Document", Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02", IsNullable = false)]
    public class Document
    {
        public CustomerDirectDebitInitiationV02 CstmrDrctDbtInitn;
    }
}

namespace QUAVALIO
{
    // Message blocks of pain.008.001.02, and the blocks it shares with pain.001.001.03 (Norma34).
    // Only the elements and codes the callers use are declared, in the order of the message's
    // sequences. The types carry no XML namespace of their own: their elements take the one of
    // the Document being written.

    public class CustomerDirectDebitInitiationV02
    {
        public GroupHeader39 GrpHdr;
        [XmlElement("PmtInf")]
        public PaymentInstructionInformation4[] PmtInf;
    }

    public class GroupHeader39
    {
        public string MsgId;
        public DateTime CreDtTm;
        public string NbOfTxs;
        public decimal CtrlSum;
        /// <summary>
        /// Without this flag, the decimal default would always be written as a CtrlSum of 0.
        /// </summary>
        [XmlIgnore]
        public bool CtrlSumSpecified;
        public PartyIdentification32 InitgPty;
    }

    public class PaymentInstructionInformation4
    {
        public string PmtInfId;
        public PaymentMethod2Code PmtMtd;
        public PaymentTypeInformation20 PmtTpInf;
        /// <summary>
        /// DataType date writes only the yyyy-MM-dd part of the value and drops the time.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime ReqdColltnDt;
        public PartyIdentification32 Cdtr;
        public CashAccount16 CdtrAcct;
        public BranchAndFinancialInstitutionIdentification4 CdtrAgt;
        public ChargeBearerType1Code ChrgBr;
        [XmlIgnore]
        public bool ChrgBrSpecified;
        public PartyIdentification32 CdtrSchmeId;
        /// <summary>
        /// XmlElement on an array writes each item as a sibling DrctDbtTxInf with no wrapper
        /// element. A null array writes none.
        /// </summary>
        [XmlElement("DrctDbtTxInf")]
        public DirectDebitTransactionInformation9[] DrctDbtTxInf;
    }

    public class PaymentTypeInformation20
    {
        public ServiceLevel8Choice SvcLvl;
        public LocalInstrument2Choice LclInstrm;
        public SequenceType1Code SeqTp;
        /// <summary>
        /// SeqTp is written only when this is set. Its text is the enum member name, such as FRST.
        /// </summary>
        [XmlIgnore]
        public bool SeqTpSpecified;
        public CategoryPurpose1Choice CtgyPurp;
    }

    public class LocalInstrument2Choice
    {
        /// <summary>
        /// The string is written as a Cd child, giving LclInstrm/Cd.
        /// </summary>
        [XmlElement("Cd")]
        public string Item;
    }

    public class CategoryPurpose1Choice
    {
        [XmlElement("Cd")]
        public string Item;
    }

    public class DirectDebitTransactionInformation9
    {
        public PaymentIdentification1 PmtId;
        public ActiveOrHistoricCurrencyAndAmount InstdAmt;
        public DirectDebitTransaction6 DrctDbtTx;
        public BranchAndFinancialInstitutionIdentification4 DbtrAgt;
        public PartyIdentification32 Dbtr;
        public CashAccount16 DbtrAcct;
        public RemittanceInformation5 RmtInf;
    }

    public class DirectDebitTransaction6
    {
        public MandateRelatedInformation6 MndtRltdInf;
    }

    public class MandateRelatedInformation6
    {
        public string MndtId;
        [XmlElement(DataType = "date")]
        public DateTime DtOfSgntr;
        /// <summary>
        /// Signature date and amendment flag are each left out unless their Specified field is
        /// true.
        /// </summary>
        [XmlIgnore]
        public bool DtOfSgntrSpecified;
        public bool AmdmntInd;
        [XmlIgnore]
        public bool AmdmntIndSpecified;
    }

    public class PersonIdentification5
    {
        [XmlElement("Othr")]
        public GenericPersonIdentification1[] Othr;
    }

    public class GenericPersonIdentification1
    {
        public string Id;
        public PersonIdentificationSchemeName1Choice SchmeNm;
    }

    public class PersonIdentificationSchemeName1Choice
    {
        /// <summary>
        /// ItemElementName decides whether Item is written as Cd or Prtry, so it must be set
        /// together with Item.
        /// </summary>
        [XmlElement("Cd", typeof(string))]
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        [XmlIgnore]
        public ItemChoiceType1 ItemElementName;
    }

    /// <summary>
    /// These member names must match the element names declared on
    /// PersonIdentificationSchemeName1Choice.Item.
    /// </summary>
    public enum ItemChoiceType1 { Cd, Prtry }

    public enum PaymentMethod2Code { DD }

    public enum SequenceType1Code { FRST, RCUR, OOFF }

    // Shared with pain.001.001.03 (Norma34).

    public class PartyIdentification32
    {
        public string Nm;
        public PostalAddress6 PstlAdr;
        public Party6Choice Id;
    }

    public class PostalAddress6
    {
        public string PstCd;
        public string Ctry;
        [XmlElement("AdrLine")]
        public string[] AdrLine;
    }

    public class Party6Choice
    {
        /// <summary>
        /// The runtime type of Item picks the element: OrganisationIdentification4 gives OrgId and
        /// PersonIdentification5 gives PrvtId. Any other type makes serialization fail.
        /// </summary>
        [XmlElement("OrgId", typeof(OrganisationIdentification4))]
        [XmlElement("PrvtId", typeof(PersonIdentification5))]
        public object Item;
    }

    public class OrganisationIdentification4
    {
        [XmlElement("Othr")]
        public GenericOrganisationIdentification1[] Othr;
    }

    public class GenericOrganisationIdentification1
    {
        public string Id;
    }

    public class CashAccount16
    {
        public AccountIdentification4Choice Id;
        public string Ccy;
    }

    public class AccountIdentification4Choice
    {
        [XmlElement("IBAN")]
        public string Item;
    }

    public class BranchAndFinancialInstitutionIdentification4
    {
        public FinancialInstitutionIdentification7 FinInstnId;
    }

    public class FinancialInstitutionIdentification7
    {
        public string BIC;
    }

    public class PaymentIdentification1
    {
        public string InstrId;
        public string EndToEndId;
    }

    public class ActiveOrHistoricCurrencyAndAmount
    {
        /// <summary>
        /// Ccy becomes an attribute and Value the element text, for example an InstdAmt element
        /// with Ccy="EUR" and the text 12.50.
        /// </summary>
        [XmlAttribute]
        public string Ccy;
        [XmlText]
        public decimal Value;
    }

    public class RemittanceInformation5
    {
        [XmlElement("Ustrd")]
        public string[] Ustrd;
    }

    public class ServiceLevel8Choice
    {
        [XmlElement("Cd")]
        public string Item;
    }

    /// <summary>
    /// Only SLEV is declared, so the charge bearer is written as SLEV or, in pain.008 when
    /// ChrgBrSpecified is false, not at all.
    /// </summary>
    public enum ChargeBearerType1Code { SLEV }
}
