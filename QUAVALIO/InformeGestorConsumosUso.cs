/*
 * Builds a landscape PDF report of meter readings and consumption. The constructor loads eight
 * label strings from a Spanish XML string file and creates one Pdf object. GenerarPdf uses that
 * object to write a title table and a seven-column header table. It then adds one row per record
 * fetched from PuntoHidranteManager by the query that opcion selects, closes the file and returns
 * its temporary path.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QUAVALIO
{
	public class InformeGestorConsumosUso: CapaNegocioBase
	{

		/// <summary>
		/// Labels for the title and column headers, read once in the constructor and reused on
		/// every GenerarPdf call.
		/// </summary>
		private string CabTitulo;
		private string CabHidrante;
		private string CabLinea;
		private string CabFechaMin;
		private string CabMinLectura;
		private string CabFechaMax;
		private string CabMaxLectura;
		private string CabConsumo;

		/// <summary>
		/// Created once per instance, so successive GenerarPdf calls on the same instance write
		/// through the same Pdf object.
		/// </summary>
		private Pdf pdf_documento;

		public InformeGestorConsumosUso()
		{
			string archivo = "InformeGestorConsumoUso.xml";
			string idioma = "es";

			CabTitulo = Utilidades.GetCadenaXml(archivo, idioma, "CabTitulo");
			CabHidrante = Utilidades.GetCadenaXml(archivo, idioma, "CabHidrante");
			CabLinea = Utilidades.GetCadenaXml(archivo, idioma, "CabLinea");
			CabFechaMin = Utilidades.GetCadenaXml(archivo, idioma, "CabFechaMin");
			CabMinLectura = Utilidades.GetCadenaXml(archivo, idioma, "CabMinLectura");
			CabFechaMax = Utilidades.GetCadenaXml(archivo, idioma, "CabFechaMax");
			CabMaxLectura = Utilidades.GetCadenaXml(archivo, idioma, "CabMaxLectura");
			CabConsumo = Utilidades.GetCadenaXml(archivo, idioma, "CabConsumo");

			pdf_documento = new Pdf();
		}

		public string GenerarPdf(int id, int opcion)
		{
			// Seeding from a fresh GUID hash keeps instances created at nearly the same moment
			// from producing the same random file number.
			Random r = new Random(Guid.NewGuid().GetHashCode());
			int num_aleatorio = r.Next();
			// For example, a random value of 12345 gives the temp directory followed by
			// TmpInformeGestorConsumoUso12345.pdf.
			string path_pdf = Utilidades.GetPathTmp() + "TmpInformeGestorConsumoUso" + num_aleatorio + ".pdf";

			// The file must be created and opened before any table is added.
			pdf_documento.CrearPdfHorizontal(path_pdf);
			pdf_documento.AbrirPdf();

			int tabla_titulo = pdf_documento.CrearTabla(1);
			ArrayList aux_titulo = new ArrayList();
			aux_titulo.Add(pdf_documento.CrearDatosCelda(CabTitulo));
			pdf_documento.SetColorCelda("blanco");
			pdf_documento.UltimasCeldasBordeAbajo(tabla_titulo, aux_titulo);
			pdf_documento.CerrarTabla(tabla_titulo);

			// Seven columns match the seven header labels below and the seven fields written for
			// each row.
			int tabla_cabecera = pdf_documento.CrearTabla(7);
			ArrayList aux_cabecera = new ArrayList();
			aux_cabecera.Add(pdf_documento.CrearDatosCelda(CabHidrante));
			aux_cabecera.Add(pdf_documento.CrearDatosCelda(CabLinea));
			aux_cabecera.Add(pdf_documento.CrearDatosCelda(CabFechaMin));
			aux_cabecera.Add(pdf_documento.CrearDatosCelda(CabMinLectura));
			aux_cabecera.Add(pdf_documento.CrearDatosCelda(CabFechaMax));
			aux_cabecera.Add(pdf_documento.CrearDatosCelda(CabMaxLectura));
			aux_cabecera.Add(pdf_documento.CrearDatosCelda(CabConsumo));

			pdf_documento.SetColorCelda("blanco");
			pdf_documento.UltimasCeldasBordeAbajo(tabla_cabecera, aux_cabecera);
			pdf_documento.CerrarTabla(tabla_cabecera);

			PuntoHidranteManager phm = new PuntoHidranteManager();
			ArrayList arr_consumos = new ArrayList();
			// Values 1, 2 and 3 each pick a different manager query; any other value leaves the
			// list empty, so the report has only its title and header.
			if(opcion == 1){
				arr_consumos = phm.GetLecturasConsumosUsosPuntoHidrante(id);
			} else if(opcion == 2){
				arr_consumos = phm.GetLecturasConsumosUsosLinea(id);
			} else if (opcion == 3){
				arr_consumos =  phm.GetLecturasConsumosUsosByUso(id);
			}
			IEnumerator enumerador_consumos = arr_consumos.GetEnumerator();
			int indice_consumos = 1;

			int tabla_consumos = pdf_documento.CrearTabla(7);
			// The counter stops the loop at Count, and the enumerator advances once per pass, so
			// each record is read exactly once.
			while(indice_consumos <= arr_consumos.Count){
				enumerador_consumos.MoveNext();
				// A missing key yields null from the Hashtable, and the ToString call below then
				// throws.
				Hashtable ht_consumos = (Hashtable)enumerador_consumos.Current;

				ArrayList aux_consumos = new ArrayList();
				aux_consumos.Add(pdf_documento.CrearDatosCelda(ht_consumos["min_punto_hidrante_nombre"].ToString()));
				aux_consumos.Add(pdf_documento.CrearDatosCelda(ht_consumos["min_nombre_linea"].ToString()));
				aux_consumos.Add(pdf_documento.CrearDatosCelda(ht_consumos["min_fecha_lectura"].ToString()));
				aux_consumos.Add(pdf_documento.CrearDatosCelda(ht_consumos["min_lectura_contador"].ToString()));
				aux_consumos.Add(pdf_documento.CrearDatosCelda(ht_consumos["max_fecha_lectura"].ToString()));
				aux_consumos.Add(pdf_documento.CrearDatosCelda(ht_consumos["max_lectura_contador"].ToString()));
				aux_consumos.Add(pdf_documento.CrearDatosCelda(ht_consumos["consumo"].ToString()));

				indice_consumos++;

				// Data rows are drawn without borders, while the header rows get a bottom border.
				pdf_documento.CrearCeldasSinBorde(tabla_consumos,aux_consumos);
			}
			pdf_documento.CerrarTabla(tabla_consumos);

			// The PDF is closed before its path is returned, so the caller receives a finished
			// file.
			pdf_documento.CerrarPdf();

			return path_pdf;
		}
	}
}
