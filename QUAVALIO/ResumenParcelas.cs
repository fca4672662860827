/*
 * Builds a landscape PDF report that lists the parcels matching a caller-supplied SQL condition,
 * then adds a table of totals. The constructor loads the column captions and the community name
 * and creates the Pdf object. GenerarPdf then runs the steps in order: it creates the file,
 * attaches the header, opens the document, runs the query into rsQuery, fills the tables, closes
 * the document and returns the file name. recuperarDatosListado chooses its joins and extra
 * columns by searching the condition text for column names. RellenarPdf only reads rsQuery, so the
 * query has to run before it.
 */
using System;
using System.Collections;

namespace QUAVALIO
{
    /// <summary>
    /// Holds state between the steps of GenerarPdf: the open Pdf, the file name and the query rows.
    /// Each report run therefore reuses and overwrites these fields.
    /// </summary>
    public class ResumenParcelas:CapaNegocioBase
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("ResumenParcelas");
        
        private string CabTitulo;
        private System.IFormatProvider cultura;
        /// <summary>
        /// Rows returned by EjecutaSelect. Each element is cast to a Hashtable keyed by the column
        /// aliases of the SELECT. It is null until recuperarDatosListado runs.
        /// </summary>
        private ArrayList rsQuery;
        private string CabComunidad;
        private string CabExpediente;
        private string CabPropietario;
        private string CabUsuario;
        private string CabNumParcelas;
        private string CabSupCatastral1;
        private string CabSupRiego1;
        private string CabSupPrecario1;
        private string CabPrecario;

        private string CabNombreMunicipio;
        private string CabParaje;
        private string CabCodigoMunicipio;
        private string CabPoligono;
        private string CabParcela;
        private string CabSubParcela;

        private string CabSupCatastral2;
        private string CabSupRiego2;
        private string CabSupPrecario2;

        private string CabTipoUso;

        /// <summary>
        /// Filled by the constructor with a leading space so it can be passed next to the title to
        /// the header.
        /// </summary>
        private string nombreComunidad="";
        
        private Pdf pdf_documento;
        /// <summary>
        /// Full path in the temporary folder where the PDF is written.
        /// </summary>
        private string file_pdf;
        /// <summary>
        /// Bare file name, which is what GenerarPdf returns to the caller.
        /// </summary>
        private string nameFilePdf;

        public ResumenParcelas()
        {
                        // Captions are read from this XML by key under language "es". The es-ES
                        // culture is later used for every number shown, giving a comma as the
                        // decimal mark and a dot for grouping.
                        string pathXml = "InformeUsuario.xml";
            cultura = new System.Globalization.CultureInfo("es-ES", true);
            string lang = "es";
            // The title is fixed here rather than read from the XML like the other captions.
            CabTitulo = "Resumen Parcelas";
			
			CabComunidad = Utilidades.GetCadenaXml(pathXml, lang, "CabComunidad");
			CabExpediente = Utilidades.GetCadenaXml(pathXml, lang, "CabExpediente");
			CabUsuario = Utilidades.GetCadenaXml(pathXml, lang, "CabUsuario");
			CabPropietario = Utilidades.GetCadenaXml(pathXml, lang, "CabPropietario");
			CabNumParcelas = Utilidades.GetCadenaXml(pathXml, lang, "CabNumParcelas");
			CabSupCatastral1 = Utilidades.GetCadenaXml(pathXml, lang, "CabSupCatastral1");
			CabSupRiego1 = Utilidades.GetCadenaXml(pathXml, lang, "CabSupRiego1");
			CabSupPrecario1 = Utilidades.GetCadenaXml(pathXml, lang, "CabSupPrecario1");

			CabNombreMunicipio = Utilidades.GetCadenaXml(pathXml, lang, "CabNombreMunicipio");
			CabParaje = Utilidades.GetCadenaXml(pathXml, lang, "CabParaje");
			CabCodigoMunicipio = Utilidades.GetCadenaXml(pathXml, lang, "CabCodigoMunicipio");
			CabPoligono = Utilidades.GetCadenaXml(pathXml, lang, "CabPoligono");
			CabParcela = Utilidades.GetCadenaXml(pathXml, lang, "CabParcela");
			CabSubParcela = Utilidades.GetCadenaXml(pathXml, lang, "CabSubParcela");
			CabPrecario = Utilidades.GetCadenaXml(pathXml, lang, "CabPrecario");

			CabNombreMunicipio = Utilidades.GetCadenaXml(pathXml, lang, "CabNombreMunicipio");
			CabParaje = Utilidades.GetCadenaXml(pathXml, lang, "CabParaje");
			CabCodigoMunicipio = Utilidades.GetCadenaXml(pathXml, lang, "CabCodigoMunicipio");
			CabPoligono = Utilidades.GetCadenaXml(pathXml, lang, "CabPoligono");
			CabParcela = Utilidades.GetCadenaXml(pathXml, lang, "CabParcela");
			CabSubParcela = Utilidades.GetCadenaXml(pathXml, lang, "CabSubParcela");

			CabSupCatastral2 = Utilidades.GetCadenaXml(pathXml, lang, "CabSupCatastral2");
			CabSupRiego2 = Utilidades.GetCadenaXml(pathXml, lang, "CabSupRiego2");
			CabSupPrecario2 = Utilidades.GetCadenaXml(pathXml, lang, "CabSupPrecario2");

			CabTipoUso=Utilidades.GetCadenaXml(pathXml, lang, "CabTipoUso");

                        pdf_documento = new Pdf();

			//Recupero el nombre de la comunidad
			Comunidad comunidad=new Comunidad();
			// Building a report object therefore also loads community data, before any PDF work
			// starts.
			comunidad.LoadComunidad();
			nombreComunidad=" "+comunidad.GetNombre();

        }

        private void GenerarNombrePdf(string informe)
        {
            // The name is the report name followed by the day, month, year, an underscore, then
            // hours, minutes and seconds. Two reports started within the same second get the same
            // file name.
            nameFilePdf = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            file_pdf = Utilidades.GetPathTmp() + nameFilePdf;
            _logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
            // Creates the file with landscape pages, which leaves room for the nine-column table.
            pdf_documento.CrearPdfHorizontal(file_pdf);
            _logger.Info("Documento pdf creado en pdf_documento");
        }

        /// <summary>
        /// The where text is passed unchanged to SetWhere and also decides which tables
        /// recuperarDatosListado joins. It must therefore only reference columns reachable through
        /// those joins.
        /// </summary>
        public string GenerarPdf(string where)
        {
            _logger.Debug("GenerarPdf Resumen Parcelas");
            GenerarNombrePdf("ResumenParcelas");

            _logger.Debug("Cabecera");
            //Cabecera
            CabeceraInforme cabecera = new CabeceraInforme();
            // Header content is prepared and attached before AbrirPdf, following the order Pdf is
            // used in here.
            cabecera.GenerateCabecera(this.CabTitulo, this.nombreComunidad, cultura);

            cabecera.setCabeceraTabla();
            pdf_documento.SetHeaderFooter(cabecera);

            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();

            _logger.Debug("Recuperar Datos");
            // Must run before RellenarPdf, which iterates rsQuery.
            recuperarDatosListado(where);
            _logger.Debug("Rellenar Pdf");
            RellenarPdf();

            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();
            _logger.Debug("Devolver nombre de fichero");
            return this.nameFilePdf;
        }

        private void RellenarPdf()
        {
            int tablaElementos1=0;
            double sumaSupCatastral=0; double sumaSupRiego=0; double sumaSupPrecario=0;
            int numParcelas=0;

            _logger.Debug("Creo Tabla RellenarPdf");
            // Nine columns. The widths below add up to 100, so each one reads as a percentage of
            // the table width.
            tablaElementos1 = pdf_documento.CrearTabla(9);
            float[] widths = new float[] { 12f, 6f, 6f, 6f, 20f, 14f, 10f, 20f, 6f };
            pdf_documento.setAnchoDeColumnasTabla(tablaElementos1, widths);
            Hashtable RegistroElementos1;

            //alineación de las celdas
            ArrayList tablaAlign = new ArrayList();
            // One entry per column in table order: the parcel code is left-aligned, the three
            // surfaces are centred, and the rest are left-aligned.
            tablaAlign.Add("izquierda");
            tablaAlign.Add("centro");
            tablaAlign.Add("centro");
            tablaAlign.Add("centro");
            tablaAlign.Add("izquierda");
            tablaAlign.Add("izquierda");
            tablaAlign.Add("izquierda");
            tablaAlign.Add("izquierda");
            tablaAlign.Add("izquierda");
            _logger.Debug("Alineacion Tabla RellenarPdf");
            pdf_documento.SetAlignTabla(tablaElementos1, tablaAlign);

            pdf_documento.SetColorCelda("blanco");
            pdf_documento.SetTamanyoFuenteMedia();
            ArrayList CeldasCabeceraTabla = new ArrayList();
            _logger.Debug("Celdas cabecera RellenarPdf");
            // Header captions follow the same order as the data cells added for each row further
            // down. Each caption is paired with an empty second value.
            CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(CabParcela, ""));
            CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(CabSupCatastral2, ""));
            CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(CabSupRiego2, ""));
            CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(CabSupPrecario2, ""));
            CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(CabPropietario, ""));
            CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(CabParaje, ""));
            CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(CabNombreMunicipio, ""));
            CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(CabUsuario,""));
            CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(CabTipoUso,""));
            _logger.Debug("Creo celdas cabecera RellenarPdf");
            // The header row gets a bottom border; data rows are added without borders.
            pdf_documento.CrearCeldasBordesAbajo(tablaElementos1, CeldasCabeceraTabla);

            _logger.Debug("Antes bucle valores RellenarPdf");
            ArrayList idsParcelas=new ArrayList();
            // With no rows the loop is skipped, and the totals print a count of 0 and surfaces of
            // 0,0000.
            for (int i = 0; i < rsQuery.Count; i++)
            {
                //fila ya contiene los datos
                RegistroElementos1 = (Hashtable)rsQuery[i];
                _logger.Debug("Recuperada fila " + i.ToString() + " RellenarPdf");
                // The surface and id columns must exist in every row. The SELECT built in
                // recuperarDatosListado always includes them.
                double supCat=double.Parse(RegistroElementos1["sup_catastral"].ToString());
                double supRie=double.Parse(RegistroElementos1["sup_riego"].ToString());
                double supPre=double.Parse(RegistroElementos1["sup_precario"].ToString());
                int idparcela=int.Parse(RegistroElementos1["idparcela"].ToString());
            	
                // The joins to uso, usuario or the hydrant tables can return the same parcel more
                // than once. Every row is printed, but each idparcela is added to the totals only
                // once. For example, two rows for parcel 7 with a cadastral surface of 1.5 give a
                // count of 1 and a total of 1,5000.
                if(!idsParcelas.Contains(idparcela))
                {
                	sumaSupCatastral+=supCat;
					sumaSupRiego+=supRie;
					sumaSupPrecario+=supPre;
					numParcelas++;
					//Control de parcelas repetidas
					idsParcelas.Add(idparcela);
				}
                                // The parcel code column shows id_catastro, the same field the
                                // query orders by.
                                string strCat=RegistroElementos1["id_catastro"].ToString();
                pdf_documento.SetTamanyoFuenteMedia();
                _logger.Debug("Antes celdas datos RellenarPdf");
                CeldasCabeceraTabla = new ArrayList();
                CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(strCat));
				// Example: 12345.5 is formatted with the es-ES culture as "12.345,5000".
				CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(supCat.ToString("#,0.0000", cultura)));
				CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(supRie.ToString("#,0.0000", cultura)));
				CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(supPre.ToString("#,0.0000", cultura)));

                // usuario and tipouso hold either real values or the "--" placeholders added by
                // recuperarDatosListado.
                CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(RegistroElementos1["propietario"].ToString()));
                CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(RegistroElementos1["parajenombre"].ToString()));
                CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(RegistroElementos1["muni_parcela"].ToString()));
                CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(RegistroElementos1["usuario"].ToString()));
                CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(RegistroElementos1["tipouso"].ToString()));

                _logger.Debug("Crear celda Datos sin Borde RellenarPdf");
                pdf_documento.CrearCeldasSinBorde(tablaElementos1, CeldasCabeceraTabla);
            } //end for

            _logger.Debug("Cerrando Tabla RellenarPdf");
            pdf_documento.CerrarTabla(tablaElementos1, 1);

			// A four-column table for the totals: a spacer row of blanks, then one labelled value
			// per column.
			int tablaTotales=pdf_documento.CrearTabla(4);

            ///////////////////////////////////////////////////
			//Linea vacía
	        CeldasCabeceraTabla = new ArrayList();
			CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(" "));
			CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(" "));
			CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(" "));
			CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda(" "));
	        pdf_documento.CrearCeldasSinBorde(tablaTotales, CeldasCabeceraTabla);
			///////////////////////////////////////////////////
	        CeldasCabeceraTabla = new ArrayList();
			// The two-argument form pairs a label with its value, like the header captions, which
			// pass an empty value.
			CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda("Número Parcelas ", numParcelas.ToString()));
			CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda("Total Catastral ", sumaSupCatastral.ToString("#,0.0000", cultura)));
			CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda("Total Riego ", sumaSupRiego.ToString("#,0.0000", cultura)));
			CeldasCabeceraTabla.Add(pdf_documento.CrearDatosCelda("Total Precario ", sumaSupPrecario.ToString("#,0.0000", cultura)));
	        pdf_documento.CrearCeldasSinBorde(tablaTotales, CeldasCabeceraTabla);

	        pdf_documento.CerrarTabla(tablaTotales);
	        ///////////////////////////////////////////////////
        }

        private void recuperarDatosListado(string where)
        {
            // DISTINCT applies to the whole selected row. Once user and use columns are appended,
            // one parcel can still produce several rows. The owner's name joins the surnames and
            // name with spaces, and coalesce turns a missing second surname or name into an empty
            // string.
            string SQLselect="distinct parcela.id as idparcela, parcela.id_catastro, parcela.sup_catastral, parcela.sup_riego, parcela.sup_precario, (propietario.apellido1 || ' ' || coalesce(propietario.apellido2,'') || ' ' || coalesce(propietario.nombre,'')) as propietario, paraje.nombre as parajenombre, municipio.nombre as muni_parcela";
            string SQLfrom=" parcela inner join usuario as propietario on parcela.id_usuario_propietario = propietario.id inner join paraje on parcela.id_paraje = paraje.id inner join municipio on parcela.id_municipio = municipio.id ";
            int id;
            bool hayUsos=false;
            bool adicional=false;
            bool unidadGestion=false;
            bool lineaHidraulica=false;
            bool hidrante=false;
            string innerUso="";

            CapaNegocioBase capa=new CapaNegocioBase();

            // Each filter is detected by a plain substring search on the where text, so any
            // occurrence counts. If several user columns appear, the SELECT gets the user columns
            // once per match, and innerUso keeps the last match in the order arrendatario, agua,
            // gastos.
            id=where.IndexOf("id_usuario_arrendatario");
            if(id>-1)
            {
            	adicional=true;
                SQLselect+=",(usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario, uso.tipo as tipouso";
                innerUso=" on uso.id_usuario_arrendatario = usuario.id ";
            }

            id=where.IndexOf("id_usuario_agua");
            if(id>-1)
            {
            	adicional=true;
                SQLselect+=",(usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario, uso.tipo as tipouso";
                innerUso=" on uso.id_usuario_agua = usuario.id ";
            }

            id=where.IndexOf("id_usuario_gastos");
            if(id>-1)
            {
            	adicional=true;
                SQLselect+=",(usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario, uso.tipo as tipouso";
                innerUso=" on uso.id_usuario_gastos = usuario.id ";
            }

            // The unidad gestion, linea hidraulica and hidrante checks only set flags, and all
            // three lead to the same join block.
            id=where.IndexOf("id_unidad_gestion");
            if(id>-1)
            {
            	unidadGestion=true;
            }

            id=where.IndexOf("id_linea_hidraulica");
            if(id>-1)
            {
            	lineaHidraulica=true;
            }

            id=where.IndexOf("idpuntohidrante");
            if(id>-1)
            {
            	hidrante=true;
            }

            ///////////////////////////////////
			if(unidadGestion || lineaHidraulica || hidrante)
			{
    			SQLfrom+=" inner join (rel_hidrante_parcela inner join ";
			    SQLfrom+=" (punto_hidrante inner join ";
			    SQLfrom+=" (secundario_toma  inner join ";
			    SQLfrom+=" (secundario_linea inner join linea_hidraulica on secundario_linea.id_linea_hidraulica = linea_hidraulica.id) ";
			    SQLfrom+=" on secundario_toma.id_secundario_linea = secundario_linea.id) ";
			    SQLfrom+=" on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea) ";
			    SQLfrom+=" on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id "; 
			    SQLfrom+=" ) on parcela.id = rel_hidrante_parcela.idparcela ";
			}
			/////////////////////////////////
            
			id=where.IndexOf("uso.tipo");
			if(id>-1)
			{
				hayUsos=true;
				_logger.Debug("hayUsos IGUAL A TRUE");
			}
            // When adicional is true, uso is joined below together with usuario, so it is left out
            // here to avoid joining it twice.
            if(hayUsos && !adicional)
            {
            	_logger.Debug("ENTRO Y ASIGNO LA TABLA USO AL FROM");
            	SQLfrom+=" inner join (uso inner join uso_activo on uso.id=uso_activo.id_uso) on parcela.id = uso.id_parcela";
            }

            if(adicional)
            {
                // innerUso decides which uso column links the joined usuario row, so the usuario
                // column shows the person named in the filter. Only uses with a uso_activo entry
                // are included.
                SQLfrom+=" inner join (uso inner join uso_activo on uso.id=uso_activo.id_uso inner join usuario"+innerUso+") on parcela.id = uso.id_parcela";
                // The query runs on a new CapaNegocioBase instead of this object's own base. The
                // setters are called before EjecutaSelect, and rows are ordered by id_catastro.
                capa.database.SetSelect(SQLselect);
        	    capa.database.SetFrom(SQLfrom);
        	    capa.database.SetWhere(where);
        	    capa.database.SetOrderBy("id_catastro");
        	    rsQuery = capa.database.EjecutaSelect(); //EJECUTO QUERY
            }
            else
            {
            	if(hayUsos)
            	{
	            	// Without a user filter, placeholder columns keep the usuario and tipouso keys
	            	// present in every row, because RellenarPdf reads them unconditionally. supuso
	            	// is not read by RellenarPdf.
	            	SQLselect+=",'--' as usuario, uso.tipo as tipouso, 0 as supuso";
	            }
	            else
            	{
	            	// Without a use join, uso.tipo is not available, so tipouso is also a
	            	// placeholder.
	            	SQLselect+=",'--' as usuario, '--' as tipouso, 0 as supuso";
	            }
                capa.database.SetSelect(SQLselect);
        	    capa.database.SetFrom(SQLfrom);
        	    capa.database.SetWhere(where);
        	    capa.database.SetOrderBy("id_catastro");
        	    rsQuery = capa.database.EjecutaSelect(); //EJECUTO QUERY
            }
            

        }
    }//end class
}
