/*
 * Holds one record of six values: a row id, a plot id and code, a date, and two status flags.
 * Instances come either from the parameterless constructor, which sets defaults, or from the
 * protected serialization constructor, which reads back the six keys that GetObjectData writes.
 * The key names must match exactly in both methods, or deserialization fails.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    [Serializable()]
    public class RiegosWeb : System.Runtime.Serialization.ISerializable
    {
        //web_riegos.dbo.regaw_Riegos.IDRiego 
        private int _Id;
        //web_riegos.dbo.regaw_Riegos.idParcela => web_riegos.dbo.regaw_Parcela.IDparcela 
        private int _IdParcela;
        //web_riegos.dbo.regaw_Parcela.codparcela 
        private string _Parcela;
        //web_riegos.dbo.regaw_Riegos.fechariego 
        private System.DateTime _Fecha;
        /// <summary>
        /// web_riegos.dbo.regaw_Riegos.Procesado
        /// Si se ha calculado el volumen aplicado
        /// </summary>
        private bool _bProcesado;
        /// <summary>
        /// web_riegos.dbo.regaw_Riegos.Ador_valido
        /// Si riego tiene un ADO asociado
        /// </summary>
        private bool _bExisteAdor;

        /// <summary>
        /// web_riegos.dbo.regaw_Riegos.IDRiego 
        /// </summary>
        public int id
        {
            get { return this._Id; }
            set { this._Id = value; }
        }

        /// <summary>
        /// web_riegos.dbo.regaw_Riegos.idParcela => web_riegos.dbo.regaw_Parcela.IDparcela 
        /// </summary>
        public int idParcela
        {
            get { return this._IdParcela; }
            set { this._IdParcela = value; }
        }

        /// <summary>
        /// web_riegos.dbo.regaw_Parcela.codparcela 
        /// </summary>
        public string parcela
        {
            get { return _Parcela; }
            set { this._Parcela = value; }
        }

        /// <summary>
        /// web_riegos.dbo.regaw_Riegos.fechariego 
        /// </summary>
        public DateTime fecha
        {
            get { return this._Fecha; }
            set { this._Fecha = value; }
        }

        /// <summary>
        /// web_riegos.dbo.regaw_Riegos.Procesado
        /// Si se ha calculado el volumen aplicado
        /// </summary>
        public bool procesado
        {
            get
            {
                return this._bProcesado;
            }
            set { this._bProcesado = value; }
        }

        /// <summary>
        /// web_riegos.dbo.regaw_Riegos.Ador_valido
        /// Si riego tiene un ADO asociado
        /// </summary>
        public bool existeAdor
        {
            get { return this._bExisteAdor; }
            set { this._bExisteAdor = value; }
        }

        /// <summary>
        /// Sets defaults for four of the six values. The id stays 0 and parcela stays null, because
        /// neither is assigned here.
        /// </summary>
        public RiegosWeb()
        {
            this.idParcela = 0;
            this.procesado = false;
            this.existeAdor = false;
            // The date starts at this fixed value rather than DateTime's default, which is year 1.
            this.fecha = new DateTime(1970, 1, 1);
        }


        /// <summary>
        /// Runs during deserialization. Each Get call throws SerializationException if its key is
        /// absent, so every key added in GetObjectData must be read here under the same name and
        /// type.
        /// </summary>
        protected RiegosWeb(SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            this.id = info.GetInt32("Id");
            this.idParcela = info.GetInt32("IdParcela");
            this.parcela = info.GetString("Parcela");
            this.fecha = info.GetDateTime("Fecha");
            this.procesado = info.GetBoolean("Procesado");
            this.existeAdor = info.GetBoolean("ExisteAdor");
        }

        /// <summary>
        /// Declared virtual so a derived class can override it, call this base version, and then
        /// add its own keys.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", this.id);
            info.AddValue("IdParcela", this.idParcela);
            // Can store null when the parameterless constructor was used and parcela was never
            // set.
            info.AddValue("Parcela", this.parcela);
            info.AddValue("Fecha", this.fecha);
            info.AddValue("Procesado", this.procesado);
            info.AddValue("ExisteAdor", this.existeAdor);

        }
    }
}
