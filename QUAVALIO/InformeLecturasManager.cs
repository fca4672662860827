using System;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
     /// <summary>
     /// Este componente sirve para Exportar lecturas
     /// Dll's que utiliza: InformeLecturas.dll
     /// Métodos públicos:
     /// ExportarLecturasXLS
     /// </summary>
     [SoapType(XmlNamespace="uri:InformeLecturasManager")]
     public class InformeLecturasManager : System.MarshalByRefObject
     {
          /// <summary>
          /// ExportarLecturasXLS(
          /// string opExportar
          /// bool conCultivos
          /// bool conSuperficie
          /// bool Recorridos
          /// bool Separar)
          /// </summary>
          [SoapMethod(SoapAction="uri:InformeLecturasManager/ExportarLecturasXLS")]
          public string ExportarLecturasXLS(
               string opExportar, 
               bool conCultivos,
               bool conSuperficie,
               bool Recorridos,
               bool Separar
          )
          {
               // A new InformeLecturas is built on every remote call, so no report state is shared
               // between callers or kept between calls on this marshal-by-reference object.
               QUAVALIO.InformeLecturas IL = new QUAVALIO.InformeLecturas();
               // All five arguments are passed through unchanged and in the same order, and the
               // library's string is returned as is.
               return IL.ExportarLecturasXls(opExportar,conCultivos,conSuperficie,Recorridos,Separar);
          }

     }
}
