/*
 * Defines two data holders, one for a parcela entry and one for a derrama, that carry their values
 * as plain properties and control their own serialization through ISerializable. Each class writes
 * every field under a fixed string key in GetObjectData and reads the same keys back in its
 * protected deserialization constructor, so the two lists must stay in step. ParcelasDerramaWeb
 * has eight values and DerramaWeb has four, and each property simply wraps a private backing
 * field.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Runtime.Serialization;

namespace QUAVALIO
{   
    /// <summary>
    /// Adding or renaming a field means changing both GetObjectData and the deserialization
    /// constructor. If a key is missing when reading, SerializationInfo throws a
    /// SerializationException.
    /// </summary>
    [Serializable()]
    public class ParcelasDerramaWeb : ISerializable
    {
        int _id;
        public int id
        {
            get { return _id;  }
            set { _id = value; }
        }

        int _idParcela;
        public int idParcela
        {
            get { return _idParcela; }
            set { _idParcela = value; }
        }

        string  _parcela;
        public string  parcela
        {
            get { return _parcela; }
            set { _parcela = value; }
        }

        int _minutos;
        public int minutos
        {
            get { return _minutos; }
            set { _minutos = value; }
        }

        int _metros;
        public int metros
        {
            get { return _metros; }
            set { _metros = value; }
        }

        bool _ha;
        public bool ha
        {
            get { return _ha; }
            set { _ha = value; }
        }

        bool _procesado;
        public bool procesado
        {
            get { return _procesado; }
            set { _procesado = value; }
        }

        bool _existeAdor;
        public bool existeAdor
        {
            get { return _existeAdor; }
            set { _existeAdor = value; }
        }

        // Default constructor
        public ParcelasDerramaWeb()
        {
            // These assignments repeat the values the fields already start with. The id and
            // parcela fields are not set here, so they stay 0 and null.
            this.idParcela = 0;
            this.minutos = 0;
            this.metros = 0;
            this.ha = false;
            this.procesado = false;
            this.existeAdor = false;
        }

        // Deserialization constructor
        protected ParcelasDerramaWeb(SerializationInfo info, StreamingContext context)
        {
            // The key strings must match the ones written in GetObjectData exactly, including
            // case. Because the constructor is protected, a derived class can chain to it from its
            // own deserialization constructor.
            this.id = info.GetInt32("Id");
            this.idParcela = info.GetInt32("IdParcela");
            this.parcela = info.GetString("Parcela");
            this.minutos = info.GetInt32("Minutos");
            this.metros = info.GetInt32("Metros");
            this.ha = info.GetBoolean("Ha");
            this.procesado = info.GetBoolean("Procesado");
            this.existeAdor = info.GetBoolean("ExisteAdor");
        }

        // Serialization function  
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Because this method is virtual, a subclass can override it to add its own keys. Such
            // an override should still call this base method so the eight values here are written.
            info.AddValue("Id", this.id);
            info.AddValue("IdParcela", this.idParcela);
            info.AddValue("Parcela", this.parcela);
            info.AddValue("Minutos", this.minutos);
            info.AddValue("Metros", this.metros);
            info.AddValue("Ha", this.ha);
            info.AddValue("Procesado", this.procesado);
            info.AddValue("ExisteAdor", this.existeAdor);
        }

    }


    /// <summary>
    /// Follows the same key-pair pattern as ParcelasDerramaWeb, with four values. The empty default
    /// constructor leaves id and totalprocesado at 0 and nombre and tipo null.
    /// </summary>
    [Serializable()]
    public class DerramaWeb : ISerializable
    {
        int _id;
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        string _nombre;
        public string nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        string _tipo;
        public string tipo
        {
            get { return _tipo; }
            set { _tipo = value; }
        }

        int _totalprocesado;
        public int totalprocesado
        {
            get { return _totalprocesado; }
            set { _totalprocesado = value; }
        }

        // Default constructor
        public DerramaWeb()
        {
            
        }

        // Deserialization constructor
        protected DerramaWeb(SerializationInfo info, StreamingContext context)
        {
            // Reads the same four keys that GetObjectData writes, and a key missing from the
            // stream fails deserialization.
            this.id = info.GetInt32("Id");
            this.nombre = info.GetString("Nombre");
            this.tipo = info.GetString("Tipo");
            this.totalprocesado = info.GetInt32("TotalProcesado");
        }

        // Serialization function  
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", this.id);
            info.AddValue("Nombre", this.nombre);
            info.AddValue("Tipo", this.tipo);
            info.AddValue("TotalProcesado", this.totalprocesado);
            
        }
    }
}
