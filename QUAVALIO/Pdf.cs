using System;
using System.IO;
using System.Collections;
using log4net;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace QUAVALIO
{
    /// <summary>
    /// Esta clase se encarga de generar pdf's 
    /// </summary>
    public class Pdf
    {
        iTextSharp.text.Document documento;
        PdfWriter escritor;

        // Guarda los alineamientos de cada celda de la tabla
        private ArrayList array_align_tablas;

        // Guarda las tablas del documento
        private ArrayList array_tablas;

        private BaseColor ColorBorde;
        private BaseColor ColorBlanco;
        private BaseColor ColorRelleno;
        public void SetTamanyoFuente(int tam)
        {
            tamanyo_fuente = tam;
        }
        public void SetLeftPaddingCell(float tam)
        {
            leftPaddingCell = tam;
        }

        public void SetTamanyoFuenteGrande()
        {
            tamanyo_fuente = 10;
        }
        public void SetTamanyoFuenteMedia()
        {
            tamanyo_fuente = 9;
        }
        public void SetTamanyoFuentePeque()
        {
            tamanyo_fuente = 8;
        }

        private int tamanyo_fuente = 9;
        private float leftPaddingCell = 0;
        // The file the writer writes to: iTextSharp.LGPLv2.Core's Document.Close leaves it open.
        private FileStream flujo;
        private static readonly ILog _logger = LogManager.GetLogger("UtilidadesPDF");
        public Pdf()
        {
            array_tablas = new ArrayList();
            array_align_tablas = new ArrayList();

            ColorBorde = BaseColor.Black;
            ColorBlanco = BaseColor.White;
            ColorRelleno = BaseColor.White;
        }

        /// <summary>
        /// Este metodo sirve para crear el pdf con margenes para las cabeceras
        /// </summary>
        /// <param name="nombre_fichero"></param>
        /// <param name="izd"></param>
        /// <param name="arr"></param>
        /// <param name="der"></param>
        /// <param name="abj"></param>
        public void CrearPdfConMargenes(string nombre_fichero, float izd, float arr, float der, float abj)
        {
            //Generamos el documento en A4
            documento = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, izd, arr, der, abj);
            //creamos el escritor del documento "con el fichero donde se escribira
            try
            {
                // If the file cannot be opened, the failure is only printed to the console and
                // escritor stays null. Later calls to AbrirPdf, SetHeaderFooter or CerrarTabla
                // then fail instead.
                escritor = PdfWriter.GetInstance(documento, flujo = new FileStream(nombre_fichero, System.IO.FileMode.Create));
            }
            catch
            {
                Console.WriteLine("Error al abrir el archivo");
            }

        }


        /// <summary>
        /// Este metodo crea el pdf del tamaño que tu quieras
        /// </summary>
        /// <param name="nombre_fichero"></param>
        public void CrearPdf(String nombre_fichero, float ancho, float alto)
        {
            // The size is in points, at 72 per inch. Margins are fixed at 14 points on every side.
            Rectangle tamanyoFolio = new iTextSharp.text.Rectangle(ancho, alto);

            //Generamos el documento con el tamaño indicado
            documento = new iTextSharp.text.Document(tamanyoFolio, 14, 14, 14, 14);

            //creamos el escritor del documento "con el fichero donde se escribira

            try
            {
                escritor = PdfWriter.GetInstance(documento, flujo = new FileStream(nombre_fichero, System.IO.FileMode.Create));
            }
            catch
            {
                Console.WriteLine("Error al abrir el archivo");
            }
        }

        /// <summary>
        /// Metodo que crear un pdf con un fichero si no tiene ningún tamaño asume que va 
        /// ser un fichero ir en vertical y ser de tamaño A4
        /// </summary>
        /// <param name="nombre_fichero">String nombre del fichero</param>
        public void CrearPdf(String nombre_fichero)
        {
            //Generamos el documento en A4
            documento = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);

            //creamos el escritor del documento "borrando el fichero si existe"

            try
            {
                escritor = PdfWriter.GetInstance(documento, flujo = new FileStream(nombre_fichero, System.IO.FileMode.Create));
            }

            catch
            {
                Console.WriteLine("Error al abrir el archivo");
            }
        }

        /// <summary>
        /// Metodo que crea un pdf si no tiene ningun tamaño  asume que va ser un
        /// fichero de tamaño A4 en orientación horizontal
        /// </summary>
        /// <param name="nombre_fichero">String nombre del fichero</param>
        public void CrearPdfHorizontal(String nombre_fichero)
        {
            //Generamos el documento en A4
            documento = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4.Rotate());

            //creamos el escritor del documento "con el fichero donde se escribira

            try
            {
                escritor = PdfWriter.GetInstance(documento, flujo = new FileStream(nombre_fichero, System.IO.FileMode.Create));
            }
            catch
            {
                Console.WriteLine("Error al abrir el archivo");
            }
        }

        /// <summary>
        /// Método que abre el fichero pdf
        /// </summary>
        public void AbrirPdf()
        {
            // Create a PDF with one of the CrearPdf methods first, or documento is null. Tables
            // can only be added between AbrirPdf and CerrarPdf.
            documento.Open();
        }

        /// <summary>
        /// Método que cierra el fichero pdf
        /// </summary>
        public void CerrarPdf()
        {
            // Closing the document also completes the output file that was opened with
            // FileMode.Create.
            documento.Close();
            if (flujo != null) flujo.Close();
        }
        /// <summary>
        /// Añade el objeto iTextSharp.text.pdf.IPdfPageEvent la interface que implementa
        /// el control de estar encima de las imagenesP
        /// </summary>
        public void SetHeaderFooter(IPdfPageEvent itsEvent)
        {
            // This must be called before AbrirPdf for the event to run on the first page.
            escritor.PageEvent = itsEvent;
        }

        /// <summary>
        /// Esta método sirve para asignar a cada celda de una tabla con un alineamiento a las celdas
        /// Cada celda puede tener el alineamiento que quiera 
        /// </summary>
        /// <param name="id_tabla"></param>
        /// <param name="align_tabla"></param>
        public void SetAlignTabla(int id_tabla, ArrayList align_tabla)
        {
            // This only replaces an existing entry, so the id must come from CrearTabla on this
            // same instance.
            array_align_tablas[id_tabla] = align_tabla;
        }

        /// <summary>
        /// Metodo para crear una tabla el metodo devuelve un identificador de tabla
        /// que es necesario para asignar las celdas a la tabla escogida
        /// </summary>
        /// <param name="numero_columnas">int numero de columnas que tiene la tabla</param>
        /// <returns>int devuelve un entero que es el identificador de la tabla</returns>
        public Int32 CrearTabla(int numero_columnas)
        {

            _logger.Debug("Creo tabla con numero de columnas " + numero_columnas);
            //crear tabla con x columnas			
            iTextSharp.text.pdf.PdfPTable tabla = new iTextSharp.text.pdf.PdfPTable(numero_columnas);

            // The table spans the full width between the page margins. The widths given to
            // setAnchoDeColumnasTabla are therefore relative shares, not absolute sizes.
            tabla.WidthPercentage = 100;

            // La tabla llevara por defecto aliniamiento a la izquierda
            ArrayList align_tabla = new ArrayList();
            for (int i = 0; i < numero_columnas; i++)
            {
                // New tables default every column to "izquierda". SetAlignTabla replaces the whole
                // list for a table, so any list passed there needs one entry per column.
                align_tabla.Add("izquierda");
            }
            array_align_tablas.Add(align_tabla);
            _logger.Debug("Tabla generada y añadida al arrayList de tablas");
            // ArrayList.Add returns the index of the new element, and that index is the table id.
            // Alignments are added to array_align_tablas at the same step, so both lists share
            // indices. Tables are never removed, which keeps ids stable for the life of this
            // object.
            return (array_tablas.Add(tabla));
        }

        /// <summary>
        /// Método que cierra una tabla y la escribe en el documento
        /// </summary>
        /// <param name="id_tabla">int identificador de la tabla que se esta utilizando</param>
        /// <param name="nRowsCabecera">int numero de filas de cabecera</param>
        public void CerrarTabla(int id_tabla, int nRowsCabecera)
        {
            // An id of -1 is treated as "no table" and nothing is written. Any other id must be a
            // valid index.
            if (id_tabla != -1)
            {
                iTextSharp.text.pdf.PdfPTable tabla = (iTextSharp.text.pdf.PdfPTable)array_tablas[id_tabla];
                // The first nRowsCabecera rows are repeated at the top of each page when the table
                // is split across pages.
                tabla.HeaderRows = nRowsCabecera;
                documento.Add(tabla);
                // The writer is set to a very large space-to-character ratio after the table is
                // written, so later justified text stretches spaces rather than letter spacing.
                // The setting belongs to the writer and stays in effect for everything written
                // afterwards.
                escritor.SpaceCharRatio = 10000000;
            }
        }

        /// <summary>
        /// Método que cierra una tabla y la escribe en el documento
        /// </summary>
        /// <param name="id_tabla">int identificador de la tabla que se esta utilizando</param>
        public void CerrarTabla(int id_tabla)
        {
            if (id_tabla != -1)
            {
                iTextSharp.text.pdf.PdfPTable tabla = (iTextSharp.text.pdf.PdfPTable)array_tablas[id_tabla];
                // This overload always adds 10 points of space after the table.
                // CerrarTablaSinEspacio adds none.
                tabla.SpacingAfter = 10;
                documento.Add(tabla);
                escritor.SpaceCharRatio = 10000000;
            }
        }

        public void CerrarTabla(int id_tabla, float espacio)
        {
            if (id_tabla != -1)
            {
                iTextSharp.text.pdf.PdfPTable tabla = (iTextSharp.text.pdf.PdfPTable)array_tablas[id_tabla];
                tabla.SpacingBefore = espacio;
                tabla.SpacingAfter = espacio;
                documento.Add(tabla);
                escritor.SpaceCharRatio = 10000000;

            }
        }

        public iTextSharp.text.Font GetFontNormal()
        {
            iTextSharp.text.Font fuente = iTextSharp.text.FontFactory.GetFont("Times-Roman", tamanyo_fuente, iTextSharp.text.Font.NORMAL, new iTextSharp.text.BaseColor(0, 0, 0));

            return fuente;
        }
        public iTextSharp.text.Font GetFontNormalBold()
        {
            iTextSharp.text.Font fuente = iTextSharp.text.FontFactory.GetFont("Times-Roman", tamanyo_fuente, iTextSharp.text.Font.BOLD, new iTextSharp.text.BaseColor(0, 0, 0));
            return fuente;
        }

        public iTextSharp.text.pdf.PdfPTable GetTabla(int id_tabla)
        {

            // For an id of -1 this returns null, so callers must handle a null table.
            iTextSharp.text.pdf.PdfPTable tabla = null;
            if (id_tabla != -1)
            {
                _logger.Info("Recupero tabla PDFPTable para devolverla " + id_tabla);
                tabla = (iTextSharp.text.pdf.PdfPTable)array_tablas[id_tabla];
                

            }
            _logger.Info("devuelvo tabla PDFPTable");
            return tabla;


        }
        public void CerrarTablaSinEspacio(int id_tabla)
        {
            if (id_tabla != -1)
            {
                iTextSharp.text.pdf.PdfPTable tabla = (iTextSharp.text.pdf.PdfPTable)array_tablas[id_tabla];
                documento.Add(tabla);
                escritor.SpaceCharRatio = 10000000;
            }
        }
        /// <summary>
        /// Metodo que crea una nueva página 
        /// </summary>
        public void NuevaPagina()
        {
            // The library ignores NewPage when the current page is still empty.
            documento.NewPage();
        }
        /// <summary>
        /// Método que crea una nueva página en blanco
        /// </summary>
        public void NuevaPaginaBlanco()
        {
            // An empty chunk gives the current page content, so a NuevaPagina call that follows
            // still produces a page. Without it, that page break would be skipped.
            documento.Add(new iTextSharp.text.Chunk());

        }

        /// <summary>
        /// Método que te permite fijar el alto de todas las celdas de la tabla que estes 
        /// manejando es útil por ejemplo se quiere un informe que tenga todas las celdas
        /// de un alto especifico para dibujar o poner que se yo
        /// </summary>
        /// <param name="id_tabla">int identificador de la tabla</param>
        /// <param name="alto">float el alto en floating point</param>
        public void setAltoCeldaDefectoTabla(int id_tabla, float alto)
        {
            iTextSharp.text.pdf.PdfPTable tabla = (iTextSharp.text.pdf.PdfPTable)array_tablas[id_tabla];
            _logger.Debug("Asigno el alto de la celda");
            tabla.DefaultCell.FixedHeight = alto;
        }

        /// <summary>
        /// Método que te permite establecer el ancho de las columnas que contiene la tabla
        /// que estas escogiendo ese metodo te permite especificar el ancho que quieres 
        /// en este caso tan solo hay nuumero de en vez de float, para hacerlo en porcetanje
        /// </summary>
        /// <param name="id_tabla">el id de la tabla</param>
        /// <param name="anchoDeColumnas">int[] con los anchos que tendra cada celda el numero toal dene 
        /// coincidir con el numero de columnas que se pasaron en el metodo crear tabla</param>
        public void setAnchoDeColumnasTabla(int id_tabla, float[] anchoDeColumnas)
        {

            iTextSharp.text.pdf.PdfPTable tabla = (iTextSharp.text.pdf.PdfPTable)array_tablas[id_tabla];
            _logger.Debug("Asigno el ancho de la tabla");
            // There must be exactly one width per column. For example, {65f, 35f} on a 2-column
            // table gives 65% and 35% of the usable width.
            tabla.SetWidths(anchoDeColumnas);

        }


        /// <summary>
        /// Método que crea las celdas de la tabla que son las últimas se utilizan para controlar las esquinas de la tabla
        /// de tal manera que solo se dibuja el recuadro en las esquinas , con la separación
        /// </summary>
        /// <param name="id_tabla">int identificador de la tabla</param>
        /// <param name="listaCeldas">ArrayList lista con los datos de la fila a generar</param>
        public void UltimasCeldas(int id_tabla, ArrayList listaCeldas)
        {
            // The first cell gets a left border and the last cell a right border. Every cell gets
            // top and bottom borders. With a single cell only the left-side branch runs, so no
            // right border is drawn.
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                if (i == 1)
                {
                    CrearCeldas(id_tabla, fila, false, true, true, true, i);
                }
                else
                {
                    if (i == listaCeldas.Count)
                    {
                        CrearCeldas(id_tabla, fila, true, false, true, true, i);
                    }
                    else
                    {
                        CrearCeldas(id_tabla, fila, false, false, true, true, i);
                    }
                }
            }
        }

        /// <summary>
        /// Crea las ultimas celdas con borde abajo
        /// Método que crea las celdas de la tabla que son las últimas se utilizan para controlar las esquinas de la tabla
        /// de tal manera que solo se dibuja el recuadro en la esquina de abajo, y con separación en los laterales
        /// </summary>
        /// <param name="id_tabla">int id de la tabla a dibujar</param>
        /// <param name="listaCeldas">ArrayList lista de items a añadir a la tabla</param>
        public void UltimasCeldasBordeAbajo(int id_tabla, ArrayList listaCeldas)
        {
            CeldasBordeAbajo(id_tabla, listaCeldas);
        }

        /// <summary>
        /// Método celdas bordeAbajo
        /// Crea celdas con borde solo en la parte inferior de la casilla sin espacios por delante o detrás
        /// </summary>
        /// <param name="id_tabla">int que marca que id de la tabla se utiliza para saber el orden en la array de tablas</param>
        /// <param name="listaCeldas">ArrayList list de celdas que hay en la fila a crear </param>
        public void CeldasBordeAbajo(int id_tabla, ArrayList listaCeldas)
        {
            // All three branches pass the same flags, so every cell gets only a bottom border
            // regardless of its position.
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                if (i == 1)
                {
                    CrearCeldas(id_tabla, fila, false, false, false, true, i);
                }
                else
                {
                    if (i == listaCeldas.Count)
                    {
                        CrearCeldas(id_tabla, fila, false, false, false, true, i);
                    }
                    else
                    {
                        CrearCeldas(id_tabla, fila, false, false, false, true, i);
                    }
                }
            }


        }

        /// <summary>
        /// Método celdas bordeArriba
        /// Crea celdas con borde solo en la parte superior de la casilla sin espacios por delante o detrás
        /// </summary>
        /// <param name="id_tabla">int que marca que id de la tabla se utiliza para saber el orden en la array de tablas</param>
        /// <param name="listaCeldas">ArrayList list de celdas que hay en la fila a crear </param>
        public void CeldasBordeArriba(int id_tabla, ArrayList listaCeldas)
        {
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                if (i == 1)
                {
                    CrearCeldas(id_tabla, fila, false, false, true, false, i);
                }
                else
                {
                    if (i == listaCeldas.Count)
                    {
                        CrearCeldas(id_tabla, fila, false, false, true, false, i);
                    }
                    else
                    {
                        CrearCeldas(id_tabla, fila, false, false, true, false, i);
                    }
                }
            }
        }

        /// <summary>
        /// Método que crea las celdas de la tabla que son las primeras se utilizan para controlar las esquinas de la tabla
        /// de tal manera que solo se dibuja el recuadro en la esquina de arriba , con separación en los laterales
        /// </summary>
        /// <param name="id_tabla">int identificador de la tabla</param>
        /// <param name="listaCeldas">ArrayList lista con los datos de la fila a generar</param>
        public void PrimerasCeldas(int id_tabla, ArrayList listaCeldas)
        {
            CeldasArribaLateralExterior(id_tabla, listaCeldas);
        }

        /// <summary>
        /// Método CeldasArribaLateralExterior
        /// Metodo que escribe las celdas con borde superior y lateral solo en los extremos , sin borde, sin espacios delante ni detrás , 
        /// tal y cual se solicitaron en .NET para el top manager number, esto es útil para una tabla de datos pero sin los detalles
        /// dentro.
        /// </summary>
        /// <param name="id_tabla">int id que tiene para el control de tablas maanejados</param>
        /// <param name="listaCeldas">ArrayList listaCeldas lista de datos a añdir a la tabla</param>
        public void CeldasArribaLateralExterior(int id_tabla, ArrayList listaCeldas)
        {
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                if (i == 1)
                {
                    CrearCeldas(id_tabla, fila, false, true, true, false, i);
                }
                else
                {
                    if (i == listaCeldas.Count)
                    {
                        CrearCeldas(id_tabla, fila, true, false, true, false, i);
                    }
                    else
                    {
                        CrearCeldas(id_tabla, fila, false, false, true, false, i);
                    }
                }
            }
        }

        /// <summary>
        /// Método que crea las ultimas celdas con fondo y borde lateral y en la esquina de abajo
        /// solo en las esquinas para tener lo que era lo que querian en .net donde solamente
        /// ocupa un recuadro de la superficie de la tabla sin ningún control de espacio
        /// </summary>
        /// <param name="id_tabla"></param>
        /// <param name="listaCeldas"></param>
        public void CeldasAbajoLateralExterior(int id_tabla, ArrayList listaCeldas)
        {
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                if (i == 1)
                {
                    CrearCeldas(id_tabla, fila, false, true, false, true, i);
                }
                else
                {
                    if (i == listaCeldas.Count)
                    {
                        CrearCeldas(id_tabla, fila, true, false, false, true, i);
                    }
                    else
                    {
                        CrearCeldas(id_tabla, fila, false, false, false, true, i);
                    }
                }
            }
        }

        /// <summary>
        /// Método que escribe una sola celdas en la esquina superior del todo con lateral solo ocupando el recuadro de las 
        /// esquina sin controlar los espacios delante detrás ni arriba
        /// </summary>
        /// <param name="id_tabla">int id de la tabla que se esta componiendo</param>
        /// <param name="listaCeldas">ArrayList con los items a añadir a la tabla</param>
        public void CeldasBordeLateralExterior(int id_tabla, ArrayList listaCeldas)
        {
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                if (i == 1)
                {
                    CrearCeldas(id_tabla, fila, false, true, false, false, i);
                }
                else
                {
                    if (i == listaCeldas.Count)
                    {
                        CrearCeldas(id_tabla, fila, true, false, false, false, i);
                    }
                    else
                    {
                        CrearCeldas(id_tabla, fila, false, false, false, false, i);
                    }
                }
            }
        }

        /// <summary>
        /// Método que crea celdas solo con borde arriba eliminando las esquinas salvo la izquierda con el borde 
        /// para simular tablas de .NET
        /// </summary>
        /// <param name="id_tabla">int id de la tabla a dibujar</param>
        /// <param name="listaCeldas">ArrayList list de celdas a añadir</param>
        public void PrimerasCeldasBordeArriba(int id_tabla, ArrayList listaCeldas)
        {
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                CrearCeldas(id_tabla, fila, false, false, true, false, i);
            }
        }

        /// <summary>
        /// Método que crea celdas de borde arriba pero tan solo ocupando el espacio del rectangulo 
        /// en el cual tenemos datos
        /// </summary>
        /// <param name="id_tabla">int id de la tabla</param>
        /// <param name="listaCeldas">ArrayList list de las celdas a añadir</param>
        public void PrimerasCeldasBordeArribaSoloDatos(int id_tabla, ArrayList listaCeldas)
        {
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                // A row whose only content is an empty string, or an empty list, gets no border.
                // This keeps the top line limited to cells that hold data.
                if (fila.Count == 0 || (fila.Count == 1 && fila[0].ToString().Length == 0))
                {
                    CrearCeldas(id_tabla, fila, false, false, false, false, i);
                }
                else
                {
                    CrearCeldas(id_tabla, fila, false, false, true, false, i);
                }
            }
        }

        /// <summary>
        /// Método que crea celdas solo con borde solo izquierdo con una unica celda de la tabla 
        /// </summary>
        /// <param name="id_tabla">int id de la tabla</param>
        /// <param name="listaCeldas"></param>
        public void UnicasCeldas(int id_tabla, ArrayList listaCeldas)
        {
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                // Only the last cell closes the box on the right. With a single cell, that cell
                // gets all four borders.
                if (i == listaCeldas.Count)
                {
                    _logger.Debug("Ultima celda llamo a escribir izquierda y derecha");
                    CrearCeldas(id_tabla, fila, true, true, true, true, i);
                }
                else
                {
                    _logger.Debug("Ultima celda llamo a escribir izquierda solo");
                    CrearCeldas(id_tabla, fila, false, true, true, true, i);
                }
            }
        }
        /// <summary>
        /// Método que crea unas celdas solo con borde arriba y abajo 
        /// </summary>
        /// <param name="id_tabla">int id de la tabla</param>
        /// <param name="listaCeldas">ArrayList list de celdas a añadir</param>
        public void UnicasCeldasBordesArribaAbajo(int id_tabla, ArrayList listaCeldas)
        {
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                CrearCeldas(id_tabla, fila, false, false, true, true, i);
            }
        }

        /// <summary>
        /// Método que crea unas celdas solo con borde arriba
        /// </summary>
        /// <param name="id_tabla"></param>
        /// <param name="listaCeldas"></param>
        public void UnicasCeldasBordesArriba(int id_tabla, ArrayList listaCeldas)
        {
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                CrearCeldas(id_tabla, fila, false, false, true, false, i);
            }
        }

        /// <summary>
        /// Metodo que crea celdas con borde abajo
        /// </summary>
        /// <param name="id_tabla"></param>
        /// <param name="listaCeldas"></param>
        public void CrearCeldasBordesAbajo(int id_tabla, ArrayList listaCeldas)
        {
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                CrearCeldas(id_tabla, fila, false, false, false, true, i);

            }
        }
        /// <summary>
        /// Método que crea celdas con borde abajo solo si tenemos datos que pintar
        /// </summary>
        /// <param name="id_tabla"></param>
        /// <param name="listaCeldas"></param>
        public void CrearCeldasBordesAbajoSoloDatos(int id_tabla, ArrayList listaCeldas)
        {
            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                if (fila.Count == 0 || (fila.Count == 1 && fila[0].ToString().Length == 0))
                {
                    CrearCeldas(id_tabla, fila, false, false, false, false, i);
                }
                else
                {
                    CrearCeldas(id_tabla, fila, false, false, false, true, i);
                }


            }
        }
        /// <summary>
        /// Metodo que crea Celdas generales en la que lo unico que tiene de borde es el lateral izquierdo 
        /// salvo la ultima que tiene los dos laretales
        /// </summary>
        /// <param name="id_tabla">int id de la tabla</param>
        /// <param name="listaCeldas">ArrayList con las celdas a añadir</param>
        public void CrearCeldas(int id_tabla, ArrayList listaCeldas)
        {

            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                // Each cell gets a left border, and only the last also gets a right one, so
                // adjacent cells share a single vertical line.
                if (i == listaCeldas.Count)
                    CrearCeldas(id_tabla, fila, true, true, false, false, i);
                else
                    CrearCeldas(id_tabla, fila, false, true, false, false, i);
            }

        }

        /// <summary>
        /// Metodo que crea celdas con borde lateral izquierdo ,arriba o superior y borde lateral derecho 
        /// este metodo es importante para generar celdas centradas y generar el cuadrito de lo rellenables
        /// en los informes de .net
        /// </summary>
        /// <param name="id_tabla">int id de la tabla</param>
        /// <param name="listaCeldas">ArrayList list de las celdas a añadir</param>
        public void CrearCeldasArribaLateral(int id_tabla, ArrayList listaCeldas)
        {

            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                if (i == listaCeldas.Count)
                    CrearCeldas(id_tabla, fila, true, true, true, false, i);
                else
                    CrearCeldas(id_tabla, fila, false, true, true, false, i);
            }
        }
        /// <summary>
        /// Metodo que crea celdas sin bordes y con el alineamiento que tengamos de forma 
        /// individual para cada celda
        /// </summary>
        /// <param name="id_tabla">int id de la tabla</param>
        /// <param name="listaCeldas">ArrayLIst list objetos a añadir a la tabla</param>
        public void CrearCeldasSinBorde(int id_tabla, ArrayList listaCeldas)
        {

            int i = 0;
            foreach (ArrayList fila in listaCeldas)
            {
                i++;
                CrearCeldas(id_tabla, fila, false, false, false, false, i);
            }


        }

        /// <summary>
        /// Metodo que cambia el color de fondo de las celdas que se creen a continuación
        /// </summary>
        /// <param name="color"></param>
        public Boolean SetColorCelda(string color)
        {
            // Colour names are matched exactly and are case-sensitive. "verde" and "gris"
            // currently give the same light grey. Unknown names return false and leave the fill
            // colour unchanged.
            if (color == "blanco")
            {
                ColorRelleno = BaseColor.White;
                return true;
            }
            else if (color == "verde")
            {
                ColorRelleno = new BaseColor(220, 220, 220);
                return true;
            }
            else if (color == "gris")
            {
                ColorRelleno = new BaseColor(220, 220, 220);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Este metodo crea las celdas para los informes generados por .NET uno de los informes complejos
        /// anteriores code-behind
        /// </summary>
        /// <param name="id_tabla">int id de la tabla</param>
        /// <param name="ArrayCelda">ArrayList con los datos de la fila</param>
        /// <param name="bordeDer">boolean borde derecho </param>
        /// <param name="bordeIzq">boolean borde izquierdo</param>
        /// <param name="bordeArr">bolean borde Arriba</param>
        /// <param name="bordeAbj">boolean borde Abajo</param>
        /// <param name="contador_celdas"></param>        
        public void CrearCeldas(int id_tabla, ArrayList ArrayCelda, Boolean bordeDer, Boolean bordeIzq, Boolean bordeArr, Boolean bordeAbj, int contador_celdas)
        {
            Boolean negrita = true;
            Boolean subcelda = true;
            Boolean esImagen = false;
            Boolean esTabla = false;
            //objeto celda a añadir
            iTextSharp.text.pdf.PdfPCell celda;


            _logger.Debug("Entro en CrearCeldas");

            esImagen = false;
            esTabla = false;
            //Creo Fuentes para el pdf
            _logger.Debug("Bucle que recorre la lista de Celdas");
            iTextSharp.text.Font fuente = iTextSharp.text.FontFactory.GetFont("Times-Roman", tamanyo_fuente, iTextSharp.text.Font.NORMAL, new iTextSharp.text.BaseColor(0, 0, 0));
            iTextSharp.text.Font fuente_negrita = iTextSharp.text.FontFactory.GetFont("Times-Roman", tamanyo_fuente, iTextSharp.text.Font.BOLD, new iTextSharp.text.BaseColor(0, 0, 0));

            //Creo texto para añadir a la celda
            _logger.Debug("Genero Nuevo Parrafo");
            iTextSharp.text.Paragraph texto = new iTextSharp.text.Paragraph();


            //si la celda tiene etiqueta y texto se genera el parrafo de dos colores
            if (ArrayCelda.Count > 1)
            {

                if (ArrayCelda.Count >= 2)
                {
                    _logger.Debug("Hay Etiqueta y texto");
                    // When a list has two or more elements and the first is a PdfPTable, the cell
                    // holds only that table and the second element is ignored. Images are only
                    // detected in single-element lists. With two or more elements, an image in
                    // position 0 is rendered with its ToString text.
                    if (typeof(PdfPTable).Equals(ArrayCelda[0].GetType()))
                    {
                        _logger.Debug("Tipo Tabla con 2 o mas array celda");
                        esTabla = true;
                        esImagen = false;


                    }
                    else
                    {
                        // Two-part cell: the first element is a bold label and the second is
                        // normal-weight text, joined in one paragraph with no separator. Any
                        // spacing must already be part of the strings.
                        texto.Add(new iTextSharp.text.Chunk(ArrayCelda[0].ToString(), fuente_negrita));
                        texto.Add(new iTextSharp.text.Chunk(ArrayCelda[1].ToString(), fuente));
                    }
                }

            }
            //sino se genera el parrafo con el texto de la celda
            else
            {
                if (ArrayCelda.Count == 1)
                {
                    _logger.Debug("Solo se asigna texto " + ArrayCelda[0].ToString());

                    _logger.Debug("Es del tipo " + ArrayCelda[0].GetType());
                    if (typeof(PdfPTable).Equals(ArrayCelda[0].GetType()))
                    {
                        _logger.Debug("Tipo Tabla");
                        esTabla = true;
                        esImagen = false;


                    }

                    else
                    {
                        // The type check compares exact runtime types. An Image subclass other
                        // than ImgRaw or Jpeg falls through and is drawn as its ToString text.
                        if (typeof(Image).Equals(ArrayCelda[0].GetType()) || typeof(ImgRaw).Equals(ArrayCelda[0].GetType()) || typeof(Jpeg).Equals(ArrayCelda[0].GetType()))
                        {
                            _logger.Debug("Tipo Imagen");
                            esImagen = true;
                            esTabla = false;


                        }
                        else
                        {
                            texto.Add(new iTextSharp.text.Chunk(ArrayCelda[0].ToString(), fuente));
                        }
                    }
                }
                else
                {
                    _logger.Debug("No hay dato en la celda");
                    // An empty list still adds a cell, so the row keeps its column count and stays
                    // aligned.
                    texto.Add(new iTextSharp.text.Chunk("", fuente));
                }
            }
            _logger.Debug("Genero nueva Celda PDF");
            if (!esTabla && !esImagen)
            {
                _logger.Debug("texto");
                celda = new iTextSharp.text.pdf.PdfPCell(texto);
            }
            else
            {
                if (esTabla)
                {
                    _logger.Debug("Tabla Genero con Tabla");
                    celda = new iTextSharp.text.pdf.PdfPCell((iTextSharp.text.pdf.PdfPTable)ArrayCelda[0]);
                }
                else
                {
                    _logger.Debug("Imagen genero con imagen");
                    // The image goes in as an inline chunk with zero offsets. The final true lets
                    // it change the line height so the whole picture fits inside the cell.
                    texto.Add(new iTextSharp.text.Chunk((iTextSharp.text.Image)ArrayCelda[0], 0, 0, true));
                    celda = new iTextSharp.text.pdf.PdfPCell(texto);

                }

            }

            //recupero la tabla en la cual voy a meter la celda
            iTextSharp.text.pdf.PdfPTable tablaTemp = (iTextSharp.text.pdf.PdfPTable)array_tablas[id_tabla];
            // A fixed height set through setAltoCeldaDefectoTabla only applies to cells created
            // here because it is copied by hand. Cells built as PdfPCell objects do not inherit
            // DefaultCell values.
            if (tablaTemp.DefaultCell.FixedHeight > 0)
            {
                _logger.Info("Tabla con alto de celda fijado " + tablaTemp.DefaultCell.FixedHeight);
                celda.FixedHeight = tablaTemp.DefaultCell.FixedHeight;
            }
            // A padding of zero or less leaves the library's default left padding in place, so
            // zero cannot be used to remove padding.
            if (leftPaddingCell > 0)
            {
                celda.PaddingLeft = leftPaddingCell;
            }

            //asigno alineamiento de la celda
            _logger.Debug("Asigno la alineación de la celda");
            // contador_celdas is 1-based, so column 1 reads index 0 of the table's alignment list.
            // That list holds one entry per column from CrearTabla, so passing more cells than
            // columns in one call throws ArgumentOutOfRangeException. Text matching none of the
            // four keywords leaves the cell at the library's default alignment.
            if (((ArrayList)array_align_tablas[id_tabla])[contador_celdas - 1].ToString() == "centro")
            {
                celda.HorizontalAlignment = Element.ALIGN_CENTER;
            }

            if (((ArrayList)array_align_tablas[id_tabla])[contador_celdas - 1].ToString() == "izquierda")
            {

                celda.HorizontalAlignment = Element.ALIGN_LEFT;
            }
            if (((ArrayList)array_align_tablas[id_tabla])[contador_celdas - 1].ToString() == "derecha")
            {

                celda.HorizontalAlignment = Element.ALIGN_RIGHT;

            }

            if (((ArrayList)array_align_tablas[id_tabla])[contador_celdas - 1].ToString() == "justificar")
            {
                _logger.Debug("Asigno la alineación de la celda justificar");
                celda.HorizontalAlignment = Element.ALIGN_JUSTIFIED;

            }


            _logger.Debug("Le pongo el color de relleno");
            //establecer color relleno
            celda.BackgroundColor = ColorRelleno;


            // The third element counts as a colspan only when the list has exactly 3 or 4
            // elements, and it must be a boxed Int32 or the cast throws. The fourth element is
            // read into subcelda, but nothing here uses that value afterwards.
            _logger.Debug("Compruebo colSpan? es raro este colpsan tecer elemento es el colspan");
            //añadir Colspans a la celda
            if (ArrayCelda.Count == 3)
            {
                // A list of three elements whose first is a table still reaches this cast, so it
                // also needs an Int32 in position 2.
                celda.Colspan = (Int32)ArrayCelda[2];
            }

            if (ArrayCelda.Count == 4)
            {

                celda.Colspan = (Int32)ArrayCelda[2];
                subcelda = (Boolean)ArrayCelda[3];
            }
            _logger.Debug("Miramos si tiene bordes");

            if (bordeIzq)
            {
                _logger.Debug("Borde Izquierdo");
                celda.BorderWidthLeft = 1.0f;
                celda.BorderColorLeft = ColorBorde;
            }
            else
            {
                celda.BorderWidthLeft = 0.0f;
                // Turned-off borders are also painted in white, which matches the default white
                // fill.
                celda.BorderColorLeft = ColorBlanco; //Parece que como el fondo lo tengo de blanco si no pongo blanco sale alguna diferencia con el resto de celdas

            }

            if (bordeDer)
            {
                celda.BorderWidthRight = 1.0f;
                celda.BorderColorRight = ColorBorde;

            }
            else
            {
                celda.BorderWidthRight = 0.0f;
                celda.BorderColorRight = ColorBlanco;
            }
            if (bordeArr)
            {
                celda.BorderColorTop = ColorBorde;
                celda.BorderWidthTop = 1.0f;

            }
            else
            {
                celda.BorderWidthTop = 0.0f;
                celda.BorderColorTop = ColorBlanco;
            }
            if (bordeAbj)
            {
                celda.BorderWidthBottom = 1.0f;
                celda.BorderColorBottom = ColorBorde;
            }
            else
            {
                celda.BorderWidthBottom = 0.0f;
                celda.BorderColorBottom = ColorBlanco;

            }

            _logger.Debug("Recupero la tabla");
            //recupero la tabla en la que que voy ñadir la celda
            iTextSharp.text.pdf.PdfPTable tablaTemp2 = (iTextSharp.text.pdf.PdfPTable)array_tablas[id_tabla];

            _logger.Debug("Asigno la celda a la tabla");
            //asigno la celda a la tabla
            tablaTemp2.AddCell(celda);

        }

        /// <summary>
        /// Método que crea el DatosCelda que es necesario para la tabla se le pasan tres 
        /// parámetros la cabecera , los datos del contenidao de las celda, y el Colspan de la celda
        /// </summary>
        /// <param name="par1">objeto con el primer campo</param>
        /// <param name="par2">objeto con el segundo campo</param>
        /// <param name="par3">objeto con el tercer campo</param>
        /// <returns></returns>
        public ArrayList CrearDatosCelda(object par1, object par2, object par3)
        {
            // The element order matters to CrearCeldas: a label or content first, then text, then
            // an Int32 colspan.
            ArrayList dc = new ArrayList();
            dc.Add(par1);
            dc.Add(par2);
            dc.Add(par3);
            return dc;
        }
        /// <summary>
        /// Método que crea el DatosCelda que es necesario para la tabla se le pasan tres 
        /// parámetros la cabecera , los datos del contenidao de las celda, y el Colspan de la celda
        /// y un boolean para saber que se le ha pasado una subtabla de tal manera que se desactiva la 
        /// visualización de las cabeceras
        /// </summary>
        /// <param name="par1">objeto con el primer campo</param>
        /// <param name="par2">objeto con el segundo campo</param>
        /// <param name="par3">objeto con el tercer campo</param>
        /// <param name="par4">objeto con el cuarto campo</param>
        /// <returns></returns>
        public ArrayList CrearDatosCelda(object par1, object par2, object par3, object par4)
        {
            // The fourth element must be a Boolean, or the cast in CrearCeldas throws.
            ArrayList dc = new ArrayList();
            dc.Add(par1);
            dc.Add(par2);
            dc.Add(par3);
            dc.Add(par4);
            return dc;
        }
        /// <summary>
        /// Método que crea el DatosCelda que es necesario para la tabla se le pasan dos parámetros, 
        /// cabecera, y el dato que son los campos de la tabla
        /// </summary>
        /// <param name="par1">objeto con el primer campo</param>
        /// <param name="par2">objeto con el segundo campo</param>
        /// <returns></returns>
        public ArrayList CrearDatosCelda(object par1, object par2)
        {
            ArrayList dc = new ArrayList();
            dc.Add(par1);
            dc.Add(par2);
            return dc;
        }
        /// <summary>
        /// Método que crea un arrayList de una sola celda 
        /// </summary>
        /// <param name="par1">objeto a añadir en la arrayList</param>
        /// <returns></returns>
        public ArrayList CrearDatosCelda(object par1)
        {
            // The single element can be text, a PdfPTable or an image. Only single-element lists
            // are checked for images.
            ArrayList dc = new ArrayList();
            dc.Add(par1);
            return dc;
        }
    }
}
