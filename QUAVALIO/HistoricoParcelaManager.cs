/*
 * Exposes parcel history records to remote SOAP callers, who can create, update, delete, load and
 * list them. Save and update first turn the previous and current irrigator ids into display names,
 * reusing one Usuario for both lookups. They then fill a HistoricoParcela and persist it,
 * returning the record on success or its GetError value otherwise. The list queries build a SQL
 * filter with quotes doubled and pass it to ListaHistoricoParcela.
 */
using System;
using System.Diagnostics;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Serialization.Formatters;
using log4net;


namespace QUAVALIO {
	[SoapType(XmlNamespace="uri:HistoricoParcelaManager")]
	public class HistoricoParcelaManager : MarshalByRefObject {


		#region logging

		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("HistoricoParcelaManager");

		#endregion


		public HistoricoParcelaManager() {


		}


		[SoapMethod(SoapAction="uri:HistoricoParcelaManager/SaveHistoricoParcela")]
		public Object SaveHistoricoParcela(string idCatastral, int reganteOld, int reganteNew, string tipo, double superficie) {
			Usuario regante = new Usuario();
			string nombreReganteOld = "";
			string nombreReganteNew = "";
			// The one Usuario instance is reset between the two lookups before it is reused for
			// the second id.
			nombreReganteOld = GetNombreRegante(reganteOld, regante);
			regante.CleanUsuario();
			nombreReganteNew = GetNombreRegante(reganteNew, regante);

			HistoricoParcela historicoParcela = new HistoricoParcela();

			// idCatastral and tipo are set only when non-empty, and superficie only when zero or
			// more, so those inputs can be omitted without overwriting.
			if(idCatastral.Length >0) {
				historicoParcela.SetIdCatastral(idCatastral);
			}
			// Both names are always set, and are empty when an id is zero, negative or not found.
			historicoParcela.SetReganteOld(nombreReganteOld);
			historicoParcela.SetReganteNew(nombreReganteNew);
			if(tipo.Length > 0) {
				historicoParcela.SetTipo(tipo);
			}
			if(superficie >= 0) {
				historicoParcela.SetSuperficie(superficie);
			}

		// Callers get either the record or whatever GetError returns, so they must check the
		// returned object's type.
		if(historicoParcela.SaveHistoricoParcela()) {
			_logger.Debug("HistoricoParcela Grabada correctamente SupRiego " );
			return historicoParcela;

		} else {
				return historicoParcela.GetError();
			}
		}

		[SoapMethod(SoapAction="uri:HistoricoParcelaManager/UpdateHistoricoParcela")]
		public Object UpdateHistoricoParcela(int id, string idCatastral, int reganteOld, int reganteNew, string tipo, double superficie) {
			#region Logger
            _logger.Debug("Entro en update historicoparcela ");
			#endregion

			Usuario regante = new Usuario();
			string nombreReganteOld = "";
			string nombreReganteNew = "";			
			nombreReganteOld = GetNombreRegante(reganteOld, regante);
			regante.CleanUsuario();
			nombreReganteNew = GetNombreRegante(reganteNew, regante);

			HistoricoParcela historicoParcela = new HistoricoParcela();

			// If the load fails, no setter runs and the load's error is returned. A failed save
			// also falls through to the same return.
			if (historicoParcela.LoadHistoricoParcela(id)) {
				if (idCatastral.Length > 0) {
					historicoParcela.SetIdCatastral(idCatastral);
				}
				historicoParcela.SetReganteOld(nombreReganteOld);
				historicoParcela.SetReganteNew(nombreReganteNew);
				if (tipo.Length > 0) {
					historicoParcela.SetTipo(tipo);
				}
				if (superficie >= 0) {
					historicoParcela.SetSuperficie(superficie);
				}

				if (historicoParcela.SaveHistoricoParcela()) {
					return historicoParcela;
				}

			}
			return historicoParcela.GetError();
		}

		[SoapMethod(SoapAction="uri:HistoricoParcelaManager/DeleteHistoricoParcela")]
		public bool DeleteHistoricoParcela(int id) {
			
			HistoricoParcela hp = new HistoricoParcela();
			// The load result is not checked, and only the delete's result is returned.
			hp.LoadHistoricoParcela(id);
			return hp.DeleteHistoricoParcela();
		}

		[SoapMethod(SoapAction="uri:HistoricoParcelaManager/LoadHistoricoParcelaById")]
		public Object LoadHistoricoParcelaById(int id) {

			HistoricoParcela hp = new HistoricoParcela();
			if (hp.LoadHistoricoParcela(id)) {
				return hp;
			} else {
				return hp.GetError();
			}
		}

        [SoapMethod(SoapAction = "uri:HistoricoParcelaManager/GetListaByIdCatastro")]
        public HistoricoParcela[] GetListaByIdCatastro(string id_catastro)
        {
            // The LIKE pattern has no added wildcards, so it matches the whole id unless the
            // caller includes % or _.
            string where = "id_catastral like '" + EscapeSql(id_catastro) + "'";
            return GetListaByWhere(where);
        }

		[SoapMethod(SoapAction="uri:HistoricoParcelaManager/GetListaByRegante")]
		public HistoricoParcela[] GetListaByRegante(string nombre_usuario) {
			string where = "";
			// An empty name leaves the filter empty. Otherwise the name is matched as a substring
			// of either the previous or the current irrigator column.
			if(nombre_usuario.Length > 0) {
			where = where + " (historico_parcelas.regante_anterior LIKE '%" + EscapeSql(nombre_usuario) + "%' ";
			where = where + " OR historico_parcelas.regante_actual LIKE '%" + EscapeSql(nombre_usuario) + "%' )";				
			}

			return GetListaByWhere(where);

		}

		/// <summary>
		/// Single quotes are doubled so the value stays inside its literal; for example, O'Brien
		/// becomes O''Brien. Null becomes an empty string.
		/// </summary>
		private static string EscapeSql(string value) {
			if (value == null) {
				return "";
			}
			return value.Replace("'", "''");
		}

		private HistoricoParcela[] GetListaByWhere(string where) {
			// The filter must be set before EjecutaSelect runs, and the rows are read only after
			// the select.
			ListaHistoricoParcela listaHistoricoParcela = new ListaHistoricoParcela();
			listaHistoricoParcela.SetWhere(where);
			listaHistoricoParcela.EjecutaSelect();
			return listaHistoricoParcela.LoadHistoricoParcela();
		}

		private string GetNombreRegante(int idRegante, Usuario usuario) {
			string nombreRegante = "";
			if (idRegante > 0) {
				if (usuario.LoadUsuario(idRegante,"id")) {

					// The name is built as first surname, second surname and then given name,
					// separated by single spaces, for example "Lopez Ruiz Ana".
					nombreRegante = usuario.GetApellido1() + " " + usuario.GetApellido2() + " " + usuario.GetNombre();

				}
			}
			return nombreRegante;
		}



	}




}
