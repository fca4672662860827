/*
 * Exposes expense operations as SOAP-callable remote methods, each building a fresh
 * GastoEspecialUsuario, GastoAplicacionUsuario or list object, loading or filling it, and
 * returning the entity, its GetError() value or a bool. No instance state is kept between calls;
 * only the static logger is shared. Methods taking numTransaccion set it on the entity before
 * saving or acting, so the entity's own save or transaction methods can see it. CopyGustoUsuario
 * differs: it builds one SQL statement and runs it through CapaNegocioBase.
 */
using System;
using System.Runtime.Remoting.Metadata;

using log4net; 

namespace QUAVALIO
{
    /// <summary>
    /// MarshalByRefObject means remoting clients call this object through a proxy, and the
    /// SoapType/SoapMethod attributes set the XML namespace and SOAPAction each call is bound to.
    /// </summary>
    [SoapType(XmlNamespace="uri:GastoEspecialUsuarioManager")]
    public class GastoEspecialUsuarioManager : MarshalByRefObject
    {
        /// <summary>
        /// Static, so every instance and every call writes to the same named logger.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("GastoEspecialUsuarioManager");
        
        /// <summary>
        /// Returns object so one call can hand back either the loaded entity or whatever GetError()
        /// gives; callers must test the runtime type.
        /// </summary>
        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/LoadGastoEspecialUsuarioById")]
        public object LoadGastoEspecialUsuarioById(int id)
        {
            
            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();
            if (gastoEspecial.LoadGastoEspecialUsuario(id)) return gastoEspecial;
            else return gastoEspecial.GetError();
        }

        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/LoadGastoEspecialUsuarioByNombre")]
        public object LoadGastoEspecialUsuarioByNombre(string nombre)
        {
            
            // Same pattern as the id lookup, using the string overload of
            // LoadGastoEspecialUsuario.
            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();
            if (gastoEspecial.LoadGastoEspecialUsuario(nombre)) return gastoEspecial;
            else return gastoEspecial.GetError();
        }

        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/SaveGastoEspecialUsuario")]
        public object SaveGastoEspecialUsuario(string cuentaContabilidad, string descripcion, string nombre)
        {
            
            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();

            // The && chain short-circuits: the first setter returning false skips the remaining
            // setters and the save, and the error from that object is returned instead.
            if ((gastoEspecial.SetCuentaContabilidad(cuentaContabilidad) && gastoEspecial.SetDescripcion(descripcion) &&
                gastoEspecial.SetNombre(nombre)) && gastoEspecial.SaveGastoEspecialUsuario())
            { 
                return gastoEspecial;
            }else
                return gastoEspecial.GetError();
        }

        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/UpdateGastoEspecialUsuario")]
        public object UpdateGastoEspecialUsuario(int id,string cuentaContabilidad, string descripcion, string nombre, int idFacturacion)
        {
            
            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();

            // Despite its name, this flag only records whether all setters succeeded and the save
            // may run.
            bool borrado = false;
            if (gastoEspecial.SetId(id) && gastoEspecial.SetCuentaContabilidad(cuentaContabilidad) && gastoEspecial.SetDescripcion(descripcion) &&
                gastoEspecial.SetNombre(nombre))
            {
                borrado = true;
                // An idFacturacion of zero or below is not set at all, so for those values only
                // the four basic fields are applied; a positive value must also pass
                // SetIdFacturacion or nothing is saved.
                if (idFacturacion > 0)
                {
                    if (gastoEspecial.SetIdFacturacion(idFacturacion))
                    {
                        borrado = true;
                    }
                    else {
                        borrado = false;
                    }

                }


            }
            if (borrado)
            {
                if (gastoEspecial.SaveGastoEspecialUsuario())
                {
                    return gastoEspecial;
                }
            }
            // Reached when a setter or the save fails.
            return gastoEspecial.GetError();
        }
        [SoapMethod(SoapAction = "uri:GastoEspecialUsuarioManager/UpdateGastoEspecialUsuarioTransaccion")]
        public object UpdateGastoEspecialUsuarioTransaccion(int id, string cuentaContabilidad, string descripcion, string nombre, int idFacturacion, int numTransaccion)
        {

            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();
            // Set before the other fields; its return value is not checked, so only the setters
            // and save decide the result.
            gastoEspecial.SetNumTransaccion(numTransaccion);
            

            // Unlike UpdateGastoEspecialUsuario, idFacturacion is always passed to
            // SetIdFacturacion, whatever its value, and its failure blocks the save.
            if (gastoEspecial.SetId(id) && gastoEspecial.SetCuentaContabilidad(cuentaContabilidad) && gastoEspecial.SetDescripcion(descripcion) &&
                gastoEspecial.SetNombre(nombre) && gastoEspecial.SetIdFacturacion(idFacturacion))
            {
                if (gastoEspecial.SaveGastoEspecialUsuario())
                {
                    return gastoEspecial;
                }
            }
            return gastoEspecial.GetError();
        }
        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/DeleteGastoEspecialUsuario")]
        public bool DeleteGastoEspecialUsuario(int id)
        {
            
            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();
            // Delete is attempted only when the load succeeds; a missing id gives false without
            // calling delete.
            if (gastoEspecial.LoadGastoEspecialUsuario(id))
            { 
                return gastoEspecial.DeleteGastoEspecialUsuario();
            }else
                return false;
        }

        [SoapMethod(SoapAction = "uri:GastoEspecialUsuarioManager/DeleteGastoAplicacionUsuario")]
        public bool DeleteGastoAplicacionUsuario(int idGastoAplicacionUsuario)
        {

            GastoAplicacionUsuario gastoAplicacion = new GastoAplicacionUsuario();
            // The load's return value is not checked, so the delete's result alone is returned.
            gastoAplicacion.LoadGastoAplicacionUsuario(idGastoAplicacionUsuario);
            return gastoAplicacion.DeleteGastoAplicacionUsuario();
        }

        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/SaveAllUsuarios")]
        public bool SaveAllUsuarios(int idGastoEspecial, double cantidad, double precio, double total, string concepto, bool cargo, int numTransaccion)
        {
            
            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();

            // -1 means no transaction number; any other value, including 0, is set on the entity.
            if (numTransaccion != -1)
            {
                gastoEspecial.SetNumTransaccion(numTransaccion);
            }

            // The load result is ignored; idGastoEspecial is also passed straight to
            // SaveAllUsuarios.
            gastoEspecial.LoadGastoEspecialUsuario(idGastoEspecial);
            return gastoEspecial.SaveAllUsuarios(idGastoEspecial, cantidad, precio,total, concepto, cargo);
            
        }

        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/SaveGastoAplicacion")]
        public bool SaveGastoAplicacion(int idGastoEspecialUsuario,double cantidad, double precio, double total, int idUsuario, string concepto, bool cargo)
        {            
            _logger.Info("Entro en SaveGastoAplicacion");
            // String concatenation formats precio with the server's current culture.
            _logger.Info("Valor precio"+precio);
            GastoEspecialUsuario gastoEspecialUsuario = new GastoEspecialUsuario();

            // Argument order differs from this method's parameter order: concepto comes first and
            // idGastoEspecialUsuario comes after idUsuario. No load is done first.
            return gastoEspecialUsuario.SaveGastoAplicacion(concepto,cantidad,precio,total,idUsuario,idGastoEspecialUsuario,cargo);
        }

        [SoapMethod(SoapAction = "uri:GastoEspecialUsuarioManager/SaveGastoAplicacionUsuarioPorEspecial")]
        public bool SaveGastoAplicacionUsuarioPorEspecial(string idGastoEspecialUsuario, double cantidad, double precio, double total, int idUsuario, string concepto, bool cargo, int numTransaccion)
        {
            GastoEspecialUsuario gastoEspecialUsuario = new GastoEspecialUsuario();
            gastoEspecialUsuario.SetNumTransaccion(numTransaccion);

            // Int32.Parse throws FormatException for a non-numeric id and OverflowException for a
            // value outside int range; the same string is parsed again for the save call.
            gastoEspecialUsuario.LoadGastoEspecialUsuario(Int32.Parse(idGastoEspecialUsuario));

            return gastoEspecialUsuario.SaveGastoAplicacionUsuarioPorEspecial(concepto, cantidad, precio, total, idUsuario, Int32.Parse(idGastoEspecialUsuario), cargo);
        }

        [SoapMethod(SoapAction = "uri:GastoEspecialUsuarioManager/UpdateGastoAplicacionUsuarioPorEspecial")]
        public bool UpdateGastoAplicacionUsuarioPorEspecial(int? idGastoAplicacionUsuario,int? idGastoEspecialUsuario, double? cantidad, double? precio, double? total, int? idUsuario, string concepto, bool cargo,int idFactura,int? numTransaccion)
        {
            GastoEspecialUsuario gastoEspecialUsuario = new GastoEspecialUsuario();
            // numTransaccion may be null here and is passed on as is, as are the other nullable
            // arguments.
            gastoEspecialUsuario.SetNumTransaccion(numTransaccion);

            gastoEspecialUsuario.LoadGastoEspecialUsuario(idGastoEspecialUsuario);

            // idFactura is the only non-nullable id and is always passed through.
            return gastoEspecialUsuario.UpdateGastoAplicacionUsuarioPorEspecial(idGastoAplicacionUsuario,concepto, cantidad, precio, total, idUsuario, idGastoEspecialUsuario, cargo,idFactura);
        }

        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/EjecutaTransaccion")]
        public bool EjecutaTransaccion(int idGastoEspecial,int numTransaccion)
        {
            
            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();
            // The load result is ignored; the transaction call runs on whatever state the entity
            // has.
            gastoEspecial.LoadGastoEspecialUsuario(idGastoEspecial);
            return gastoEspecial.EjecutaTransaccion(numTransaccion);
        }
        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/CancelaTransaccion")]
        public bool CancelaTransaccion(int idGastoEspecial,int numTransaccion)
        {
            
            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();
            gastoEspecial.LoadGastoEspecialUsuario(idGastoEspecial);
            return gastoEspecial.CancelaTransaccion(numTransaccion);
        }

        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/SetNumTransaccion")]
        public bool SetNumTransaccion (int idGastoEspecial,int numTransaccion)
        { 
            // The number is set on a freshly loaded object; nothing in this method saves it, so
            // the result is that of SetNumTransaccion.
            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();
            gastoEspecial.LoadGastoEspecialUsuario(idGastoEspecial);
            return gastoEspecial.SetNumTransaccion(numTransaccion);
        }

        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/GetGastosAplicacionUsuario")]
        public GastoAplicacionUsuario[] GetGastosAplicacionUsuario(int id)
        {
            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();
            // If the load fails, the list comes from an entity that was never filled.
            gastoEspecial.LoadGastoEspecialUsuario(id);
            return gastoEspecial.GetGastosAplicacionUsuarioPorEspecial();
        }

        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/GetLista")]
        public GastoEspecialUsuario[] GetLista(string where)
        {
            // Construimos la lista
            ListaGastosEspecialesUsuarios lista = new ListaGastosEspecialesUsuarios();
            // An empty string leaves the list unfiltered; a null where throws
            // NullReferenceException before any query.
            if (where.Length > 0) lista.SetWhere(where);
            // Realizamos la consulta     
            lista.EjecutaSelect();
            
            // The array is returned as produced, with no null or empty check.
            GastoEspecialUsuario[] arrGastos=lista.LoadGastoEspecialUsuario();
            return arrGastos;
        }

        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/GetGastosAplicacionByFactura")]
        public object GetGastosAplicacionByFactura(int idFactura)
        {
            
            // The filter is built from an int, so the where text holds only the column name and a
            // number, e.g. "id_factura = 42".
            ListaGastosAplicacionUsuarios lista = new ListaGastosAplicacionUsuarios();
            // Construimos la lista            
            string where = "id_factura = " + idFactura;
            
            lista.SetWhere(where);
            // Rows come back ordered by id.
            lista.SetOrderBy("id");
            
            //Realizamos la select
            lista.EjecutaSelect();
            
            GastoAplicacionUsuario[] arrGastos = lista.LoadGastoAplicacionUsuario();
            return arrGastos;
        }

        [SoapMethod(SoapAction = "uri:GastoEspecialUsuarioManager/ExistenGastosAplicacion")]
        public bool ExistenGastosAplicacion(int idGasto)
        {
            // Filters detail rows by the parent expense id, e.g. idGasto 7 gives
            // "id_gasto_especial_usuario = 7".
            ListaGastosAplicacionUsuarios lista = new ListaGastosAplicacionUsuarios();
            // Construimos la lista            
            string where = "id_gasto_especial_usuario = " + idGasto;

            lista.SetWhere(where);
            lista.SetOrderBy("id");

            //Realizamos la select
            lista.EjecutaSelect();

            GastoAplicacionUsuario[] arrGastos = lista.LoadGastoAplicacionUsuario();

            // Only a null array counts as no rows; an empty array would return true.
            if (arrGastos == null){
                return false;
            }
            return true;
        }

        [SoapMethod(SoapAction="uri:GastoEspecialUsuarioManager/SetFacturacionGastoEspecial")]
        public object SetFacturacionGastoEspecial(int id, int idFacturacion)
        {
            GastoEspecialUsuario gastoEspecial = new GastoEspecialUsuario();
            if (gastoEspecial.LoadGastoEspecialUsuario(id))
            {

                // The setter's return value is ignored; only the load and the save decide between
                // entity and error.
                gastoEspecial.SetIdFacturacion(idFacturacion);
                if (gastoEspecial.SaveGastoEspecialUsuario())
                {
                    return gastoEspecial;
                }
                
            }
            
            // Returned when the load fails or the save fails.
            return gastoEspecial.GetError();
        }

        [SoapMethod(SoapAction = "uri:GastoEspecialUsuarioManager/CopyGastoUsuario")]
        public bool CopyGastoUsuario(int idGastoExistente,string nuevoNombre, string tipoPagoGasto)
        {
            // Multiplier for copied totals: "abono" gives -1, so a total of 50 becomes -50; any
            // other value, including "Abono" since Equals is case-sensitive, keeps 1. A null
            // tipoPagoGasto throws NullReferenceException.
            string porcentajeGasto="1";
            if(tipoPagoGasto.Equals("abono"))
                porcentajeGasto = "-1";

            // Each single quote is doubled so the name fits inside the SQL string literals below;
            // a null name becomes an empty string.
            string nombreSeguro = (nuevoNombre ?? "").Replace("'", "''");

            // One statement: the CTE inserts a new header copying cuenta_contabilidad from the
            // source and using the new name for both nombre and descripcion, and RETURNING id
            // passes the new key on.
            string consulta = "WITH insert_gasto_especial_usuario AS(INSERT INTO gasto_especial_usuario(cuenta_contabilidad,nombre,descripcion)";
            consulta += " SELECT cuenta_contabilidad,'"+nombreSeguro+"','"+nombreSeguro+"' FROM gasto_especial_usuario WHERE id ="+idGastoExistente;
            consulta += " RETURNING id )";
            consulta += " INSERT INTO gasto_aplicacion_usuario(concepto,cantidad,precio,total,id_usuario,id_gasto_especial_usuario)";
            // Each detail row of the source is copied with its total times the multiplier and
            // pointed at the id returned by the CTE.
            consulta += " SELECT concepto, cantidad, precio, (total*"+porcentajeGasto+"), id_usuario, (SELECT id FROM insert_gasto_especial_usuario)";
            consulta +=" FROM gasto_aplicacion_usuario WHERE gasto_aplicacion_usuario.id_gasto_especial_usuario ="+idGastoExistente;

            CapaNegocioBase cn = new CapaNegocioBase();
            // The result is whatever EjecutaInsertUpdate reports for the whole statement.
            if (cn.database.EjecutaInsertUpdate(consulta))
            {
                return true;
            }
            return false;

        }
    }
}
