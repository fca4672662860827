/*
 * Serves remote callers with SOAP-tagged methods that load, create, update and delete hydraulic
 * line records of several subtypes, manage parent and child links between lines, and run joined
 * SQL selects over line, hydrant, usage, crop, concession and user tables. Each call builds its
 * own business or list objects, so the only state shared between calls is the static logger.
 * Subtype writes follow one path: SetLineaHidraulica copies the common fields, then the subtype
 * setters run, then the subtype save runs, and any failure ends in that same object's GetError
 * value. Reads either delegate to loaded objects or assemble select, from, where and group-by
 * strings and pass them to a database wrapper. Methods typed object return either the loaded or
 * saved entity, an array, or an error value, so callers must check the runtime type.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata;
using log4net;
using QUAVALIO;

namespace QUAVALIO
{
        /// <summary>
        /// The SoapType attribute puts this class's SOAP form in the "uri:LineaHidraulicaManager"
        /// namespace, and every SoapAction below except the one on GetElementoRed uses that same
        /// prefix. Deriving from MarshalByRefObject means remote clients work through a proxy and
        /// each method body runs where the instance lives, so parameters and return values cross
        /// the boundary by serialization.
        /// </summary>
        [SoapType(XmlNamespace = "uri:LineaHidraulicaManager")]
        public class LineaHidraulicaManager : MarshalByRefObject
        {
                /// <summary>
                /// Static, so one logger, looked up under the name "LineaHidraulicaManager", serves
                /// all instances; log4net configuration decides whether its Info and Debug calls
                /// produce output, and only GetLineaToma writes to it.
                /// </summary>
                private static readonly ILog _logger =
                LogManager.GetLogger("LineaHidraulicaManager");
                /// <summary>
                /// The constructor stores nothing; each method creates its own working objects, so
                /// an instance carries no data from one call into the next.
                /// </summary>
                public LineaHidraulicaManager()
                {

                }

                /// <summary>
                /// Loads one line by id and returns the LineaHidraulica itself when
                /// LoadLineaHidraulica reports true, or otherwise whatever that object's GetError
                /// returns; a null id is passed on unchanged to the load.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/LoadLineaHidraulica")]
                public object LoadLineaHidraulica(int? p_id)
                {
                        // A new object per call keeps a record loaded by an earlier call from
                        // leaking into this result.
                        LineaHidraulica _LineaHidraulica = new LineaHidraulica();
                        if (_LineaHidraulica.LoadLineaHidraulica(p_id))
                        {
                                return _LineaHidraulica;
                        }
                        // The error comes from the same instance whose load failed, so it
                        // describes this attempt.
                        return _LineaHidraulica.GetError();

                }

                /// <summary>
                /// Copies the nine common line fields onto an existing object without saving it;
                /// every SaveLinea* and UpdateLinea* subtype method calls it first, which works
                /// because each subtype object is passed here as a LineaHidraulica. It is also
                /// SOAP-exposed, though a remote caller would only change its own copy of the
                /// argument.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/SetLineaHidraulica")]
                public bool SetLineaHidraulica(LineaHidraulica lineaH, string descripcion
                                , int? idElementoRed
                                , int? idMaterial
                                , int? idUnidadGestion
                                , double? longitud
                                , string nombre
                                , int? posXnodo
                                , int? posYnodo
                                , string tipoLinea)
                {

                        // The && chain short-circuits, so setters run in this exact order and the
                        // first one returning false stops the rest. For example, if SetTipoLinea
                        // returns false, descripcion, nombre and idElementoRed are already set on
                        // lineaH while longitud, positions, material and unidad de gestión stay
                        // untouched, and the method returns false. A null lineaH throws
                        // NullReferenceException at the first call.
                        if (lineaH.SetDescripcion(descripcion)
                                        && lineaH.SetNombre(nombre)
                                        && lineaH.SetElementoRed(idElementoRed)
                                        && lineaH.SetTipoLinea(tipoLinea)
                                        && lineaH.SetLongitud(longitud)
                                        && lineaH.SetPosXNodo(posXnodo)
                                        && lineaH.SetPosYNodo(posYnodo)
                                        && lineaH.SetMaterialElementoRed(idMaterial)
                                        && lineaH.SetUnidadGestion(idUnidadGestion)
                           )
                        {

                                return true;
                        }
                        return false;
                }

                /// <summary>
                /// Builds a fresh LineaHidraulica from the id and every field and saves it, with no
                /// load beforehand, so every column takes its value from these arguments. It
                /// returns the saved object, or GetError when a setter or the save fails. Unlike
                /// the subtype updates, SetId runs first here and longitud arrives as int? rather
                /// than double?.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/UpdateLineaHidraulica")]
                public object UpdateLineaHidraulica(int? id, string descripcion
                                , int? idElementoRed
                                , int? idMaterial
                                , int? idUnidadGestion
                                , int? longitud
                                , string nombre
                                , int? posXnodo
                                , int? posYnodo
                                , string tipoLinea)
                {
                        // Nothing is loaded into this object; the id set below is what ties it to
                        // an existing record.
                        LineaHidraulica lineaH = new LineaHidraulica();

                        // SetId is first, so a rejected id skips every other setter. The (double?)
                        // cast keeps null as null and turns, say, 12 into 12.0 for SetLongitud.
                        if (lineaH.SetId(id)
                                        && lineaH.SetDescripcion(descripcion)
                                        && lineaH.SetNombre(nombre)
                                        && lineaH.SetElementoRed(idElementoRed)
                                        && lineaH.SetTipoLinea(tipoLinea)
                                        && lineaH.SetLongitud((double?)longitud)
                                        && lineaH.SetPosXNodo(posXnodo)
                                        && lineaH.SetPosYNodo(posYnodo)
                                        && lineaH.SetMaterialElementoRed(idMaterial)
                                        && lineaH.SetUnidadGestion(idUnidadGestion)
                           )
                        {
                                // The save runs only when all ten setters succeeded; a failing
                                // setter and a failing save both end at the GetError return below.
                                if (lineaH.SaveLineaHidraulica())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();

                }

		
				/// <summary>
				/// Deletes a base line only after LoadLineaHidraulica succeeds for that id; a
				/// failed load returns false without trying to delete, otherwise the delete's own
				/// result is returned. It does not check parents, children or subtype the way
				/// DeleteLinea does.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/DeleteLineaHidraulica")]
                public bool DeleteLineaHidraulica(int? id)
                {

                        // A fresh object per call, so the delete acts on the record this id loads
                        // and nothing else.
                        LineaHidraulica lineaH = new LineaHidraulica();

                        if (lineaH.LoadLineaHidraulica(id))
                        {
								return lineaH.DeleteLineaHidraulica();
                        }
                        else
                        {
                                return false;
                        }

                }

				/// <summary>
				/// Loads the line idLineaHidraulica and asks it to drop its link to
				/// idLineaHidraulicaPadre. It returns false when the load fails or when DeletePadre
				/// reports false. The int arguments convert implicitly to the int? that
				/// LoadLineaHidraulica accepts.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/DeletePadre")]
		        public bool DeletePadre(int idLineaHidraulica, int idLineaHidraulicaPadre){
		                
		                LineaHidraulica lineaH = new LineaHidraulica();

		                        // The relation call only runs on a successfully loaded line, so it
		                        // always works from that line's stored state.
		                        if (lineaH.LoadLineaHidraulica(idLineaHidraulica)){
		                                if (lineaH.DeletePadre(idLineaHidraulicaPadre)){
		                                  return true;
		                                }                               
		                        }

		                return false;
				}
				
				/// <summary>
				/// Mirror of DeletePadre for the child side: loads idLineaHidraulica, then removes
				/// its link to idLineaHidraulicaHijo, returning true only if both steps succeed.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/DeleteHijo")]
		        public bool DeleteHijo(int idLineaHidraulica, int idLineaHidraulicaHijo){
		                
		                LineaHidraulica lineaH = new LineaHidraulica();

		                        if (lineaH.LoadLineaHidraulica(idLineaHidraulica)){
		                                if (lineaH.DeleteHijo(idLineaHidraulicaHijo)){
		                                  return true;
		                                }
		                        }

		                return false;
		                        

		        }
		        /// <summary>
		        /// Loads idLineaHidraulica and links idLineaHidraulicaPadre to it as parent; the
		        /// result is true only when the load and SetPadre both return true, and false on
		        /// either failure.
		        /// </summary>
		        [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/SetPadre")]
		        public bool SetPadre(int idLineaHidraulica, int idLineaHidraulicaPadre){
		                
		                LineaHidraulica lineaH = new LineaHidraulica();

		                        if (lineaH.LoadLineaHidraulica(idLineaHidraulica)){
		                                
		                        	if (lineaH.SetPadre(idLineaHidraulicaPadre)){
		                                        return true;
		                                }

		                        }

		                return false;
		                        

		        }

		        /// <summary>
		        /// Loads idLineaHidraulica and links idLineaHidraulicaHijo to it as child, with the
		        /// same true-only-if-both rule as SetPadre.
		        /// </summary>
		        [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/SetHijo")]
		        public bool SetHijo(int idLineaHidraulica, int idLineaHidraulicaHijo){
		                
		                LineaHidraulica lineaH = new LineaHidraulica();

		                        if (lineaH.LoadLineaHidraulica(idLineaHidraulica)){
		                                if (lineaH.SetHijo(idLineaHidraulicaHijo)){
		                                        return true;
		                                }
		                        }

		                return false;
		                        

		        }

		        /// <summary>
		        /// Returns the parent lines of one line by loading it and delegating to its
		        /// GetPadres; the array is whatever that call produces for the loaded object.
		        /// </summary>
		        [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetPadres")]
		        public LineaHidraulica[] GetPadres(int idLineaHidraulica){
		                LineaHidraulica lineaH = new LineaHidraulica();
	        	      	
		                lineaH.LoadLineaHidraulica(idLineaHidraulica);
		                return lineaH.GetPadres();
		        }
		        
		        /// <summary>
		        /// Takes a nullable id, loads that line and returns the array from its
		        /// GetCaminoRaiz, so the path is computed by the entity and not here.
		        /// </summary>
		        [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetCaminoRaiz")]
		        public LineaHidraulica[] GetCaminoRaiz(int? idLineaHidraulica){

			           LineaHidraulica lineaH = new LineaHidraulica();
				  
				   lineaH.LoadLineaHidraulica(idLineaHidraulica);
                   return lineaH.GetCaminoRaiz();
		        }
        
		        /// <summary>
		        /// Loads the line and returns the single LineaHidraulica given by its
		        /// GetMyNodoRaiz.
		        /// </summary>
		        [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetMyNodoRaiz")]
		        public LineaHidraulica GetMyNodoRaiz(int? idLineaHidraulica){

			           LineaHidraulica lineaH = new LineaHidraulica();
				  
				   lineaH.LoadLineaHidraulica(idLineaHidraulica);
                   return lineaH.GetMyNodoRaiz();
		        }
		        
		        /// <summary>
		        /// Loads the line and returns the array from its GetHijos; the child-side
		        /// counterpart of GetPadres.
		        /// </summary>
		        [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetHijos")]
		        public LineaHidraulica[] GetHijos(int idLineaHidraulica){
		                LineaHidraulica lineaH = new LineaHidraulica();
		                lineaH.LoadLineaHidraulica(idLineaHidraulica);
		                return lineaH.GetHijos();
		                
		        }
				/// <summary>
				/// No load happens first, so GetRaices runs on a blank object and its result
				/// depends on no particular line.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetRaices")]
		        public LineaHidraulica[] GetRaices(){
		                LineaHidraulica lineaH = new LineaHidraulica();
		                return lineaH.GetRaices();
		        }

				/// <summary>
				/// Like GetRaices, runs on a blank object and returns whatever lines
				/// GetSinRelacionar yields for it.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetSinRelacionar")]
		        public LineaHidraulica[] GetSinRelacionar(){
		                LineaHidraulica lineaH = new LineaHidraulica();
		                return lineaH.GetSinRelacionar();
		        }

				/// <summary>
				/// Lists the SecundarioLinea rows whose id_linea_hidraulica matches the argument;
				/// returns the list's GetError when the select fails, otherwise the array that
				/// LoadSecundarioLinea builds from the executed select.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetSecundariosLineas")]
				public object GetSecundariosLineas(int idLineaHidraulica)
				{
					   ListaSecundariosLinea _listaSecundarios = new ListaSecundariosLinea();
    					
                       // With idLineaHidraulica 15 the filter reads "id_linea_hidraulica = 15";
                       // the argument is an int, so the text holds only its digits and an optional
                       // minus sign.
                       _listaSecundarios.SetWhere("id_linea_hidraulica = " + idLineaHidraulica);
                       // LoadSecundarioLinea is reached only after EjecutaSelect returns true, so
                       // it always reads a completed select.
                       if (!_listaSecundarios.EjecutaSelect())
                                return _listaSecundarios.GetError();

                       SecundarioLinea[] SecundariosLinea = _listaSecundarios.LoadSecundarioLinea();
                      
                       return SecundariosLinea;
				}

				/// <summary>
				/// Runs a raw select through CapaNegocioBase.database for the twelve punto_hidrante
				/// columns listed, limited to hydrants hanging from the given line. The ArrayList
				/// comes straight from database.EjecutaSelect, so this method has no GetError
				/// branch and its rows keep whatever shape that call gives them.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetPuntosHidrantes2")]
                public ArrayList GetPuntosHidrantes2(int idLineaHidraulica)
                {
                        CapaNegocioBase _cnb = new CapaNegocioBase();   

                        // Some fragments end with a comma and no space before the next column; the
                        // comma alone separates SQL select items, so the joined text still parses.
                        _cnb.database.SetSelect("punto_hidrante.caudal_maximo, "
                                                + "punto_hidrante.contador, "
                                                + "punto_hidrante.descripcion, "
                                                + "punto_hidrante.id, "
                                                + "punto_hidrante.id_recorrido,"
                                                + "punto_hidrante.id_secundario_toma, "
                                                + "punto_hidrante.limitador_caudal, "
                                                + "punto_hidrante.presion_maxima,"
                                                + "punto_hidrante.presion_nominal, "
                                                + "punto_hidrante.regulador_presion,"
                                                + "punto_hidrante.tipo_hidrante, "
                                                + "punto_hidrante.nombre");
                        // The two empty strings are passed exactly as every other SetFrom call in
                        // this class passes them.
                        _cnb.database.SetFrom("secundario_toma, "
                                                + "secundario_linea, "
                                                + "punto_hidrante", "", "");
                        _cnb.database.SetWhere("punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea "
                                                + "and secundario_toma.id_secundario_linea = secundario_linea.id "
                                                + "and secundario_linea.id_linea_hidraulica = " + idLineaHidraulica);

                        ArrayList puntos = _cnb.database.EjecutaSelect();

                        return puntos;
                }

                /// <summary>
                /// Returns the distinct crops grown under any usage of any hydrant on the line,
                /// following uso to uso_cultivo to rel_zona_regadio_cultivo to cultivo; a failed
                /// select returns GetError, otherwise a Cultivo array from LoadCultivo.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetCultivos")]
                public object GetCultivos(int idLineaHidraulica)
                {
                        ListaCultivos _listaCultivos = new ListaCultivos();
                        // DISTINCT collapses the repeats that appear when many usages on the line
                        // grow the same crop, so each crop appears once.
                        _listaCultivos.SetSelect("distinct cultivo.id, "
                                        + "cultivo.id_pac, "
                                        + "cultivo.nombre, "
                                        + "cultivo.descripcion, "
                                        + "cultivo.id_tipo_cultivo");

                        _listaCultivos.SetFrom("secundario_toma, "
                                                + "secundario_linea, "
                                                + "punto_hidrante, "
                                                + "uso, uso_cultivo, "
                                                + "rel_zona_regadio_cultivo,"
                                                + "cultivo", "", "");
                        // Each equality links one table to the next in the chain from hydrant down
                        // to crop; dropping any one leaves that table unjoined and multiplies the
                        // rows.
                        _listaCultivos.SetWhere( "uso.id_punto_hidrante = punto_hidrante.id "
                                        + "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea "
                                        + "and secundario_toma.id_secundario_linea = secundario_linea.id "
                                        + "and uso_cultivo.id_uso = uso.id "
                                        + "and uso_cultivo.id_rel_zona_regadio_cultivo = rel_zona_regadio_cultivo.id "
                                        + "and cultivo.id = rel_zona_regadio_cultivo.id_cultivo "
                                        + "and secundario_linea.id_linea_hidraulica = "+ idLineaHidraulica);
                        if (!_listaCultivos.EjecutaSelect())
                                return _listaCultivos.GetError();

                        Cultivo[] listaCultivos = _listaCultivos.LoadCultivo();

                        return listaCultivos;
                }

				/// <summary>
				/// Like GetCultivos but limited to usages tied to one user through the column
				/// chosen by tipo; it also joins through uso_cultivo.id_uso_agricola and
				/// rel_estacion_cultivo instead of uso_cultivo.id_uso and rel_zona_regadio_cultivo.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetCultivosUsuarioLinea")]		
                public object GetCultivosUsuarioLinea(int idLineaHidraulica, int idUsuario, string tipo)
                {

                        // Default user column; any tipo other than the two strings tested below,
                        // null included, keeps it.
                        string tipoUso = "uso.id_usuario_agua=";	

                        ListaCultivos _listaCultivos = new ListaCultivos();
                        _listaCultivos.SetSelect("distinct cultivo.id, "
                                        + "cultivo.id_pac, "
                                        + "cultivo.nombre, "
                                        + "cultivo.descripcion, "
                                        + "cultivo.id_tipo_cultivo");
                        
                        _listaCultivos.SetFrom("secundario_toma, "
                                                + "secundario_linea,"
                                                + "punto_hidrante, "
                                                + "uso, uso_cultivo, "
                                                + "rel_estacion_cultivo,"
                                                + "cultivo", "", "");
                        
                        // The string == comparison is exact and case-sensitive, so
                        // "Usuario_Gastos" falls through to the default column.
                        if( tipo == "usuario_arrendatario" ){
				tipoUso = "uso.id_usuario_arrendatario=";
                        }else if( tipo == "usuario_gastos" ){
				tipoUso = "uso.id_usuario_gastos=";        
                        }

                        // For tipo "usuario_gastos" and idUsuario 7 the text ends with
                        // "secundario_linea.id_linea_hidraulica = 3 and uso.id_usuario_gastos=7"
                        // when the line id is 3.
                        _listaCultivos.SetWhere( "uso.id_punto_hidrante = punto_hidrante.id "
                                        + "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea "
                                        + "and secundario_toma.id_secundario_linea = secundario_linea.id "
                                        + "and uso_cultivo.id_uso_agricola = uso.id "
                                        + "and uso_cultivo.id_rel_estacion_cultivo = rel_estacion_cultivo.id "
                                        + "and cultivo.id = rel_estacion_cultivo.id_cultivo "
                                        + "and secundario_linea.id_linea_hidraulica = "+ idLineaHidraulica 
					+" and "+ tipoUso+idUsuario);

                        if (!_listaCultivos.EjecutaSelect())
                                return _listaCultivos.GetError();

                        Cultivo[] listaCultivos = _listaCultivos.LoadCultivo();

                        return listaCultivos;
		}
		

		/// <summary>
		/// Creates a flow-gauge line: SetLineaHidraulica fills the common fields, then SetCapacidad
		/// and SetTipo, then SaveLineaAforador persists it. The tipo argument feeds the subtype's
		/// own SetTipo and is separate from tipoLinea. It returns the saved object or its GetError
		/// value.
		/// </summary>
		[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/SaveLineaAforador")]
                public object SaveLineaAforador(  string descripcion,int? idElementoRed
                                , int? idMaterial
                                , int? idUnidadGestion
                                , double? longitud
                                , string nombre
                                , int? posXnodo
                                , int? posYnodo
                                , string tipoLinea
                                , double? capacidad
                                , string tipo)
                {
                        LineaAforador lineaH = new LineaAforador();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetCapacidad(capacidad)
                                        && lineaH.SetTipo(tipo)
                           )
                        {
                                // The save runs only after every setter in the chain returned
                                // true.
                                if (lineaH.SaveLineaAforador())
                                {
                                        return lineaH;
                                }
                        }

                        // Both a failing setter and a failing save land here, so the error value
                        // always comes from this one object.
                        return lineaH.GetError();
                }

				/// <summary>
				/// Same steps as SaveLineaAforador with SetId inserted after the common fields and
				/// before the subtype fields, then the same SaveLineaAforador call; the id is the
				/// only thing this path adds, and no record is loaded first.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/UpdateLineaAforador")]
                public object UpdateLineaAforador(int? id, string descripcion
                                , int? idElementoRed
                                , int? idMaterial
                                , int? idUnidadGestion
                                , double? longitud
                                , string nombre
                                , int? posXnodo
                                , int? posYnodo
                                , string tipoLinea
                                , double? capacidad
                                , string tipo)
                {
                        LineaAforador lineaH = new LineaAforador();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetId(id)
                                        && lineaH.SetCapacidad(capacidad)
                                        && lineaH.SetTipo(tipo)
                           )
                        {
                                if (lineaH.SaveLineaAforador())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }


		/// <summary>
		/// Creates a reservoir line: common fields through SetLineaHidraulica, then SetCapacidad,
		/// then SaveLineaEmbalse, returning the object or its GetError.
		/// </summary>
		[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/SaveLineaEmbalse")]
                public object SaveLineaEmbalse( string descripcion
                                , int? idElementoRed
                                , int? idMaterial
                                , int? idUnidadGestion
                                , double? longitud
                                , string nombre
                                , int? posXnodo
                                , int? posYnodo
                                , string tipoLinea
                                , double? capacidad )
                {
                        LineaEmbalse lineaH = new LineaEmbalse();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea )
                                        && lineaH.SetCapacidad(capacidad)
                                        
                           )
                        {
                                if (lineaH.SaveLineaEmbalse())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }

				/// <summary>
				/// Reservoir update: the common fields, then SetId, then SetCapacidad, then
				/// SaveLineaEmbalse; a false from any step returns GetError.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/UpdateLineaEmbalse")]
                public object UpdateLineaEmbalse(int? id, string descripcion
                                , int? idElementoRed
                                , int? idMaterial
                                , int? idUnidadGestion
                                , double? longitud
                                , string nombre
                                , int? posXnodo
                                , int? posYnodo
                                , string tipoLinea
                                , double? capacidad)
                {
                        LineaEmbalse lineaH = new LineaEmbalse();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetId(id)
                                        && lineaH.SetCapacidad(capacidad)

                           )
                        {
                                if (lineaH.SaveLineaEmbalse())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }


		/// <summary>
		/// Creates a pumping line with five subtype fields after the common ones. electrificado is
		/// a plain Boolean, so it can never arrive as null, unlike the other nullable fields; the
		/// chain stops at the first setter returning false.
		/// </summary>
		[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/SaveLineaBombeo")]
                public object SaveLineaBombeo( string descripcion
                                , int? idElementoRed
                                , int? idMaterial
                                , int? idUnidadGestion
                                , double? longitud
                                , string nombre
                                , int? posXnodo
                                , int? posYnodo
                                , string tipoLinea
                                , double? caudal
                                , Boolean electrificado
                                , int? numeroGrupos
                                , int? potencia
                                , double? presion )
                {
                        LineaBombeo lineaH = new LineaBombeo();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetCaudal(caudal)
                                        && lineaH.SetElectrificado(electrificado)
                                        && lineaH.SetNumeroGrupos(numeroGrupos)
                                        && lineaH.SetPotencia(potencia)
                                        && lineaH.SetPresion(presion)
                           )
                        {
                                // SaveLineaBombeo runs only when every common and pumping setter
                                // succeeded.
                                if (lineaH.SaveLineaBombeo())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }

				/// <summary>
				/// Pumping update: common fields, SetId, then caudal, electrificado, numeroGrupos,
				/// potencia and presion in that order, then SaveLineaBombeo.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/UpdateLineaBombeo")]
                public object UpdateLineaBombeo(int? id, string descripcion
                                , int? idElementoRed
                                , int? idMaterial
                                , int? idUnidadGestion
                                , double? longitud
                                , string nombre
                                , int? posXnodo
                                , int? posYnodo
                                , string tipoLinea
                                , double? caudal
                                , Boolean electrificado
                                , int? numeroGrupos
                                , int? potencia
                                , double? presion )
                {
                        LineaBombeo lineaH = new LineaBombeo();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetId(id)
                                        && lineaH.SetCaudal(caudal)
                                        && lineaH.SetElectrificado(electrificado)
                                        && lineaH.SetNumeroGrupos(numeroGrupos)
                                        && lineaH.SetPotencia(potencia)
                                        && lineaH.SetPresion(presion)
                           )
                        {
                                if (lineaH.SaveLineaBombeo())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }


		/// <summary>
		/// Creates a high-pressure pipe line. Its parameters are non-nullable, and int and double
		/// convert implicitly to the int? and double? that SetLineaHidraulica takes, so a caller
		/// can never send null for these fields; capacidad, diametro and presionNominal follow the
		/// common fields.
		/// </summary>
		[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/SaveLineaAltaPresion")]
                public object SaveLineaAltaPresion( string descripcion
                                , int idElementoRed
                                , int idMaterial
                                , int idUnidadGestion
                                , double longitud
                                , string nombre
                                , int posXnodo
                                , int posYnodo
                                , string tipoLinea
                                , double capacidad
                                , double diametro
                                , double presionNominal)
                {
                        LineaAltaPresion lineaH = new LineaAltaPresion();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetCapacidad(capacidad)
                                        && lineaH.SetDiametro(diametro)
                                        && lineaH.SetPresionNominal(presionNominal)
                           )
                        {
                                if (lineaH.SaveLineaAltaPresion())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }

		/// <summary>
		/// High-pressure update; id is a non-nullable int here and is set after the common fields,
		/// before the three subtype setters and SaveLineaAltaPresion.
		/// </summary>
		[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/UpdateLineaAltaPresion")]
                public object UpdateLineaAltaPresion(int id, string descripcion
                                , int idElementoRed
                                , int idMaterial
                                , int idUnidadGestion
                                , double longitud
                                , string nombre
                                , int posXnodo
                                , int posYnodo
                                , string tipoLinea
                                , double capacidad
                                , double diametro
                                , double presionNominal)
                {
                        LineaAltaPresion lineaH = new LineaAltaPresion();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetId(id)
                                        && lineaH.SetCapacidad(capacidad)
                                        && lineaH.SetDiametro(diametro)
                                        && lineaH.SetPresionNominal(presionNominal)
                           )
                        {
                                if (lineaH.SaveLineaAltaPresion())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }

                /// <summary>
                /// Loads a high-pressure line by id with its own subtype load and returns the
                /// object, or its GetError when the load returns false.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetLineaAltaPresion")]
                public object GetLineaAltaPresion(int id)
                {

                        LineaAltaPresion lineaH = new LineaAltaPresion();

                        if (lineaH.LoadLineaAltaPresion(id))
                        {
                                return lineaH;
                        }
                        else
                        {
                                return lineaH.GetError();
                        }
                }

		/// <summary>
		/// Creates a low-pressure pipe line; the common fields are followed by capacidad, diametro
		/// and pendiente, then SaveLineaBajaPresion.
		/// </summary>
		[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/SaveLineaBajaPresion")]
                public object SaveLineaBajaPresion( string descripcion
                                , int idElementoRed
                                , int idMaterial
                                , int idUnidadGestion
                                , double longitud
                                , string nombre
                                , int posXnodo
                                , int posYnodo
                                , string tipoLinea
                                , double capacidad
                                , double diametro
                                , double pendiente )
                {
                        LineaBajaPresion lineaH = new LineaBajaPresion();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetCapacidad(capacidad)
                                        && lineaH.SetDiametro(diametro)
                                        && lineaH.SetPendiente(pendiente)
                           )
                        {
                                if (lineaH.SaveLineaBajaPresion())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }

						
                /// <summary>
                /// Low-pressure update with the same order: common fields, SetId, the three subtype
                /// setters, save.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/UpdateLineaBajaPresion")]
                public object UpdateLineaBajaPresion(int id, string descripcion
                                , int idElementoRed
                                , int idMaterial
                                , int idUnidadGestion
                                , double longitud
                                , string nombre
                                , int posXnodo
                                , int posYnodo
                                , string tipoLinea
                                , double capacidad
                                , double diametro
                                , double pendiente )
                {
                        LineaBajaPresion lineaH = new LineaBajaPresion();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetId(id)
                                        && lineaH.SetCapacidad(capacidad)
                                        && lineaH.SetDiametro(diametro)
                                        && lineaH.SetPendiente(pendiente)
                           )
                        {
                                if (lineaH.SaveLineaBajaPresion())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }

                /// <summary>
                /// Subtype load for low-pressure lines; it returns the object on success or its
                /// GetError.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetLineaBajaPresion")]
                public object GetLineaBajaPresion(int id)
                {

                        LineaBajaPresion lineaH = new LineaBajaPresion();

                        if (lineaH.LoadLineaBajaPresion(id))
                        {
                                return lineaH;
                        }
                        else
                        {
                                return lineaH.GetError();
                        }
                }

		/// <summary>
		/// Creates a canal line; the baseCanal argument goes to SetBase, followed by capacidad,
		/// maxCalado, pendiente and talud, then SaveLineaCanal.
		/// </summary>
		[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/SaveLineaCanal")]
                public object SaveLineaCanal( string descripcion
                                , int idElementoRed
                                , int idMaterial
                                , int idUnidadGestion
                                , double longitud
                                , string nombre
                                , int posXnodo
                                , int posYnodo
                                , string tipoLinea
                                , double baseCanal
                                , double capacidad
                                , double maxCalado
                                , double pendiente
                                , double talud )
                {
                        LineaCanal lineaH = new LineaCanal();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetBase(baseCanal)
                                        && lineaH.SetCapacidad(capacidad)
                                        && lineaH.SetMaxCalado(maxCalado)
                                        && lineaH.SetPendiente(pendiente)
                                        && lineaH.SetTalud(talud)
                           )
                        {
                                if (lineaH.SaveLineaCanal())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }

						
                /// <summary>
                /// Canal update: common fields, SetId, then the five canal setters in the same
                /// order as creation, then SaveLineaCanal.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/UpdateLineaCanal")]
                public object UpdateLineaCanal(int id, string descripcion
                                , int idElementoRed
                                , int idMaterial
                                , int idUnidadGestion
                                , double longitud
                                , string nombre
                                , int posXnodo
                                , int posYnodo
                                , string tipoLinea
                                , double baseCanal
                                , double capacidad
                                , double maxCalado
                                , double pendiente
                                , double talud )
                {
                        LineaCanal lineaH = new LineaCanal();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetId(id)
                                        && lineaH.SetBase(baseCanal)
                                        && lineaH.SetCapacidad(capacidad)
                                        && lineaH.SetMaxCalado(maxCalado)
                                        && lineaH.SetPendiente(pendiente)
                                        && lineaH.SetTalud(talud)
                           )
                        {
                                if (lineaH.SaveLineaCanal())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }

                /// <summary>
                /// Loads a canal line by id through its subtype load and returns it, or its
                /// GetError.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetLineaCanal")]
                public object GetLineaCanal(int id)
                {

                        LineaCanal lineaH = new LineaCanal();

                        if (lineaH.LoadLineaCanal(id))
                        {
                                return lineaH;
                        }
                        else
                        {
                                return lineaH.GetError();
                        }
                }
		
				/// <summary>
				/// The same load-or-error shape as the other subtype getters, plus log lines: Info
				/// on entry, and Debug after creating the object and on each outcome.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetLineaToma")]
                public object GetLineaToma(int id)
                {
					_logger.Info("Entro en GetLineaToma");
                    LineaToma lineaH = new LineaToma();
                _logger.Debug("Generado el objeto LineaToma");
                    if (lineaH.LoadLineaToma(id))
                    {
                    _logger.Debug("Se ha cargado la toma correspondiente al identificador");
                    return lineaH;
                    }
                    else
                    {
                    _logger.Debug("Hay error y no se ha cargado la toma");
                    return lineaH.GetError();
                    }
				}

				/// <summary>
				/// Creates an intake line; the common fields are followed by the two intake keys
				/// and denominacion, then SaveLineaToma.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/SaveLineaToma")]
                public object SaveLineaToma( string descripcion
                                , int idElementoRed
                                , int idMaterial
                                , int idUnidadGestion
                                , double longitud
                                , string nombre
                                , int posXnodo
                                , int posYnodo
                                , string tipoLinea
                                , string claveTomaAgricola
                                , string claveTomaIndustrial
                                , string denominacion )
                {
                        LineaToma lineaH = new LineaToma();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetClaveTomaAgricola(claveTomaAgricola)
                                        && lineaH.SetClaveTomaIndustrial(claveTomaIndustrial)
                                        && lineaH.SetDenominacion(denominacion)
                           )
                        {
                                if (lineaH.SaveLineaToma())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }

				
                /// <summary>
                /// Intake update: common fields, SetId, then claveTomaAgricola,
                /// claveTomaIndustrial, denominacion, then SaveLineaToma.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/UpdateLineaToma")]
                public object UpdateLineaToma(int id, string descripcion
                                , int idElementoRed
                                , int idMaterial
                                , int idUnidadGestion
                                , double longitud
                                , string nombre
                                , int posXnodo
                                , int posYnodo
                                , string tipoLinea
                                , string claveTomaAgricola
                                , string claveTomaIndustrial
                                , string denominacion )
                {
                        LineaToma lineaH = new LineaToma();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetId(id)
                                        && lineaH.SetClaveTomaAgricola(claveTomaAgricola)
                                        && lineaH.SetClaveTomaIndustrial(claveTomaIndustrial)
                                        && lineaH.SetDenominacion(denominacion)
                           )
                        {
                                if (lineaH.SaveLineaToma())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }


		/// <summary>
		/// Creates a meter line; it has no subtype fields, so only SetLineaHidraulica runs before
		/// SaveLineaContador.
		/// </summary>
		[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/SaveLineaContador")]
                public object SaveLineaContador(  string descripcion,int? idElementoRed
                                , int? idMaterial
                                , int? idUnidadGestion
                                , double? longitud
                                , string nombre
                                , int? posXnodo
                                , int? posYnodo
                                , string tipoLinea)
                {
                        LineaContador lineaH = new LineaContador();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        
                           )
                        {
                                if (lineaH.SaveLineaContador())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }

				/// <summary>
				/// Meter update: the common fields, then SetId, then SaveLineaContador.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/UpdateLineaContador")]
                public object UpdateLineaContador(int? id, string descripcion
                                , int? idElementoRed
                                , int? idMaterial
                                , int? idUnidadGestion
                                , double? longitud
                                , string nombre
                                , int? posXnodo
                                , int? posYnodo
                                , string tipoLinea)
                {
                        LineaContador lineaH = new LineaContador();

                        if (SetLineaHidraulica(lineaH, descripcion
                                        , idElementoRed
                                        , idMaterial
                                        , idUnidadGestion
                                        , longitud
                                        , nombre
                                        , posXnodo
                                        , posYnodo
                                        , tipoLinea)
                                        && lineaH.SetId(id)

                           )
                        {
                                if (lineaH.SaveLineaContador())
                                {
                                        return lineaH;
                                }
                        }

                        return lineaH.GetError();
                }

				/// <summary>
				/// Its SoapAction carries the "uri:SecundarioLineaManager/GetElementoSecundario"
				/// value, not this class's prefix and method name, so SOAP clients must send that
				/// action to reach it. It loads the line and returns its ElementoRed.
				/// </summary>
				[SoapMethod(SoapAction = "uri:SecundarioLineaManager/GetElementoSecundario")]
        public ElementoRed GetElementoRed(int? idLinea){
            	LineaHidraulica linea = new LineaHidraulica();
            	
            	linea.LoadLineaHidraulica(idLinea);

            	return linea.GetElementoRed();
        	
		}

		/// <summary>
		/// Two-stage load: the base line is loaded to read its network element's tipo, then the
		/// matching subtype object is loaded by the same id and returned. The eight tipo strings
		/// here are the ones the dropdown queries below filter on.
		/// </summary>
		[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/LoadLinea")]
                public object LoadLinea(int idLineaHidraulica)
                {
                        LineaHidraulica _LineaHidraulica = new LineaHidraulica();
                        _LineaHidraulica.LoadLineaHidraulica(idLineaHidraulica);

                        // A C# switch on a string is exact and case-sensitive; if GetElementoRed
                        // returns null, GetTipo throws NullReferenceException.
                        switch(_LineaHidraulica.GetElementoRed().GetTipo())
                        {
                                case "aforador":
                                        LineaAforador _LineaAforador = new LineaAforador();
										// The id comes from the loaded base line, so the subtype
										// load targets the same record.
										_LineaAforador.LoadLineaAforador(_LineaHidraulica.GetId());
                                        return _LineaAforador;
                                case "contador":
                                        LineaContador _LineaContador = new LineaContador();
										_LineaContador.LoadLineaContador(_LineaHidraulica.GetId());
                                        return _LineaContador;
                                case "embalse":
                                        LineaEmbalse _LineaEmbalse = new LineaEmbalse();
										_LineaEmbalse.LoadLineaEmbalse(_LineaHidraulica.GetId());
                                        return _LineaEmbalse;
                                case "bombeo":
                                        LineaBombeo _LineaBombeo = new LineaBombeo();
										_LineaBombeo.LoadLineaBombeo(_LineaHidraulica.GetId());
                                        return _LineaBombeo;
                                case "tuberiaalta":
                                        LineaAltaPresion _LineaAltaPresion = new LineaAltaPresion();
										_LineaAltaPresion.LoadLineaAltaPresion(_LineaHidraulica.GetId());
                                        return _LineaAltaPresion;
                                case "tuberiabaja":
                                        LineaBajaPresion _LineaBajaPresion = new LineaBajaPresion();
										_LineaBajaPresion.LoadLineaBajaPresion(_LineaHidraulica.GetId());
                                        return _LineaBajaPresion;
                                case "canal":
                                        LineaCanal _LineaCanal = new LineaCanal();
										_LineaCanal.LoadLineaCanal(_LineaHidraulica.GetId());
                                        return _LineaCanal;
                                case "toma":
                                        LineaToma _LineaToma = new LineaToma();
										_LineaToma.LoadLineaToma(_LineaHidraulica.GetId());
                                        return _LineaToma;
                                // Any tipo not listed, null included, returns null instead of an
                                // error value; GetLineaHidraulicaByParcela then passes that null
                                // on after its cast.
                                default:
                                        return null;

                        }

                }
				
				
				
				/// <summary>
				/// Deletes a line together with its subtype record, but only when the base load
				/// succeeds, the line has no parents and no children, and its tipo matches one of
				/// the eight cases. Any other situation returns false with nothing deleted.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/DeleteLinea")]
                public bool DeleteLinea(int idLineaHidraulica)
                {
                        LineaHidraulica _LineaHidraulica = new LineaHidraulica();
                        
                        // The guard stops here when the id loads nothing, before any relation
                        // lookup.
                        if(!_LineaHidraulica.LoadLineaHidraulica(idLineaHidraulica))
                                return false;
                        
                        // && short-circuits: a line with one parent gives GetPadres().Length 1, so
                        // GetHijos is never called and the method returns false. Links must first
                        // be removed through DeletePadre or DeleteHijo before this delete can
                        // proceed.
                        if (_LineaHidraulica.GetPadres().Length == 0 && _LineaHidraulica.GetHijos().Length == 0)
                        {

                                // Each case reloads the subtype by id and returns that subtype's
                                // delete result. The switch has no default, so an unmatched tipo
                                // leaves it and reaches the final return false.
                                switch(_LineaHidraulica.GetElementoRed().GetTipo())
                                {
                                        case "aforador":
                                                LineaAforador _LineaAforador = new LineaAforador();
                                                _LineaAforador.LoadLineaAforador(_LineaHidraulica.GetId());
                                                return _LineaAforador.DeleteLineaAforador();
                                        case "contador":
                                                LineaContador _LineaContador = new LineaContador();
                                                _LineaContador.LoadLineaContador(_LineaHidraulica.GetId());
                                                return _LineaContador.DeleteLineaContador();
                                        case "embalse":
                                                LineaEmbalse _LineaEmbalse = new LineaEmbalse();
                                                _LineaEmbalse.LoadLineaEmbalse(_LineaHidraulica.GetId());
                                                return _LineaEmbalse.DeleteLineaEmbalse();
                                        case "bombeo":
                                                LineaBombeo _LineaBombeo = new LineaBombeo();
                                                _LineaBombeo.LoadLineaBombeo(_LineaHidraulica.GetId());
                                                return _LineaBombeo.DeleteLineaBombeo()   ;
                                        case "tuberiaalta":
                                                LineaAltaPresion _LineaAltaPresion = new LineaAltaPresion();
                                                _LineaAltaPresion.LoadLineaAltaPresion(_LineaHidraulica.GetId());
                                                return _LineaAltaPresion.DeleteLineaAltaPresion()   ;
                                        case "tuberiabaja":
                                                LineaBajaPresion _LineaBajaPresion = new LineaBajaPresion();
                                                _LineaBajaPresion.LoadLineaBajaPresion(_LineaHidraulica.GetId());
                                                return _LineaBajaPresion.DeleteLineaBajaPresion()   ;
                                        case "canal":
                                                LineaCanal _LineaCanal = new LineaCanal();
                                                _LineaCanal.LoadLineaCanal(_LineaHidraulica.GetId());
                                                return _LineaCanal.DeleteLineaCanal()   ;
                                        case "toma":
                                                LineaToma _LineaToma = new LineaToma();
                                                _LineaToma.LoadLineaToma(_LineaHidraulica.GetId());
                                                return _LineaToma.DeleteLineaToma();

                                }


                        }

                        return false;

                }

				/// <summary>
				/// Lists the lines reachable from the usages of one finca. The join here goes
				/// straight from punto_hidrante.id_secundario_toma to secundario_linea.id without
				/// the secundario_toma table that other queries use, and the array comes from
				/// LoadLineaHidraulica.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetListaByFinca")]
                public object GetListaByFinca(int idFinca)
                {

                        ListaLineaHidraulica _ListaLineasHidraulicas = new ListaLineaHidraulica();
                        _ListaLineasHidraulicas.SetFrom("linea_hidraulica, punto_hidrante, secundario_linea, uso", "", "");
                        _ListaLineasHidraulicas.SetWhere("secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND punto_hidrante.id_secundario_toma = secundario_linea.id " +
                            "AND punto_hidrante.id = uso.id_punto_hidrante " +
                            "and uso.id_finca = " + idFinca);
                        _ListaLineasHidraulicas.EjecutaSelect();



                        LineaHidraulica[] lineasHidraulicas = _ListaLineasHidraulicas.LoadLineaHidraulica();
                               
                       

                        return lineasHidraulicas;

                }

        /// <summary>
        /// Finds the lines serving one parcel's active usages and returns the first as its specific
        /// subtype through LoadLinea. When nothing matches it returns a new blank LineaHidraulica,
        /// and when the select fails it returns the list's GetError.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetLineaHidraulicaByParcela")]
        public object GetLineaHidraulicaByParcela(int idParcela)
        {

            ListaLineaHidraulica _ListaLineasHidraulicas = new ListaLineaHidraulica();
            // Seven tables; the uso_activo join below keeps only usages that have a uso_activo
            // row.
            string from = "linea_hidraulica, secundario_linea,punto_hidrante,secundario_toma,rel_hidrante_parcela,uso,uso_activo";
            _ListaLineasHidraulicas.SetFrom(from, "", "");
            // The chain runs line to secundario_linea to secundario_toma to hydrant, then hydrant
            // to rel_hidrante_parcela to uso; the uso side joins through
            // rel_hidrante_parcela.idhidranteparcela and the hydrant side through
            // rel_hidrante_parcela.idpuntohidrante.
            string where = "secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
            where += " AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
            where += " AND secundario_toma.id_secundario_linea = secundario_linea.id";
            where += " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            where += " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where += " AND uso.id = uso_activo.id_uso";
            // With idParcela 31 the appended text is " AND uso.id_parcela=31".
            string select = "uso.id_parcela=" + idParcela;
            where= where + " AND " + select;
            _ListaLineasHidraulicas.SetWhere(where);
            if (_ListaLineasHidraulicas.EjecutaSelect())
            {
                LineaHidraulica[] lineasHidraulicas = _ListaLineasHidraulicas.LoadLineaHidraulica();

                // Only element 0 is used; any further lines the parcel reaches are ignored, so
                // their order depends on what the select returns.
                if (lineasHidraulicas.Length > 0)
                {
                    // GetId().Value throws InvalidOperationException when the id is null. The cast
                    // passes a null from LoadLinea's default case through as null; a non-null
                    // result must be assignable to LineaHidraulica, or the cast throws
                    // InvalidCastException.
                    LineaHidraulica _LineaHidraulica = (LineaHidraulica)LoadLinea(lineasHidraulicas[0].GetId().Value);
                    return _LineaHidraulica;
                }
                else
                {
                    // An empty result gives a blank object instead of null or an error, so callers
                    // must look at its fields to tell the no-match case apart.
                    return new LineaHidraulica();
                }

            }
            else
                return _ListaLineasHidraulicas.GetError();
        }


        /// <summary>
        /// Lists the lines serving active usages tied to one user, through the same seven-table
        /// join as GetLineaHidraulicaByParcela; tipo picks which uso user column is compared with
        /// idUsuario.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetLineasHidraulicasUsuario")]
        public object GetLineasHidraulicasUsuario(int idUsuario, string tipo)
        {

            ListaLineaHidraulica _ListaLineasHidraulicas = new ListaLineaHidraulica();
            // Default column, kept for any tipo other than the two exact strings tested below,
            // null included.
            string tipoUso = "uso.id_usuario_agua=";
            string from = "linea_hidraulica, secundario_linea,punto_hidrante,secundario_toma,rel_hidrante_parcela,uso,uso_activo";
            string fromGastos = "";
            string where = "secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
            where += " AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
            where += " AND secundario_toma.id_secundario_linea = secundario_linea.id";
            where += " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            where += " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where += " AND uso.id = uso_activo.id_uso";
            ListaLineaHidraulica lineasHidraulicas = new ListaLineaHidraulica();
            // For tipo "usuario_arrendatario" and idUsuario 12 the where ends with " AND
            // uso.id_usuario_arrendatario=12".
            if (tipo == "usuario_arrendatario")
            {
                tipoUso = "uso.id_usuario_arrendatario=";
                fromGastos = "";
            }
            else if (tipo == "usuario_gastos")
            {
                tipoUso = "uso.id_usuario_gastos=";
                fromGastos = "";
            }

            _ListaLineasHidraulicas.SetFrom(from + fromGastos, "", "");
            where = where + " AND " + tipoUso + idUsuario;
            _ListaLineasHidraulicas.SetWhere(where);
            if (_ListaLineasHidraulicas.EjecutaSelect())
            {
                // On success the array built from the executed select is returned.
                LineaHidraulica[] lineasHidraulicasArray = _ListaLineasHidraulicas.LoadLineaHidraulica();

                return lineasHidraulicasArray;
            }
            else
                return lineasHidraulicas.GetError();
        }

        /// <summary>
        /// Same join as the two methods above with no filter added, so it lists lines having at
        /// least one active usage reachable through a hydrant and parcel link.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetLineasHidraulicas")]
        public object GetLineasHidraulicas()
        {

            ListaLineaHidraulica _ListaLineasHidraulicas = new ListaLineaHidraulica();
            string from = "linea_hidraulica, secundario_linea,punto_hidrante,secundario_toma,rel_hidrante_parcela,uso,uso_activo";
            string fromGastos = "";
            string where = "secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
            where += " AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
            where += " AND secundario_toma.id_secundario_linea = secundario_linea.id";
            where += " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            where += " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where += " AND uso.id = uso_activo.id_uso";
            ListaLineaHidraulica lineasHidraulicas = new ListaLineaHidraulica();
            _ListaLineasHidraulicas.SetFrom(from + fromGastos, "", "");
            _ListaLineasHidraulicas.SetWhere(where);
            if (_ListaLineasHidraulicas.EjecutaSelect())
            {
                LineaHidraulica[] lineasHidraulicasArray = _ListaLineasHidraulicas.LoadLineaHidraulica();

                return lineasHidraulicasArray;
            }
            else
                return lineasHidraulicas.GetError();
        }
				/// <summary>
				/// The caller's string becomes the select's where text unchanged, so the filter is
				/// whatever the caller writes, in the database's own column names.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetLista")]
                public object GetLista(string where)
                {

                        ListaLineaHidraulica listaLinea = new ListaLineaHidraulica();

                        listaLinea.SetWhere(where);
                        listaLinea.EjecutaSelect();

                        LineaHidraulica[] lineas = listaLinea.LoadLineaHidraulica();

                        return lineas;

                }
                

				/// <summary>
				/// Returns distinct id and nombre pairs for lines whose network element tipo is
				/// canal, tuberiabaja or tuberiaalta, built as an ArrayList by
				/// LoadLineaHidraulicaDesplegable from the select, from and where strings.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetListaElementosLongitudinalesDesplegable")]
                public object GetListaElementosLongitudinalesDesplegable()
                {

                        ListaLineaHidraulica _ListaLineasHidraulicas = new ListaLineaHidraulica();
                        
                        string select = "distinct linea_hidraulica.id as id, linea_hidraulica.nombre as nombre";
                        string from = "linea_hidraulica,elemento_red_hidraulica";
                        string where = "linea_hidraulica.id_elemento_red = elemento_red_hidraulica.id";
                        where += " and (elemento_red_hidraulica.tipo='canal' or elemento_red_hidraulica.tipo='tuberiabaja' or elemento_red_hidraulica.tipo='tuberiaalta')";
                        ArrayList lineasHidraulicas = _ListaLineasHidraulicas.LoadLineaHidraulicaDesplegable(select, from, where);
                        return lineasHidraulicas;

                }

				/// <summary>
				/// Same dropdown query shape as above, limited to elements whose tipo is 'toma'.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetListaTomasCADORDesplegable")]
                public object GetListaTomasCADORDesplegable()
                {

                        ListaLineaHidraulica _ListaLineasHidraulicas = new ListaLineaHidraulica();
                        
                        string select = "distinct linea_hidraulica.id as id, linea_hidraulica.nombre as nombre";
                        string from = "linea_hidraulica,elemento_red_hidraulica";
                        string where = "linea_hidraulica.id_elemento_red = elemento_red_hidraulica.id";
                        where += " and (elemento_red_hidraulica.tipo='toma')";
                        ArrayList lineasHidraulicas = _ListaLineasHidraulicas.LoadLineaHidraulicaDesplegable(select, from, where);
                        return lineasHidraulicas;

                }

                /// <summary>
                /// Loads every intake line with no filter, ordered by denominacion, and returns the
                /// array from LoadLineaToma typed as LineaHidraulica[].
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetListaTomasCADORUsos")]
                public object GetListaTomasCADORUsos(string tipoUso)
                {

                        ListaLineaToma _ListaLineasHidraulicas = new ListaLineaToma();
                        _ListaLineasHidraulicas.SetOrderBy("denominacion");
                        _ListaLineasHidraulicas.EjecutaSelect();
                        LineaHidraulica[] lineasHidraulicas = _ListaLineasHidraulicas.LoadLineaToma();
                        return lineasHidraulicas;

                }
				/// <summary>
				/// Returns the select list shared by the three usage-by-intake queries; it sets no
				/// field despite its name. Four plain columns plus
				/// sum(rel_concesion_uso.consumo_total), which SetGroupBy turns into one total per
				/// group.
				/// </summary>
				private string SetSelect()
				{
					
						string sSelect =  "distinct linea_toma.id_linea, "
											+ "linea_toma.denominacion, "
											+ "linea_toma.clave_toma_agricola, "
											+ "uso.tipo,  "
											+ "sum(rel_concesion_uso.consumo_total)";
						return sSelect;

				}

				/// <summary>
				/// Returns the eight-table from list for the same three queries; each table appears
				/// in one equality of SetWhere.
				/// </summary>
				private string SetFrom()
				{
					
						string sFrom =  "linea_toma, "
											+ "linea_hidraulica, secundario_toma, "
											+ "secundario_linea, punto_hidrante, uso, "
											+ "rel_concesion_uso, concesion";
						return sFrom;

				
				}

				/// <summary>
				/// Builds the join chain from linea_toma through linea_hidraulica,
				/// secundario_linea, secundario_toma, punto_hidrante, uso and rel_concesion_uso to
				/// concesion, plus a lower bound on concesion.fecha.
				/// </summary>
				private string SetWhere(string fechaRevision)
				{
					
					
						string sWhere = "linea_toma.id_linea = linea_hidraulica.id "
										 +" " 
											+ "and linea_hidraulica.id = secundario_linea.id_linea_hidraulica "
											+" "
											+ "and secundario_linea.id = secundario_toma.id_secundario_linea "
											+" "
											+ "and secundario_toma.id_secundario_linea= punto_hidrante.id_secundario_toma "
											+" "
											+ "and punto_hidrante.id = uso.id_punto_hidrante "
											+" "
											+ "and rel_concesion_uso.id_uso = uso.id "
											+" "
											+ "and rel_concesion_uso.id_concesion = concesion.id "
											+" "
											+ "and concesion.fecha >= '"+(fechaRevision ?? "").Replace("'", "''")+"'";
						return sWhere;
				
				}

				/// <summary>
				/// These are the same four plain columns as in SetSelect; SQL requires every
				/// non-aggregated select column in GROUP BY, so adding a column to one method means
				/// adding it to the other.
				/// </summary>
				private string SetGroupBy()
				{
					
						string sGroupBy =" linea_toma.id_linea, linea_toma.denominacion, linea_toma.clave_toma_agricola, uso.tipo ";
						return sGroupBy;

				
				}

				/// <summary>
				/// Turns text into a numeric SQL literal: "42" gives "42", "007" gives "7", and "
				/// 42 " gives "42" because int.TryParse allows surrounding spaces. "abc", null or
				/// "99999999999" (past int range) give "NULL", and a comparison such as "id = NULL"
				/// matches no rows in SQL.
				/// </summary>
				private string ValorNumerico(string valor)
				{
						int numero;
						if (int.TryParse(valor, out numero))
						{
								return numero.ToString();
						}
						return "NULL";
				}

                /// <summary>
                /// Sums consumption per intake line, denominacion, agricultural key and usage tipo
                /// for concessions dated on or after fechaRevision, restricted to the usage tipo
                /// read from UsoAgricola_conf.xml. It returns the ArrayList from EjecutarConsulta.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetUsosAgricolasPeticionByLineaToma")]
                public object GetUsosAgricolasPeticionByLineaToma(string fechaRevision)
                {
					string fileName = "UsoAgricola_conf.xml";
					
					// The tipo value is read from the XML file through Utilidades.GetCadenaXml
					// with the keys "tipo" and "denominacion"; it is then placed between single
					// quotes exactly as read.
					string usoAgricola = Utilidades.GetCadenaXml(fileName, "tipo", "denominacion");

					string sSelect = SetSelect();
					string sFrom = SetFrom();
					string sWhere = SetWhere(fechaRevision);


					// The tipo filter is appended after the shared where so it narrows the same
					// join chain, and the group-by from SetGroupBy is applied afterwards.
					sWhere = sWhere +" and uso.tipo = '"+usoAgricola+"'";
					
	         	      	string groupBy = SetGroupBy();
						

						return EjecutarConsulta(sSelect, sFrom, sWhere, groupBy);


                }

                /// <summary>
                /// Same query as the agricultural one, with the usage tipo read from
                /// UsoUrbano_conf.xml.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetUsosUrbanosPeticionByLineaToma")]
                public object GetUsosUrbanosPeticionByLineaToma(string fechaRevision)
                {
					
					string fileName = "UsoUrbano_conf.xml";
					string usoUrbano = Utilidades.GetCadenaXml(fileName, "tipo", "denominacion");
					
					string sSelect = SetSelect();
					string sFrom = SetFrom();
					string sWhere = SetWhere(fechaRevision);

					
					sWhere = sWhere +" and uso.tipo = '"+usoUrbano+"'";

                   string groupBy = SetGroupBy();
                   return EjecutarConsulta(sSelect, sFrom, sWhere, groupBy);

                }

                /// <summary>
                /// Same query over two usage tipos, one read from UsoGanadero_conf.xml and one from
                /// UsoIndustrial_conf.xml, so a row appears for each intake line and tipo pair
                /// found.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetUsosGanaIndusPeticionByLineaToma")]
                public object GetUsosGanaIndusPeticionByLineaToma(string fechaRevision)
                {
					
					string fileNameGanadero = "UsoGanadero_conf.xml";
					string fileNameIndustrial = "UsoIndustrial_conf.xml";
					
					
					string usoGanadero = Utilidades.GetCadenaXml(fileNameGanadero, "tipo", "denominacion");
					string usoIndustrial = Utilidades.GetCadenaXml(fileNameIndustrial, "tipo", "denominacion");
					
					string sSelect = SetSelect();
					string sFrom = SetFrom();
					string sWhere = SetWhere(fechaRevision);

					// The parentheses keep both tipo tests under the preceding joins; without
					// them, since AND binds tighter than OR, the industrial test alone would match
					// rows outside the join chain.
					sWhere = sWhere +" and (uso.tipo = '"+usoGanadero+"' "
													+ "or uso.tipo = '"+usoIndustrial+"') ";
					
                   string groupBy = SetGroupBy();
                   return EjecutarConsulta(sSelect, sFrom, sWhere, groupBy);

                }

                /// <summary>
                /// Feeds select, from, where and group-by to a fresh CapaNegocioBase.database in
                /// that order, then runs it, returning the ArrayList as object with no error
                /// conversion; an empty groupBy is what GetUnidadGestionByLineaH passes.
                /// </summary>
                private object EjecutarConsulta(string select, string from, string where, string groupBy)
                {
                        CapaNegocioBase _CapaNegocioBase = new CapaNegocioBase();
                        _CapaNegocioBase.database.SetSelect(select);
                        _CapaNegocioBase.database.SetFrom(from, "", "");
                        _CapaNegocioBase.database.SetWhere(where);
                        _CapaNegocioBase.database.SetGroupBy(groupBy);

                        ArrayList resultado = _CapaNegocioBase.database.EjecutaSelect();

                        return resultado;
                }
				
				/// <summary>
				/// Returns the start hour, end hour and maximum flow of the management unit tied to
				/// one line. The id arrives as text and passes through ValorNumerico, so "abc"
				/// yields "linea_hidraulica.id = NULL" and no rows.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetUnidadGestionByLineaH")]
                public object GetUnidadGestionByLineaH(string idLineaH)
                {
						string select = "unidad_gestion.hora_comienzo, unidad_gestion.hora_fin, unidad_gestion.caudal_max";
						string from = " unidad_gestion, linea_hidraulica ";
						string where = " unidad_gestion.id = linea_hidraulica.id_unidad_gestion and linea_hidraulica.id = "+ValorNumerico(idLineaH);
						
				        return EjecutarConsulta(select, from, where, "");


                }
				
				
				/// <summary>
				/// Lists usages with user name and agricultural area for one line and crop,
				/// restricted to uso.tipo 'Agrícola'. Both ids arrive as text and pass through
				/// ValorNumerico, and tipoUsuario picks which uso user column joins usuario and is
				/// added to the output.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetUsosByLineaHCultivo")]
                public object GetUsosByLineaHCultivo(string idLineaH, string idCultivo, string tipoUsuario)
                {
						
						string select = "uso.id, uso.tipo, usuario.nombre, uso_agricola.superficie";
						string from = "linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, uso, uso_cultivo, rel_zona_regadio_cultivo, cultivo, usuario, uso_agricola";
                        string where = "linea_hidraulica.id = secundario_linea.id_linea_hidraulica " +
                          " and secundario_toma.id_secundario_linea = secundario_linea.id " +
                          " and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea " +
                         " and uso.id_punto_hidrante = punto_hidrante.id " +
                         " and uso_cultivo.id_uso = uso.id " +
                        " and uso_cultivo.id_rel_zona_regadio_cultivo = rel_zona_regadio_cultivo.id " +
                       " and cultivo.id = rel_zona_regadio_cultivo.id_cultivo " +
                       " and uso_agricola.id_uso = uso.id " +
                        " and uso.tipo = 'Agrícola'" +
                      " and linea_hidraulica.id = " + ValorNumerico(idLineaH) +
                        " and cultivo.id = " + ValorNumerico(idCultivo);

                        // Exact string comparison; any other value, null included, takes the final
                        // branch and uses id_usuario_agua.
                        if (tipoUsuario=="usuario_gastos")
                        {
                                select += " ,uso.id_usuario_gastos";
                                where += " and uso.id_usuario_gastos = usuario.id ";

                        }
                        else if (tipoUsuario=="usuario_arrendatario")
                        {
                                select += " ,uso.id_usuario_arrendatario";
                                where += " and uso.id_usuario_arrendatario = usuario.id ";
                        }
                        else
                        {
                                select += " ,uso.id_usuario_agua";
                                where += " and uso.id_usuario_agua = usuario.id ";
                        }

                        // The base select contains no " ," sequence, so LastIndexOf finds the
                        // appended column. With "usuario_gastos" the group-by becomes "uso.id,
                        // uso.tipo, usuario.nombre, uso_agricola.superficie
                        // ,uso.id_usuario_gastos", matching every selected column.
                        string _groupBy = "uso.id, uso.tipo, usuario.nombre, uso_agricola.superficie" + select.Substring(select.LastIndexOf(" ,"));

                        return EjecutarConsulta(select, from, where, _groupBy);

                }

				
				/// <summary>
				/// Returns the constant "hola" and reads no data.
				/// </summary>
				[SoapMethod(SoapAction = "uri:LineaHidraulicaManager/prueba")]
                public string prueba()
                {
                        return  "hola";
                }
                
                /// <summary>
                /// Lists distinct users with a joined full name for usages whose hydrants hang from
                /// lines of a management unit. A zero idUnidadGestion or idLinea drops that filter,
                /// and tipoUsuario picks which uso column links the user.
                /// </summary>
                [SoapMethod(SoapAction = "uri:LineaHidraulicaManager/GetUsuariosByUGestionLineaHTipoUsuario")]
                public object GetUsuariosByUGestionLineaHTipoUsuario(int idUnidadGestion, int idLinea, string tipoUsuario)
                {

                        CapaNegocioBase _CapaNegocioBase = new CapaNegocioBase();
                        // The || operator joins name and both surnames with single spaces under
                        // the alias usuario; in standard SQL a NULL in any part makes the whole
                        // value NULL.
                        _CapaNegocioBase.database.SetSelect(" distinct usuario.id, usuario.nombre || ' ' || usuario.apellido1 || ' ' || usuario.apellido2 as usuario");
                        string from = "secundario_toma, secundario_linea, punto_hidrante, uso, unidad_gestion, linea_hidraulica, usuario";
						_CapaNegocioBase.database.SetFrom(from, "", "");
                        string where = "uso.id_punto_hidrante = punto_hidrante.id and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea" +
                        " and secundario_toma.id_secundario_linea = secundario_linea.id and secundario_linea.id_linea_hidraulica = linea_hidraulica.id and linea_hidraulica.id_unidad_gestion = unidad_gestion.id ";

                        // Zero means no unit filter; for example idUnidadGestion 0 and idLinea 5
                        // add only " and secundario_linea.id_linea_hidraulica = 5".
                        if (idUnidadGestion != 0)
                        {
							where += " and unidad_gestion.id = " + idUnidadGestion;
                        }

                        if (idLinea != 0)
                        {
							where += " and secundario_linea.id_linea_hidraulica = " + idLinea;
                        }
                        // A tipoUsuario matching none of the three cases adds no condition linking
                        // usuario to uso.
                        switch (tipoUsuario)
                        {
                                case "usuario_agua":
							        where += " and uso.id_usuario_agua = usuario.id ";
                                        break;
                                case "usuario_gastos":
									where += " and uso.id_usuario_gastos = usuario.id ";
                                        break;
                                case "usuario_arrendatario":
									where += " and uso.id_usuario_arrendatario = usuario.id ";
                                        break;
                        }

                        _CapaNegocioBase.database.SetWhere(where);
                        ArrayList resultado = _CapaNegocioBase.database.EjecutaSelect();
                        return resultado;

                }
                
        }
}
