/*
 * Builds a list query over the gasto_especial table and converts its result into an array of
 * GastoEspecial. The constructor sets the selected columns and source, and names a method, class
 * and library on const_lista. LoadGastoEspecial then reads const_lista.GetLista() and casts each
 * element.
 */
using System;


namespace QUAVALIO
{
    public class ListaGastosEspeciales : ListaPadre
    {

        public ListaGastosEspeciales()
            :base()
        {

            SetSelect("id, aplicacion_derrama, descripcion, id_facturacion, nombre, tipo_pagador, cuenta_contabilidad, precio_hectarea");
            SetFrom("gasto_especial", "", "");
            const_lista.SetMetodo("LoadGastoEspecial");
            const_lista.SetClase("GastoEspecial");
            const_lista.SetLibreria("GastoEspecial.dll");

        }

        public GastoEspecial[] LoadGastoEspecial()
        {
            
            GastoEspecial[] gasto_especial = new GastoEspecial[0];
            object[] lista_objetos = new object[0];
            try
            {
                lista_objetos = const_lista.GetLista();
            }
            catch (Exception e)
            {
                // Any exception from GetLista becomes this error code on err and a null return, so
                // callers must check for null.
                err.SetCodigo("ListaGastosEspeciales-LoadGastoEspecial-1");
                return null;

            }
            if (lista_objetos.Length > 0)
            {
                gasto_especial = new GastoEspecial[lista_objetos.Length];
                for (int i = 0; i < lista_objetos.Length; i++)
                {
                    gasto_especial[i] = (GastoEspecial)lista_objetos[i];

                }
                return gasto_especial;
            }
            else
            {
                // An empty result also returns null, with its own code, rather than an empty
                // array.
                err.SetCodigo("ListaGastosEspeciales-LoadGastoEspecial-2");
                return null;

            }
            
        }
        

    }
}
