/*
 * Defines string-only records for water concessions and per-user quotas, plus wrapper classes that
 * write lists of them as XML files through XmlSerializer. Each record keeps private backing fields
 * behind public get/set properties, and XmlSerializer writes only those public properties, so the
 * property names (case included) become the element names. The callers fill a wrapper's lists and
 * then call its GenerateXmlSerialization with a file path. Each such call builds a serializer with
 * an explicit root name, writes the wrapped list or inner object to a newly created or truncated
 * file, and closes it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace QUAVALIO
{
    /// <summary>
    /// One concession row; every value, numbers and dates included, is held as text, so any parsing
    /// or formatting is left to whoever fills or reads it.
    /// </summary>
    [Serializable]
    public class concesion
   {
       /// <summary>
       /// Private backing fields are not serialized; only the matching public properties below
       /// reach the XML.
       /// </summary>
       string idconcesion;
       string idusuario;
       string usuario;
       string idlinea;
       string _nombrelinea;
       string cultivo;
       string _nombre;
       string _superficie;
       string _l_s;
       string _m3_24h;
       string fecha_concesion;
       string fechainiciouso;
       string fechafinuso;
       string _horainicio;
       string _horafin;
       string _consumo;
       string _horas;

       /// <summary>
       /// With no XmlElement attribute, the element name is the property name exactly as written,
       /// for example Idconcesion or nombrelinea, so renaming a property changes the XML output.
       /// </summary>
       public string Idconcesion
       {
           get
           {
               return this.idconcesion;
           }
           set
           {
               this.idconcesion= value;
           }
       }
       public string IdUsuario
       {
           get
           {
               return this.idusuario;
           }
           set
           {
               this.idusuario = value;
           }
       }
       public string Usuario
       {
           get
           {
               return this.usuario;
           }
           set
           {
               this.usuario = value;
           }
       }

       public string Idlinea
       {
           get
           {
               return this.idlinea;
           }
           set
           {
               this.idlinea = value;
           }
       }
       public string nombrelinea
       {
           get
           {
               return this._nombrelinea;
           }
           set
           {
               this._nombrelinea = value;
           }
       }
       public string Cultivo
       {
           get
           {
               return this.cultivo;
           }
           set
           {
               this.cultivo = value;
           }
       }
       public string nombre
       {
           get
           {
               return this._nombre;
           }
           set
           {
               this._nombre = value;
           }
       }
       public string superficie
       {
           get
           {
               return this._superficie;
           }
           set
           {
               this._superficie = value;
           }
       }
       /// <summary>
       /// The element name is given explicitly as "l-s", with a hyphen that a C# identifier cannot
       /// contain; without the attribute the element would be named l_s.
       /// </summary>
       [XmlElement(ElementName = "l-s")]
       public string l_s
       {
           get
           {
               return this._l_s;
           }
           set
           {
               this._l_s = value;
           }
       }
       /// <summary>
       /// Likewise written as "m3-24h" instead of the identifier m3_24h.
       /// </summary>
       [XmlElement(ElementName = "m3-24h")]
       public string m3_24h
       {
           get
           {
               return this._m3_24h;
           }
           set
           {
               this._m3_24h = value;
           }
       }

       public string Fecha_concesion
       {
           get
           {
               return this.fecha_concesion;
           }
           set
           {
               this.fecha_concesion = value;
           }
       }
       public string Fechainiciouso
       {
           get
           {
               return this.fechainiciouso;
           }
           set
           {
               this.fechainiciouso = value;
           }
       }
       public string Fechafinuso
       {
           get
           {
               return this.fechafinuso;
           }
           set
           {
               this.fechafinuso = value;
           }
       }
       public string horainicio
       {
           get
           {
               return this._horainicio;
           }
           set
           {
               this._horainicio = value;
           }
       }
       public string horafin
       {
           get
           {
               return this._horafin;
           }
           set
           {
               this._horafin = value;
           }
       }
       public string consumo
       {
           get
           {
               return this._consumo;
           }
           set
           {
               this._consumo = value;
           }
       }
       public string horas
       {
           get
           {
               return this._horas;
           }
           set
           {
               this._horas = value;
           }
       }
    }

    /// <summary>
    /// Per-user quota row with the same fields as UsuarioCuposWeb plus cupo; it is written as a
    /// usuariocupo element inside ListaConsumoTotalCuposWeb.
    /// </summary>
    [Serializable]
    public class usuariocupo
    {
        string idusuario;
        string nombreusuario;
        string superficie;
        string consumo;
        string consumido;
        string disponible;
        string disponibletotal;
        string _cupo;
        string _traspasos;

        public string IdUsuario
        {
            get
            {
                return this.idusuario;
            }
            set
            {
                this.idusuario = value;
            }
        }

        public string NombreUsuario
        {
            get
            {
                return this.nombreusuario;
            }
            set
            {
                this.nombreusuario= value;
            }
        }

        public string Superficie
        {
            get
            {
                return this.superficie;
            }
            set
            {
                this.superficie= value;
            }
        }

        public string Consumo
        {
            get
            {
                return this.consumo;
            }
            set
            {
                this.consumo = value;
            }
        }

        public string Consumido
        {
            get
            {
                return this.consumido;
            }
            set
            {
                this.consumido = value;
            }
        }

        public string Disponible
        {
            get
            {
                return this.disponible;
            }
            set
            {
                this.disponible = value;
            }
        }

        public string DisponibleTotal
        {
            get
            {
                return this.disponibletotal;
            }
            set
            {
                this.disponibletotal = value;
            }
        }

        public string cupo
        {
            get
            {
                return this._cupo;
            }
            set
            {
                this._cupo = value;
            }
        }
        public string traspasos
        {
            get
            {
                return this._traspasos;
            }
            set
            {
                this._traspasos = value;
            }
        }
    }

    /// <summary>
    /// Holder for a plain list of concessions, written out by its own method below.
    /// </summary>
    [Serializable]
    public class ListaConsumoTotalWeb
    {

        /// <summary>
        /// This attribute takes effect only when the whole object is serialized;
        /// GenerateXmlSerialization below serializes the list directly, so it does not shape that
        /// file.
        /// </summary>
        [XmlElement("datos")]
        public List<concesion> datos;

        public ListaConsumoTotalWeb()
        {
            datos = new List<concesion>();
        }

        /// <summary>
        /// Writes only the datos list and not this wrapper. For two concessions the file holds a
        /// datos root containing two concesion elements, each element named after the item type.
        /// </summary>
        public void GenerateXmlSerialization(string ficheroXML)
        {
            // The XmlRootAttribute renames the root that the serializer would otherwise generate
            // for a List<concesion>.
            XmlSerializer serializador = new XmlSerializer(typeof(List<concesion>),new XmlRootAttribute("datos"));
            // FileMode.Create makes a new file or truncates an existing one, so each call replaces
            // the previous output.
            System.IO.FileStream fs = new System.IO.FileStream(ficheroXML, System.IO.FileMode.Create);
            serializador.Serialize(fs, datos);
            fs.Close();
        }
   }


    /// <summary>
    /// Both lists carry XmlElement, so their items appear unwrapped and directly under the parent:
    /// every concesion element first, then every usuariocupo element, in list order.
    /// </summary>
    [Serializable]
    public class ListaConsumoTotalCuposWeb
    {
        [XmlElement("concesion")]
        public List<concesion> datos;

        [XmlElement("usuariocupo")]
        public List<usuariocupo> datoscupo;

        /// <summary>
        /// Both lists start empty, so a caller can Add without a null check.
        /// </summary>
        public ListaConsumoTotalCuposWeb()
        {
            datos = new List<concesion>();

            datoscupo = new List<usuariocupo>();
        }

    }

    /// <summary>
    /// Outer wrapper whose only field is the combined list object; the constructor does not create
    /// it, so a caller must assign datos before serializing.
    /// </summary>
    [Serializable]
    [XmlRoot("datos")]
    public class consumoCuposXML
    {

        public ListaConsumoTotalCuposWeb datos;

        public consumoCuposXML()
        {
        }
        /// <summary>
        /// Serializes the inner ListaConsumoTotalCuposWeb rather than this object, under a root
        /// named datos. With two concessions and one quota the result is a datos root holding
        /// concesion, concesion, usuariocupo.
        /// </summary>
        public void GenerateXmlSerialization(string ficheroXML)
        {
           XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Registering an empty prefix with an empty namespace stops the serializer from adding
            // the xsi and xsd namespace declarations to the root element.
            ns.Add("", "");
            // The root name is passed here because XmlRoot on this class does not apply when the
            // inner type is the one serialized.
            XmlSerializer serializador = new XmlSerializer(typeof(ListaConsumoTotalCuposWeb), new XmlRootAttribute("datos"));
            System.IO.FileStream fs = new System.IO.FileStream(ficheroXML, System.IO.FileMode.Create);
            serializador.Serialize(fs, datos,ns);
           fs.Close();
        }

    }

    /// <summary>
    /// Quota row for the per-user consumption file; it matches usuariocupo except that it has no
    /// cupo.
    /// </summary>
    [Serializable]
    public class UsuarioCuposWeb
    {
        string idusuario;
        string nombreusuario;
        string superficie;
        string consumo;
        string consumido;
        string disponible;
        string disponibletotal;
        string _traspasos;

        public string IdUsuario
        {
            get
            {
                return this.idusuario;
            }
            set
            {
                this.idusuario = value;
            }
        }

        public string NombreUsuario
        {
            get
            {
                return this.nombreusuario;
            }
            set
            {
                this.nombreusuario = value;
            }
        }

        public string Superficie
        {
            get
            {
                return this.superficie;
            }
            set
            {
                this.superficie = value;
            }
        }

        public string Consumo
        {
            get
            {
                return this.consumo;
            }
            set
            {
                this.consumo = value;
            }
        }

        public string Consumido
        {
            get
            {
                return this.consumido;
            }
            set
            {
                this.consumido = value;
            }
        }

        public string Disponible
        {
            get
            {
                return this.disponible;
            }
            set
            {
                this.disponible = value;
            }
        }

        public string DisponibleTotal
        {
            get
            {
                return this.disponibletotal;
            }
            set
            {
                this.disponibletotal = value;
            }
        }

        public string traspasos
        {
            get
            {
                return this._traspasos;
            }
            set
            {
                this._traspasos = value;
            }
        }


    }


    /// <summary>
    /// List of user quota rows; the XmlElement attribute writes each item as a repeated usuario
    /// element with no extra wrapper.
    /// </summary>
    [Serializable]
    public class ListaCuposWeb
    {

        [XmlElement("usuario")]
        public List<UsuarioCuposWeb> cupos;

        public ListaCuposWeb()
        {
            cupos = new List<UsuarioCuposWeb>();
        }

    }


    /// <summary>
    /// Outer wrapper for the per-user file; consumo is not created by the constructor and must be
    /// set before writing.
    /// </summary>
    [Serializable]
    [XmlRoot("consumo")]
    public class cuposWebXML
    {

        public ListaCuposWeb consumo;

        public cuposWebXML()
        {
        }
        /// <summary>
        /// Serializes the inner ListaCuposWeb under a consumo root with namespace declarations
        /// suppressed, so three users produce one consumo root holding three usuario elements. An
        /// existing file at the path is overwritten.
        /// </summary>
        public void GenerateXmlSerialization(string ficheroXML)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            // The explicit root name stands in for the ListaCuposWeb name that the serializer
            // would use by default.
            XmlSerializer serializador = new XmlSerializer(typeof(ListaCuposWeb), new XmlRootAttribute("consumo"));
            System.IO.FileStream fs = new System.IO.FileStream(ficheroXML, System.IO.FileMode.Create);
            serializador.Serialize(fs, consumo, ns);
            fs.Close();
        }

    }
}
