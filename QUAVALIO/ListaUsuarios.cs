/*
 * Loads users from the usuario table, either as a typed Usuario array through the inherited list
 * builder or as ArrayList rows for drop-down lists. The constructor must run first, because it
 * sets the select and from clauses and the loader method, class and library that GetLista uses. It
 * also sets the sort order read from Usuario_conf.xml, which every drop-down method reuses. A
 * failed typed load returns null and sets an error code instead of throwing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;



namespace QUAVALIO
{
	/// <summary>
	/// Description of an instance of the class ListaUsuarios
	/// </summary>
    public class ListaUsuarios: ListaPadre
    {
		/// <summary>
		///  Constructor 
		///  Rellena sql de ConstructorLista
		/// </summary>
		public ListaUsuarios() 
		{
			string strselect = "distinct usuario.*";
			string strfrom = "usuario";
			this.SetSelect(strselect);
			this.SetFrom(strfrom,"","");

			// The objects built from these settings are cast to Usuario in LoadUsuarios, so the
			// class named here has to match that cast.
			this.const_lista.SetMetodo("LoadUsuario");
			this.const_lista.SetClase("Usuario");
			this.const_lista.SetLibreria("Usuario.dll");
			
			const_lista.SetOrderBy(Utilidades.GetOrdenLista("Usuario_conf.xml"));
			
		}// Constructor
		
		
		static readonly log4net.ILog _logger = log4net.LogManager.GetLogger
			("ListaUsuarios");

		/// <summary>
		/// Devuelve un vector de Usuario	
		/// </summary>
		public Usuario[] LoadUsuarios() 
		{
			_logger.Debug("Entro en LoadUsuarios");
			// Starts as an empty array, so when there are no rows the caller gets a zero-length
			// array, not null.
			Usuario[] miusuario=new Usuario[0];

			object[] resul;
			
			try 
			{
				_logger.Debug("Llamo a construir get Lista");
                  resul=const_lista.GetLista();
			} 
			catch 
			{
				// Any exception from GetLista is caught here. The caller gets null with code -1,
				// while an empty result returns an empty array with code -2.
				err.SetCodigo("ListaUsuarios-LoadUsuarios-1");
				return null;

			}

			_logger.Debug("Mirar si hay resultados");
			if (resul.Length>0)
			{
				miusuario=new Usuario[resul.Length];
				for( int i=0; i<resul.Length;i++ )
				{
					_logger.Debug("Recorro el array para convertir los resultados");
					// This is a direct cast, so it throws if an element is not a Usuario.
					miusuario[i]=(Usuario)resul[i];
				}
				_logger.Debug("devuelvo el vector de usuarios");
				return miusuario;
			}
			else
			{
				err.SetCodigo("ListaUsuarios-LoadUsuarios-2");
				return miusuario;
			}

		} //LoadUsuario
        
        /// <summary>
        /// Devuelve un vector con los diferentes nombres de apellido de los usuarios
        /// </summary>
        public ArrayList LoadUsuariosDesplegable(string where)
        {
            // The label joins nif, first surname, second surname and name, for example "X - A B
            // C". The coalesce calls stop a null second surname or name from making the whole
            // concatenation null. The where text is passed on as given.
            string strselect = "distinct usuario.id, usuario.nif, (usuario.nif || ' - ' || usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape, usuario.apellido1,usuario.apellido2,usuario.nombre";
            string strfrom = "usuario";
            string strorderby = Utilidades.GetOrdenLista("Usuario_conf.xml");
            
            ArrayList resul=base.GenerarListaArray(strselect, strfrom, where, strorderby);
                 
            return resul;
        }
        
		public ArrayList LoadUsuariosDesplegableByPuntoHidrante(string id_ph)
		{
			
			// The label here has no nif prefix, unlike the one in LoadUsuariosDesplegable.
			string strselect = "distinct usuario.id, usuario.nif, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape, usuario.apellido1,usuario.apellido2,usuario.nombre";
			string strorderby = Utilidades.GetOrdenLista("Usuario_conf.xml");
			string strfrom = "usuario, uso, uso_activo, rel_hidrante_parcela";
			// The tables are joined through where conditions. This keeps users with an active use
			// whose hydrant-parcel relation belongs to the given hydrant point.
			string strwhere = "uso.id_usuario_agua = usuario.id";
			strwhere += " AND uso.id = uso_activo.id_uso";
                        strwhere += " AND uso.id_punto_hidrante=rel_hidrante_parcela.idhidranteparcela";
			// Single quotes are doubled so the id stays one string literal, so a'b becomes 'a''b'.
			// A null id becomes an empty string.
			strwhere = strwhere + " AND rel_hidrante_parcela.idpuntohidrante='" + (id_ph ?? "").Replace("'", "''") + "'";

			ArrayList resul=this.GenerarArrayDesplegable(strselect, strfrom, strwhere, strorderby);

			return resul;
		}
        
        /// <summary>
        /// Descripción: Este método manda a buscar la lista de Usuarios con la nueva columna del Banco al cual pertenece el usuario 
        /// </summary>
        public ArrayList LoadUsuariosDesplegableWithBanco(string where)
        {
        	_logger.Debug("Entro en LoadUsuariosDesplegableWithBanco para generar el select");
        	
        	string strselect = "distinct usuario.id, usuario.nif, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape, usuario.apellido1,usuario.apellido2,usuario.nombre, (coalesce(banco.nombre,'')) as banco";
        	
        	// The left join keeps users with no active bank link, and coalesce then gives them ''
        	// as banco. A user with several active bank links gets one row per bank name.
        	string strfrom = "usuario left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario left join banco on banco_usuario.id_banco = banco.id) on usuario.id = banco_usuario.id_usuario";        	
        	
            string strorderby = Utilidades.GetOrdenLista("Usuario_conf.xml");
            
         	_logger.Debug("Antes de generar lista array");
            ArrayList resul=base.GenerarListaArray(strselect, strfrom, where, strorderby);
            return resul;
        }

        /// <summary>
        /// Descripción: Este método manda a buscar la lista de Usuarios con la nueva columna del Banco al cual pertenece el usuario y componiendo usuario con factura
        /// </summary>
        public ArrayList LoadUsuariosDesplegableWithFacturaAndBanco(string where)
        {
        	_logger.Debug("Entro en LoadUsuariosDesplegableWithBanco para generar el select");
        	
        	string strselect = "distinct usuario.id, usuario.nif, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape, usuario.apellido1,usuario.apellido2,usuario.nombre, (coalesce(banco.nombre,'')) as banco";
        	
        	// The inner join with factura keeps only users who have at least one invoice. Distinct
        	// merges the repeated rows that come from several invoices.
        	string strfrom = "usuario inner join factura on usuario.id = factura.id_usuario left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario left join banco on banco_usuario.id_banco = banco.id) on usuario.id = banco_usuario.id_usuario";        	
        	
            string strorderby = Utilidades.GetOrdenLista("Usuario_conf.xml");
            
         	_logger.Debug("Antes de generar lista array");
            ArrayList resul=base.GenerarListaArray(strselect, strfrom, where, strorderby);
            return resul;
        }

    } //ListaUsuarios
} //namespace QUAVALIO
