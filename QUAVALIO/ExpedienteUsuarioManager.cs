/*
 * Exposes report generation to remote SOAP callers through .NET Remoting. Each public method
 * builds a new generator object, passes its arguments straight through, and returns that
 * generator's string result unchanged. The only state the methods share is the static logger, so
 * calls can arrive in any order without affecting one another. Most methods log an entry line
 * before delegating; GenerarPdf and GenerarXlsUsuarios do not.
 */
using System;
using QUAVALIO;
using System.Runtime.Remoting.Metadata;
using log4net;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
namespace QUAVALIO
{	
	/// <summary>
	/// The XML namespace set here applies when this type is serialized in SOAP messages. Remote
	/// clients must use the same namespace.
	/// </summary>
	[SoapType(XmlNamespace="uri:ExpedienteUsuarioManager")]
	public class ExpedienteUsuarioManager : MarshalByRefObject
	{
		/// <summary>
		/// Static and readonly, so every instance and thread writes through this one logger. It is
		/// looked up by a fixed string rather than by type.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("ExpedienteUsuarioManager");


		#region ExpedienteUsuario

		/// <summary>
		/// Each method has its own SoapAction URI under the class namespace. Renaming a method
		/// without changing its URI leaves clients calling the old action.
		/// </summary>
		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarPdf")]
		public string GenerarPdf(string tipo_usuario, bool usos, bool banco, bool incpropietario, string where,int idSector)
		{
			// A new generator is created for every request, so no generator state survives from
			// one call to the next.
			ExpedienteUsuario expedienteUsuario=new ExpedienteUsuario();
			return expedienteUsuario.GenerarPdf(tipo_usuario,usos,banco,incpropietario,where,idSector);
		}

		#endregion

		#region EtiquetasPetisiones

		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarEtiquetasPdf")]
		public string GenerarEtiquetasPdf(string tipo_usuario,string size, bool hojaCompletaUsuario, string opMunicipio, int idMunicipio, string where)
		{
			// The arguments are joined with "--" and the booleans print as True or False. The
			// filter string is written to the log verbatim, while opMunicipio and idMunicipio are
			// left out.
			_logger.Info("Entro en GenerarEtiquetasPdf "+tipo_usuario+"--"+size+"--"+hojaCompletaUsuario+"--"+where);
			EtiquetasUsuario etiquetasUsuario=new EtiquetasUsuario();
			return etiquetasUsuario.GenerarPdf(tipo_usuario, size, hojaCompletaUsuario, opMunicipio,idMunicipio, where);
		}

		#endregion

		#region UsuariosSuperficies

		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarUsuariosSuperficiesPdf")]
		public string GenerarUsuariosSuperficiesPdf(string tipo_usuario,string where,string agrupadoPor, bool codigoContable, bool votos,int idSector)
		{
			_logger.Info("Entro en GenerarUsuariosSuperficiesPdf "+tipo_usuario+"--"+where);
			UsuariosSuperficies usuariosSuperficies=new UsuariosSuperficies();
			// The PDF variant takes no datosUsuario flag; only the XLS method below passes one.
			return usuariosSuperficies.GenerarPdf(tipo_usuario, where, agrupadoPor, codigoContable, votos,idSector);
		}
		
		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarUsuariosSuperficiesXls")]
		public string GenerarUsuariosSuperficiesXls(string tipo_usuario,string where,string agrupadoPor, bool codigoContable, bool votos, bool datosUsuario,int idSector)
		{
			_logger.Info("Entro en GenerarUsuariosSuperficiesXls "+tipo_usuario+"--"+where);
			UsuariosSuperficies usuariosSuperficies=new UsuariosSuperficies();
			// This method has the same arguments as the PDF version plus datosUsuario, and all of
			// them go to GenerarXls unchanged.
			return usuariosSuperficies.GenerarXls(tipo_usuario, where, agrupadoPor, codigoContable, votos,datosUsuario,idSector);
		}
		#endregion

		#region UsuariosVotos

		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarUsuariosVotosPdf")]
		public string GenerarUsuariosVotosPdf()
		{
			_logger.Info("Entro en GenerarUsuariosVotosPdf ");
			UsuariosSuperficies usuariosSuperficies=new UsuariosSuperficies();
			// No arguments are passed, so UsuariosSuperficies decides the content of the vote
			// report.
			return usuariosSuperficies.GenerarVotosPdf();
		}
		
		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarUsuariosVotosXls")]
		public string GenerarUsuariosVotosXls()
		{
			_logger.Info("Entro en GenerarUsuariosVotosXls ");
			UsuariosSuperficies usuariosSuperficies=new UsuariosSuperficies();
			return usuariosSuperficies.GenerarVotosXls();
		}
		#endregion		

		#region Excel Usuarios
		
		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarXlsUsuarios")]
		public string GenerarXlsUsuarios(string where, string tipoUsuario)
		{
			// This is one of the methods that writes no entry log line. Only the generator's
			// result reflects the call.
			ExcelUsuarios excelusuario=new ExcelUsuarios();
			return excelusuario.GenerarXls(where, tipoUsuario);
		}
		
		#endregion	
	
		#region Usuarios Linea

		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarHasUsuarioLineaPdf")]
		public string GenerarHasUsuarioLineaPdf(string tipo_usuario, string where, bool pieNumRiegos, bool datosUsuario)
		{
			_logger.Info("Entro en GenerarHasUsuarioLineaPdf ");
			HasUsuarioLinea hasUsuarioLinea=new HasUsuarioLinea();
			// Both boolean flags go unchanged to HasUsuarioLinea, which decides their effect on
			// the PDF.
			return hasUsuarioLinea.GenerarPdf(tipo_usuario, where, pieNumRiegos, datosUsuario);
		}

		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarHasUsuarioLineaXLS")]
		public string GenerarHasUsuarioLineaXLS(string tipo_usuario, string where)
		{
			_logger.Info("Entro en GenerarHasUsuarioLineaPdf ");
			HasUsuarioLinea hasUsuarioLinea=new HasUsuarioLinea();
			return hasUsuarioLinea.GenerarXLS(tipo_usuario, where);
		}
		#endregion

		#region Papeletas Votos

		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarPapeletasVotosPdf")]
		public string GenerarPapeletasVotosPdf()
		{
			_logger.Info("Entro en GenerarPapeletasVotosPdf ");
			PapeletasVotos papeletaVotos=new PapeletasVotos();
			// No parameters are passed, so PapeletasVotos alone decides which ballots it renders.
			return papeletaVotos.GenerarPdf();
		}
		#endregion

		#region Demanda Lineas

		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarHasUsuarioLineaDemandaPdf")]
		public string GenerarHasUsuarioLineaDemandaPdf(string tipo_usuario, string where)
		{
			_logger.Info("Entro en GenerarHasUsuarioLineaDemandaPdf ");
			HasUsuarioLineaDemanda hasUsuarioDemanda=new HasUsuarioLineaDemanda();
			return hasUsuarioDemanda.GenerarPdf(tipo_usuario, where);
		}

		[SoapMethod(SoapAction="uri:ExpedienteUsuarioManager/GenerarHasUsuarioLineaDemandaXLS")]
		public string GenerarHasUsuarioLineaDemandaXLS(string tipo_usuario, string where)
		{
			_logger.Info("Entro en GenerarHasUsuarioLineaDemandaXLS ");
			HasUsuarioLineaDemanda hasUsuarioDemanda=new HasUsuarioLineaDemanda();
			// This method shares its generator class and arguments with the PDF method above; only
			// the output method differs.
			return hasUsuarioDemanda.GenerarXLS(tipo_usuario, where);
		}		
		#endregion

	}
}
