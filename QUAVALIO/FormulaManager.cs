/*
 * Exposes formula operations as SOAP methods on a remotable object: loading one hidrante's
 * formula, listing formulas for all or selected hidrantes, deleting a hidrante's formula, and
 * saving one from JSON. Each call builds its own Formula or ListaFormula, so the static logger is
 * the only shared state. Saving runs in a fixed order: store the formula, relate it to the
 * hidrante, then insert each definition term with a position counting up from 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using Newtonsoft.Json;
using log4net;
namespace QUAVALIO
{
	[SoapType(XmlNamespace = "uri:FormulaManager")]
	public class FormulaManager : MarshalByRefObject
	{
		private static readonly ILog _logger = LogManager.GetLogger("FormulaManager");

        public FormulaManager()
		{
		
		}
        [SoapMethod(SoapAction = "uri:FormulaManager/LoadFormulaByHidrante")]
        public object LoadFormulaByHidrante(long idHidrante)
		{
			Formula objFormula = new Formula();

			if (objFormula.LoadFormulaByHidrante(idHidrante))
			{
                return objFormula;
			}
			else
			{
				return objFormula.GetError();
			}
		}

        [SoapMethod(SoapAction = "uri:FormulaManager/GetHidrantesWithFormula")]
        public Formula[] GetHidrantesWithFormula()
        {
            ListaFormula listaFormulas = new ListaFormula();
            // The select must run before LoadFormula turns its rows into the returned array.
            listaFormulas.EjecutaSelect();
            Formula[] objReturn = listaFormulas.LoadFormula();
            return objReturn;
        }

        [SoapMethod(SoapAction = "uri:FormulaManager/GetGroupHidrantesWithFormula")]
        public Formula[] GetGroupHidrantesWithFormula(string lstIds)
        {
            List<string> ids = new List<string>();
            // A null list is treated as empty; each comma-separated piece is trimmed and kept only
            // if it parses as an invariant-culture integer, so "3, x,7" yields "3,7".
            foreach (string id in (lstIds ?? string.Empty).Split(','))
            {
                long valor;
                if (long.TryParse(id.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out valor))
                {
                    // Rewriting each parsed number, rather than the raw piece, means only integer
                    // text reaches the where clause; if no piece parses, the clause reads
                    // "punto_hidrante.id in ()".
                    ids.Add(valor.ToString(CultureInfo.InvariantCulture));
                }
            }
            string where = "punto_hidrante.id in (" + string.Join(",", ids) +")";

            ListaFormula listaFormulas = new ListaFormula();
            // The filter is set before EjecutaSelect so that the select uses it.
            listaFormulas.SetWhere(where);
            listaFormulas.EjecutaSelect();
            Formula[] objReturn = listaFormulas.LoadFormula();
            return objReturn;
        }
        [SoapMethod(SoapAction = "uri:FormulaManager/DeleteFormulaHidrante")]
        public bool DeleteFormulaHidrante(int idHidrante)
        {
            _logger.Debug("Entro en Delete Formula Hidrante");
            Formula objFormula = new Formula();
            // Returns true only when the formula loads and its deletion also succeeds.
            if (objFormula.LoadFormulaByHidrante(idHidrante))
            {
                if (objFormula.BorrarFormulaHidrante(idHidrante))
                {
                    return true;
                }
            }
            return false;
        }
        [SoapMethod(SoapAction = "uri:FormulaManager/SaveFormulaHidrante")]
        public bool SaveFormulaHidrante(int idHidrante, string formulaJSON)
        {
            _logger.Info("Entro en SaveFormulaHidrante "+formulaJSON);
            // The JSON is read dynamically and needs descripcion and a definicionFormula array
            // whose items hold tipo, idtipo, constante, variable and idoperacion.
            dynamic objformula = JsonConvert.DeserializeObject(formulaJSON);
            Formula formula;
            // Position of each definition term, passed to the insert and starting at 1.
            int i = 1;

            _logger.Debug("objeto " + objformula.descripcion + " " + objformula.strFormula);
            formula = new Formula();
            formula.SetDescripcion(objformula.descripcion.ToString());
            // If saving or relating fails, false is returned before any term is inserted; nothing
            // already saved is undone here.
            if (formula.SaveFormula())
            {
                if (formula.RelacionarFormulaHidrante(idHidrante))
                {
                    foreach (dynamic definicionFormula in objformula.definicionFormula)
                    {
                        _logger.Debug(definicionFormula.ToString());
                        string tipo = definicionFormula.tipo.ToString();
                        _logger.Debug(definicionFormula.tipo.ToString());
                        long idtipo = (long)long.Parse(definicionFormula.idtipo.ToString());
                        _logger.Debug(definicionFormula.idtipo.ToString());
                        // Dots become commas and the text is then parsed with the current culture,
                        // so "2.5" is read as "2,5" and a comma decimal separator is expected.
                        double constante = (double)double.Parse(definicionFormula.constante.ToString().Replace('.', ','));
                        _logger.Debug(definicionFormula.idtipo.ToString());
                        long variable = (long)long.Parse(definicionFormula.variable.ToString());

                        _logger.Debug(definicionFormula.constante.ToString());
                        long operacion = (long)long.Parse(definicionFormula.idoperacion.ToString());
                        _logger.Debug(definicionFormula.idoperacion.ToString());
                        // The result of each insert is logged; a failed term stops the loop and
                        // false is returned.
                        bool result = formula.InsertarDefinicionFormula(tipo, idtipo, constante, variable, operacion, i);
                        _logger.Debug("Resultado de Insercion " + result);
                        if (!result)
                        {
                            return false;
                        }
                        i++;

                    }
                    return true;

                }
            }


            return false;
        }
     
	}
}
