/*
 * Builds a query over the incidencia_contador_punto_hidrante table and turns its results into
 * typed IncidenciaContadorPuntoHidrante objects. The constructor sets the columns, the table and
 * the method, class and library names on const_lista, so it must run before loading;
 * LoadIncidenciaContadorPuntoHidrante then fetches the objects from const_lista and casts each
 * one.
 */
using System;
using QUAVALIO;

namespace QUAVALIO
{
     // ----------------------------------------------------------------------------
     //表名：incidencia_contador_punto_hidrante(incidencia_contador_punto_hidrante) 的 使用类
     //-----------------------------------------------------------------------------/
     public class ListaIncidenciaContadorPuntoHidrante : ListaPadre
     {
          public ListaIncidenciaContadorPuntoHidrante()
          {
              this.SetSelect("descripcion, fecha, id, id_contador_punto_hidrante, nombre");
              this.SetFrom("incidencia_contador_punto_hidrante", "", "");
			  
              
               const_lista.SetMetodo("LoadIncidenciaContadorPuntoHidrante");
               const_lista.SetClase("IncidenciaContadorPuntoHidrante");
               const_lista.SetLibreria("IncidenciaContadorPuntoHidrante.dll");
          }
		  public   IncidenciaContadorPuntoHidrante[] LoadIncidenciaContadorPuntoHidrante()
         {
             IncidenciaContadorPuntoHidrante[] Resultado = new IncidenciaContadorPuntoHidrante[0];
             Object[] Objs = new Object[0];
                  try
                  {
                       // Any exception here is swallowed; the error code ending in -1 is recorded
                       // and null is returned.
                       Objs = const_lista.GetLista();
                  }
                  catch
                  {
                       this.err.SetCodigo("ListaIncidenciaContadorPuntoHidrante-LoadIncidenciaContadorPuntoHidrante-1");
                       return null;
                  }

                  if (Objs.Length > 0)
                  {
                       Resultado = new IncidenciaContadorPuntoHidrante[Objs.Length];

                       for (int i = 0; i < Objs.Length; i++)
                       {
                            // The cast throws InvalidCastException if an element is not an
                            // IncidenciaContadorPuntoHidrante.
                            Resultado[i] = (IncidenciaContadorPuntoHidrante)Objs[i];
                       }
                       return Resultado;
                  }
                  else
                  {
                       // An empty result also returns null, but with code -2, so only err tells it
                       // apart from a failure.
                       this.err.SetCodigo("ListaIncidenciaContadorPuntoHidrante-LoadIncidenciaContadorPuntoHidrante-2");
                       return null;
                  }
             
        }
     }// 定义 ListaIncidenciaContadorPuntoHidrante 类结束
}
