/*
 * Queries the operacion table for id and operacion, registers with const_lista a method, class and
 * library name, and converts the objects from const_lista.GetLista into a typed Operacion array.
 * An exception from GetLista and an empty result both return null, each after setting its own
 * error code on err, so callers must check for null rather than an empty array.
 */
using System;
using log4net;

namespace QUAVALIO{
	public class ListaOperacion: ListaPadre{

        private static readonly ILog _logger = LogManager.GetLogger("ListaOperacion");

		public ListaOperacion(){
			
			SetSelect("id, operacion");
			SetFrom("operacion","","");
			
            const_lista.SetMetodo("LoadOperacion");
            const_lista.SetClase("Operacion");
            const_lista.SetLibreria("Operacion.dll");
		}
        public Operacion[] LoadOperacion()
        {
            Operacion[] vector = new Operacion[0];
            Object[] vdynamic = new Object[0];
            try
            {
                vdynamic = const_lista.GetLista();
            }
            catch
            {
                err.SetCodigo("ListaOperacion-LoadOperacion-1");
                return null;
            }
            // Zero elements is reported as error code 2, separate from code 1 for a failed fetch.
            if (vdynamic.Length > 0)
            {
                _logger.Debug("Numero de elementos recuperados " + vdynamic.Length.ToString());
                vector = new Operacion[vdynamic.Length];
                for (int i = 0; i < vdynamic.Length; i++)
                    vector[i] = (Operacion)vdynamic[i];
                _logger.Debug("Elementos en vector item " + vector.Length.ToString());
                return vector;
            }
            else
            {
                err.SetCodigo("ListaOperacion-LoadOperacion-2");
                return null;
            }        
        }
	}
}
