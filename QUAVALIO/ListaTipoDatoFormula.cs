/*
 * Configures the inherited list query to read id and tipo from table tipo_dato_formula, and
 * registers method, class and library names on const_lista. LoadTipoDatoFormula then turns the
 * untyped objects that const_lista returns into a typed array, or records an error code and
 * returns null.
 */
using System;

namespace QUAVALIO
{
    public class ListaTipoDatoFormula : ListaPadre
    {
        public ListaTipoDatoFormula() : base()
        {
            this.SetSelect("id, tipo");
            this.SetFrom("tipo_dato_formula", "", "");

            this.const_lista.SetMetodo("LoadTipoDatoFormula");
            this.const_lista.SetClase("TipoDatoFormula");
            this.const_lista.SetLibreria("TipoDatoFormula.dll");
        }

        public TipoDatoFormula[] LoadTipoDatoFormula()
        {
            TipoDatoFormula[] vTipoDatoFormula = new TipoDatoFormula[0];
            Object[] vObj = new Object[0];

            try
            {
                vObj = this.const_lista.GetLista();
            }
            catch
            {
                err.SetCodigo("ListaTipoDatoFormula-LoadTipoDatoFormula-1");
                return null;
            }

            // An empty result also returns null, not an empty array, but with code -2 so it can be
            // told apart from a failed fetch.
            if (vObj.Length > 0)
            {
                vTipoDatoFormula = new TipoDatoFormula[vObj.Length];
                for (int id = 0; id < vObj.Length; id++)
                {
                    // This cast is outside the try, so an element of another type throws
                    // InvalidCastException to the caller.
                    vTipoDatoFormula[id] = (TipoDatoFormula)vObj[id];
                }
                return vTipoDatoFormula;
            }

            err.SetCodigo("ListaTipoDatoFormula-LoadTipoDatoFormula-2");
            return null;
        }
    }
}
