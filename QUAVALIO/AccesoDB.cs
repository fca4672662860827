/*
 * Defines the contract that each database back-end must implement: clauses of a query are supplied
 * as strings through setters, then run through the execute methods, alongside transaction, command
 * and reader handling. Failures are exposed through a shared error object that subclasses fill and
 * callers read with GetError. A small exception type carrying only a message is also declared.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace QUAVALIO
{
    /// <summary>
    /// Excepciones.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
    [SuppressMessage("Microsoft.Design", "CA1064:ExceptionsShouldBePublic")]
    class Excepcion_SQL : Exception
    {
        /// <summary>
        /// The message becomes the exception's Message; with only this constructor, one cannot be
        /// created without a message.
        /// </summary>
        public Excepcion_SQL(string msg)
            : base(msg)
        {
        }
    }

    /// <summary>
    /// Métodos abstractos que deben implementar las clases que manejan algún tipo de base de datos
    /// propietaria.
    /// </summary>
    public abstract class AccesoDB
    {
        /// <summary>
        /// The logger category is the AccesoDB type, resolved by reflection during static
        /// initialization.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// Each setter takes raw SQL text; how fragments are stored and combined is left entirely
        /// to the subclass.
        /// </summary>
        public abstract void SetSelect(string campos);
        public abstract void SetFrom(string tablas, string tipo_join, string campos);
        public abstract void SetFrom(string from);
        public abstract void SetWhere(string where);
        public abstract void SetGroupBy(string group);
        public abstract void SetOrderBy(string order);
        public abstract void SetHaving(string having);
        public abstract void SetUpdate(string update);
        public abstract void SetModificaciones(string lista_modificaciones);
        public abstract void SetInsert(string insert);
        public abstract void SetInsertCampos(string lista_campos);
        public abstract void SetInsertValores(string lista_valores);
        public abstract void SetInsertSelect(string sentenceSql);
        public abstract void SetDelete(string delete);

        /// <summary>
        /// Rows come back in an untyped ArrayList whose element layout is defined by the subclass.
        /// </summary>
        public abstract ArrayList EjecutaSelect();
        public abstract ArrayList EjecutaSelect(string instruccion, string campos);
        public abstract int EjecutaInsert();
        public abstract int EjecutaUpdate();
        public abstract int EjecutaDelete();
        public abstract bool BorrarTabla(string nombreTabla);
        public abstract bool EjecutaInsertUpdate(string strSQL);

        /// <summary>
        /// Transactions are identified by the int that AddTransaccion returns, which is then passed
        /// to AddQueryToTransaccion, EjecutaTransaccion or CancelaTransaccion.
        /// </summary>
        public abstract bool CancelaTransaccion(int numero_transaccion);

        /// <summary>
        /// The argument is nullable, so implementations must handle null.
        /// </summary>
        public abstract string DoubleToNumeric(Double? valor);
        public abstract void Configurar(string servidor, string puerto, string db, string usuario, string password);
        public abstract void Conectar();
        public abstract int AddTransaccion();
        public abstract bool EjecutaTransaccion(int numero_transaccion);

        public abstract object AddQueryToTransaccion(int numero_transaccion);

        public abstract string GetSecuencia();
        public abstract IDataReader AbrirLector();
        public abstract void AbrirComando(string sql);
        public abstract void CerrarLector();
        public abstract void CerrarComando();

        public abstract void AbrirComandoTransaccion(string sql);
        public abstract int AbrirEscritor();
        public abstract void AceptarComandoTransaccion();
        public abstract void CancelarComandoTransaccion();

        public abstract void LimpiarParametrosUpdate();
        public abstract void LimpiarParametrosInsert();
        public abstract void LimpiarParametrosSelect();
        public abstract void LimpiarParametrosDelete();

        public abstract void Desconectar();

        /// <summary>
        /// Returns the protected err field, which subclasses can update or replace.
        /// </summary>
        public Error GetError()
        {
            return err;
        }

        /// <summary>
        /// Created with the instance, so GetError returns an object even before any operation has
        /// run.
        /// </summary>
        protected Error err = new Error();
    }
}
