using System;
using log4net;
using log4net.Config;
using QUAVALIO;

namespace QUAVALIO 
{
	/// <summary>
	/// Facade para la exposición de servicios mediante XML-RPC
	/// </summary>
    [System.Runtime.Remoting.Metadata.SoapType (XmlNamespace="uri:InformeConsumoManager")] 
    public class InformeConsumoManager : MarshalByRefObject
	{
        /// <summary>
        /// Remote clients reach this class through a MarshalByRefObject proxy, matched by the
        /// SoapType namespace and each SoapAction string. Renaming a C# method does not affect
        /// them, but changing those strings breaks existing callers. The logger is looked up by the
        /// plain name "InformeConsumoManager", so log4net configuration must use that name rather
        /// than the full type name.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("InformeConsumoManager");

        #region QUAVALIO
        
        /// <summary>
        /// Exposición de la generación del informe diario de volumen de riego
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeDiaVolumen")] 
        public String InformeDiaVolumen(string tipoUsuario, string fechaInicio, string horaInicio, string fechaFin, string horaFin,string filtroUnidades, bool saltopagina, bool incHidrante) 
        {
            // A fresh InformeConsumo per call keeps the page-break and hydrant settings on this
            // request only, because the remoted manager holds no per-request state. Both setters
            // must run before DiaVolumen, which builds the document.
            InformeConsumo informe = new InformeConsumo();
            informe.SetSaltoPagina(saltopagina);
            informe.SetIncHidrante(incHidrante);
            // A null filter logs only the prefix, since string concatenation treats null as empty.
            _logger.Debug("Cadena filtro unidades de gestión " + filtroUnidades);
            return (informe.DiaVolumen(tipoUsuario, fechaInicio, horaInicio, fechaFin, horaFin, filtroUnidades));
		}

        /// <summary>
        /// Exposición de la generación del informe diario de volumen de riego
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeXMLDiaVolumen")] 
        public String InformeXMLDiaVolumen(string tipoUsuario, string fechaInicio, string horaInicio, string fechaFin, string horaFin, string filtroUnidades, string path) 
        {
            InformeConsumo informe = new InformeConsumo();
            // Only document type and user path are set here. Page break and hydrant inclusion keep
            // whatever a new InformeConsumo starts with.
            informe.SetTipoDocumento("XML");
            informe.SetPathUser(path);
            _logger.Debug("Cadena filtro unidades de gestión " + filtroUnidades);
            return (informe.DiaVolumen(tipoUsuario, fechaInicio, horaInicio, fechaFin, horaFin, filtroUnidades));
		}

		/// <summary>
        /// Exposición de la generación del informe diario de volumen de riego
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeDiaVolumenXLS")] 
        public String InformeDiaVolumenXLS(string tipoUsuario, string fechaInicio, string horaInicio, string fechaFin, string horaFin, string filtroUnidades, string path) 
        {
            InformeConsumo informe = new InformeConsumo();
            // This is the same DiaVolumen call as the XML variant. The "XLS" type string alone
            // selects the output format.
            informe.SetTipoDocumento("XLS");
            informe.SetPathUser(path);
            _logger.Debug("Cadena filtro unidades de gestión " + filtroUnidades);
            return (informe.DiaVolumen(tipoUsuario, fechaInicio, horaInicio, fechaFin, horaFin, filtroUnidades));
		}

		#endregion

		#region GC.Infraestructura

        /// <summary>
        /// Exposición de la generación del informe de volumen por jardin y hidrante
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeHidranteVolumen")] 
        public String InformeHidranteVolumen(string tipoUsuario, string fechaInicio, string horaInicio, string fechaFin, string horaFin, string filtroUnidades, bool saltopagina, string orden)
        {
            InformeConsumo informe = new InformeConsumo();
            // The orden argument goes straight through to HidranteVolumen, and no filter logging
            // is done on this path.
            informe.SetSaltoPagina(saltopagina);
            return (informe.HidranteVolumen(tipoUsuario,fechaInicio,horaInicio,fechaFin,horaFin,filtroUnidades,orden));
        }

        /// <summary>
        /// Exposición de la generación del informe de volumen por jardin y hidrante
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeHidranteVolumenXLS")] 
        public String InformeHidranteVolumenXLS(string tipoUsuario, string fechaInicio, string horaInicio, string fechaFin, string horaFin, string filtroUnidades, bool saltopagina, string orden)
        {
            InformeConsumo informe = new InformeConsumo();
            informe.SetTipoDocumento("XLS");
            informe.SetSaltoPagina(saltopagina);
            return (informe.HidranteVolumen(tipoUsuario,fechaInicio,horaInicio,fechaFin,horaFin,filtroUnidades,orden));
        }

        /// <summary>
        /// Exposición de la generación del informe de volumen por jardin y hidrante
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeHidranteVolumenUsuario")] 
        public String InformeHidranteVolumenUsuario(string tipoUsuario, string fecha, string filtroUnidades, string filtroUsuario, int idusuario, int idunidad)
        {
            InformeConsumo informe = new InformeConsumo();
            // Page breaks are always off for the per-user report, and no parameter lets the client
            // change that.
            informe.SetSaltoPagina(false);
            return (informe.HidranteVolumenUsuario(tipoUsuario,fecha,filtroUnidades,filtroUsuario,idusuario,idunidad));
        }

		/// <summary>
        /// Exposición de la generación del informe del consumo global por jardin y por periodo
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeConsumoGlobalUnidadPDF")] 
        public String InformeConsumoGlobalUnidadPDF(string fechainicio, string fechafin)
        {
            InformeConsumoGlobal informe = new InformeConsumoGlobal();
            return informe.GenerarConsumoGlobalUnidadPDF(fechainicio, fechafin);
		}        
        
        /// <summary>
        /// Exposición de la generación del informe del consumo global por programa y por periodo
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeConsumoGlobalLineaPDF")] 
        public String InformeConsumoGlobalLineaPDF(string fechainicio, string fechafin)
        {
            InformeConsumoGlobal informe = new InformeConsumoGlobal();
            return informe.GenerarConsumoGlobalLineaPDF(fechainicio, fechafin);
		}

		/// <summary>
        /// Exposición de la generación del informe del consumo global por hidrante y por periodo
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeConsumoGlobalHidrantePDF")] 
        public String InformeConsumoGlobalHidrantePDF(string fechainicio, string fechafin)
        {
            InformeConsumoGlobal informe = new InformeConsumoGlobal();
            return informe.GenerarConsumoGlobalHidrantePDF(fechainicio, fechafin);
		}

		/// <summary>
        /// Exposición de la generación del informe del consumo global por jardin y por periodo
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeConsumoGlobalUnidadExcel")] 
        public String InformeConsumoGlobalUnidadExcel(string fechainicio, string fechafin)
        {
            // The Excel action is served by GenerarConsumoGlobalUnidadXLS, so the SoapAction name
            // and the generator name differ.
            InformeConsumoGlobal informe = new InformeConsumoGlobal();
            return informe.GenerarConsumoGlobalUnidadXLS(fechainicio, fechafin);
		}        
        
        /// <summary>
        /// Exposición de la generación del informe del consumo global por programa y por periodo
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeConsumoGlobalLineaExcel")] 
        public String InformeConsumoGlobalLineaExcel(string fechainicio, string fechafin)
        {
            InformeConsumoGlobal informe = new InformeConsumoGlobal();
            return informe.GenerarConsumoGlobalLineaXLS(fechainicio, fechafin);
		}

		/// <summary>
        /// Exposición de la generación del informe del consumo global por hidrante y por periodo
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeConsumoGlobalHidranteExcel")] 
        public String InformeConsumoGlobalHidranteExcel(string fechainicio, string fechafin)
        {
            InformeConsumoGlobal informe = new InformeConsumoGlobal();
            return informe.GenerarConsumoGlobalHidranteXLS(fechainicio, fechafin);
		}

		/// <summary>
        /// Exposición de la generación del informe Diagrama de GANTT
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeGanttVolumen")] 
        public String InformeGanttVolumen(string tipoUsuario, string fechaInicio, string horaInicio, string fechaFin, string horaFin, string filtroUnidades, bool saltopagina, string diaSinRiegoConf) 
        {
            InformeGantt informe = new InformeGantt();
            informe.SetSaltoPagina(saltopagina);
            // PDF is set explicitly here. The spreadsheet variant below passes "XLSX", not the
            // "XLS" string that InformeConsumo receives elsewhere.
            informe.SetTipoDocumento("PDF");
            // GanttVolumen takes diaSinRiegoConf before filtroUnidades, the reverse of this
            // method's parameter order. Swapping them would pass the unit filter as the
            // no-irrigation-day setting.
            return (informe.GanttVolumen(tipoUsuario, fechaInicio, horaInicio, fechaFin, horaFin, diaSinRiegoConf, filtroUnidades));
		}

		/// <summary>
        /// Exposición de la generación del informe Diagrama de GANTT
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:InformeConsumoManager/InformeGanttVolumenXLS")] 
        public String InformeGanttVolumenXLS(string tipoUsuario, string fechaInicio, string horaInicio, string fechaFin, string horaFin, string filtroUnidades, string diaSinRiegoConf)
        {
            InformeGantt informe = new InformeGantt();
            // No page-break setting is made for the spreadsheet Gantt, so it keeps the
            // InformeGantt starting value.
            informe.SetTipoDocumento("XLSX");
            // Same argument order as the PDF variant: diaSinRiegoConf comes before filtroUnidades.
            return (informe.GanttVolumen(tipoUsuario, fechaInicio, horaInicio, fechaFin, horaFin, diaSinRiegoConf, filtroUnidades));
		}

        #endregion
    }
}
