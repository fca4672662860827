using System;
using System.Collections.Generic;
using System.IO;                    //Para el Open de los ficheros
using System.Xml;                           // for Xml Util libraries
using System.Xml.Serialization;             // for Xml Serializing


namespace QUAVALIO
{
    /// <summary>
    /// XmlSerializer needs the implicit public parameterless constructor kept.
    /// </summary>
    [Serializable()]                // class serializable
    [XmlType(TypeName = "usuario")]
    public class usuariohidrantevales
    {
        int codusuario;
        double s;
        public int codigousuario
        {
            get { return codusuario; } //end get
            set { codusuario = value; } //end set
        }
        public double superficie
        {
            get { return s; } //end get
            set { s = value; } //end set
        }
    }

    [Serializable()]                // class serializable
    [XmlType(TypeName = "hidrante")]
    public class hidrantevales
    {
        int idhid;
        string nombre1;
        double caudal;
        /// <summary>
        /// Once one member has an Order, XmlSerializer requires every serialized member of the
        /// class to have one, so a new public member needs an Order value.
        /// </summary>
        [XmlElement(Order = 1)]
        public int idpuntohidrante
        {
            get { return idhid; } //end get
            set { idhid = value; } //end set
        }
        [XmlElement(Order = 2)]
        public string nombre
        {
            get { return nombre1; } //end get
            set { nombre1 = value; } //end set
        }

        [XmlElement(Order = 3)]
        public double caudal_max
        {
            get { return caudal; } //end get
            set { caudal = value; } //end set
        }
        [XmlElement(Order = 4, Type = typeof(List<usuariohidrantevales>))]
        public List<usuariohidrantevales> usuarioshidrante = new List<usuariohidrantevales>();
    }

    [Serializable()]
    public class ListaHidrantesWebVales
    {
        [XmlElement("datos")]                // root name
        public List<hidrantevales> datos;     // as collection

        /// <summary>
        /// Starting with an empty list means an empty collection is written as an empty datos root
        /// rather than failing on null.
        /// </summary>
        public ListaHidrantesWebVales()
        {
            datos = new List<hidrantevales>();
        }

        //---------------------------------------------------- UTILITY METHODS

        // generate XML serialization file
        public void GenerateXmlSerialization(String ficheroXML)
        {
            // The list itself is serialized under a root named datos, so the file holds <datos>
            // with one <hidrante> entry per item rather than a ListaHidrantesWebVales wrapper.
            XmlSerializer ser = new XmlSerializer(typeof(List<hidrantevales>),
              new XmlRootAttribute("datos"));
            // FileMode.Create overwrites any existing file at this path.
            FileStream fs = new FileStream(ficheroXML,
              FileMode.Create);
            ser.Serialize(fs, datos);
            fs.Close();
        }
    }


} // namespace QUAVALIO
