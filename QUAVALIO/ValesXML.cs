using System;
using System.Xml.Serialization;

namespace QUAVALIO
{
    /// <summary>
    /// The vouchers file that ConcesionManager.ImportarValesWeb reads from the upload folder:
    /// &lt;vales&gt; holding one &lt;vale&gt; per voucher, each with the elements fecha, tipo
    /// (the volume, or 8000/9000 for a full service), numero, nombre (the hydrant), codigousuario
    /// and pagado ("1" when paid), all read as text.
    /// </summary>
    [Serializable]
    [XmlRoot("vales")]
    public class ValesXML
    {
        [XmlElement("vale")]
        public ValeXML[] Items = new ValeXML[0];
    }

    [Serializable]
    public class ValeXML
    {
        public string fecha;
        public string tipo;
        public string numero;
        public string nombre;
        public string codigousuario;
        public string pagado;
    }
}
