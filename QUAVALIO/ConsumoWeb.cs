/*
 * Builds two flat XML reports of string records and writes each one to a file under a root element
 * named consumo. The caller fills LecturaWeb or PeticionWeb objects and adds them to the list
 * inside a ListaLecturasWeb or ListaPeticionesWeb. It then assigns that list to the matching field
 * of the wrapper and calls GenerateXmlSerialization. Only the inner list is serialized, so the
 * XmlRoot attribute on the wrapper classes does not shape the output. The root name comes from the
 * XmlRootAttribute passed to the serializer instead.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using QUAVALIO;

namespace QUAVALIO
{
    /// <summary>
    /// Clase para crear la estructura de datos y serializar el primer informe Web.
    /// </summary>
    [System.Serializable]
    public class LecturaWeb
    {
        /// <summary>
        /// Every value is held as a string and written verbatim, so dates and numbers must already
        /// be formatted by the caller. XmlSerializer writes each public property as a child element
        /// named exactly as declared. A property left null is omitted from that record's element.
        /// </summary>
        private string _idusuario;
        private string _nombrelinea;
        private string _nombrehidrante;
        private string _fechainicio;
        private string _fechafin;
        private string _cambiocontador;
        private string _lecturainicial;
        private string _lecturafinal;
        private string _consumo;

        public string idusuario
        {
            get
            {
                return (_idusuario);
            }

            set
            {
                _idusuario = value;
            }
        }

        public string nombrelinea
        {
            get
            {
                return (_nombrelinea);
            }

            set
            {
                _nombrelinea = value;
            }
        }

        public string nombrehidrante
        {
            get
            {
                return (_nombrehidrante);
            }

            set
            {
                _nombrehidrante = value;
            }
        }

        public string fechainicio
        {
            get
            {
                return (_fechainicio);
            }

            set
            {
                _fechainicio = value;
            }
        }

        public string fechafin
        {
            get
            {
                return (_fechafin);
            }

            set
            {
                _fechafin = value;
            }
        }

        public string cambiocontador
        {
            get
            {
                return (_cambiocontador);
            }

            set
            {
                _cambiocontador = value;
            }
        }

        public string lecturainicial
        {
            get
            {
                return (_lecturainicial);
            }

            set
            {
                _lecturainicial = value;
            }
        }

        public string lecturafinal
        {
            get
            {
                return (_lecturafinal);
            }

            set
            {
                _lecturafinal = value;
            }
        }

        public string consumo
        {
            get
            {
                return (_consumo);
            }

            set
            {
                _consumo = value;
            }
        }
    }


    [System.Serializable]
    public class ListaLecturasWeb
    {
        /// <summary>
        /// Without a wrapping element, each reading becomes a lectura element directly under the
        /// root. For two readings, the output is consumo containing lectura, lectura.
        /// </summary>
        [XmlElement("lectura")]
        public List<LecturaWeb> lecturas;

        /// <summary>
        /// Creating the list here lets callers call Add at once. XmlSerializer also needs this
        /// parameterless constructor to build the type.
        /// </summary>
        public ListaLecturasWeb()
        {
            lecturas = new List<LecturaWeb>();
        }
    }

    [System.Serializable]
    [XmlRoot("consumo")]
    public class LecturasWebXML
    {
        /// <summary>
        /// This must be assigned before GenerateXmlSerialization, because the empty constructor
        /// leaves it null and only this field is written.
        /// </summary>
        public ListaLecturasWeb lecturas;

        public LecturasWebXML()
        {
        }

        public void GenerateXmlSerialization(string ficheroXML)
        {
            XmlSerializerNamespaces xmlNamespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding xsi
            // and xsd namespace declarations to the root element.
            xmlNamespaces.Add("", "");
            System.Xml.Serialization.XmlSerializer writer =
            new System.Xml.Serialization.XmlSerializer(typeof(ListaLecturasWeb), new XmlRootAttribute("consumo"));
            // FileMode.Create truncates an existing file at this path or creates a new one, so
            // each call replaces the previous report.
            FileStream file = new FileStream(ficheroXML, FileMode.Create);

            writer.Serialize(file, lecturas, xmlNamespaces);
            file.Close();    
        }

        
    }


    /// <summary>
    /// Clase para crear la estructura de datos y serializar el segundo informe Web.
    /// </summary>
    [System.Serializable]
    public class PeticionWeb
    {
        /// <summary>
        /// Has the same shape as LecturaWeb, but caudall and caudalm take the place of
        /// cambiocontador, lecturainicial and lecturafinal. Its properties are likewise written as
        /// string elements in declaration order.
        /// </summary>
        private string _idusuario;
        private string _nombrelinea;
        private string _nombrehidrante;
        private string _fechainicio;
        private string _fechafin;
        private string _caudall;
        private string _caudalm;
        private string _consumo;

        public string idusuario
        {
            get
            {
                return (_idusuario);
            }

            set
            {
                _idusuario = value;
            }
        }

        public string nombrelinea
        {
            get
            {
                return (_nombrelinea);
            }

            set
            {
                _nombrelinea = value;
            }
        }

        public string nombrehidrante
        {
            get
            {
                return (_nombrehidrante);
            }

            set
            {
                _nombrehidrante = value;
            }
        }

        public string fechainicio
        {
            get
            {
                return (_fechainicio);
            }

            set
            {
                _fechainicio = value;
            }
        }

        public string fechafin
        {
            get
            {
                return (_fechafin);
            }

            set
            {
                _fechafin = value;
            }
        }

        public string caudall
        {
            get
            {
                return (_caudall);
            }

            set
            {
                _caudall = value;
            }
        }

        public string caudalm
        {
            get
            {
                return (_caudalm);
            }

            set
            {
                _caudalm = value;
            }
        }

        public string consumo
        {
            get
            {
                return (_consumo);
            }

            set
            {
                _consumo = value;
            }
        }

                
    }


    [System.Serializable]
    public class ListaPeticionesWeb
    {
        /// <summary>
        /// Each request is written as a peticion element directly under the consumo root, with no
        /// extra list element in between.
        /// </summary>
        [XmlElement("peticion")]
        public List<PeticionWeb> peticiones;

        public ListaPeticionesWeb()
        {
            peticiones = new List<PeticionWeb>();
        }

    }


    [System.Serializable]
    [XmlRoot("consumo")]
    public class PeticionesWebXML
    {
        /// <summary>
        /// Like lecturas in LecturasWebXML, this starts as null and must be set before serializing.
        /// </summary>
        public ListaPeticionesWeb peticiones;

        public PeticionesWebXML()
        {
        }

        public void GenerateXmlSerialization(string ficheroXML)
        {
            // Follows the same steps as LecturasWebXML.GenerateXmlSerialization: drop the
            // namespace declarations, rename the list root to consumo and overwrite the target
            // file.
            XmlSerializerNamespaces xmlNamespaces = new XmlSerializerNamespaces();
            xmlNamespaces.Add("", "");
            System.Xml.Serialization.XmlSerializer writer =
            new System.Xml.Serialization.XmlSerializer(typeof(ListaPeticionesWeb), new XmlRootAttribute("consumo"));
            FileStream file = new FileStream(ficheroXML, FileMode.Create);

            writer.Serialize(file, peticiones,xmlNamespaces);
            file.Close();            
        }


    }

    


}
