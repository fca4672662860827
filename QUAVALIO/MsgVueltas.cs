/*
 * Holds one record of plain values, each exposed as a get/set property over its own private field.
 * There is no logic, validation or link between fields, so callers can set or read any value on
 * its own, in any order. Unset numbers stay 0, strings null, the date DateTime.MinValue and the
 * flag false.
 */
using System;

namespace QUAVALIO
{
    public class MsgVueltas
    {
        int _idRiego, _idParcela, _idUsoParcela, _vuelta;
        string _catastro, _mensaje;
        DateTime _fechaRiego;
        bool _estadoImportacion;
        /// <summary>
        /// Nothing here derives one of these three doubles from another or checks them against each
        /// other.
        /// </summary>
        double _superficieUso, _superficieParcelaVueltas, _superficieParcela;
        string _idcatastroVueltas;
        string _pagadorAguaAdor;

        public int idRiego { get { return _idRiego; } set { _idRiego = value; } }
        public int idParcela { get { return _idParcela; } set { _idParcela = value; } }
        public int idUsoParcela { get { return _idUsoParcela; } set { _idUsoParcela = value; } }

        /// <summary>
        /// idCatastro reads and writes _catastro, not _idcatastroVueltas, which has its own
        /// property below.
        /// </summary>
        public string idCatastro { get { return _catastro; } set { _catastro = value; } }
        public DateTime fechaRiego { get { return _fechaRiego; } set { _fechaRiego = value; } }
        public int vuelta { get { return _vuelta; } set { _vuelta = value; } }
        public string mensaje { get { return _mensaje; } set { _mensaje = value; } }
        public bool estadoImportacion { get { return _estadoImportacion; } set { _estadoImportacion = value; } }
        public double superficieUso { get { return _superficieUso; } set { _superficieUso = value; } }
        public double superficieParcelaVueltas { get { return _superficieParcelaVueltas; } set { _superficieParcelaVueltas = value; } }
        public double superficieParcela { get { return _superficieParcela; } set { _superficieParcela = value; } }
        public string idcatastroVueltas { get { return _idcatastroVueltas; } set { _idcatastroVueltas = value; } }
        public string pagadorAguaAdor { get { return _pagadorAguaAdor; } set { _pagadorAguaAdor = value; } }


    }
}
