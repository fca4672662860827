/*
 * Exposes SOAP-callable operations over user SMS records: loading one record by id, listing
 * records by a filter, inserting a user id and phone number into the sms_numeros table, and
 * deleting a row by id. The load and list calls return the loaded data on success and the object
 * from GetError otherwise, so callers must check the returned type. Insert and delete report only
 * success or failure.
 */
namespace QUAVALIO{
	using System;
	using System.Runtime.Remoting.Metadata;
	using System.Runtime.Remoting.Metadata.W3cXsd2001;
	using log4net;
					
	[SoapType(XmlNamespace="uri:SmsUsuarioManager")]
	public class SmsUsuarioManager: MarshalByRefObject
	{
		public  SmsUsuarioManager ()
		{
		}


		[SoapMethod(SoapAction="uri:SmsUsuarioManager/LoadSmsUsuario")]
		public  Object LoadSmsUsuario (int id){
			SmsUsuario mySmsUsuario = new SmsUsuario();			
			if (mySmsUsuario.LoadSmsUsuario(id)){
				_logger.Info("Devolver Datos de Sms Usuario Usuario");
				return mySmsUsuario;
			} else {
				return mySmsUsuario.GetError();
			}
		}
		
		[SoapMethod(SoapAction="uri:SmsUsuarioManager/GetLista")]
		public  Object GetLista(String where){
		
			ListaSmsUsuario myListaSmsUsuario= new ListaSmsUsuario();
			myListaSmsUsuario.SetWhere(where);
			if (myListaSmsUsuario.EjecutaSelect()){
				SmsUsuario[] resultSmsUsuario=myListaSmsUsuario.LoadSmsUsuario();
				return resultSmsUsuario;
			}else{
				return myListaSmsUsuario.GetError();
			}
		}		
		
		[SoapMethod(SoapAction="uri:SmsUsuarioManager/GetListaByIdUsuario")]
		public  Object GetListaByIdUsuario(int IdUsuario){
			// For example, IdUsuario 7 gives the filter "id_usuario = 7".
			String where = "id_usuario = "+IdUsuario.ToString();	
			ListaSmsUsuario myListaSmsUsuario= new ListaSmsUsuario();
			myListaSmsUsuario.SetWhere(where);
			if (myListaSmsUsuario.EjecutaSelect()){
				SmsUsuario[] resultSmsUsuario=myListaSmsUsuario.LoadSmsUsuario();
				return resultSmsUsuario;
			}else{
				return myListaSmsUsuario.GetError();
			}
		}
				
		[SoapMethod(SoapAction="uri:SmsUsuarioManager/AddSms")]
		public bool AddSms(int IdUsuario,String NumSms){

			CapaNegocioBase MyCapaNegocioBase = new CapaNegocioBase();
			MyCapaNegocioBase.database.SetInsert("sms_numeros");
			MyCapaNegocioBase.database.SetInsertCampos("id_usuario, num_tfno");
			// Single quotes are doubled so the number stays inside its SQL literal. For example, 5
			// and "6'1" give 5,'6''1'. A null NumSms throws here.
			String valores = IdUsuario.ToString() + ",'" + NumSms.Replace("'", "''") + "'";
			MyCapaNegocioBase.database.SetInsertValores(valores);
			int result = MyCapaNegocioBase.database.EjecutaInsert();
			
			// Only -1 counts as failure; any other result, including 0, returns true.
			if (result == -1){
				return false;
			}else {
				return true;
			}
		}
		
		
		[SoapMethod(SoapAction="uri:SmsUsuarioManager/DelSms")]
		public bool DelSms(int id){
			
			CapaNegocioBase MyCapaNegocioBase = new CapaNegocioBase();
						
			MyCapaNegocioBase.database.SetDelete("sms_numeros");
			MyCapaNegocioBase.database.SetWhere("id = " + id);
			int result = MyCapaNegocioBase.database.EjecutaDelete();
									
			// As in AddSms, any result other than -1 is reported as success.
			if (result == -1){
				return false;
			}else {
				return true;
			}	
		}
		
		/// <summary>
		/// Shared by all instances. Only LoadSmsUsuario's success path writes to it.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("SmsUsuarioManager");	
	}
}
