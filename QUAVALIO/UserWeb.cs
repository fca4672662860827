/*
 * Holds user records in a list and writes that list to an XML file whose root element is named
 * "datos".
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

namespace QUAVALIO
{
  /// <summary>
  /// XmlSerializer writes only the public read-write properties, so the private backing fields do
  /// not appear in the XML.
  /// </summary>
  [Serializable]
  public class usuario{
    string _nombre;
    Int32 _codigo;
    Int32 _idusuario;
    public string nombre
    {
      get{
        return _nombre;
      }
      set{
        _nombre = value;
      }

    }
    public Int32 codigo
    {
      get{
        return _codigo;
      }
      set{
        _codigo = value;
      }
    }
    public Int32 idusuario
    {
      get{
        return _idusuario;
      }
      set{
        _idusuario = value;
      }
    }
  }

  [Serializable]
  public class ListaUsuariosWeb{
    [XmlElement("datos")]
    public List<usuario> datos;
    /// <summary>
    /// The list starts empty, so saving before adding users writes an empty "datos" root.
    /// </summary>
    public ListaUsuariosWeb() { datos = new List<usuario>(); }
    public void GenerateXmlSerialization(String ficheroXML){
      XmlSerializer ser;
      ser = new XmlSerializer(typeof(List<usuario>), new XmlRootAttribute("datos"));
      // FileMode.Create replaces any existing file at that path.
      FileStream writer = new FileStream(ficheroXML, FileMode.Create);
      ser.Serialize(writer, datos);
      writer.Close();
    }
  }
}
