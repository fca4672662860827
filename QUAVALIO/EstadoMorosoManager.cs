/*
 * Serves SOAP methods that read, create, update and list EstadoMoroso records, and builds one Word
 * notification document for every user flagged as moroso. Most methods build a fresh EstadoMoroso
 * or ListaEstadoMoroso per call and return either the entity, an EstadoMoroso array, or whatever
 * GetError yields, so callers must check the runtime type of the returned object. CreateDocMoroso
 * uses LoadEstadoMorosoById for each user's state. It appends that state's template to a single
 * output DocX, fills its placeholder tags with community, user, bank, surcharge and
 * invoice-history data, and marks each history entry as generated. It then saves the file to the
 * temp folder and returns its name, or the string "Error".
 */
using System;
using System.Runtime.Remoting.Metadata;
using log4net ;
using Xceed.Words.NET ;
namespace QUAVALIO { 
[SoapTypeAttribute(XmlNamespace="uri:EstadoMorosoManager")] 
public class EstadoMorosoManager : MarshalByRefObject{
      //Logger para la clase
      private static readonly ILog _logger = LogManager.GetLogger("EstadoMorosoManager");
      
      /// <summary>
      /// Returns the loaded EstadoMoroso when the lookup by name succeeds, otherwise the error
      /// object from the same instance, hence the object return type.
      /// </summary>
      [SoapMethodAttribute(SoapAction="uri:EstadoMorosoManager/LoadEstadoMorosoByNombre")]
      public object LoadEstadoMorosoByNombre(string nombre){
          EstadoMoroso objEstadoMoroso = new EstadoMoroso();
          if (objEstadoMoroso.LoadEstadoMoroso(nombre)){
              return objEstadoMoroso;
          }
          else
              return objEstadoMoroso.GetError();
      }

      /// <summary>
      /// Same pattern as the lookup by name, with a nullable id passed straight through.
      /// CreateDocMoroso relies on this: it casts the result with as, so an error result becomes
      /// null and that user is skipped.
      /// </summary>
      [SoapMethodAttribute(SoapAction="uri:EstadoMorosoManager/LoadEstadoMorosoById")]
      public object LoadEstadoMorosoById(int? id){
          EstadoMoroso objEstadoMoroso = new EstadoMoroso();
          if (objEstadoMoroso.LoadEstadoMoroso(id)){
              return objEstadoMoroso;
          }
          else
              return objEstadoMoroso.GetError();
      }

      /// <summary>
      /// No state is prepared here; every method creates its own entity or list objects per call.
      /// </summary>
      public EstadoMorosoManager(){
        
      }
     

     /// <summary>
     /// Only the name is set before saving, so every other field of the saved object keeps whatever
     /// a new EstadoMoroso starts with. Returns the saved object or its error.
     /// </summary>
     [SoapMethodAttribute(SoapAction="uri:EstadoMorosoManager/SaveEstadoMoroso")]
     public object SaveEstadoMoroso(string nombre){
        EstadoMoroso objEstadoMoroso = new EstadoMoroso();
        objEstadoMoroso.SetNombre(nombre);
        if (objEstadoMoroso.SaveEstadoMoroso()){
              return objEstadoMoroso;
        }else
               return objEstadoMoroso.GetError();
     }

     /// <summary>
     /// Unlike UpdateGastosEstadoMoroso, the record is not loaded first: only id and name are set
     /// on a new instance before the same SaveEstadoMoroso call, so other fields carry new-instance
     /// values.
     /// </summary>
     [SoapMethodAttribute(SoapAction="uri:EstadoMorosoManager/UpdateEstadoMoroso")]
     public object UpdateEstadoMoroso(int id, string nombre){
         EstadoMoroso objEstadoMoroso = new EstadoMoroso();
         objEstadoMoroso.SetId(id);
         objEstadoMoroso.SetNombre(nombre);
         
         if (objEstadoMoroso.SaveEstadoMoroso()){
              return objEstadoMoroso;
         }else
               return objEstadoMoroso.GetError();
     }  
     
     
     /// <summary>
     /// Loads the existing record first, so its other fields are kept on the object that is saved.
     /// Returns a plain bool, not an error object: false when the load fails, otherwise the result
     /// of the save.
     /// </summary>
     [SoapMethodAttribute(SoapAction="uri:EstadoMorosoManager/UpdateGastosEstadoMoroso")]
     public bool UpdateGastosEstadoMoroso(int id, float gastos,int recargo){
         _logger.Debug("Entro en UpdateGastosEstadoMoroso");
         EstadoMoroso objEstadoMoroso = new EstadoMoroso();
         if (objEstadoMoroso.LoadEstadoMoroso(id)){
             _logger.Debug("Cargado el estado adecuado de EstadoMoroso - Antes asignarle Gastos devolucion y gastos recargo");
             objEstadoMoroso.SetGastosDevolucion(gastos);
             objEstadoMoroso.SetRecargo(recargo);
             _logger.Debug("Antes De grabar el estado");
             return objEstadoMoroso.SaveEstadoMoroso();
         }
         else
         {
             _logger.Debug("Antes de devolver false porque no ha cargado el estadomoroso");
             return false;
         }
     } 
     
     /// <summary>
     /// Returns every state except the one named exactly 'No moroso', as an EstadoMoroso array, or
     /// the list's error if the select fails.
     /// </summary>
     [SoapMethodAttribute(SoapAction="uri:EstadoMorosoManager/GetEstadosMoroso")]
      public object GetEstadosMoroso(){
          ListaEstadoMoroso listEstadosMoroso = new ListaEstadoMoroso();
          //OJO vamos a evitar cargar el estado NO MOROSO que por defecto debe siempre existir en la BD
          listEstadosMoroso.SetWhere("nombre<>'No moroso'");
          if (listEstadosMoroso.EjecutaSelect()){
              EstadoMoroso[] estadosMoroso =  listEstadosMoroso.LoadEstadosMoroso();
              return estadosMoroso;
          }else{
              return listEstadosMoroso.GetError();
          }  
      }

      /// <summary>
      /// No filter is set, so the 'No moroso' state is included alongside all others.
      /// </summary>
      [SoapMethodAttribute(SoapAction="uri:EstadoMorosoManager/GetAllEstadosMoroso")]
      public object GetAllEstadosMoroso(){
          ListaEstadoMoroso listEstadosMoroso = new ListaEstadoMoroso();         
          if (listEstadosMoroso.EjecutaSelect()){
              EstadoMoroso[] estadosMoroso =  listEstadosMoroso.LoadEstadosMoroso();
              return estadosMoroso;
          }else{
              return listEstadosMoroso.GetError();
          }  
      }

     /// <summary>
     /// The complement of GetEstadosMoroso: the filter matches only the 'No moroso' name, and the
     /// result is still returned as an array.
     /// </summary>
     [SoapMethodAttribute(SoapAction="uri:EstadoMorosoManager/GetEstadosNoMoroso")]
      public object GetEstadosNoMoroso(){
          ListaEstadoMoroso listEstadosMoroso = new ListaEstadoMoroso();
          listEstadosMoroso.SetWhere("nombre='No moroso'");
          if (listEstadosMoroso.EjecutaSelect()){
              EstadoMoroso[] estadosMoroso =  listEstadosMoroso.LoadEstadosMoroso();
              return estadosMoroso;
          }else{
              return listEstadosMoroso.GetError();
          }  
      }

     [SoapMethodAttribute(SoapAction="uri:EstadoMorosoManager/CreateDocMoroso")]
     public string CreateDocMoroso(){
         _logger.Debug("CREATE DOC MOROSO");
         // Community data is loaded once and reused for the tags of every user's page.
         Comunidad comunidadActual = new Comunidad() ;
         comunidadActual.LoadComunidad();
         BancoComunidadManager managerBancosComunidad = new BancoComunidadManager() ;
         // Bank accounts are fetched once with an empty filter and reused for every user's page.
         BancoComunidad [] arrayBancosComunidad = (BancoComunidad []) managerBancosComunidad.GetLista("") ;
         ListaUsuarios listUsuarios = new ListaUsuarios();
         // Only users whose esmoroso column is true get a page in the document.
         listUsuarios.SetWhere("esmoroso = true");
       
         if (listUsuarios.EjecutaSelect()){
             Usuario[] usuariosMorosos =  listUsuarios.LoadUsuarios();
             // An empty result returns "Error", the same string as a failed select, so the caller
             // cannot tell the two cases apart.
             if (usuariosMorosos.Length > 0){
                  string nombreDoc = "DocNotificaciones.docx";
                  // The file name is fixed, so every call targets the same path in the temp
                  // folder.
                  string routeDocPuntero = Utilidades.GetPathTmp()+nombreDoc;
                  //Creamos el documento de modif
                  DocX docDeSalida = DocX.Create(routeDocPuntero, DocumentTypes.Document);
                  foreach(Usuario usuarioMoroso in usuariosMorosos){
                      //Primero cargar el estado de la morosidad del usuario
                      EstadoMoroso estadoMorosoUsuario = this.LoadEstadoMorosoById(usuarioMoroso.GetIdEstadoMoroso()) as EstadoMoroso;
                      if (estadoMorosoUsuario == null){
                          _logger.Debug("No se ha podido cargar el estado moroso del usuario, se omite");
                          continue;
                      }
                      // Each state has its own base template under the upload folder, so users in
                      // different states get different letters.
                      string routeBaseDoc = Utilidades.GetPathUPLOAD()+ estadoMorosoUsuario.GetBaseDoc();
                      double gastosDevolucionDCorrespondiente = estadoMorosoUsuario.GetGastosDevolucion();
                      int recargoDCorrespondiente = estadoMorosoUsuario.GetRecargo();
                      //Aplicamos el recargo y suamos los gastos de devolucion
                      double totalConRecargo = (usuarioMoroso.GetDeuda()*((recargoDCorrespondiente / 100.0)+ 1) + gastosDevolucionDCorrespondiente); 
                      // Value requires FechaMoroso to be set; a user without it throws
                      // InvalidOperationException here.
                      DateTime fechapendientepago =usuarioMoroso.GetFechaMoroso().Value;
                      // The template is loaded again for every user and disposed in the finally
                      // block after its content has been copied.
                      DocX docPuntero = DocX.Load(routeBaseDoc);
                      //Ajustamos los tags del documento base al usuario en concreto
                      try{
                          // The template is appended to the whole output, and ReplaceText then
                          // works on the whole output. This only targets the new page because
                          // every tag on earlier pages was already replaced before this insertion.
                          docDeSalida.InsertDocument(docPuntero);
                          //Ahora continuaremos con todas las sustituciones    
                          //Sustitución de los datos de la comunidad
                          docDeSalida.ReplaceText("{comunidad}",comunidadActual.GetNombre()); 
                          docDeSalida.ReplaceText("{nifcomunidad}",comunidadActual.GetNif()); 
                          docDeSalida.ReplaceText("{callecomunidad}",comunidadActual.GetDomicilio()); 
                          docDeSalida.ReplaceText("{cpcomunidad}",comunidadActual.GetCodigoPostal().GetCodigo()); 
                          docDeSalida.ReplaceText("{poblacioncomunidad}",comunidadActual.GetMunicipio().GetNombre()); 
                          docDeSalida.ReplaceText("{provinciacomunidad}",comunidadActual.GetMunicipio().GetProvincia().GetNombre()); 
                          docDeSalida.ReplaceText("{telefonocomunidad}",comunidadActual.GetTelefono()); 
                          docDeSalida.ReplaceText("{emailcomunidad}",comunidadActual.GetEmail()); 
                          
                          //Sustitución de los datos de los vecinos
                          docDeSalida.ReplaceText("{apellido1}",usuarioMoroso.GetApellido1()); 
                          docDeSalida.ReplaceText("{apellido2}",usuarioMoroso.GetApellido2()); 
                          docDeSalida.ReplaceText("{nombre}",usuarioMoroso.GetNombre()); 
                          docDeSalida.ReplaceText("{calle_numero}",usuarioMoroso.GetCalleNumero()); 
                          docDeSalida.ReplaceText("{cp}",usuarioMoroso.GetCodigoPostal()); 
                          docDeSalida.ReplaceText("{poblacion}",usuarioMoroso.GetMunicipio().GetNombre()); 
                          docDeSalida.ReplaceText("{provincia}",usuarioMoroso.GetMunicipio().GetProvincia().GetNombre()); 
                          docDeSalida.ReplaceText("{fecha}",DateTime.Now.ToLongDateString());
                          //Añadimos los datos de los bancos
                          int contadorBancos = 0;
                          // Bank slots are numbered from 1 in the tags, so the first account fills
                          // {nombreentidad01}, {i01}, {e01}, {o01} and {ccc01}.
                          foreach(BancoComunidad bancoComuidad in arrayBancosComunidad){
                             contadorBancos++;
                             docDeSalida.ReplaceText("{nombreentidad0"+contadorBancos+"}",bancoComuidad.GetBanco().GetNombre());
                             docDeSalida.ReplaceText("{i0"+contadorBancos+"}",bancoComuidad.GetIban());
                             docDeSalida.ReplaceText("{e0"+contadorBancos+"}",bancoComuidad.GetBanco().GetEntidad());
                             docDeSalida.ReplaceText("{o0"+contadorBancos+"}",bancoComuidad.GetSucursal());
                             docDeSalida.ReplaceText("{ccc0"+contadorBancos+"}",bancoComuidad.GetDcAndCccWithSpaces());
                          }
                          // The template has four bank slots. Example: with 2 accounts the counter
                          // is 2, is raised to 3, and slots 3 and 4 are blanked. With none, slots
                          // 1 to 4 are blanked. Blanking keeps the unused tags from being filled
                          // on a later user's page.
                          if (contadorBancos < 4){
                              //Esto ocurrirá en casos raros en los que la comunidad solo tiene mal definidas las cuentas. 
                              //Ponemos en blanco los que no haya
                              ++contadorBancos ;//Aumentamos en uno porque es como venimos trabajando en el documento base (empieza en 1)
                              for(int i =contadorBancos; i<=4;i++){
                                  docDeSalida.ReplaceText("{nombreentidad0"+i+"}"," ");
                                  docDeSalida.ReplaceText("{i0"+i+"}"," ");
                                  docDeSalida.ReplaceText("{e0"+i+"}"," ");
                                  docDeSalida.ReplaceText("{o0"+i+"}"," ");
                                  docDeSalida.ReplaceText("{ccc0"+i+"}"," ");
                              }
                          }
                          //Información de gastos de recargo
                          docDeSalida.ReplaceText("{totalconrecargo}",totalConRecargo.ToString());
                          //Información de fecha vencimiento del pago
                          docDeSalida.ReplaceText("{fechapendiente}",fechapendientepago.ToShortDateString());
                          //Datos del histórico de morosidad
                          ListaHistoriaMoroso listaHistoria = new ListaHistoriaMoroso();
                          _logger.Debug("LOAD LAST HISTORIA MOROSO");
                          // Value requires the user id to be set. History tags are filled or
                          // blanked only when the following select succeeds.
                          listaHistoria.LoadLastHistoriaMorosoByUser(usuarioMoroso.GetId().Value);
                          if (listaHistoria.EjecutaSelect()){
                              _logger.Debug("EJECUTA SELECT HISTORIA MOROSO");
                              HistoriaMoroso[] vectorHistoria = listaHistoria.LoadHistoriaMoroso();
                              _logger.Debug("LOADHISTORIAMOROSO");
                              int contadorVectorHistoria = 0; 
                              // Each history entry fills the next numbered slot. Its dates come
                              // from the Facturacion linked to the entry's invoice, and both dates
                              // are blanked if either the invoice or the Facturacion fails to
                              // load.
                              foreach (HistoriaMoroso objetoHistoria in vectorHistoria){
                                  Factura objetoFactura = new Factura();
                                  contadorVectorHistoria++ ;
                                  _logger.Debug("BUCLE VECTOR_HISTORIA");
                                  docDeSalida.ReplaceText("{nfactura0"+contadorVectorHistoria+"}",objetoHistoria.GetFactura()); 
                                  if (objetoFactura.LoadFactura(objetoHistoria.GetFactura())){
                                      Facturacion objetoFacturacion = new Facturacion() ;
                                      if (objetoFacturacion.LoadFacturacion(objetoFactura.GetFacturacion())){
                                          docDeSalida.ReplaceText("{fechaemision0"+contadorVectorHistoria+"}",objetoFacturacion.GetFechaEmision()); 
                                          docDeSalida.ReplaceText("{fechavencimiento0"+contadorVectorHistoria+"}",objetoFacturacion.GetFechaVencimiento());     
                                      }else{
                                          docDeSalida.ReplaceText("{fechaemision0"+contadorVectorHistoria+"}"," "); 
                                          docDeSalida.ReplaceText("{fechavencimiento0"+contadorVectorHistoria+"}"," ");     
                                      }
                                  }else{
                                      docDeSalida.ReplaceText("{fechaemision0"+contadorVectorHistoria+"}"," "); 
                                      docDeSalida.ReplaceText("{fechavencimiento0"+contadorVectorHistoria+"}"," ");     
                                  }
                                  docDeSalida.ReplaceText("{total0"+contadorVectorHistoria+"}",objetoHistoria.GetDeuda().ToString());        
                                  // Each entry is flagged and saved as soon as its tags are
                                  // filled, before the output file itself is saved at the end of
                                  // the method.
                                  objetoHistoria.SetDocGenerado(true);
                                  objetoHistoria.SaveHistoriaMoroso();
                              }
                              // The template has six history slots. Example: 2 entries leave the
                              // counter at 2, it becomes 3, and slots 3 to 6 are blanked. With no
                              // entries, all six are blanked.
                              if (contadorVectorHistoria < 6){
                                  //Esto ocurrirá en casos raros en los que el vecino no tiene histórico de morosidad.
                                  //Ponemos en blanco los elementos del histórico de morosidad.
                                  ++contadorVectorHistoria ;//Aumentamos en uno porque es como venimos trabajando en el documento base (empieza en 1)
                                  for(int i =contadorVectorHistoria; i<=6;i++){
                                      docDeSalida.ReplaceText("{nfactura0"+i+"}"," ");
                                      docDeSalida.ReplaceText("{fechaemision0"+i+"}"," ");
                                      docDeSalida.ReplaceText("{fechavencimiento0"+i+"}"," ");
                                      docDeSalida.ReplaceText("{total0"+i+"}"," ");
                                      
                                  }
                              }
                          }
                      }//Fin de inserción
                      finally {
                          if (docPuntero != null) docPuntero.Dispose();
                      }
                      //Añadimos un salto de página, para que cuando acabemos de introducir contenido, 
                      //haya inmediatamente después un salto de página
                      docDeSalida.InsertSectionPageBreak();
                  }//Fin de bucle de datos de cada usuario
                  // Writes the accumulated pages once, to the path given to DocX.Create, after
                  // every user has been processed.
                  docDeSalida.Save();
                  
                  _logger.Debug("DEVOLVER CADENA");
                  // Only the file name is returned, not the full path, so the caller must resolve
                  // it against the temp folder.
                  return nombreDoc;
             }else{
                 return "Error";
             }  
         }else{
             // Returned when the select of moroso users fails.
             return "Error";
         }
      }
   

  }
}
