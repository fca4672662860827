// Stand-in for the FirmaXadesNet library (XAdES signing of XML files; its NuGet package is not
// served here). Only what QUAVALIO/Factura.cs (FirmarFacturaElectronica) calls: an
// enveloped XML signature made with System.Security.Cryptography.Xml and the signer's private key
// (RSA-SHA256, reference URI "" with the enveloped transform, KeyInfo with the X509 certificate),
// carrying a XAdES QualifyingProperties object with the signing time, the signing certificate's
// digest, the signature policy (identifier and hash), the claimed roles and the input's MIME type;
// those SignedProperties are covered by a second reference. No timestamps or revocation data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using FirmaXadesNet.Crypto;
using FirmaXadesNet.Signature;
using FirmaXadesNet.Signature.Parameters;

namespace FirmaXadesNet.Crypto
{
    public class Signer
    {
        public Signer(X509Certificate2 certificate)
        {
            Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; }
    }
}

namespace FirmaXadesNet.Signature.Parameters
{
    /// <summary>
    /// Only ENVELOPED exists in this stub; the library's enum also offers enveloping and internally
    /// or externally detached packaging.
    /// </summary>
    public enum SignaturePackaging { ENVELOPED }

    public class SignaturePolicyInfo
    {
        public string PolicyIdentifier { get; set; }

        // Base64 digest of the policy document; written with SHA-1 as its digest method, the
        // library's default for policy hashes.
        public string PolicyHash { get; set; }
    }

    public class SignerRole
    {
        public List<string> ClaimedRoles { get; } = new List<string>();
    }

    public class SignatureParameters
    {
        public SignaturePolicyInfo SignaturePolicyInfo { get; set; }
        public SignaturePackaging SignaturePackaging { get; set; }
        public string InputMimeType { get; set; }
        public SignerRole SignerRole { get; set; }
        public Signer Signer { get; set; }
    }
}

namespace FirmaXadesNet.Signature
{
    public class SignatureDocument
    {
        internal SignatureDocument(XmlDocument document)
        {
            Document = document;
        }

        public XmlDocument Document { get; }

        public void Save(string fileName)
        {
            Document.Save(fileName);
        }
    }
}

namespace FirmaXadesNet
{
    public class XadesService
    {
        private const string XadesNs = "http://uri.etsi.org/01903/v1.3.2#";
        private const string DsNs = SignedXml.XmlDsigNamespaceUrl;

        /// <summary>
        /// SignaturePackaging is never read here: every call appends the signature as the last
        /// child of the input's root element. The library instead chooses enveloped, enveloping or
        /// detached output from that parameter.
        /// </summary>
        public SignatureDocument Sign(Stream input, SignatureParameters parameters)
        {
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.Load(input);

            X509Certificate2 certificate = parameters.Signer.Certificate;
            string id = Guid.NewGuid().ToString("N");
            string signatureId = "Signature-" + id;
            string signedPropertiesId = "SignedProperties-" + id;
            string referenceId = "Reference-" + id;

            XmlElement qualifyingProperties = BuildQualifyingProperties(document, parameters, certificate,
                signatureId, signedPropertiesId, referenceId);
            PropertiesSignedXml signedXml = new PropertiesSignedXml(document, qualifyingProperties);
            signedXml.SigningKey = certificate.GetRSAPrivateKey();
            signedXml.Signature.Id = signatureId;
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;

            Reference content = new Reference("");
            content.Id = referenceId;
            content.DigestMethod = SignedXml.XmlDsigSHA256Url;
            content.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(content);

            DataObject dataObject = new DataObject();
            dataObject.Data = qualifyingProperties.SelectNodes(".");
            signedXml.AddObject(dataObject);

            Reference properties = new Reference("#" + signedPropertiesId);
            properties.Type = "http://uri.etsi.org/01903#SignedProperties";
            properties.DigestMethod = SignedXml.XmlDsigSHA256Url;
            properties.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(properties);

            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.KeyInfo = keyInfo;

            signedXml.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            return new SignatureDocument(document);
        }

        // SignedXml resolves "#id" references only in the document or on the Object elements
        // themselves; the SignedProperties sit inside the Object, not yet in the document.
        private class PropertiesSignedXml : SignedXml
        {
            private readonly XmlElement properties;

            public PropertiesSignedXml(XmlDocument document, XmlElement properties) : base(document)
            {
                this.properties = properties;
            }

            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                XmlElement element = base.GetIdElement(document, idValue);
                if (element == null)
                {
                    element = properties.SelectSingleNode(".//*[@Id='" + idValue + "']") as XmlElement;
                }
                return element;
            }
        }

        private static XmlElement BuildQualifyingProperties(XmlDocument document, SignatureParameters parameters,
            X509Certificate2 certificate, string signatureId, string signedPropertiesId, string referenceId)
        {
            XmlElement root = document.CreateElement("xades", "QualifyingProperties", XadesNs);
            root.SetAttribute("Target", "#" + signatureId);
            XmlElement signedProperties = Add(root, "xades", "SignedProperties", XadesNs);
            signedProperties.SetAttribute("Id", signedPropertiesId);
            XmlElement signatureProperties = Add(signedProperties, "xades", "SignedSignatureProperties", XadesNs);

            Add(signatureProperties, "xades", "SigningTime", XadesNs).InnerText =
                XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local);

            XmlElement cert = Add(Add(signatureProperties, "xades", "SigningCertificate", XadesNs), "xades", "Cert", XadesNs);
            byte[] certDigest;
            using (SHA256 sha = SHA256.Create())
            {
                certDigest = sha.ComputeHash(certificate.RawData);
            }
            AddDigest(Add(cert, "xades", "CertDigest", XadesNs), SignedXml.XmlDsigSHA256Url, Convert.ToBase64String(certDigest));
            XmlElement issuerSerial = Add(cert, "xades", "IssuerSerial", XadesNs);
            Add(issuerSerial, "ds", "X509IssuerName", DsNs).InnerText = certificate.Issuer;
            Add(issuerSerial, "ds", "X509SerialNumber", DsNs).InnerText =
                System.Numerics.BigInteger.Parse("0" + certificate.SerialNumber, System.Globalization.NumberStyles.HexNumber).ToString();

            if (parameters.SignaturePolicyInfo != null)
            {
                XmlElement policyId = Add(Add(signatureProperties, "xades", "SignaturePolicyIdentifier", XadesNs),
                    "xades", "SignaturePolicyId", XadesNs);
                Add(Add(policyId, "xades", "SigPolicyId", XadesNs), "xades", "Identifier", XadesNs).InnerText =
                    parameters.SignaturePolicyInfo.PolicyIdentifier;
                AddDigest(Add(policyId, "xades", "SigPolicyHash", XadesNs), SignedXml.XmlDsigSHA1Url,
                    parameters.SignaturePolicyInfo.PolicyHash);
            }

            if (parameters.SignerRole != null && parameters.SignerRole.ClaimedRoles.Count > 0)
            {
                XmlElement claimedRoles = Add(Add(signatureProperties, "xades", "SignerRole", XadesNs), "xades", "ClaimedRoles", XadesNs);
                foreach (string role in parameters.SignerRole.ClaimedRoles)
                {
                    Add(claimedRoles, "xades", "ClaimedRole", XadesNs).InnerText = role;
                }
            }

            if (parameters.InputMimeType != null)
            {
                XmlElement format = Add(Add(signedProperties, "xades", "SignedDataObjectProperties", XadesNs),
                    "xades", "DataObjectFormat", XadesNs);
                format.SetAttribute("ObjectReference", "#" + referenceId);
                Add(format, "xades", "MimeType", XadesNs).InnerText = parameters.InputMimeType;
            }
            return root;
        }

        private static void AddDigest(XmlElement parent, string algorithm, string value)
        {
            Add(parent, "ds", "DigestMethod", DsNs).SetAttribute("Algorithm", algorithm);
            Add(parent, "ds", "DigestValue", DsNs).InnerText = value;
        }

        private static XmlElement Add(XmlElement parent, string prefix, string name, string ns)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(prefix, name, ns);
            parent.AppendChild(element);
            return element;
        }
    }
}
