/*
 * Builds a yearly billing spreadsheet with one row per user and two columns, invoice number and
 * invoice total, for each billing run. GenerarXls runs the steps in order. GenerarNombreExcel sets
 * up a timestamped temp file and workbook. recuperarDatosListado loads the billing runs and fills
 * a per-user, per-billing map. RellenarXls writes headers and rows from that map. RellenarXls
 * reads the billing list and the map that recuperarDatosListado stores in fields, so it must run
 * second. Only the bare file name is returned, not the temp path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using log4net;

namespace QUAVALIO
{
	public class ExcelAnual : CapaNegocioBase
	{
		private static readonly ILog _logger = LogManager.GetLogger("ExcelAnual");
		
		IFormatProvider cultura;
		ArrayList rsQuery;
		/// <summary>
		/// Billing rows ordered by issue date; both RellenarXls loops walk this same list, which
		/// keeps each billing's header pair and its data cells in the same columns.
		/// </summary>
		ArrayList rsQueryFacturaciones;

		//cabeceras y variables
		String CabIdUsuario;
		String CabIdContable;
		String CabUsuario;
		String CabNIF;
		String CabTotalFactura;
		String CabNumFactura;
		
		//nombre del fichero xls
		UtilidadesExcel xls_document;
		String nameFileXls;
		String file_xls;

		/// <summary>
		/// User id mapped to billing id mapped to a two-item list: invoice number at index 0, total
		/// at index 1.
		/// </summary>
		Dictionary<int,Dictionary<int, ArrayList>> rsExcel;

		/// <summary>
		/// Header texts come from FacturacionExcel.xml in Spanish; RellenarXls writes CabIdUsuario
		/// and CabNIF, while its other headers are literal text.
		/// </summary>
		public ExcelAnual() {
			String fileName = "FacturacionExcel.xml";
			cultura = new CultureInfo("es-ES",true);
			String language = "es";
			CabIdUsuario = Utilidades.GetCadenaXml(fileName,language,"CabIdUsuario");
			CabIdContable = Utilidades.GetCadenaXml(fileName,language,"CabIdContable");
			CabUsuario = Utilidades.GetCadenaXml(fileName,language,"CabUsuario");
			CabNIF = Utilidades.GetCadenaXml(fileName,language,"CabNIF");
			CabTotalFactura = Utilidades.GetCadenaXml(fileName,language,"CabTotalFactura");
			CabNumFactura = Utilidades.GetCadenaXml(fileName,language,"CabNumFactura");
		}

		/// <summary>
		/// The name is the report name plus a day-month-year and hour-minute-second stamp, so two
		/// reports started in the same second get the same name.
		/// </summary>
		private void GenerarNombreExcel(String informe)
		{
			//generar nombre del xls
			nameFileXls = informe+DateTime.Now.ToString("ddMMyyyy_HHmmss")+".xlsx";
			file_xls = Utilidades.GetPathTmp()+nameFileXls;
			_logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
			
			//abrir el documento excel
			xls_document = new UtilidadesExcel();
			xls_document.SetNameFileXls(file_xls);

			_logger.Info("inicializado documento excel");
		}
	
		public String GenerarXls()
		{
			_logger.Debug("GenerarXls Usuarios Sin CCC");
			GenerarNombreExcel("TotalesAnualFacturacion");

			//nombre de la hoja
			xls_document.AddSheet("TotalesAnualFacturacion");
		
			_logger.Debug("Recuperar Datos");
			recuperarDatosListado();
				_logger.Debug("Rellenar Xls");
			RellenarXls();
				_logger.Debug("Cerrar Xls");
			xls_document.SaveExcelFile();

			_logger.Debug("Devolver nombre de fichero");
			return nameFileXls;
		}

		private void RellenarXls()
		{
			// Data starts at row 3 because row 1 holds billing names and dates and row 2 holds
			// column headers.
			int fila = 3;

  		//escribir cabeceras
			_logger.Debug("escribir cabeceras " );

			xls_document.AddCellData(0,2,CabIdUsuario, true);
			xls_document.AddCellData(1,2,"Regante", true);
			xls_document.AddCellData(2,2,"Id Contable", true);
			xls_document.AddCellData(3,2,CabNIF, true);

			Hashtable htAux;
			// Columns 0 to 3 hold user fields, so billing k (from 0) takes columns 4+2k and 5+2k;
			// the third billing uses columns 8 and 9.
			int columna = 4;

			_logger.Debug("antes bucle de facturaciones " );
			for(int i = 0; i < rsQueryFacturaciones.Count; i++)
			{
				_logger.Debug("dentro bucle de facturaciones " );
				htAux = (Hashtable)rsQueryFacturaciones[i];

				String nombreFacturacion = htAux["nombre"].ToString();
				DateTime fecha_emision = DateTime.Parse(htAux["fecha_emision"].ToString());

				xls_document.AddCellData(columna,1, nombreFacturacion, true);
				// The issue date sits above the total column, next to the name above the number
				// column.
				xls_document.AddCellData(columna+1,1, fecha_emision.ToShortDateString(), true);
				xls_document.AddCellData(columna,2,"Núm Fact", true);
				columna++;
				xls_document.AddCellData(columna,2,"Total Fact", true);
				columna++;
			}
			_logger.Debug("despues bucle de facturaciones " );
			
			//usuario
			String s_campos = "id,regante,nif,id_contable";
	        // coalesce stops a missing second surname or first name from turning the whole
	        // concatenated name into NULL.
	        String s_Query  = "SELECT id, apellido1 || ' ' || coalesce(apellido2,'') || ' ' || coalesce(nombre,'') as regante, nif, id_contable ";
		    s_Query    		   += "FROM usuario ORDER BY apellido1, apellido2, nombre";
		   
		   ArrayList rs = database.EjecutaSelect(s_Query,s_campos);
   
		   	_logger.Debug("recuperados usuarios " );
			
			for(int i = 0; i < rs.Count; i++)
			{
				_logger.Debug("dentro bucle usuarios " );

				htAux = (Hashtable)rs[i];

				int idUsuario = int.Parse(htAux["id"].ToString());
				String idContable = htAux["id_contable"].ToString();
				String regante = htAux["regante"].ToString();
				String nif = htAux["nif"].ToString();
				
				// Users with no invoice in any billing are skipped, and fila advances only here,
				// so no blank rows appear between users.
				if(rsExcel.ContainsKey(idUsuario))
				{
					xls_document.AddCellData(0, fila, idUsuario,false,"#,0");
					xls_document.AddCellData(1, fila, regante, false);
					xls_document.AddCellData(2, fila, idContable, false);
					xls_document.AddCellData(3, fila, nif, false);

					 _logger.Debug("recorriendo usuarios " );

					Dictionary<int,ArrayList> htFacturaciones = rsExcel[idUsuario];

					// Reset to the first billing column for each user.
					columna = 4;
					for(int j = 0; j < rsQueryFacturaciones.Count; j++)
					{
						_logger.Debug("recuperados facturaciones y mirando los usuarios " );

						Hashtable htAuxFact = (Hashtable)rsQueryFacturaciones[j];

						int idFacturacion = int.Parse(htAuxFact["id"].ToString());

						if(htFacturaciones.ContainsKey(idFacturacion))
						{
							ArrayList registroAct = htFacturaciones[idFacturacion];
							_logger.Debug("Recupero Numero Factura " + registroAct[0].ToString()+" total factura " + registroAct[1].ToString() );
							xls_document.AddCellData(columna,fila,int.Parse(registroAct[0].ToString()),false, "#,0");
							columna++;
							xls_document.AddCellData(columna,fila,double.Parse(registroAct[1].ToString()),false, "#,0.00");
							columna++;
						}
						else
						{
							// A billing with no invoice for this user leaves two empty cells, so
							// later billings stay under their own headers.
							columna = columna + 2;
						}
					}

					fila++;
				}
			}
		}

		private void recuperarDatosListado()
		{
			String s_campos, s_Query;
		  
			Hashtable htAux;

			s_campos = "id,fecha_emision,nombre";
	        s_Query  = "SELECT id, fecha_emision, nombre FROM facturacion ORDER BY fecha_emision";
			
			// The map is rebuilt on each call, so nothing carries over between reports.
			rsExcel = new Dictionary<int, Dictionary<int, ArrayList>>();
		    
		    rsQueryFacturaciones = database.EjecutaSelect(s_Query,s_campos);
		
			for(int j = 0; j < rsQueryFacturaciones.Count; j++)
			{
				htAux = (Hashtable)rsQueryFacturaciones[j];
				int idFacturacion = int.Parse(htAux["id"].ToString());
				
				s_campos = "id,apellido1,apellido2,nombre,nif,total_factura,numero";
				s_Query  = "SELECT usuario.id as id, usuario.apellido1 as apellido1, usuario.apellido2 as apellido2, usuario.nombre as nombre,";
				s_Query += " usuario.nif as nif, factura.total_factura as total_factura, factura.numero";
				s_Query += " FROM factura INNER JOIN usuario ON usuario.id = factura.id_usuario";
				// The id is formatted with the invariant culture so the SQL text has no
				// culture-specific digits.
				s_Query += " WHERE factura.id_facturacion = " + idFacturacion.ToString(CultureInfo.InvariantCulture);
			
				rsQuery = database.EjecutaSelect(s_Query,s_campos);
		
				for(int i = 0; i < rsQuery.Count; i++)
				{
					
					ArrayList valoresAux = new ArrayList();
					htAux   = (Hashtable)rsQuery[i];

					int idUsuario = int.Parse(htAux["id"].ToString());
				
					// Values are stored parsed and parsed again from strings in RellenarXls, which
					// then applies the number formats.
					double totalFactura = double.Parse(htAux["total_factura"].ToString());
					int numeroFactura = int.Parse(htAux["numero"].ToString());

					valoresAux.Add(numeroFactura);
					valoresAux.Add(totalFactura);

					// Dictionary.Add throws if the same user appears twice in one billing run,
					// since the inner key would repeat.
					if(rsExcel.ContainsKey(idUsuario))
					{
						rsExcel[idUsuario].Add(idFacturacion, valoresAux);
					}
					else
					{
						Dictionary<int, ArrayList> htParcelasAux = new Dictionary<int, ArrayList>();
					 
						htParcelasAux.Add(idFacturacion, valoresAux);
					 
						rsExcel.Add(idUsuario, htParcelasAux);
					}
				}
			}
		}

	}
}
