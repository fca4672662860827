using System;
using System.Xml.Serialization;

namespace QUAVALIO.Pain001
{
    // SEPA credit-transfer initiation message, ISO 20022 pain.001.001.03, as built by
    // Norma34.CrearFicheroNorma34SEPAISO20022XML and written with XmlSerializer. Its own namespace
    // keeps this Document apart from the pain.008 one (QUAVALIO.Pain008) and from iTextSharp's.

    [XmlRoot("Document", Namespace = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03", IsNullable = false)]
    public class Document
    {
        public CustomerCreditTransferInitiationV03 CstmrCdtTrfInitn;
    }
}

namespace QUAVALIO
{
    // Message blocks of pain.001.001.03 that pain.008 lacks; the shared ones are in
    // QUAVALIO/SepaPain008.cs. Only what Norma34 uses, in the order of the message's
    // sequences; the elements take the namespace of the Document being written.

    public class CustomerCreditTransferInitiationV03
    {
        public GroupHeader32 GrpHdr;
        [XmlElement("PmtInf")]
        public PaymentInstructionInformation3[] PmtInf;
    }

    public class GroupHeader32
    {
        public string MsgId;
        public DateTime CreDtTm;
        public string NbOfTxs;
        public decimal CtrlSum;
        public PartyIdentification32 InitgPty;
    }

    public class PaymentInstructionInformation3
    {
        public string PmtInfId;
        public PaymentMethod3Code PmtMtd;
        public bool BtchBookg;
        public string NbOfTxs;
        public decimal CtrlSum;
        public PaymentTypeInformation19 PmtTpInf;
        [XmlElement(DataType = "date")]
        public DateTime ReqdExctnDt;
        public PartyIdentification32 Dbtr;
        public CashAccount16 DbtrAcct;
        public BranchAndFinancialInstitutionIdentification4 DbtrAgt;
        public ChargeBearerType1Code ChrgBr;
        [XmlElement("CdtTrfTxInf")]
        public CreditTransferTransactionInformation10[] CdtTrfTxInf;
    }

    public class PaymentTypeInformation19
    {
        public ServiceLevel8Choice SvcLvl;
    }

    public class CreditTransferTransactionInformation10
    {
        public PaymentIdentification1 PmtId;
        public AmountType3Choice Amt;
        public BranchAndFinancialInstitutionIdentification4 CdtrAgt;
        public PartyIdentification32 Cdtr;
        public CashAccount16 CdtrAcct;
        public RemittanceInformation5 RmtInf;
    }

    public class AmountType3Choice
    {
        [XmlElement("InstdAmt")]
        public ActiveOrHistoricCurrencyAndAmount Item;
    }

    public enum PaymentMethod3Code { TRF }
}
