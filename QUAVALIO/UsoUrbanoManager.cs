using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Metadata;
using log4net;
namespace QUAVALIO
{
	/// <summary>
	/// Servicio de middleware para la gestión de usos urbanos.
	/// </summary>
	[SoapType(XmlNamespace="uri:UsoUrbanoManager")]
	public class UsoUrbanoManager : MarshalByRefObject
	{
		/// <summary>
		/// log variable para Logging
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("UsoUrbanoManager");

		/// <summary>
		/// Genera nuevo Manejador de Middleware de Usos Urbanos
		/// </summary>
		public UsoUrbanoManager()
		{
		}


		#region generales

		/// <summary>
		/// Carga el uso urbano indicado
		/// </summary>
		/// <param name="id">identificador del uso urbano</param>
		/// <returns>Objeto UsoUrbano</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/LoadUsoUrbano")]
		public object LoadUsoUrbano(int id)
		{
			UsoUrbano uso = new UsoUrbano();

			if (uso.LoadUsoUrbano(id))
			{
				return uso;
			}
			else
			{
				return uso.GetError();
			}
		}

		/// <summary>
		/// Asigna los valores al uso urbano
		/// </summary>
		/// <param name="uso">Uso urbano al que se asignan los valores</param>
		/// <param name="ClaveTomaUrbana">Clave de la Toma Urbana  </param>
		/// <param name="Descripcion">Descripcion </param>
		/// <param name="HectareasEquiparadas">Hectareas equiparadas  </param>
		/// <param name="NecesidadesAgua">Necesidades de Agua </param>
		/// <param name="NombreTomaUrbana">Nombre de la Toma Urbana  </param>
		/// <param name="Parcela">Parcela  </param>
		/// <param name="PuntoHidrante">Punto Hidrante </param>
		/// <param name="UsuarioAgua">Usuario del Agua  </param>
		/// <param name="UsuarioArrendatario">Usuario Arrendatario  </param>
		/// <param name="UsuarioGastos">Usuario de los Gastos </param>
		/// <returns>Object with the datos</returns>
		private UsoUrbano InsertarSet(UsoUrbano uso, string ClaveTomaUrbana, String Descripcion, double HectareasEquiparadas, int NecesidadesAgua, String NombreTomaUrbana, String Parcela, String PuntoHidrante, String UsuarioAgua, String UsuarioArrendatario, String UsuarioGastos)
		{
 			uso.SetClaveTomaUrbana(ClaveTomaUrbana);
 			uso.SetDescripcion(Descripcion);
			uso.SetNombreTomaUrbana(NombreTomaUrbana);

			uso.SetHectareasEquiparadas(HectareasEquiparadas);
			uso.SetNecesidadesAgua(NecesidadesAgua);
			
			if(Parcela.Length > 0)
				uso.SetParcela(int.Parse(Parcela));

			if(PuntoHidrante.Length > 0)
				uso.SetPuntoHidrante(int.Parse(PuntoHidrante));
 
			if(UsuarioAgua.Length > 0)
				uso.SetUsuarioAgua(int.Parse(UsuarioAgua));
			
 			if(UsuarioArrendatario.Length > 0)
				uso.SetUsuarioArrendatario(int.Parse(UsuarioArrendatario));
			
 			if(UsuarioGastos.Length > 0)
				uso.SetUsuarioGastos(int.Parse(UsuarioGastos));

			return uso;
		}


		/// <summary>
		/// Saves the UsoUrbano
		/// </summary>
		/// <param name="ClaveTomaUrbana">Clave de la Toma Urbana  </param>
		/// <param name="Descripcion">Descripcion </param>
		/// <param name="Finca">Finca  </param>
		/// <param name="HectareasEquiparadas">Hectareas equiparadas  </param>
		/// <param name="NecesidadesAgua">Necesidades de Agua </param>
		/// <param name="NombreTomaUrbana">Nombre de la Toma Urbana  </param>
		/// <param name="Parcela">Parcela  </param>
		/// <param name="PuntoHidrante">Punto Hidrante </param>
		/// <param name="UsuarioAgua">Usuario del Agua  </param>
		/// <param name="UsuarioArrendatario">Usuario Arrendatario  </param>
		/// <param name="UsuarioGastos">Usuario de los Gastos </param>
		/// <returns>Object with the datos</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/SaveUsoUrbano")]
		public object SaveUsoUrbano(String ClaveTomaUrbana, String Descripcion, String Finca, double HectareasEquiparadas, int NecesidadesAgua, String NombreTomaUrbana, String Parcela, String PuntoHidrante, String UsuarioAgua, String UsuarioArrendatario, String UsuarioGastos)
		{
			UsoUrbano uso = new UsoUrbano();

			uso = this.InsertarSet(uso, ClaveTomaUrbana, Descripcion, HectareasEquiparadas, NecesidadesAgua, NombreTomaUrbana, Parcela, PuntoHidrante, UsuarioAgua, UsuarioArrendatario, UsuarioGastos);

			if (uso.SaveUsoUrbano())
			{
				return uso;
			}
			else
				return uso.GetError();
		}


		/// <summary>
		/// Update the Object with the Id Passed with the parms configured
		/// </summary>
		/// <param name="id">id Unico de Uso</param>
		/// <param name="ClaveTomaUrbana">Clave de la Toma Urbana  </param>
		/// <param name="Descripcion">Descripcion </param>
		/// <param name="Finca">Finca  </param>
		/// <param name="HectareasEquiparadas">Hectareas equiparadas  </param>
		/// <param name="NecesidadesAgua">Necesidades de Agua </param>
		/// <param name="NombreTomaUrbana">Nombre de la Toma Urbana  </param>
		/// <param name="Parcela">Parcela  </param>
		/// <param name="PuntoHidrante">Punto Hidrante </param>
		/// <param name="UsuarioAgua">Usuario del Agua  </param>
		/// <param name="UsuarioArrendatario">Usuario Arrendatario  </param>
		/// <param name="UsuarioGastos">Usuario de los Gastos </param>
		/// <returns>Object with the datos or an error</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/UpdateUsoUrbano")]
		public object UpdateUsoUrbano(int id, String ClaveTomaUrbana, String Descripcion, String Finca, double HectareasEquiparadas, int NecesidadesAgua, String NombreTomaUrbana, String Parcela, String PuntoHidrante, String UsuarioAgua, String UsuarioArrendatario, String UsuarioGastos)
		{
			UsoUrbano uso = new UsoUrbano();

			if (uso.LoadUsoUrbano(id))
			{
				uso = this.InsertarSet(uso, ClaveTomaUrbana, Descripcion, HectareasEquiparadas, NecesidadesAgua, NombreTomaUrbana, Parcela, PuntoHidrante, UsuarioAgua, UsuarioArrendatario, UsuarioGastos);

				if (uso.SaveUsoUrbano())
				{
					return uso;
				}
			}
			return (object)uso.GetError();
		}


		/// <summary>
		/// Deletes the object with the specified id
		/// </summary>
		/// <param name="id">The id of the object that we want to delete</param>
		/// <returns>Boolean value indicating if the operation succeeded</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/DeleteUsoUrbano")]
		public bool DeleteUsoUrbano(int id)
		{
			UsoUrbano uso = new UsoUrbano();

			int? transaccion;
			if (uso.LoadUsoUrbano(id))
				if(uso.DeleteUsoUrbano())
				{
					transaccion = uso.GetNumTransaccion();
					return uso.EjecutaTransaccion(transaccion);
				}
			return false;
			
		}

		/// <summary>
		/// Genera un nuevo uso activo con los datos del uso indicado y da de baja el anterior
		/// </summary>
		/// <param name="idUso">The id of the object that we want to generate a new Uso Activo</param>
		/// <returns>Boolean value indicating if the operation succeeded</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/NuevoUsoActivo")]
		public bool NuevoUsoActivo(int idUso)
		{
			_logger.Info("Entro en NuevoUsoActivo");
			UsoUrbano nuevoUso;
			UsoUrbano usoOriginal = new UsoUrbano();
			if (usoOriginal.LoadUsoUrbano(idUso))
			{
				_logger.Debug("He cargado el uso pasado por parametro su identificador y recupero sus valores");
				String parcela = usoOriginal.GetParcela().ToString();
				String puntoHidrante = null != usoOriginal.GetPuntoHidrante() ? usoOriginal.GetPuntoHidrante().ToString() : "";
				String usuarioAgua = usoOriginal.GetIdUsuarioAgua().ToString();
				String usuarioArrendatario = usoOriginal.GetIdUsuarioArrendatario().ToString();
				String usuarioGastos = usoOriginal.GetIdUsuarioGastos().ToString();

				String descripcion = usoOriginal.GetDescripcion();
				int? necesidadesAgua = usoOriginal.GetNecesidadesAgua();
				double? hectareasEquiparadas = usoOriginal.GetHectareasEquiparadas();
				String claveTomaUrbana = usoOriginal.GetClaveTomaUrbana();
				String nombreTomaUrbana = usoOriginal.GetNombreTomaUrbana();


				if(null == necesidadesAgua)
					necesidadesAgua = 0;
				if(null == hectareasEquiparadas)
					hectareasEquiparadas = 0;
				nuevoUso = new UsoUrbano();
				_logger.Debug("Voy a generar el nuevo uso Industrial");

				int? transaccion = nuevoUso.AddNumTransaccion();
				_logger.Debug("Preparo la transacción");
				nuevoUso = this.InsertarSet(nuevoUso, claveTomaUrbana, descripcion, (double)hectareasEquiparadas, (int)necesidadesAgua, nombreTomaUrbana, parcela, puntoHidrante, usuarioAgua, usuarioArrendatario, usuarioGastos);
				
				
				_logger.Debug("he Insertado los valores del uso nuevo");

				if (nuevoUso.SaveUsoUrbano())
				{
					_logger.Debug("Se ha grabado bien el Uso Industrial Nuevo");
					nuevoUso.SetNumTransaccion(transaccion);
					_logger.Debug("Asigno la transacción BD al uso nuevo");

					//Ensure that the object is loaded correctly
					//Recall the information
					if(nuevoUso.LoadUsoUrbano(idUso))
					{
						_logger.Debug("Recupero else uso existente anteriormente");
						//Para que el create funcione es necesario que el uso esté en el estado inicial
						//Por tanto debemos llamar a BajaUsoActivo y no a DeleteUsoActivo.
						if(nuevoUso.BajaUsoActivo())
						{
							_logger.Debug("Realizo la baja del uso anterior");
							return nuevoUso.EjecutaTransaccion(nuevoUso.GetNumTransaccion());
						}
					}
				}
				nuevoUso.database.CancelaTransaccion(transaccion.Value);
			}
			_logger.Info("Devuelve Error");
			return false;
		}


		private object GetUsosUrbanosByWhere(String from, String where)
		{
			String select = "uso_urbano.id_uso, uso_urbano.descripcion, uso_urbano.hect_equiparadas, uso_urbano.nec_agua, uso_urbano.clave_toma_urbana, uso_urbano.nombre_toma_urbana";
			String from_ = "uso_urbano, uso, uso_activo";
			String where_ = "uso_urbano.id_uso = uso.id AND uso.id = uso_activo.id_uso";

			ListaUsosUrbanos qusoUrbano = new ListaUsosUrbanos();

			qusoUrbano.SetSelect(select);
			if(from.Length > 0)
				qusoUrbano.SetFrom(from_ + "," + from, "", "");
			else
				qusoUrbano.SetFrom(from_, "", "");

			if(where.Length > 0)
				qusoUrbano.SetWhere(where_ + " AND " + where);
			else
				qusoUrbano.SetWhere(where_);

			qusoUrbano.SetOrderBy("uso_urbano.id_uso");
			
			if(qusoUrbano.EjecutaSelect())
			{
				UsoUrbano[] usuarios;
				usuarios = qusoUrbano.LoadUsoUrbano();
				return usuarios;
			}
			else
				return qusoUrbano.GetError();
		}

		/// <summary>
		/// Escapa un valor para usarlo dentro de un literal SQL entre comillas simples
		/// </summary>
		private static String EscaparLiteral(String valor)
		{
			return null == valor ? "" : valor.Replace("'", "''");
		}


		/// <summary>
		/// Obtiene la lista de usos urbanos que cumplan la condicion
		/// </summary>
		/// <param name="where">Condicion de busqueda</param>
		/// <returns>Object with the datos</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/GetUsosUrbanosByMultiple")]
		public object GetUsosUrbanosByMultiple(String where)
		{
			return this.GetUsosUrbanosByWhere("", where);
		}

		/// <summary>
		/// Obtiene la lista de usos urbanos del usuario del agua
		/// </summary>
		/// <param name="id">The id of the PAGADOR(OWNER)</param>
		/// <returns>Object with the datos</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/GetUsosUrbanosByPagadorAgua")]
		public object GetUsosUrbanosByPagadorAgua(int id)
		{
			return this.GetUsosUrbanosByWhere("", "uso.id_usuario_agua = " + id);
		}

		/// <summary>
		/// Obtiene la lista de usos urbanos del usuario de los gastos
		/// </summary>
		/// <param name="id">The id of the PAGADOR(OWNER)</param>
		/// <returns>Object with the datos</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/GetUsosUrbanosByPagadorGastos")]
		public object GetUsosUrbanosByPagadorGastos(int id)
		{
			return this.GetUsosUrbanosByWhere("", "uso.id_usuario_gastos = " + id);
		}


		/// <summary>
		/// Obtiene la lista de usos urbanos del usuario arrendatario
		/// </summary>
		/// <param name="id">The id of the arrendatario</param>
		/// <returns>Object with the datos</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/GetUsosUrbanosByArrendatario")]
		public object GetUsosUrbanosByArrendatario(int id)
		{
			return this.GetUsosUrbanosByWhere("", "uso.id_usuario_arrendatario = " + id);
		}


		/// <summary>
		/// Obtiene la lista de usos urbanos de la parcela con el id de catastro indicado
		/// </summary>
		/// <param name="id">Id de catastro de la parcela</param>
		/// <returns>Object with the datos</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/GetUsosUrbanoByIdCatastro")]
		public object GetUsosUrbanosByIdCatastro(String id)
		{
			return this.GetUsosUrbanosByWhere("parcela", "parcela.id = uso.id_parcela AND parcela.id_catastro = '" + EscaparLiteral(id) + "'");
		}

		/// <summary>
		/// Obtiene la lista de usos urbanos que cumplan la condicion
		/// </summary>
		/// <param name="nombre_linea">Nombre de la linea hidraulica</param>
		/// <returns>Object with the datos</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/GetUsosUrbanosByLinea")]
		public object GetUsosUrbanosByLinea(String nombre_linea)
		{
			String where = "linea_hidraulica.nombre LIKE '%"  + EscaparLiteral(nombre_linea) + "%' AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND secundario_linea.id = punto_hidrante.id_secundario_toma AND punto_hidrante.id = uso.id_punto_hidrante";
			return this.GetUsosUrbanosByWhere("linea_hidraulica, secundario_linea, punto_hidrante", where);
		}

		/// <summary>
		/// Obtiene la lista de usos urbanos del punto hidrante indicado
		/// </summary>
		/// <param name="nombre_hidrante">Nombre del punto hidrante</param>
		/// <returns>Object with the datos</returns>
		[SoapMethod(SoapAction="uri:UsoUrbanoManager/GetUsosUrbanosByHidrante")]
		public object GetUsosUrbanosByHidrante(String nombre_hidrante)
		{
			String where = "punto_hidrante.nombre LIKE '%"  + EscaparLiteral(nombre_hidrante) + "%' AND punto_hidrante.id = uso.id_punto_hidrante ";
			return this.GetUsosUrbanosByWhere("punto_hidrante", where);
		}

		#endregion
	}
}
