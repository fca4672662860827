/*
 * Remote object that exposes the readings of hydrant counters through SOAP-annotated methods. It
 * covers loading, creating, updating and deleting by id, consumption queries, the highest meter
 * value, date shifts, removal of each counter's latest reading, and import from an Excel sheet.
 * The single-record methods each build a fresh LecturaPuntoHidrante, load it where an id is given,
 * and return either the entity or its GetError() result, so callers receive an Object of either
 * kind. The import saves one reading per named hydrant that has an active counter and writes a
 * status row per sheet line to a PDF report, whose file name it returns. The PDF handler and file
 * names live in instance fields, so within one import the report must be created, filled and then
 * closed in that order.
 */
using System;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Collections;
using System.Runtime.Remoting.Metadata;
using System.IO;
using QUAVALIO;
using OfficeOpenXml;

namespace QUAVALIO
{
    //Objeto remoto LecturaPuntoHidranteManager
    [SoapType(XmlNamespace = "uri:LecturaPuntoHidranteManager")] //necesario para acceso a atributos en vez de elementos
    public class LecturaPuntoHidranteManager : MarshalByRefObject	// herencia para acceso remoto y toda esta clase ser tratada como un objeto
    {
        // Variables para generar documento con el estado de la importación del Excel.
        private Pdf pdf_document;      // Manejador de PDF.
        /// <summary>
        /// Set together with pdf_document by GenerarNombrePDF: file_pdf is the full path under the
        /// temporary folder, and nameFilePdf is the bare name that the import hands back to the
        /// caller.
        /// </summary>
        private String file_pdf;      // Documento Salida PDF.
        private String nameFilePdf;
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("LecturaPuntoHidranteManager");
        public LecturaPuntoHidranteManager()	// constructor vacio
        {
        }

        //Anotacion o atributo para marcar las operaciones que puede proporcionar el método, p.e. versiones de la llamada
        [SoapMethod(SoapAction = "uri:LecturaPuntoHidranteManager/LoadLecturaPuntoHidrante")]
        public Object LoadLecturaPuntoHidrante(int id) // metodo para cargar por id
        {
            // A failed load still returns something, namely GetError() from the same instance, so
            // the caller must check the returned type to tell an entity from an error.
            LecturaPuntoHidrante Constr = new LecturaPuntoHidrante();
            if (Constr.LoadLecturaPuntoHidrante(id))
            {
                return Constr;
            }
            else
            {
                return Constr.GetError();
            }

        }

        [SoapMethod(SoapAction = "uri:LecturaPuntoHidranteManager/UpdateLecturaPuntoHidrante")]
        public Object UpdateLecturaPuntoHidrante(int id_lectura, int id_contador, string Fecha, string Lectura)
        {
            LecturaPuntoHidrante Constr = new LecturaPuntoHidrante();
            // The record must exist first; when the load fails the save is never attempted, and
            // the shared fallback below returns the load error.
            if (Constr.LoadLecturaPuntoHidrante(id_lectura))
            {
                // Empty Fecha or Lectura strings leave the loaded values untouched, so a caller
                // can change only the counter, or the counter plus one of the two fields.
                Constr=InsertarSet(Constr,id_contador,Fecha,Lectura);
                if (Constr.SaveLecturaPuntoHidrante()) 
                {
                    return Constr;
                }
            }
            // Reached both when the load fails and when the save fails.
            return Constr.GetError();
        }

        [SoapMethod(SoapAction = "uri:LecturaPuntoHidranteManager/DeleteLecturaPuntoHidrante")]
        public Boolean DeleteLecturaPuntoHidrante(int id)
        {
            LecturaPuntoHidrante Constr = new LecturaPuntoHidrante();
            // A missing id yields false without touching the database, which is the same answer as
            // a failed delete.
            if (Constr.LoadLecturaPuntoHidrante(id))
            {
                return Constr.DeleteLecturaPuntoHidrante();
            }
            else
                return false;

        }

        /*AL final utilizo un metodo para insertar...ya que lo tengo que hacer de dos formas. Una la de actualizar recibiendo un id y despues tengo que crear
         la lectura */

        [SoapMethod(SoapAction = "uri:LecturaPuntoHidranteManager/SaveLecturaPuntoHidrante")]
        public Object SaveLecturaPuntoHidrante(int id_contador, string Fecha, string Lectura)
        {
            LecturaPuntoHidrante Constr = new LecturaPuntoHidrante();

            // This uses the same setter path as the update, but on an unloaded object, so an empty
            // Fecha or Lectura leaves that field at whatever the new entity starts with.
            Constr=InsertarSet(Constr,id_contador,Fecha,Lectura);
            if (Constr.SaveLecturaPuntoHidrante())
            {
                return Constr;
            }
            else
                return Constr.GetError();

        }

        /// <summary>
        /// Shared by update, create and the Excel import. The counter is always set, but the date
        /// and reading are parsed only when their strings are non-empty: DateTime.Parse uses the
        /// current culture and Int64.Parse accepts integers only. For example, "1250" sets 1250,
        /// while "" skips the call. The same instance is modified and returned.
        /// </summary>
        private LecturaPuntoHidrante InsertarSet(LecturaPuntoHidrante obj_lectura, int id_contador, string Fecha, string Lectura) 
        {
            obj_lectura.SetContador(id_contador);
            if (Fecha.Length > 0)
            {
                obj_lectura.SetFecha(DateTime.Parse(Fecha));
            }
            if (Lectura.Length > 0)
            {
                obj_lectura.SetLecturaContador(Int64.Parse(Lectura));
            }
            return obj_lectura;
        }

        [SoapMethod(SoapAction = "uri:LecturaPuntoHidranteManager/GetConsumosUsos")]
        public Object GetConsumosUsos(int id)
        {
            LecturaPuntoHidrante Constr = new LecturaPuntoHidrante();
            // Consumption is computed only for a reading that loads; otherwise the load error is
            // returned.
            if (Constr.LoadLecturaPuntoHidrante(id))
            {
                return Constr.GetConsumosUsos();
            }
            else
                return Constr.GetError();
        }
        
        [SoapMethod(SoapAction = "uri:LecturaPuntoHidranteManager/GetUltimaLecturaContadorPH")]
        public ArrayList GetUltimaLecturaContadorPH(int idContadorPuntoHidrante)
        {
            // Builds the query through the generic data layer: the highest lectura_contador value
            // among one counter's rows. That is the largest meter value, not the latest by date or
            // by reading number. The row list from EjecutaSelect is returned as is.
            CapaNegocioBase Constr = new CapaNegocioBase();
            Constr.database.SetSelect("max(lectura_contador)");
            Constr.database.SetFrom("lectura_punto_hidrante", "", "");
            Constr.database.SetWhere("id_contador_punto_hidrante = " + idContadorPuntoHidrante);

            ArrayList options = Constr.database.EjecutaSelect();
            return options;
        }

        [SoapMethod(SoapAction = "uri:LecturaPuntoHidranteManager/CambiarFecha")]
        public Boolean CambiarFecha(string fechaVieja, string fechaNueva)
        {
            LecturaPuntoHidrante Constr = new LecturaPuntoHidrante();
            // The date change itself lives in LecturaPuntoHidrante; this wrapper only passes on
            // its result as a Boolean.
            if (Constr.CambiarFecha(fechaVieja, fechaNueva))
                return true;
            else
                return false;
        }

        [SoapMethod(SoapAction="uri:LecturaPuntoHidranteManager/BorrarUltimaLectura")]
        public Boolean BorrarUltimaLectura()
        {
            // Picks, per counter, the row with the highest numero_lectura and deletes it only when
            // that number is above 1, so every counter keeps its first reading. For example, a
            // counter with readings 1, 2 and 3 loses reading 3, while a counter with only reading
            // 1 loses nothing.
            string sql = "id in (SELECT id FROM lectura_punto_hidrante WHERE (id_contador_punto_hidrante,numero_lectura) in (";
            sql+=" SELECT id_contador_punto_hidrante, max(numero_lectura) as maxi FROM lectura_punto_hidrante GROUP BY id_contador_punto_hidrante order by id_contador_punto_hidrante)";
            sql+=" AND numero_lectura > 1)";
            
            CapaNegocioBase dbDel = new CapaNegocioBase();         

            dbDel.database.SetDelete("lectura_punto_hidrante");
            dbDel.database.SetWhere(sql);
            int resultado = dbDel.database.EjecutaDelete();

            // Only -1 from EjecutaDelete counts as failure, so zero deleted rows still returns
            // true.
            if (resultado  == -1)
            {
                return false;
            }
            else
                return true;
        }

        /* NUEVO METODO IMPORTAR LECTURAS XLS */
        [SoapMethod(SoapAction = "uri:LecturaPuntoHidranteManager/ImportarLecturasPuntoHidranteXLS")]
        public string ImportarLecturasPuntoHidranteXLS(String xlsFile)
        {
            _logger.Info("Entro en ImportarLecturasPuntoHidranteXLS");
            int contNoImportados = 0;
            int contGrabados = 0;
            String hidrantesNoImportados = "";
            // The uploaded name is appended to the upload folder and checked below before the file
            // is opened. The PDF is created next, before any branch, because every exit path
            // writes to pdf_document and closes it.
            string filePath = Utilidades.GetPathUPLOAD() + xlsFile;
            //El nombre del fichero será Informe(dia mes año hora minutos segundos).pdf
            GenerarNombrePDF("Informe Importacion");
            _logger.Debug("Recupero el fichero XLS " + filePath);
            // Holds the table id returned by whichever table-building helper runs; every later row
            // and close call needs it.
            int idTablaPdf;
            // Rejects names that resolve outside the upload folder, such as one climbing up with
            // "..". The report then holds only a one-cell error table, and its name is returned
            // just as on success.
            if (!EstaDentroDeDirectorio(Utilidades.GetPathUPLOAD(), filePath))
            {
                _logger.Info("El fichero XLS no esta en el directorio de carga " + filePath);
                idTablaPdf = ErrorDocumentoXLS("No existe el fichero XLS en el directorio de carga");
                pdf_document.CerrarTabla(idTablaPdf);
                pdf_document.CerrarPdf();
                return nameFilePdf;
            }
            // Exists is only logged; the package is opened whatever it reports.
            FileInfo existingFile = new FileInfo(filePath);
            _logger.Debug("Existe el fichero " + existingFile.Exists);
            ExcelPackage package = new ExcelPackage(existingFile);
            ExcelWorkbook workBook = package.Workbook;
            if (workBook != null)
            {
                if (workBook.Worksheets.Count > 0)
                {
                    //Antes del bucle tengo que crear el PDF.
                    idTablaPdf = TablaEstadoHidrante();
                    // Primera hoja car el construtor empieza en 1 no en 0
                    ExcelWorksheet currentWorksheet = workBook.Worksheets[1];
                    // Antes de bucle for
                    _logger.Debug("Numero de Columnas de la hoja Excel de importación " + (currentWorksheet.Dimension != null ? currentWorksheet.Dimension.End.Column : 0));
                    // Dimension is null on an empty sheet. With no data, or fewer than two used
                    // columns, the loop is skipped and the report table holds only its header row.
                    if (currentWorksheet.Dimension != null && currentWorksheet.Dimension.End.Column >= 2)
                    {
                        _logger.Debug("Fila Inicial " + currentWorksheet.Dimension.Start.Row + " Fila Final " + currentWorksheet.Dimension.End.Row);
                        // The first used row is treated as a header and skipped. Column 1 holds
                        // the hydrant name and column 3 the reading; column 2 is not read.
                        for (int workSheetRow = currentWorksheet.Dimension.Start.Row + 1; workSheetRow <= currentWorksheet.Dimension.End.Row; workSheetRow++)
                        {
                            _logger.Debug("Comienzo Bucle en fila " + workSheetRow);
                            Object nombreHidrante = currentWorksheet.Cells[workSheetRow, 1].Value;
                            Object lecturaHidrante = currentWorksheet.Cells[workSheetRow, 3].Value;

                            // Each row ends in one of these outcomes: saved, save or parse
                            // failure, unknown hydrant, missing name, missing reading, or no
                            // active counter. All but the last are written to the PDF through
                            // RellenarEstadoHidrante.
                            if (lecturaHidrante != null)
                            {
                                _logger.Debug("Lectura Hidrante " + lecturaHidrante);
                                PuntoHidrante objHidrante = new PuntoHidrante();
                                int idContadorActivo = 0;
                                if (nombreHidrante != null)
                                {// Es obligatorio el identificador de Hidrante en el caso de que no tengamos hidrante en la primera columna de fila 
                                    // incrementaríamos error y pasaría a la siguiente fila para insertar.
                                    _logger.Debug("Nombre Hidrante " + Convert.ToString(nombreHidrante));
                                    // The hydrant is looked up by the text of column 1; a failed
                                    // lookup is reported as a hydrant that does not exist.
                                    if (objHidrante.LoadPuntoHidranteByName(Convert.ToString(nombreHidrante)))
                                    {
                                        // Nombre Hidrante recogemos el identificador
                                        _logger.Debug("Hidrante recuperado por el nombre "+ nombreHidrante);
                                        // Only the currently active counter receives the reading;
                                        // null means the hydrant has none.
                                        ContadorPuntoHidrante objContador = objHidrante.GetContadorActivo();
                                        //recuperar contador activo y poner un condicional para ver si esta activo
                                        if (!(objContador == null))
                                        {
                                            _logger.Debug("Contador Activo Recuperado ");
                                            idContadorActivo = (int)objContador.GetId();
                                            
                                            _logger.Debug("Identificador Contador "+ idContadorActivo);
                                            LecturaPuntoHidrante objLecturaHidrante = new LecturaPuntoHidrante();
                                            // A numeric cell comes back as a double and is checked
                                            // as text, so a value with decimals or a
                                            // culture-specific separator is reported as not
                                            // imported.
                                            string strLectura = Convert.ToString(lecturaHidrante);
                                            long lecturaEntera;
                                            // Validating here guarantees that the Int64.Parse
                                            // inside InsertarSet cannot throw for this text.
                                            if (!Int64.TryParse(strLectura, out lecturaEntera))
                                            {
                                                _logger.Debug("Lectura " + Convert.ToString(nombreHidrante) + " no grabada ");
                                                contNoImportados += 1;
                                                hidrantesNoImportados = hidrantesNoImportados + Convert.ToString(nombreHidrante) + ";";
                                                RellenarEstadoHidrante(idTablaPdf, Convert.ToString(nombreHidrante), true, false);
                                                // continue skips the save, so the row is counted
                                                // once and reported with the same status as a failed
                                                // save.
                                                continue;
                                            }
                                            // The reading is dated today, not with a date from the
                                            // sheet. ToShortDateString formats it in the current
                                            // culture and InsertarSet parses it back with that
                                            // culture, so the time of day is dropped.
                                            DateTime ahora = DateTime.Now;
                                            string fecha=ahora.ToShortDateString();

                                            _logger.Debug("Antes de Insertar lectura ");
                                            objLecturaHidrante = InsertarSet(objLecturaHidrante, idContadorActivo, fecha, strLectura);
                                            _logger.Debug("Insertar Lectura nueva ");
                                            // Each row is saved on its own, so a failure here
                                            // affects only this row and the loop goes on.
                                            if (!objLecturaHidrante.SaveLecturaPuntoHidrante())
                                            {
                                                _logger.Debug("Lectura "+ Convert.ToString(nombreHidrante) +" no grabada ");
                                                contNoImportados += 1;
                                                hidrantesNoImportados = hidrantesNoImportados + Convert.ToString(nombreHidrante) + ";";
                                                RellenarEstadoHidrante(idTablaPdf, Convert.ToString(nombreHidrante), true, false);
                                            }
                                            else
                                            {
                                                _logger.Debug("Lectura " + Convert.ToString(nombreHidrante) + " grabada correctamente ");
                                                contGrabados += 1;
                                                RellenarEstadoHidrante(idTablaPdf, Convert.ToString(nombreHidrante), false, false);
                                            }
                                        }
                                        else
                                        {
                                            // Unlike the other outcomes, a hydrant without an
                                            // active counter is only logged and gets no row in the
                                            // PDF report.
                                            _logger.Debug("No tiene contador activo Hidrante " + Convert.ToString(nombreHidrante));
                                        }
                                    }
                                    else
                                    {
                                        RellenarEstadoHidrante(idTablaPdf, Convert.ToString(nombreHidrante), false, true);
                                    }
                                }
                                else
                                {
                                    _logger.Debug("Esta celda no se ha recuperado valor de hidrante 1");
                                    // A reading with no hydrant name is reported under a fixed
                                    // label, with the same flags as an unknown hydrant.
                                    RellenarEstadoHidrante(idTablaPdf, "Celda Sin Hidrante", false, true);
                                }
                            }
                            else
                            {
                                // An empty reading cell gives the "No tiene Lectura" status, with
                                // or without a name.
                                if (nombreHidrante != null)
                                {
                                    RellenarEstadoHidrante(idTablaPdf, Convert.ToString(nombreHidrante), true, true);
                                }
                                else
                                {
                                    RellenarEstadoHidrante(idTablaPdf, "Celda Sin Hidrante", true, true);
                                }
                            }
                        }
                        // Closed only after every row has been added, since rows are appended to
                        // this open table.
                        pdf_document.CerrarTabla(idTablaPdf);
                    }
                    else
                    { 
                        //Si no hay datos cerramos el PDF
                        pdf_document.CerrarTabla(idTablaPdf);
                    }
                }
                else
                {
                    _logger.Info("No hay Wooksheet");                    
                    // An empty Worksheets collection gives a one-cell error table instead of the
                    // status table.
                    idTablaPdf = ErrorDocumentoXLS("No hay Libro en el documento XLS");
                    pdf_document.CerrarTabla(idTablaPdf);
                }
            }
            else 
            {
                _logger.Info("No hay Wookbook");
                // With no workbook, the message written is the same as for a path outside the
                // upload folder.
                idTablaPdf = ErrorDocumentoXLS("No existe el fichero XLS en el directorio de carga");
                pdf_document.CerrarTabla(idTablaPdf);
            }
            //Cerramos el Documento PDF.
            pdf_document.CerrarPdf();
            // The bare file name is returned; the file itself sits under the temporary folder
            // chosen in GenerarNombrePDF.
            return nameFilePdf; //Devolvemos el nombre del pdf
        }

        private static bool EstaDentroDeDirectorio(string directorioBase, string ruta)
        {
            string baseCompleta = Path.GetFullPath(String.IsNullOrEmpty(directorioBase) ? "." : directorioBase);
            bool terminaEnSeparador = String.IsNullOrEmpty(directorioBase)
                || directorioBase.EndsWith(Path.DirectorySeparatorChar.ToString())
                || directorioBase.EndsWith(Path.AltDirectorySeparatorChar.ToString());
            if (terminaEnSeparador && !baseCompleta.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseCompleta += Path.DirectorySeparatorChar;
            }
            string rutaCompleta = Path.GetFullPath(ruta);
            return rutaCompleta.Length > baseCompleta.Length
                && rutaCompleta.StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }

        private void GenerarNombrePDF(string informe)
        {
            // The name is the given prefix, then day, month, four-digit year, an underscore and
            // 24-hour time down to seconds, then .pdf. No separator is added between the prefix
            // and the timestamp.
            nameFilePdf = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            file_pdf = Utilidades.GetPathTmp() + nameFilePdf;
            _logger.Info("Ya genero el nombre y antes de generar documento pdf "+ file_pdf);

            pdf_document = new Pdf();
            // Creates the file at once; AbrirPdf is called later by whichever table helper runs
            // first.
            pdf_document.CrearPdf(file_pdf);
            _logger.Info("inicializado documento pdf");
        }

        /// <summary>
        /// Opens the document and builds a one-column table with a single message cell; the caller
        /// then closes both the table and the PDF.
        /// </summary>
        private Int32 ErrorDocumentoXLS(string textoErrorDocumentoPDF)
        {
            pdf_document.AbrirPdf();
            int idTablaXLS = 0;
            //Creamos una tabla para el XLS en el pdf
            idTablaXLS = pdf_document.CrearTabla(1);
            ArrayList datos = new ArrayList();
            //Indicamos los datos del XLS
            datos.Add(pdf_document.CrearDatosCelda(textoErrorDocumentoPDF, ""));
            pdf_document.CrearCeldasBordesAbajo(idTablaXLS, datos);
            return idTablaXLS;
        }

        /// <summary>
        /// Opens the document and builds the three-column status table with its header row. Widths
        /// of 50, 25 and 25 give the name half the row and each status column a quarter. Alignment,
        /// cell colour and the medium font are set before the header cells are written.
        /// </summary>
        private Int32 TablaEstadoHidrante()
        {
            pdf_document.AbrirPdf();
            int idTablaXLS = 0;
            //Creamos una tabla para el XLS en el pdf
            idTablaXLS = pdf_document.CrearTabla(3);
            //Creamos las cabeceras del PDF
            float[] widths = new float[] { 50.0F, 25.0F, 25.0F };
            pdf_document.setAnchoDeColumnasTabla(idTablaXLS, widths);
            ArrayList align = new ArrayList();
            align.Add("izquierda");
            align.Add("centro");
            align.Add("centro");
            pdf_document.SetAlignTabla(idTablaXLS, align);
            pdf_document.SetColorCelda("blanco");
            pdf_document.SetTamanyoFuenteMedia();
            ArrayList columnas = new ArrayList();
            columnas.Add(pdf_document.CrearDatosCelda("Nombre Hidrante",""));
            columnas.Add(pdf_document.CrearDatosCelda("Bien Importado", ""));
            columnas.Add(pdf_document.CrearDatosCelda("Error al Importar", ""));
            _logger.Debug("Creo celdas cabecera RellenarPdf");
            pdf_document.CrearCeldasBordesAbajo(idTablaXLS, columnas);
            return idTablaXLS;//Devolvemos
        }

        /// <summary>
        /// Maps the two flags to the status columns. (false,false) puts "Bien grabada Lectura" in
        /// the second column, (true,false) gives "Fallo al grabar Lectura", and (true,true) gives
        /// "No tiene Lectura". For (false,true), the first block fills the second column, then the
        /// second block clears it and writes "No Existe Hidrante". Unused columns hold a single
        /// space.
        /// </summary>
        private void RellenarEstadoHidrante(int idTabla,String nombreHidrante, Boolean errorLectura, Boolean noExiste) 
        {
            ArrayList datos = new ArrayList();
            string colExacta =" ";
            string colError = " ";
            if (errorLectura)
            {
                if (noExiste)
                {
                    colError = "No tiene Lectura";
                }
                else 
                {
                    colError = "Fallo al grabar Lectura";
                }
            }
            else 
            {
                colExacta = "Bien grabada Lectura";
            }
            if (noExiste)
            {
                if (!errorLectura)
                {
                    colError = "No Existe Hidrante";
                    colExacta = " ";
                }
                    
            }
            // Uses the single-argument CrearDatosCelda overload, and the cells are drawn without
            // borders, unlike the header built with CrearCeldasBordesAbajo.
            datos.Add(pdf_document.CrearDatosCelda(nombreHidrante));
            datos.Add(pdf_document.CrearDatosCelda(colExacta));
            datos.Add(pdf_document.CrearDatosCelda(colError));
            pdf_document.CrearCeldasSinBorde(idTabla, datos);
                
        }
        
    }		// fin de la definicion de la clase	
}
