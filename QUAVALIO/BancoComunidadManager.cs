/*
 * Exposes bank-account-per-community records to remote callers as SOAP methods, delegating all
 * storage work to BancoComunidad and ListaBancosComunidad. Each call builds a fresh object, so no
 * state is shared between calls. Most methods return Object: either the loaded or saved entity, or
 * whatever GetError() yields on failure, so callers must check the runtime type. Save and update
 * fill fields through InsertarSet, then save, then optionally activate and save again.
 */
using System;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace QUAVALIO
{
	/// <summary>
	/// Deriving from MarshalByRefObject lets remoting clients call this through a proxy; the
	/// SoapType and SoapMethod attributes fix the XML namespace and the SOAPAction each method is
	/// mapped to.
	/// </summary>
	[SoapType(XmlNamespace = "uri:BancoComunidadManager")]
	public class BancoComunidadManager : MarshalByRefObject
	{
		public BancoComunidadManager ()
		{
		}
		[SoapMethod(SoapAction = "uri:BancoComunidadManager/LoadBancoComunidadById")]
		public Object LoadBancoComunidadById (int id)
		{
			BancoComunidad bc = new BancoComunidad ();
			
			// On a successful load the populated entity itself is returned; otherwise the error
			// object from the same instance is returned instead.
			if (bc.LoadBancoComunidad(id)) {
				return bc;
			}
			return bc.GetError();
		
		}
		
		[SoapMethod(SoapAction = "uri:BancoComunidadManager/LoadBancoComunidadBy4Parameters")]
		public Object LoadBancoComunidadBy4Parameters (string banco, string sucursal, string dc, string ccc)
		{
			BancoComunidad bc = new BancoComunidad ();
			
			if (bc.LoadBancoComunidad(banco,sucursal,dc,ccc)) {
				return bc;
			}
			return bc.GetError();
		
		}
		
		
		/// <summary>
		/// Copies every argument onto the entity through its setters and returns the same instance.
		/// Comunidad is parsed only when non-empty, so "" leaves the community untouched, while a
		/// non-numeric value such as "12a" makes int.Parse throw FormatException.
		/// </summary>
		private BancoComunidad InsertarSet(BancoComunidad bc,
		                                         string Banco,
		                                         string Comunidad,
		                                         string CuentaContable,
			                                     string CuentaCorriente,
		                                         string DigitoControl,
		                                         string Sucursal,
		                                         string Iban,
		                                         string Sufijo){
			
			bc.SetBanco(Banco);
			if(Comunidad.Length > 0) bc.SetComunidad(int.Parse(Comunidad));
			bc.SetCuentaContable(CuentaContable);
			bc.SetCuentaCorriente(CuentaCorriente);
			bc.SetSucursal(Sucursal);
			bc.SetDigitoControl(DigitoControl);
			bc.SetIban(Iban);
			bc.SetSufijo(Sufijo);
			return bc;
			
		}

		[SoapMethod(SoapAction = "uri:BancoComunidadManager/SaveBancoComunidad")]
		public Object SaveBancoComunidad (string Banco,
		                                         string Comunidad,
		                                         string CuentaContable,
			                                     string CuentaCorriente,
		                                         string DigitoControl,
		                                         bool Principal,
		                                         string Sucursal,
			                                     bool activa,
		                                         string Iban,
		                                         string Sufijo)
		{

			BancoComunidad bc = new BancoComunidad ();
			
			bc =InsertarSet(bc,Banco,
		                   Comunidad,
		                   CuentaContable,
			               CuentaCorriente,
		                   DigitoControl,
		                   Sucursal,Iban,Sufijo);
			
			// The first save stores the plain fields; only when activa is true is the account
			// activated, Principal applied and the entity saved a second time, so Principal is
			// ignored for inactive accounts.
			if (bc.SaveBancoComunidad ()) {
				if(activa){
					bc.ActivarCuenta();
					bc.SetPrincipal(Principal);
					bc.SaveBancoComunidad();
				}
				return bc;
			}
			return bc.GetError();
		}
		
		
		[SoapMethod(SoapAction = "uri:BancoComunidadManager/UpdateBancoComunidad")]
		public
			Object UpdateBancoComunidad (int id,
		                                        string Banco, 
		                                        string Comunidad,
		                                        string CuentaContable,
			                                    string CuentaCorriente,
		                                        string DigitoControl,
		                                        bool Principal,
		                                        string Sucursal,
			                                    bool activa,
		                                        string Iban,
		                                        string Sufijo)
		{
			BancoComunidad bc = new BancoComunidad ();
			// Loading first means InsertarSet overwrites the stored record's fields rather than
			// starting from an empty entity.
			bc.LoadBancoComunidad(id);
			bc =InsertarSet(bc,Banco,Comunidad,CuentaContable,CuentaCorriente,DigitoControl,Sucursal,Iban,Sufijo);
		
			if (bc.SaveBancoComunidad ()) {
				if(activa){
					bc.ActivarCuenta();
					bc.SetPrincipal(Principal);
					bc.SaveBancoComunidad();
				}else{
					// With activa false the account is deactivated and the Principal argument is
					// not applied.
					bc.DesactivarCuenta();
				}

				return bc;			
			}

			return bc.GetError();
		}
		
		[SoapMethod(SoapAction = "uri:BancoComunidadManager/DeleteBancoComunidad")]
		public bool DeleteBancoComunidad (int id)
		{
			BancoComunidad bc = new BancoComunidad ();
			// Deletion is attempted only for a record that loads; an unknown id returns false
			// without calling DeleteBancoComunidad.
			if (bc.LoadBancoComunidad(id)) {
				return bc.DeleteBancoComunidad();
			}
			return false;
		}
		
		
		[SoapMethod(SoapAction = "uri:BancoComunidadManager/GetLista")]
		public Object GetLista (string where)
		{
			ListaBancosComunidad lista = new ListaBancosComunidad();
			// The caller's filter text is handed to the list unchanged.
			lista.SetWhere(@where);
			if(lista.EjecutaSelect()){
				BancoComunidad[] items;	
				items=lista.LoadBancosComunidad();
				return items;
			}
			return lista.GetError();
		}
		
		
		[SoapMethod(SoapAction = "uri:BancoComunidadManager/GetBancoPrincipal")]
		public Object GetBancoPrincipal ()
		{
			// Joins each account with its row in banco_comunidad_activo and keeps only those
			// flagged principal, so only active principal accounts match.
			string tablas="banco_comunidad, banco_comunidad_activo";
			string where="" +
			             " banco_comunidad.id = banco_comunidad_activo.id_banco_comunidad"+
			             " AND "+
			             " banco_comunidad.principal = true";
			ListaBancosComunidad lista = new ListaBancosComunidad();
			lista.SetFrom (tablas,"","");
			lista.SetWhere(@where);
			if(lista.EjecutaSelect()){
				BancoComunidad[] items;	
				items=lista.LoadBancosComunidad();
				// Only the first match is returned; if the query runs but finds no rows, control
				// falls through and GetError() is returned just as for a failed query.
				if(items.Length>0){
				
					return items[0];
				}
			}
			return lista.GetError();
			
		}
		
	}
}
