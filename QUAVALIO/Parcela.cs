using System;
using System.Collections;
using System.Runtime.Serialization;

using System.Xml; // para leer configuracion XML
using System.Xml.Xsl; // para aplicar xslt
using System.Xml.XPath; // para usar xpath
using System.Xml.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Implementacion de la clase parcela
	/// </summary>
	[Serializable]
	public class Parcela : CapaNegocioBase, ISerializable
	{
		/// <summary>
		/// atributos estaticos para la longitud e inclusion de datos en el id de Parcela
		/// </summary>
		private static int? A_IdCatastro_Tamanyo;
		private static int? A_Parcela_Tamanyo;
		private static int? A_Poligono_Tamanyo;
		private static int? A_Subparcela_Tamanyo;
		private static int? A_Municipio_Tamanyo;
		private static int? A_SectorCatastro_Tamanyo;
		private static int? A_ControlCatastro_Tamanyo;
		private static bool A_Parcela_Letras;
		private static bool A_Poligono_Letras;
		private static bool A_Subparcela_Letras;
		private static bool A_Municipio_Incluido;
		private static bool A_SectorCatastro_Letras;
		private static bool A_ControlCatastro_Letras;
		private static bool A_SectorCatastro_Incluido;
		private static bool A_ControlCatastro_Incluido;

		private static int? A_SupRiego_Tamanyo;
		private static int? A_SupRiego_pDecimal;
		private static int? A_SupCatastral_Tamanyo;
		private static int? A_SupCatastral_pDecimal;
		private static int? A_SupPrecario_Tamanyo;
		private static int? A_SupPrecario_pDecimal;


		/// <summary>
		/// Se aseguran que se inicializen una vez los parametros estaticos de la clase
		/// </summary>
		private static bool check_init = false;
		private string A_IndexParcela = "";
		private string A_NombrePropietario = "";

		private Usuario A_Objeto_UsuarioPropietario;

		private Paraje A_Objeto_Paraje;

		private int A_Sector = 0;
		private int A_Suelo = 0;
		private int A_Municipio = 0;
		private int A_Propietario = 0;
		private int A_Paraje = 0;
		private int? A_Id = null;
		private string A_IdCatastro = "";
		private string A_Parcela;
		private string A_Poligono;
		private string A_Subparcela;
		private bool A_Precario = false;
		private double A_SupRiego;
		private bool A_SupRiego_Valida = false;
		private double A_SupCatastral;
		private bool A_SupCatastral_Valida = false;
		private bool A_SupPrecario_Valida = false;
		private double A_SupPrecario = 0;
		private string A_Notas = "";

		[XmlElement(IsNullable=true)]
		private string A_SectorCatastro = "";
		private string A_ControlCatastro = "";


		/// <summary>
		/// lista de usos agricolas
		/// </summary>
		private ArrayList ListaUsoAgricola = new ArrayList();
		private ArrayList ListaUsoAgricolaNoActivo = new ArrayList();

		/// <summary>
		/// lista de usos precarios
		/// </summary>
		private ArrayList ListaUsoPrecario = new ArrayList();
		private ArrayList ListaUsoPrecarioNoActivo = new ArrayList();

		/// <summary>
		/// lista de usos agricolas fallados
		/// </summary>
		private ArrayList ListaUsoAgricolaFallados = new ArrayList();

		/// <summary>
		/// lista de usos ganaderos
		/// </summary>
		private ArrayList ListaUsoGanadero = new ArrayList();
		private ArrayList ListaUsoGanaderoNoActivo = new ArrayList();

		/// <summary>
		/// lista de usos ganaderos fallados
		/// </summary>
		private ArrayList ListaUsoGanaderoFallados = new ArrayList();

		/// <summary>
		/// lista de usos industriales
		/// </summary>
		private ArrayList ListaUsoIndustrial = new ArrayList();
		private ArrayList ListaUsoIndustrialNoActivo = new ArrayList();

		/// <summary>
		/// lista de usos industriales fallados
		/// </summary>
		private ArrayList ListaUsoIndustrialFallados = new ArrayList();

		/// <summary>
		/// lista de usos urbanos
		/// </summary>
		private ArrayList ListaUsoUrbano = new ArrayList();
		private ArrayList ListaUsoUrbanoNoActivo = new ArrayList();

		/// <summary>
		/// lista de usos urbanos fallados
		/// </summary>
		private ArrayList ListaUsoUrbanoFallados = new ArrayList();

		/// <summary>
		/// Constructor de la clase para deserializar
		/// </summary>
		/// <param name="info">Objeto que contiene la informacion serializada.</param>
		/// <param name="context">Information about the source and destination.</param>
		protected Parcela(SerializationInfo info, StreamingContext context)
		{
		}

		/// <summary>
		/// Esta funcion transforma todos los datos a serializar en el objeto SerializationInfo, para serializar Parcela. 
		/// Solo guardaremos los datos de la Parcela, no las listas 
		/// de usos. No almacenaremos tampoco datos de ningun otro objeto.
		/// </summary>
		/// <param name="info">Objeto en el que guardaremos todos los datos a serializar.</param>
		/// <param name="context">Informacion sobre el objeteto que se serializara.</param>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			//Datos basicos
			info.AddValue("Sector",A_Sector);
			info.AddValue("Suelo",A_Suelo);
			info.AddValue("Municipio",A_Municipio);
			info.AddValue("IdPropietario",A_Propietario);
			info.AddValue("NombrePropietario",A_NombrePropietario);
			info.AddValue("Paraje",A_Paraje);
			info.AddValue("NombreParaje",A_Objeto_Paraje.GetNombre());
			info.AddValue("Id",A_Id);

			info.AddValue("IdCatastro",A_IdCatastro);
			info.AddValue("CodParcela",A_Parcela);
			info.AddValue("Poligono",A_Poligono);
			info.AddValue("Subparcela",A_Subparcela);

			info.AddValue("Precario",A_Precario);
			info.AddValue("SupRiego",A_SupRiego);
			info.AddValue("SupCatastral",A_SupCatastral);
			info.AddValue("SupPrecario",A_SupPrecario);
			info.AddValue("Notas",A_Notas);

			info.AddValue("SectorCatastro",String.Empty);
			info.AddValue("ControlCatastro",A_ControlCatastro);
		}

		#region USOS AGRICOLAS
		/// <summary>
		/// Funcion que crea un nuevo uso agricola vacio, y devuelve un objeto para
		/// trabajaar con el.
		/// </summary>
		public UsoAgricola AddUsoAgricola()
		{
			int i;

			i = ListaUsoAgricola.Add(new UsoAgricola());
			return (UsoAgricola)ListaUsoAgricola[i];
		}

		/// <summary>
		/// Funcion que borra un uso agricola del vector y de la base de datos .
		/// </summary>
		/// <param name="id">Id del uso a borrar</param>
		/// <returns>Si se ha borrado el elemento</returns>
		public bool DeleteUsoAgricola(int? id)
		{
			int i = 0;
			while(i<ListaUsoAgricola.Count)
			{
				UsoAgricola c_uso = (UsoAgricola)ListaUsoAgricola[i];

				if(c_uso.GetId() == id)
				{
					c_uso.DeleteUsoAgricola();
					ListaUsoAgricola.RemoveAt(i);
					return true;
				}

				i++;
			}
			return false;
		}

		/// <summary>
		/// Funcion que retorna la lista de usos agricoles
		/// </summary>
		/// <returns>vector de objetos de tipo usos agricolas</returns>
		public UsoAgricola[] GetUsosAgricolas()
		{
			//Actualizar datos
			GenerarUsosAgricolas();

			//devolvemos los usos
			UsoAgricola [] c_lista = new UsoAgricola[ListaUsoAgricola.Count];

			for(int i = 0; i < ListaUsoAgricola.Count; i++)
			{
				c_lista[i] = (UsoAgricola)ListaUsoAgricola[i];
			}

			return c_lista;
		}

		public UsoAgricola[] GetUsosAgricolasNoActivos()
		{
			if(ListaUsoAgricolaNoActivo.Count == 0)
			{
				//Actualizar datos
				GenerarUsosAgricolasNoActivos();
			}

			//devolvemos los usos
			UsoAgricola [] c_lista = new UsoAgricola[ListaUsoAgricolaNoActivo.Count];

			_logger.Debug("Hay usos Agricolas no Activos los devuelvo");
			for(int i = 0; i < ListaUsoAgricolaNoActivo.Count; i++)
			{
				c_lista[i] = (UsoAgricola)ListaUsoAgricolaNoActivo[i];
			}

			return c_lista;
		}

		/// <summary>
		/// Funcion que retorna la lista de usos precarios
		/// </summary>
		/// <returns>vector de objetos de tipo usos precarios</returns>
		public UsoPrecario[] GetUsosPrecarios()
		{
			//Actualizar datos
			GenerarUsosPrecarios();

			//devolvemos los usos precarios
			UsoPrecario [] c_lista = new UsoPrecario[ListaUsoPrecario.Count];

			for(int i = 0; i < ListaUsoPrecario.Count; i++)
			{
				c_lista[i] = (UsoPrecario)ListaUsoPrecario[i];
			}

			return c_lista;
		}

		public UsoPrecario[] GetUsosPrecariosNoActivos()
		{
			if(ListaUsoPrecarioNoActivo.Count == 0)
			{
				//Actualizar datos
				GenerarUsosPrecariosNoActivos();
			}

			//devolvemos los usos
			UsoPrecario [] c_lista = new UsoPrecario[ListaUsoPrecarioNoActivo.Count];

			_logger.Debug("Hay usos Precario no Activos los devuelvo");
			for(int i = 0; i < ListaUsoPrecarioNoActivo.Count; i++)
			{
				c_lista[i] = (UsoPrecario)ListaUsoPrecarioNoActivo[i];
			}

			return c_lista;
		}

		#endregion

		#region USOS GANADEROS
		/// <summary>
		/// Funcion que crea un nuevo uso ganadero vacio, y devuelve un objeto para
		/// trabajaar con el.
		/// </summary>
		public UsoGanadero AddUsoGanadero()
		{
			int i;

			i = ListaUsoGanadero.Add(new UsoGanadero());
			return (UsoGanadero)ListaUsoGanadero[i];
		}

		/// <summary>
		/// Funcion que borra un uso ganadero del vector y de la base de datos .
		/// </summary>
		/// <param name="id">Id del uso a borrar</param>
		/// <returns>Si se ha borrado el elemento</returns>
		public bool DeleteUsoGanadero(int? id)
		{
			int i = 0;
			while(i<ListaUsoGanadero.Count)
			{
				UsoGanadero c_uso = (UsoGanadero)ListaUsoGanadero[i];

				if(c_uso.GetId() == id)
				{
					c_uso.DeleteUsoGanadero();
					ListaUsoGanadero.RemoveAt(i);
					return true;
				}

				i++;
			}
			return false;
		}

		/// <summary>
		/// Funcion que retorna la lista de usos ganaderos no activos
		/// </summary>
		/// <returns>vector de objetos de tipo usos ganaderos</returns>
		public UsoGanadero[] GetUsosGanaderosNoActivos()
		{
			if(ListaUsoGanaderoNoActivo.Count == 0)
			{
				//Actualizar datos
				GenerarUsosGanaderosNoActivos();
			}

			//devolvemos los usos
			UsoGanadero [] c_lista = new UsoGanadero[ListaUsoGanaderoNoActivo.Count];

			for(int i = 0; i < ListaUsoGanaderoNoActivo.Count; i++)
			{
				c_lista[i] = (UsoGanadero)ListaUsoGanaderoNoActivo[i];
			}

			return c_lista;
		}

		/// <summary>
		/// Funcion que retorna la lista de usos ganaderos
		/// </summary>
		/// <returns>vector de objetos de tipo usos ganaderos</returns>
		public UsoGanadero[] GetUsosGanaderos()
		{
			//Actualizar datos
			GenerarUsosGanaderos();

			//devolvemos los usos
			UsoGanadero [] c_lista = new UsoGanadero[ListaUsoGanadero.Count];

			for(int i = 0; i < ListaUsoGanadero.Count; i++)
			{
				c_lista[i] = (UsoGanadero)ListaUsoGanadero[i];
			}

			return c_lista;
		}
		#endregion

		#region USOS INDUSTRIALES

		/// <summary>
		/// Funcion que crea un nuevo uso industrial vacio, y devuelve un objeto para
		/// trabajaar con el.
		/// </summary>
		public UsoIndustrial AddUsoIndustrial()
		{
			int i;

			i = ListaUsoIndustrial.Add(new UsoIndustrial());
			return (UsoIndustrial)ListaUsoIndustrial[i];
		}

		/// <summary>
		/// Funcion que borra un uso industrial del vector y de la base de datos .
		/// </summary>
		/// <param name="id">Id del uso a borrar</param>
		/// <returns>Si se ha borrado el elemento</returns>
		public bool DeleteUsoIndustrial(int? id)
		{
			int i = 0;
			while(i<ListaUsoIndustrial.Count)
			{
				UsoIndustrial c_uso = (UsoIndustrial)ListaUsoIndustrial[i];

				if(c_uso.GetId() == id)
				{
					c_uso.DeleteUsoIndustrial();
					ListaUsoIndustrial.RemoveAt(i);
					return true;
				}

				i++;
			}
			return false;
		}

		/// <summary>
		/// Funcion que retorna la lista de usos industriales no activos
		/// </summary>
		/// <returns>vector de objetos de tipo usos industriales</returns>
		public UsoIndustrial[] GetUsosIndustrialesNoActivos()
		{
			if(ListaUsoIndustrialNoActivo.Count == 0)
			{
				//Actualizar datos
				GenerarUsosIndustrialesNoActivos();
			}

			//devolvemos los usos
			UsoIndustrial [] c_lista = new UsoIndustrial[ListaUsoIndustrialNoActivo.Count];

			for(int i = 0; i < ListaUsoIndustrialNoActivo.Count; i++)
			{
				c_lista[i] = (UsoIndustrial)ListaUsoIndustrialNoActivo[i];
			}

			return c_lista;
		}
		/// <summary>
		/// Funcion que retorna la lista de usos industriales
		/// </summary>
		/// <returns>vector de objetos de tipo usos industriales</returns>
		public UsoIndustrial[] GetUsosIndustriales()
		{
			//Actualizar datos
			GenerarUsosIndustriales();

			//devolvemos los usos
			UsoIndustrial [] c_lista = new UsoIndustrial[ListaUsoIndustrial.Count];

			for(int i = 0; i < ListaUsoIndustrial.Count; i++)
			{
				c_lista[i] = (UsoIndustrial)ListaUsoIndustrial[i];
			}

			return c_lista;
		}
		#endregion

		#region USOS URBANOS

		/// <summary>
		/// Funcion que crea un nuevo uso urbano vacio, y devuelve un objeto para
		/// trabajaar con el.
		/// </summary>
		public UsoUrbano AddUsoUrbano()
		{
			int i;

			i = ListaUsoUrbano.Add(new UsoUrbano());
			return (UsoUrbano)ListaUsoUrbano[i];
		}

		/// <summary>
		/// Funcion que borra un uso urbano del vector y de la base de datos .
		/// </summary>
		/// <param name="id">Id del uso a borrar</param>
		/// <returns>Si se ha borrado el elemento</returns>
		public bool DeleteUsoUrbano(int? id)
		{
			int i = 0;
			while(i<ListaUsoUrbano.Count)
			{
				UsoUrbano c_uso = (UsoUrbano)ListaUsoUrbano[i];

				if(c_uso.GetId() == id)
				{
					c_uso.DeleteUsoUrbano();
					ListaUsoUrbano.RemoveAt(i);
					return true;
				}

				i++;
			}
			return false;
		}

		/// <summary>
		/// Funcion que retorna la lista de usos urbanos no activos
		/// </summary>
		/// <returns>vector de objetos de tipo usos urbanos</returns>
		public UsoUrbano[] GetUsosUrbanosNoActivos()
		{
			if(ListaUsoUrbanoNoActivo.Count == 0)
			{
				//Actualizar datos
				GenerarUsosUrbanosNoActivos();
			}

			//devolvemos los usos
			UsoUrbano [] c_lista = new UsoUrbano[ListaUsoUrbanoNoActivo.Count];

			for(int i = 0; i < ListaUsoUrbanoNoActivo.Count; i++)
			{
				c_lista[i] = (UsoUrbano)ListaUsoUrbanoNoActivo[i];
			}

			return c_lista;
		}

		/// <summary>
		/// Funcion que retorna la lista de usos urbanos
		/// </summary>
		/// <returns>vector de objetos de tipo usos urbanos</returns>
		public UsoUrbano[] GetUsosUrbanos()
		{
			//Actualizar datos
			GenerarUsosUrbanos();

			//devolvemos los usos
			UsoUrbano [] c_lista = new UsoUrbano[ListaUsoUrbano.Count];

			for(int i = 0; i < ListaUsoUrbano.Count; i++)
			{
				c_lista[i] = (UsoUrbano)ListaUsoUrbano[i];
			}

			return c_lista;
		}
		#endregion

		/// <summary>
		/// Funcion que inicializa los parametros estaticos
		/// </summary>
		private void InitParameters()
		{
			string file_variables = "Parcela_conf.xml";

			if(!check_init)
			{
				//Inicializar la longitud del id de catastro
				A_IdCatastro_Tamanyo = Utilidades.GetVariableXml(file_variables,"IdCatastro","tamanyo");

				//Inicializar los parametros estaticos
				A_Parcela_Tamanyo = Utilidades.GetVariableXml(file_variables,"Parcela","tamanyo");
				A_Poligono_Tamanyo = Utilidades.GetVariableXml(file_variables,"Poligono","tamanyo");
				A_Subparcela_Tamanyo = Utilidades.GetVariableXml(file_variables,"Subparcela","tamanyo");
				A_Municipio_Tamanyo = Utilidades.GetVariableXml(file_variables,"Municipio","tamanyo");
				A_SectorCatastro_Tamanyo = Utilidades.GetVariableXml(file_variables,"SectorCatastro","tamanyo");
				A_ControlCatastro_Tamanyo = Utilidades.GetVariableXml(file_variables,"ControlCatastro","tamanyo");

				//Inicializar las letras de cada uno
				if(1 == (int?)Utilidades.GetVariableXml(file_variables,"Parcela","letras"))
				{
					A_Parcela_Letras = true;
				}

				if(1 == (int?)Utilidades.GetVariableXml(file_variables,"Poligono","letras"))
				{
					A_Poligono_Letras = true;
				}

				if(1 == (int?)Utilidades.GetVariableXml(file_variables,"Subparcela","letras"))
				{
					A_Subparcela_Letras = true;
				}

				if(1 == (int?)Utilidades.GetVariableXml(file_variables,"SectorCatastro","letras"))
				{
					A_SectorCatastro_Letras = true;
				}

				if(1 == (int?)Utilidades.GetVariableXml(file_variables,"ControlCatastro","letras"))
				{
					A_ControlCatastro_Letras = true;
				}

				if(1 == (int?)Utilidades.GetVariableXml(file_variables,"Municipio","incluido"))
				{
					A_Municipio_Incluido = true;
				}
				else
				{
					A_Municipio_Incluido = false;
				}

				if(1 == (int?)Utilidades.GetVariableXml(file_variables,"SectorCatastro","incluido"))
				{
					A_SectorCatastro_Incluido = true;
				}
				else
				{
					A_SectorCatastro_Incluido = false;
				}

				if(1 == (int?)Utilidades.GetVariableXml(file_variables,"ControlCatastro","incluido"))
				{
					A_ControlCatastro_Incluido = true;
				}
				else
				{
					A_ControlCatastro_Incluido = false;
				}


				//Riego parcela

				A_SupRiego_Tamanyo = Utilidades.GetVariableXml(file_variables,"SupRiego","tamanyo");
				A_SupRiego_pDecimal = Utilidades.GetVariableXml(file_variables,"SupRiego","parteDecimal");

				//Superficie catastral
				A_SupCatastral_Tamanyo = Utilidades.GetVariableXml(file_variables,"SupCatastral","tamanyo");
				A_SupCatastral_pDecimal = Utilidades.GetVariableXml(file_variables,"SupCatastral","parteDecimal");

				//Superficie en precario
				A_SupPrecario_Tamanyo = Utilidades.GetVariableXml(file_variables,"SupPrecario","tamanyo");
				A_SupPrecario_pDecimal = Utilidades.GetVariableXml(file_variables,"SupPrecario","parteDecimal");

				//le damos el valor true a la variable de inicializacion la cual no pasara del if de arriba
				check_init = true;
			}
		}


		public bool SetUsuarioPropietario(int? p_UsuarioPropietario)
		{
			if(p_UsuarioPropietario != null)
			{
				A_Propietario = p_UsuarioPropietario.Value;
				if(A_Objeto_UsuarioPropietario.LoadUsuario((int?)p_UsuarioPropietario.Value,"id"))
					return true;
				else
				{
					err.SetCodigo("Parcela-SetUsuarioPropietario-1"); // Usuario propietario no existe
					return false;
				}
			}

			err.SetCodigo("Parcela-SetUsuarioPropietario-2"); //El id del propietario no es valido
			return false;
		}

		public Usuario GetUsuarioPropietario()
		{
			// A parcel loaded from a list holds only the owner's id: the owner is loaded on demand.
			if(A_Objeto_UsuarioPropietario.GetId()==null && A_Propietario > 0)
				A_Objeto_UsuarioPropietario.LoadUsuario((int?)A_Propietario,"id");
			if(A_Objeto_UsuarioPropietario.GetId()==null)
			{
				err.SetCodigo("Parcela-GetUsuarioPropietario-1"); //No tenemos propietario de la parcela
				return null;
			}

			return A_Objeto_UsuarioPropietario;
		}

		public int? GetIdUsuarioPropietario()
		{
			if(A_Propietario > 0)
			{
				return (int?)A_Propietario;
			}

			err.SetCodigo("Parcela-GetIdUsuarioPropietario-1"); //El id del propietario es incorrecto
			return null;
		}

		public bool SetIndexParcela(string p_IndexParcela)
		{
			if(p_IndexParcela.Length <= A_IdCatastro_Tamanyo)
			{
				A_IndexParcela = p_IndexParcela;
				return true;
			}

			err.SetCodigo("Parcela-SetIndexParcela-1"); //Parcela no valida
			return false;
		}

		public string GetIndexParcela()
		{
			return A_IndexParcela;
		}

		public bool SetSector(int? p_Sector)
		{
			if(p_Sector != null)
			{
				A_Sector = p_Sector.Value;
				return true;
			}

			err.SetCodigo("Parcela-SetSector-int?-2");
			return false;
		}

		public bool SetSector(string p_Sector)
		{
			Sector c_sector;
			if(p_Sector.Length > 0)
			{
				c_sector = new Sector();
				if(c_sector.LoadSector(p_Sector))
				{
					A_Sector = (int)c_sector.GetId();
					return true;
				}
				err.SetCodigo("Parcela-SetSector-string-1");
				return false;
			}

			err.SetCodigo("Parcela-SetSector-string-2");
			return false;
		}

		public int? GetSector()
		{
			return (int?)A_Sector;
		}

		public bool SetSectorCatastro(string p_SectorCatastro)
		{
			string cad =  ComprobarCodigo(p_SectorCatastro,A_SectorCatastro_Tamanyo,A_SectorCatastro_Letras);

			if(cad.Length > 0)
			{
				A_SectorCatastro = cad;
				return true;
			}

			err.SetCodigo("Parcela-SetSectorCatastro-string-1");
			return false;
		}

		public string GetSectorCatastro()
		{
			return A_SectorCatastro;
		}

		public bool SetControlCatastro(string p_ControlCatastro)
		{
			string cad =  ComprobarCodigo(p_ControlCatastro,A_ControlCatastro_Tamanyo,A_ControlCatastro_Letras);

			if(cad.Length > 0)
			{
				A_ControlCatastro = cad;
				return true;
			}

			err.SetCodigo("Parcela-SetControlCatastro-string-1");
			return false;
		}

		public string GetControlCatastro()
		{
			return A_ControlCatastro;
		}

		public bool SetSuelo(int? p_Suelo)
		{
			if(p_Suelo != null)
			{
				A_Suelo = p_Suelo.Value;
				return true;
			}

			err.SetCodigo("Parcela-SetSuelo-int?-2");
			return false;
		}

		public bool SetSuelo(string p_Suelo)
		{
			Suelo c_suelo;

			if(p_Suelo.Length > 0)
			{
				c_suelo = new Suelo();
				if(c_suelo.LoadSuelo(p_Suelo))
				{
					A_Suelo = (int)c_suelo.GetId();
					return true;
				}
				err.SetCodigo("Parcela-SetSuelo-string-1");
				return false;
			}

			err.SetCodigo("Parcela-SetSuelo-string-2");
			return false;
		}

		public int? GetSuelo()
		{
			return (int?)A_Suelo;
		}

		public bool SetMunicipio(int? p_Municipio)
		{
			if(p_Municipio != null)
			{
				A_Municipio = p_Municipio.Value;
				return true;
			}

			err.SetCodigo("Parcela-SetMunicipio-int?-2");
			return false;
		}

		public bool SetMunicipio(string p_Municipio)
		{
			Municipio c_Municipio;

			if(p_Municipio.Length > 0)
			{
				c_Municipio = new Municipio();
				if(c_Municipio.LoadMunicipio(p_Municipio))
				{
					A_Municipio = (int)c_Municipio.GetId();
					return true;
				}
				err.SetCodigo("Parcela-SetMunicipio-string-1");
				return false;
			}

			err.SetCodigo("Parcela-SetMunicipio-string-2");
			return false;
		}

		public int? GetMunicipio()
		{
			return (int?)A_Municipio;
		}

		public bool SetParaje(int? p_Paraje)
		{
			if(p_Paraje != null)
			{
				A_Paraje = p_Paraje.Value;

				A_Objeto_Paraje.LoadParaje(p_Paraje);

				return true;
			}

			err.SetCodigo("Parcela-SetParaje-int?-2");
			return false;
		}

		public bool SetParaje(string p_Paraje)
		{
			Paraje c_Paraje;

			if(p_Paraje.Length > 0)
			{
				c_Paraje = new Paraje();
				if(c_Paraje.LoadParaje(p_Paraje))
				{
					A_Paraje = (int)c_Paraje.GetId();
					A_Objeto_Paraje = c_Paraje;
					return true;
				}
				err.SetCodigo("Parcela-SetParaje-string-1");
				return false;
			}

			err.SetCodigo("Parcela-SetParaje-string-2");
			return false;
		}

		public int? GetParaje()
		{
			return (int?)A_Paraje;
		}

		public string GetNombreParaje()
		{
			string nombre = "";
			Paraje c_Paraje;

			//Si tenemos el paraje cargado
			if(A_Paraje > 0)
			{
				c_Paraje = new Paraje();
				if(c_Paraje.LoadParaje(A_Paraje))
				{
					nombre = c_Paraje.GetNombre();
				}
			}
			return nombre;
		}

		public bool SetId(int? p_Id)
		{
			A_Id = p_Id;
			return true;
		}

		public int? GetId()
		{
			return A_Id;
		}

		public string GetIdCatastro()
		{
			A_IdCatastro = "";

			//Si el municipio esta incluido en el id de la parcela
			if(A_Municipio_Incluido)
			{
				Municipio c_Municipio = new Municipio();

				//Si se ha leido el municipio recuperar el codigo de catastro
				if(c_Municipio.LoadMunicipio(A_Municipio))
				{
					A_IdCatastro = c_Municipio.GetCodCatastral();
				}
				else
				{
					A_IdCatastro = Cadena0(A_Municipio_Tamanyo);


				}
			}

			//Dependiendo de la variable de configuración se usará el sectorcatastro y el control catastro o no
			if(!A_SectorCatastro_Incluido)
			{
				A_SectorCatastro = "";
			}

			if(!A_ControlCatastro_Incluido)
			{
				A_ControlCatastro = "";
			}

			//Actualizamos el valor del id catastro correcto
			A_IdCatastro = A_IdCatastro + A_SectorCatastro + A_Poligono + A_Parcela + A_Subparcela + A_ControlCatastro;

			//Devolver el id generado
			return A_IdCatastro;
		}

		public bool SetParcela(string p_Parcela)
		{
			string cad =  ComprobarCodigo(p_Parcela,A_Parcela_Tamanyo,A_Parcela_Letras);

			if(cad.Length > 0)
			{
				A_Parcela = cad;
				return true;
			}

			err.SetCodigo("Parcela-SetParcela-1");
			return false;
		}

		public string GetParcela()
		{
			return A_Parcela;
		}


		public bool SetPoligono(string p_Poligono)
		{
			string cad =  ComprobarCodigo(p_Poligono,A_Poligono_Tamanyo,A_Poligono_Letras);

			if(cad.Length > 0)
			{
				A_Poligono = cad;
				return true;
			}

			err.SetCodigo("Parcela-SetPoligono-1");
			return false;
		}

		public string GetPoligono()
		{
			return A_Poligono;
		}

		private string Cadena0(int? longitud)
		{
			return Cadena0((int)longitud);
		}

		private string Cadena0(int longitud)
		{
			string cad = "";
			int i = 0;

			while(i<longitud)
			{
				cad += "0";
				i++;
			}

			return cad;
		}

		private string ComprobarCodigo(string cad,int? longitud,bool letras)
		{
			string c_return;
			string c_aux;
			if(longitud != null)
			{
				c_return = "";

				//rellenamos la cadena con 0's
				c_aux = Utilidades.RellenarCon0(cad, (int)longitud);
				
				if(letras)
				{
					if(Utilidades.ComprobrarLongitud(c_aux,(int)longitud))
					{
						c_return = c_aux;
					}
				}
				else
				{
					if(Utilidades.ComprobrarLongitudNumeros(c_aux,(int)longitud))
					{
						c_return = c_aux;
					}
				}
				return c_return;
			}

			err.SetCodigo("Parcela-ComprobarCodigo-1");
			return "";
		}

		/// <summary>
		/// Prepara un texto para incluirlo entre comillas simples en una sentencia SQL
		/// </summary>
		private static string EscaparSql(string valor)
		{
			if(valor == null)
			{
				return "";
			}

			return valor.Replace("'", "''");
		}

		public bool SetSubparcela(string p_Subparcela)
		{
			string cad =  ComprobarCodigo(p_Subparcela,A_Subparcela_Tamanyo,A_Subparcela_Letras);

			if(cad.Length > 0)
			{
				A_Subparcela = cad;
				return true;
			}

			err.SetCodigo("Parcela-SetSubparcela-1");
			return false;
		}

		public string GetSubparcela()
		{
			return A_Subparcela;
		}

		public bool SetPrecario()
		{
			if(A_SupPrecario > 0)
			{
				A_Precario = true;
			}
			else
			{
				A_Precario = false;
			}
			return true;
		}

		public bool GetPrecario()
		{
			return A_Precario;
		}

		public bool SetSupRiego(double p_SupRiego)
		{
			bool r;

			//Comprobamos el formato numerico
			r = Utilidades.ComprobarFormatoNumerico(p_SupRiego,A_SupRiego_Tamanyo,A_SupRiego_pDecimal);

			if(r)
			{
				A_SupRiego_Valida = false;

				//Se ha valido la superficie catastral, comprobamos que no se exceda de ella
				if(A_SupCatastral_Valida)
				{
					if(p_SupRiego > A_SupCatastral)
					{
						//Asignar superficie maxima
						A_SupRiego = A_SupCatastral;

						err.SetCodigo("Parcela-SetSupRiego-1"); //Se ha superado la superficie catastral y asignado el maximo valor posible
						return false;
					}

					A_SupRiego_Valida = true;
					A_SupRiego = p_SupRiego;
				}
				else
				{
					A_SupRiego_Valida = true;
					A_SupRiego = p_SupRiego;
				}

				return true;
			}

			err.SetCodigo("Parcela-SetSupRiego-2");
			return false;
		}

		public double GetSupRiego()
		{
			return A_SupRiego;
		}

		public bool SetSupCatastral(double p_SupCatastral)
		{
			bool r;

			//Comprobamos el formato numerico
			r = Utilidades.ComprobarFormatoNumerico(p_SupCatastral,A_SupCatastral_Tamanyo,A_SupCatastral_pDecimal);
			if(r)
			{
				A_SupCatastral = p_SupCatastral;
				A_SupCatastral_Valida = true;


				//Se ha valido la superficie riego, comprobamos que no se exceda de ella
				if(A_SupRiego_Valida)
				{
					if(A_SupRiego > A_SupCatastral)
					{
						//Asignar superficie maxima
						A_SupRiego = A_SupCatastral;

						err.SetCodigo("Parcela-SetSupCatastral-1"); //Se ha superado la superficie de riego y se ha asignado el maximo valor posible
						return false;
					}
				}

				return true;
			}

			err.SetCodigo("Parcela-SetSupCatastral-2");
			return false;
		}

		public double GetSupCatastral()
		{
			return A_SupCatastral;
		}


		public bool SetSupPrecario(double p_SupPrecario)
		{
			bool r;

			//Comprobamos el formato numerico
			r = Utilidades.ComprobarFormatoNumerico(p_SupPrecario,A_SupPrecario_Tamanyo,A_SupPrecario_pDecimal);

			if(r)
			{
				A_SupPrecario_Valida = false;

				if(A_SupCatastral_Valida)
				{
					if(p_SupPrecario > A_SupCatastral)
					{
						//Asignar superficie maxima
						A_SupPrecario = A_SupCatastral;

						err.SetCodigo("Parcela-SetSupPrecario-1"); //Se ha superado la superficie catastral y asignado el maximo valor posible
						SetPrecario();
						return false;
					}

					A_SupPrecario_Valida = true;
					A_SupPrecario = p_SupPrecario;
				}
				else
				{
					A_SupPrecario_Valida = true;
					A_SupPrecario = p_SupPrecario;
				}

				SetPrecario();
				return true;
			}
			
			err.SetCodigo("Parcela-SetSupPrecario-2");
			SetPrecario();
			return false;
		}

		public double GetSupPrecario()
		{
			return A_SupPrecario;
		}


		public string GetNotas()
		{
			return A_Notas;
		}

		public void SetNotas(string notas)
		{
			A_Notas = notas;
		}

		public RelTipoRiegoParcela[] GetListaRiegos()
		{
			ListaRelTiposRiegoParcela c_listaRiego = new ListaRelTiposRiegoParcela();

			c_listaRiego.SetWhere("rel_tipo_riego_parcela.id_parcela = "+A_Id.ToString());
			c_listaRiego.EjecutaSelect();
			RelTipoRiegoParcela [] c_rel = c_listaRiego.LoadRelTipoRiegoParcela();

			return c_rel;

		}

		public object[] GetRiegos()
		{
			/*REFUNDICIONES*/
			string c_nombreAspersion = Utilidades.GetCadenaXml("RiegoAspersion_conf.xml", "tipo_riego", "denominacion");
			string c_nombreGoteo = Utilidades.GetCadenaXml("RiegoGoteo_conf.xml", "tipo_riego", "denominacion");
			string c_nombreTablar = Utilidades.GetCadenaXml("RiegoTablar_conf.xml", "tipo_riego", "denominacion");
			string c_nombreRanger = Utilidades.GetCadenaXml("RiegoRanger_conf.xml", "tipo_riego", "denominacion");
			string c_nombrePivot = Utilidades.GetCadenaXml("RiegoPivot_conf.xml", "tipo_riego", "denominacion");
			string c_nombreSurco = Utilidades.GetCadenaXml("RiegoSurco_conf.xml", "tipo_riego", "denominacion");

			database.SetSelect("rel_tipo_riego_parcela.id, tipo_riego.riego");
			database.SetFrom("tipo_riego, rel_tipo_riego_parcela","","");
			database.SetWhere("rel_tipo_riego_parcela.id_parcela = "+A_Id+" and rel_tipo_riego_parcela.id_tipo_riego = tipo_riego.id");
			ArrayList list_result = database.EjecutaSelect();


			/*FIN REFUNDICIONES*/

			//Hacer una consulta en database para coger el objeto de tipo de riego
			object[] lista = new object[list_result.Count];
			
			IEnumerator enumerator = list_result.GetEnumerator();
			
			RiegoAspersion objRiegoAspersion = new RiegoAspersion();
			RiegoGoteo objRiegoGoteo = new RiegoGoteo();
			RiegoTablar objRiegoTablar = new RiegoTablar();
			RiegoRanger objRiegoRanger = new RiegoRanger();
			RiegoPivot objRiegoPivot = new RiegoPivot();
			RiegoSurco objRiegoSurco = new RiegoSurco();

			int k = 0;
			while(enumerator.MoveNext()) //Mientras haya mas datos por leer
			{
				Hashtable result  = (Hashtable)enumerator.Current;
				object formaRiego = new object();
				
				//Recuperamos el id del rel_tipo_riego_parcela a partir del cual sacaremos el tipo de riego
				//Y instanciamos el objeto de dicho riego
				int id = int.Parse(result["id"].ToString());
				if (result["riego"].ToString() == c_nombreAspersion)
				{
					objRiegoAspersion = new RiegoAspersion();
					objRiegoAspersion.LoadRiegoAspersion(id);
					formaRiego = objRiegoAspersion;

				}else if (result["riego"].ToString() == c_nombreGoteo){
					objRiegoGoteo = new RiegoGoteo();
					objRiegoGoteo.LoadRiegoGoteo(id);
					formaRiego = objRiegoGoteo;

				}
				else if (result["riego"].ToString() == c_nombreTablar){
					objRiegoTablar = new RiegoTablar();
					objRiegoTablar.LoadRiegoTablar(id);
					formaRiego = objRiegoTablar;

				}else if(result["riego"].ToString() == c_nombreRanger){
					objRiegoRanger = new RiegoRanger();
					objRiegoRanger.LoadRiegoRanger(id);
					formaRiego = objRiegoRanger;

				} else if(result["riego"].ToString() == c_nombrePivot){
					objRiegoPivot = new RiegoPivot();
					objRiegoPivot.LoadRiegoPivot(id);
					formaRiego = objRiegoPivot;

				} else if(result["riego"].ToString() == c_nombreSurco){
					objRiegoSurco = new RiegoSurco();
					objRiegoSurco.LoadRiegoSurco(id);
					formaRiego = objRiegoSurco;
				}

				//Anyadimos en un vector de object cada forma de riego para ser devuelto por la funcion
				lista[k] = formaRiego;
				k++;
			}

			return lista;
		}


		public Parcela()
		{
			InitParameters();

			A_Objeto_UsuarioPropietario = new Usuario();
			A_Objeto_Paraje = new Paraje();

			//Inicializamos los atributos string con los valores correctos de ceros
			A_Poligono = Cadena0(A_Poligono_Tamanyo);
			A_Parcela = Cadena0(A_Parcela_Tamanyo);
			A_Subparcela = Cadena0(A_Subparcela_Tamanyo);
			A_ControlCatastro = "";
			A_SectorCatastro = "";
		}

		/// <summary>
		/// Funcion que carga una parcela existente
		/// </summary>
		/// <returns>true si se ha cargado la parcela y false sino</returns>
		private bool LoadParcelaExists()
		{
			LoadParcela(Utilidades.LeerArray(rs_query));
			return true;
		}

		public bool LoadParcela(int? id)
		{
			if(ExisteParcela(id))
			{
				return LoadParcelaExists();
			}
			else
			{
				return false;
			}
		}

		public void CleanParcela()
		{
			err.Clean();

			A_Id = null;
			A_IdCatastro = "";
			A_Poligono = Cadena0(A_Poligono_Tamanyo);
			A_Parcela = Cadena0(A_Parcela_Tamanyo);
			A_Subparcela = Cadena0(A_Subparcela_Tamanyo);
			A_ControlCatastro = "";
			A_SectorCatastro = "";
			A_Precario = false;
			A_SupCatastral = -1;
			A_SupCatastral_Valida = false;
			A_SupRiego = -1;
			A_SupRiego_Valida = false;

			ListaUsoAgricola.Clear();
			ListaUsoAgricolaFallados.Clear();
			ListaUsoGanadero.Clear();
			ListaUsoGanaderoFallados.Clear();
			ListaUsoIndustrial.Clear();
			ListaUsoIndustrialFallados.Clear();
			ListaUsoUrbano.Clear();
			ListaUsoUrbanoFallados.Clear();
			ListaUsoAgricolaNoActivo.Clear();
			ListaUsoPrecarioNoActivo.Clear();
			ListaUsoGanaderoNoActivo.Clear();
			ListaUsoIndustrialNoActivo.Clear();
			ListaUsoUrbanoNoActivo.Clear();

			A_Objeto_Paraje.CleanParaje();
			A_Objeto_UsuarioPropietario.CleanUsuario();
			A_Sector = 0;
			A_Suelo = 0;
			A_Municipio = 0;
			A_Paraje = 0;
			A_Propietario = 0;

		}

		public bool LoadParcela(Hashtable datos)
		{
			CleanParcela();

			//ID
			A_Id = (int?)datos["id"];

			//Identificador en catastro
			A_IdCatastro = datos["id_catastro"].ToString();

			//Municipio
			if(datos["id_municipio"].GetType().ToString()!="System.DBNull")
			{
				A_Municipio = int.Parse(datos["id_municipio"].ToString());
			}

			//PARAJE
			if(datos["id_paraje"].GetType().ToString()!="System.DBNull")
			{
				A_Paraje = int.Parse(datos["id_paraje"].ToString());
			}

			if(datos.ContainsKey("parajenombre"))
			{
				A_Objeto_Paraje.SetId((int?)A_Paraje);
				A_Objeto_Paraje.SetNombre(datos["parajenombre"].ToString());
			}

			//Sector
			if(datos["id_sector"].GetType().ToString()!="System.DBNull")
			{
				A_Sector = int.Parse(datos["id_sector"].ToString());
			}

			//Suelo
			if(datos["id_suelo"].GetType().ToString()!="System.DBNull")
			{
				A_Suelo = int.Parse(datos["id_suelo"].ToString());
			}

			//PROPIETARIO
			if(datos["id_usuario_propietario"].GetType().ToString()!="System.DBNull")
			{
				A_Propietario = int.Parse(datos["id_usuario_propietario"].ToString());
			}

			if(datos.ContainsKey("apellido1"))
			{
				if(datos["apellido1"].GetType().ToString()!="System.DBNull")
					A_NombrePropietario += datos["apellido1"].ToString();

				if(datos.ContainsKey("apellido2"))
				{
					if(datos["apellido2"].GetType().ToString()!="System.DBNull")
						A_NombrePropietario = A_NombrePropietario+" "+datos["apellido2"].ToString();

					if(datos.ContainsKey("usuarionombre"))
					{
						if(datos["usuarionombre"].GetType().ToString()!="System.DBNull")
							A_NombrePropietario = A_NombrePropietario+" "+datos["usuarionombre"].ToString();
					}
				}
			}

			//Parcela
			if(datos["parcela"].GetType().ToString()!="System.DBNull")
			{
				A_Parcela = datos["parcela"].ToString();
			}

			//Poligono
			if(datos["poligono"].GetType().ToString()!="System.DBNull")
			{
				A_Poligono = datos["poligono"].ToString();
			}

			//Subparcela
			if(datos["subparcela"].GetType().ToString()!="System.DBNull")
			{
				A_Subparcela = datos["subparcela"].ToString();
			}

			//Sector Catastro
			if(datos["sector_catastro"].GetType().ToString()!="System.DBNull")
			{
				A_SectorCatastro = datos["sector_catastro"].ToString();
			}
			else
			{
				A_SectorCatastro = "";
			}

			//Control Catastro
			if(datos["control_catastro"].GetType().ToString()!="System.DBNull")
			{
				A_ControlCatastro = datos["control_catastro"].ToString();
			}
			else
			{
				A_ControlCatastro = "";
			}

			//PRECARIO
			A_Precario = (bool)datos["precario"];

			//SUP. CATASTRAL y secano
			if(datos["sup_catastral"].GetType().ToString()!="System.DBNull")
			{
				A_SupCatastral = double.Parse(datos["sup_catastral"].ToString());
				A_SupCatastral_Valida = true;
			}

			//SUP. Riego
			if(datos["sup_riego"].GetType().ToString()!="System.DBNull")
			{
				A_SupRiego = double.Parse(datos["sup_riego"].ToString());
			}

			//SUP. Precario
			if(datos["sup_precario"].GetType().ToString()!="System.DBNull")
			{
				A_SupPrecario = double.Parse(datos["sup_precario"].ToString());
			}

			//Notas
			if(datos.ContainsKey("notas"))
			{
				if(datos["notas"].GetType().ToString()!="System.DBNull")
				{
					A_Notas = datos["notas"].ToString();
				}
			}

			return true;
		}


		public void GenerarUsos()
		{
			//Ir a buscar a la BD los usos de la parcela
			GenerarUsosAgricolas();
			GenerarUsosPrecarios();
			GenerarUsosGanaderos();
			GenerarUsosUrbanos();
			GenerarUsosIndustriales();
		}
		
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("Parcela");
		//Primer GENERADOR y LOAD USO
		public void GenerarUsosAgricolas()
		{
			ListaUsoAgricola = new ArrayList();

			ListaUsosAgricolas c_ListaUsosAgricolas = new ListaUsosAgricolas();
			c_ListaUsosAgricolas.SetSelect("uso.*, uso_agricola.*");
			c_ListaUsosAgricolas.SetFrom("uso_agricola,uso,uso_activo","","");
			c_ListaUsosAgricolas.SetWhere("uso_agricola.id_uso = uso.id and uso.id = uso_activo.id_uso and uso.id_parcela = "+A_Id);
			c_ListaUsosAgricolas.SetOrderBy("uso.id");
			c_ListaUsosAgricolas.EjecutaSelect();
			
			//devolvemos los usosAgricolas
			UsoAgricola [] c_Usos = c_ListaUsosAgricolas.LoadUsoAgricola();
			if(c_Usos != null)
			{
				for(int i=0;i<c_Usos.Length;i++)
				{
					ListaUsoAgricola.Add(c_Usos[i]);
				}
			}
		}
		
		public void GenerarUsosAgricolasNoActivos()
		{
			ListaUsoAgricolaNoActivo = new ArrayList();

			ListaUsosAgricolas c_ListaUsosAgricolas = new ListaUsosAgricolas();
			c_ListaUsosAgricolas.SetSelect("uso.*, uso_agricola.*");
			c_ListaUsosAgricolas.SetFrom("uso inner join uso_agricola on uso.id = uso_agricola.id_uso left join  uso_activo on uso.id = uso_activo.id_uso", "", "");
			c_ListaUsosAgricolas.SetWhere("uso_activo.id_uso is null and uso.id_parcela = "+A_Id);
			c_ListaUsosAgricolas.SetOrderBy("uso.id");
			c_ListaUsosAgricolas.EjecutaSelect();

			//devolvemos los usosAgricolas
			UsoAgricola [] c_Usos = c_ListaUsosAgricolas.LoadUsoAgricola();

			_logger.Debug("Antes de comprobar vector dde usos agricolas no activos recuperado");

			if(c_Usos != null)
			{
				_logger.Debug("No es nulo en vector de usos agricolas no activos "+c_Usos.Length);
				for(int i=0;i<c_Usos.Length;i++)
				{
					_logger.Debug("Cargando usos agricolas no activos "+c_Usos[i].GetId().ToString());
					ListaUsoAgricolaNoActivo.Add(c_Usos[i]);
				}
			}
		}

		//Primer GENERADOR y LOAD USO
		public void GenerarUsosPrecarios()
		{
			ListaUsoPrecario = new ArrayList();

			ListaUsosPrecarios c_ListaUsosPrecarios = new ListaUsosPrecarios();
			c_ListaUsosPrecarios.SetSelect("uso.*, uso_precario.*");
			c_ListaUsosPrecarios.SetFrom("uso_precario,uso,uso_activo","","");
			c_ListaUsosPrecarios.SetWhere("uso_precario.id_uso = uso.id and uso.id = uso_activo.id_uso and uso.id_parcela = "+A_Id);
			c_ListaUsosPrecarios.SetOrderBy("uso.id");
			c_ListaUsosPrecarios.EjecutaSelect();
			
			//devolvemos los usosPrecarios
			UsoPrecario [] c_Usos = c_ListaUsosPrecarios.LoadUsoPrecario();
			if(c_Usos != null)
			{
				for(int i=0;i<c_Usos.Length;i++)
				{
					ListaUsoPrecario.Add(c_Usos[i]);
				}
			}
		}


		public void GenerarUsosPrecariosNoActivos()
		{
			ListaUsoPrecarioNoActivo = new ArrayList();

			ListaUsosPrecarios c_ListaUsosPrecarios = new ListaUsosPrecarios();
			c_ListaUsosPrecarios.SetSelect("uso.*, uso_precario.*");
			c_ListaUsosPrecarios.SetFrom("uso inner join uso_precario on uso.id = uso_precario.id_uso left join uso_activo on uso.id = uso_activo.id_uso", "", "");
			c_ListaUsosPrecarios.SetWhere("uso_activo.id_uso is null and uso.id_parcela = "+A_Id);
			c_ListaUsosPrecarios.SetOrderBy("uso.id");
			c_ListaUsosPrecarios.EjecutaSelect();

			//devolvemos los usosPrecarios
			UsoPrecario [] c_Usos = c_ListaUsosPrecarios.LoadUsoPrecario();

			_logger.Debug("Antes de comprobar vector dde usos precarios no activos recuperado");

			if(c_Usos != null)
			{
				_logger.Debug("No es nulo en vector de usos precarios no activos "+c_Usos.Length);
				for(int i=0;i<c_Usos.Length;i++)
				{
					_logger.Debug("Cargando usos agricolas no activos "+c_Usos[i].GetId().ToString());
					ListaUsoPrecarioNoActivo.Add(c_Usos[i]);
				}
			}
		}

		//Primer GENERADOR y LOAD USO
		public void GenerarUsosGanaderos()
		{
			ListaUsoGanadero = new ArrayList();

			ListaUsosGanaderos c_ListaUsosGanaderos = new ListaUsosGanaderos();
			c_ListaUsosGanaderos.SetSelect("uso_ganadero.descripcion, uso_ganadero.hect_equiparadas, uso_ganadero.id_uso, uso_ganadero.nec_agua");
			c_ListaUsosGanaderos.SetFrom("uso_ganadero,uso,uso_activo","","");
			c_ListaUsosGanaderos.SetWhere("uso_ganadero.id_uso = uso.id and uso.id = uso_activo.id_uso and uso.id_parcela = "+A_Id);
			c_ListaUsosGanaderos.SetOrderBy("uso.id");
			c_ListaUsosGanaderos.EjecutaSelect();

			UsoGanadero [] c_Usos = c_ListaUsosGanaderos.LoadUsoGanadero();
			if(c_Usos != null)
			{
				for(int i=0;i<c_Usos.Length;i++)
				{
					ListaUsoGanadero.Add(c_Usos[i]);
				}
			}
		}

		public void GenerarUsosGanaderosNoActivos()
		{
			ListaUsoGanaderoNoActivo = new ArrayList();

			ListaUsosGanaderos c_ListaUsosGanaderos = new ListaUsosGanaderos();
			c_ListaUsosGanaderos.SetSelect("uso_ganadero.descripcion, uso_ganadero.hect_equiparadas, uso_ganadero.id_uso, uso_ganadero.nec_agua");
			c_ListaUsosGanaderos.SetFrom("uso inner join uso_ganadero on uso.id = uso_ganadero.id_uso left join uso_activo on uso.id = uso_activo.id_uso","","");
			c_ListaUsosGanaderos.SetWhere("uso_activo.id_uso is null and uso.id_parcela = "+A_Id);
			c_ListaUsosGanaderos.SetOrderBy("uso.id");
			c_ListaUsosGanaderos.EjecutaSelect();

			UsoGanadero [] c_Usos = c_ListaUsosGanaderos.LoadUsoGanadero();
			if(c_Usos != null)
			{
				for(int i=0;i<c_Usos.Length;i++)
				{
					ListaUsoGanaderoNoActivo.Add(c_Usos[i]);
				}
			}
		}

		//Primer GENERADOR y LOAD USO
		public void GenerarUsosIndustriales()
		{
			ListaUsoIndustrial = new ArrayList();

			ListaUsosIndustriales c_ListaUsosIndustriales = new ListaUsosIndustriales();
			c_ListaUsosIndustriales.SetSelect("uso_industrial.descripcion, uso_industrial.hect_equiparadas, uso_industrial.id_uso, uso_industrial.nec_agua");
			c_ListaUsosIndustriales.SetFrom("uso_industrial,uso,uso_activo","","");
			c_ListaUsosIndustriales.SetWhere("uso_industrial.id_uso = uso.id and uso.id = uso_activo.id_uso and uso.id_parcela = "+A_Id);
			c_ListaUsosIndustriales.SetOrderBy("uso.id");
			c_ListaUsosIndustriales.EjecutaSelect();

			UsoIndustrial [] c_Usos = c_ListaUsosIndustriales.LoadUsoIndustrial();

			if(c_Usos != null)
			{
				for(int i=0;i<c_Usos.Length;i++)
				{
					ListaUsoIndustrial.Add(c_Usos[i]);
				}
			}
		}

		public void GenerarUsosIndustrialesNoActivos()
		{
			ListaUsoIndustrialNoActivo = new ArrayList();

			ListaUsosIndustriales c_ListaUsosIndustriales = new ListaUsosIndustriales();
			c_ListaUsosIndustriales.SetSelect("uso_industrial.descripcion, uso_industrial.hect_equiparadas, uso_industrial.id_uso, uso_industrial.nec_agua");
			c_ListaUsosIndustriales.SetFrom("uso inner join uso_industrial on uso.id = uso_industrial.id_uso left join uso_activo on uso.id = uso_activo.id_uso","","");
			c_ListaUsosIndustriales.SetWhere("uso_activo.id_uso is null and uso.id_parcela = "+A_Id);
			c_ListaUsosIndustriales.SetOrderBy("uso.id");
			c_ListaUsosIndustriales.EjecutaSelect();

			UsoIndustrial [] c_Usos = c_ListaUsosIndustriales.LoadUsoIndustrial();

			if(c_Usos != null)
			{
				for(int i=0;i<c_Usos.Length;i++)
				{
					ListaUsoIndustrialNoActivo.Add(c_Usos[i]);
				}
			}
		}

		//Primer GENERADOR y LOAD USO
		public void GenerarUsosUrbanos()
		{
			ListaUsoUrbano = new ArrayList();

			ListaUsosUrbanos c_ListaUsosUrbanos = new ListaUsosUrbanos();
			c_ListaUsosUrbanos.SetSelect("uso_urbano.clave_toma_urbana, uso_urbano.descripcion, uso_urbano.hect_equiparadas, uso_urbano.id_uso, uso_urbano.nec_agua, uso_urbano.nombre_toma_urbana");
			c_ListaUsosUrbanos.SetFrom("uso_urbano,uso,uso_activo","","");
			c_ListaUsosUrbanos.SetWhere("uso_urbano.id_uso = uso.id and uso.id = uso_activo.id_uso and uso.id_parcela = "+A_Id);
			c_ListaUsosUrbanos.SetOrderBy("uso.id");
			c_ListaUsosUrbanos.EjecutaSelect();

			UsoUrbano [] c_Usos = c_ListaUsosUrbanos.LoadUsoUrbano();

			if(c_Usos != null)
			{
				for(int i=0;i<c_Usos.Length;i++)
				{
					ListaUsoUrbano.Add(c_Usos[i]);
				}
			}
		}

		public void GenerarUsosUrbanosNoActivos()
		{
			ListaUsoUrbanoNoActivo = new ArrayList();

			ListaUsosUrbanos c_ListaUsosUrbanos = new ListaUsosUrbanos();
			c_ListaUsosUrbanos.SetSelect("uso_urbano.clave_toma_urbana, uso_urbano.descripcion, uso_urbano.hect_equiparadas, uso_urbano.id_uso, uso_urbano.nec_agua, uso_urbano.nombre_toma_urbana");
			c_ListaUsosUrbanos.SetFrom("uso inner join uso_urbano on uso.id = uso_urbano.id_uso left join uso_activo on uso.id = uso_activo.id_uso","","");
			c_ListaUsosUrbanos.SetWhere("uso_activo.id_uso is null and uso.id_parcela = "+A_Id);
			c_ListaUsosUrbanos.SetOrderBy("uso.id");
			c_ListaUsosUrbanos.EjecutaSelect();

			UsoUrbano [] c_Usos = c_ListaUsosUrbanos.LoadUsoUrbano();

			if(c_Usos != null)
			{
				for(int i=0;i<c_Usos.Length;i++)
				{
					ListaUsoUrbanoNoActivo.Add(c_Usos[i]);
				}
			}
		}

		public bool LoadParcelaByIdCatastro(string idCatastro)
		{
			string where = "id_catastro like '"+EscaparSql(idCatastro)+"'";

			if(ExisteParcelaByWhere(where))
			{
				return LoadParcelaExists();
			}
			else
			{
				err.SetCodigo("Parcela-LoadParcela-string-idCatastro-1"); //No se ha cargado la parcela
				return false;
			}
		}

		public bool LoadParcela(string poligono, string parcela, string subparcela)
		{
			if(ExisteParcela(poligono, parcela, subparcela))
			{
				return LoadParcelaExists();
			}
			else
			{
				err.SetCodigo("Parcela-LoadParcela-string-string-string-1"); //No se ha cargado la parcela
				return false;
			}
		}

		public bool LoadParcela(int? municipio,string poligono, string parcela, string subparcela)
		{
			if(municipio != null)
			{
				if(ExisteParcela(municipio, poligono, parcela, subparcela))
				{
					return LoadParcelaExists();
				}
				else
				{
					err.SetCodigo("Parcela-LoadParcela-int?-string-string-string-1"); //No se ha cargado la parcela
					return false;
				}
			}
			err.SetCodigo("Parcela-LoadParcela-int?-string-string-string-2"); //No se ha cargado la parcela
			return false;
		}

		/// <summary>
		/// Funcion que borra los usos agricolas del vector de tipo ListUsoAgricola y de la BD
		/// </summary>
		/// <returns>true si los exito y false si fallo</returns>
		public bool DeleteUsosAgricolas()
		{
			for(int i=0; i < ListaUsoAgricola.Count; i++)
			{
				UsoAgricola c_uso = (UsoAgricola)ListaUsoAgricola[i];

				c_uso.DeleteUsoAgricola();

				//Ejecutar la transaccion de la base de datos de los distintos usos agricolas
				c_uso.EjecutaTransaccion(c_uso.GetNumTransaccion());
			}

			ListaUsoAgricola.Clear();
			return true;
		}

		/// <summary>
		/// Funcion que borra los usos precarios del vector de tipo ListUsoPrecario y de la BD
		/// </summary>
		/// <returns>true si los exito y false si fallo</returns>
		public bool DeleteUsosPrecarios()
		{
			_logger.Debug("Antes del bucle de borrar usos precarios ");
			for(int i=0; i < ListaUsoPrecario.Count; i++)
			{
				UsoPrecario c_uso = (UsoPrecario)ListaUsoPrecario[i];
				
				_logger.Debug("borrar uso precario "+c_uso.GetId().ToString());
				c_uso.DeleteUsoPrecario();
				
				//Ejecutar la transaccion de la base de datos de los distintos usos precarios
				c_uso.EjecutaTransaccion(c_uso.GetNumTransaccion());
			}

			ListaUsoPrecario.Clear();
			return true;
		}

		/// <summary>
		/// Funcion que borra los usos ganaderos del vector ListaUsoGanadero y de la BD
		/// </summary>
		/// <returns>true si los exito y false si fallo</returns>
		private bool DeleteUsosGanaderos()
		{
			for(int i=0; i < ListaUsoGanadero.Count; i++)
			{
				UsoGanadero c_uso = (UsoGanadero)ListaUsoGanadero[i];

				c_uso.DeleteUsoGanadero();
			}

			ListaUsoGanadero.Clear();
			return true;
		}

		/// <summary>
		/// Funcion que borra los usos industriales del vector ListaUsoIndustrial y de la BD
		/// </summary>
		/// <returns>true si los exito y false si fallo</returns>
		private bool DeleteUsosIndustriales()
		{
			for(int i=0; i < ListaUsoIndustrial.Count; i++)
			{
				UsoIndustrial c_uso = (UsoIndustrial)ListaUsoIndustrial[i];

				c_uso.DeleteUsoIndustrial();
			}

			ListaUsoIndustrial.Clear();
			return true;
		}

		/// <summary>
		/// Funcion que borra los usos urbanos del vector ListaUsoUrbano y de la BD
		/// </summary>
		/// <returns>true si los exito y false si fallo</returns>
		private bool DeleteUsosUrbanos()
		{
			for(int i=0; i < ListaUsoUrbano.Count; i++)
			{
				UsoUrbano c_uso = (UsoUrbano)ListaUsoUrbano[i];

				c_uso.DeleteUsoUrbano();
			}

			ListaUsoUrbano.Clear();
			return true;
		}

		/// <summary>
		/// Funcion que borra los usos agricolas, ganaderos, industriales y urbanos de la parcela
		/// </summary>
		/// <returns>true si los exito y false si fallo</returns>
		private bool DeleteUsos()
		{
			DeleteUsosAgricolas();
			DeleteUsosGanaderos();
			DeleteUsosIndustriales();
			DeleteUsosUrbanos();
			
			return true;
		}

		public bool DeleteParcela()
		{
			if(A_Id != null)
			{
				DeleteUsos();

				database.SetDelete("parcela"); 
				database.SetWhere("id = "+A_Id);
				database.EjecutaDelete();
				CleanParcela();
				return true;
			}

			err.SetCodigo("Parcela-DeleteParcela-1"); //No tiene id de parcela, ha fallado
			return false;
		}


		/// <summary>
		/// Metodo que comprueba si la parcela existe por la condicion en el where proporcionada
		/// </summary>
		/// <param name="where">Sentencia where</param>
		/// <returns>verdadero si existe y falso sino</returns>
		private bool ExisteParcelaByWhere(string where)
		{
			database.SetSelect("*");
			database.SetFrom("parcela","","");
			database.SetWhere(where);

			rs_query = database.EjecutaSelect();

			return Utilidades.TieneElementos(rs_query);
		}

		/// <summary>
		/// Funcion que realiza la busqueda de la parcela para comprobar si existe o no
		/// </summary>
		/// <param name="id">Id de la parcela</param>
		/// <returns>TRUE si existe y FALSE si no existe</returns>
		private bool ExisteParcela(int? id)
		{
			//Busqueda por id
			if(id != null)
			{
				return ExisteParcelaByWhere("id = "+id);
			}

			err.SetCodigo("Parcela-ExisteParcela-int?-1"); //No se ha encontrado la parcela
			return false;
		}

		private bool ExisteParcela(string poligono, string parcela,string subparcela)
		{
			return ExisteParcelaByWhere("parcela = '"+EscaparSql(parcela)+"' and poligono = '"+EscaparSql(poligono)+"' and  subparcela = '"+EscaparSql(subparcela)+"'");
		}

		private bool ExisteParcela(int? municipio ,string poligono, string parcela,string subparcela)
		{
			if(municipio != null)
			{
				return ExisteParcelaByWhere("id_municipio = "+municipio+" and parcela = '"+EscaparSql(parcela)+"' and poligono = '"+EscaparSql(poligono)+"' and  subparcela = '"+EscaparSql(subparcela)+"'");
			}

			err.SetCodigo("Parcela-ExisteParcela-int?-string-string-string-1");
			return false;
		}



		/// <summary>
		/// Funcion que guarda todos los usos de la parcela
		/// </summary>
		/// <returns>true si todo sale bien y false si falla</returns>
		private bool SaveUsos()
		{
			//Guardar los usos

			return (SaveUsosAgricolas() && SaveUsosGanaderos() && SaveUsosIndustriales() && SaveUsosUrbanos());
		}

		private bool SaveUsosUrbanos()
		{
			ListaUsoUrbanoFallados.Clear();
			for(int i=0; i < ListaUsoUrbano.Count; i++)
			{
				UsoUrbano c_uso = (UsoUrbano)ListaUsoUrbano[i];
				c_uso.SetParcela(A_Id);

				//Guardar los usos urbanos
				if(!c_uso.SaveUsoUrbano())
				{
					//Guardar en la lista de usos urbanos fallados
					ListaUsoUrbanoFallados.Add(i);
				}
			}

			//Ver si se han producido errores
			if(ListaUsoUrbanoFallados.Count > 0)
			{
				return false;
			}

			return true;
		}

		private bool SaveUsosIndustriales()
		{
			ListaUsoIndustrialFallados.Clear();
			for(int i=0; i < ListaUsoIndustrial.Count; i++)
			{
				UsoIndustrial c_uso = (UsoIndustrial)ListaUsoIndustrial[i];
				c_uso.SetParcela(A_Id);

				//Guardar los usos industriales
				if(!c_uso.SaveUsoIndustrial())
				{
					//Guardar en la lista de usos industriales fallados
					ListaUsoIndustrialFallados.Add(i);
				}
			}

			//Ver si se han producido errores
			if(ListaUsoIndustrialFallados.Count > 0)
			{
				return false;
			}

			return true;
		}

		private bool SaveUsosGanaderos()
		{
			ListaUsoGanaderoFallados.Clear();
			for(int i=0; i < ListaUsoGanadero.Count; i++)
			{
				UsoGanadero c_uso = (UsoGanadero)ListaUsoGanadero[i];
				c_uso.SetParcela(A_Id);

				//Guardar el uso ganadero
				if(!c_uso.SaveUsoGanadero())
				{
					//Guardar en la lista de usos ganaderos fallados
					ListaUsoGanaderoFallados.Add(i);
				}
			}

			//Ver si se han producido errores
			if(ListaUsoGanaderoFallados.Count > 0)
			{
				return false;
			}

			return true;
		}

		private bool SaveUsosAgricolas()
		{
			ListaUsoAgricolaFallados.Clear();
			for(int i=0; i < ListaUsoAgricola.Count; i++)
			{
				UsoAgricola c_uso = (UsoAgricola)ListaUsoAgricola[i];

				c_uso.SetParcela(A_Id);
				_logger.Debug("Uso-Set-Parcela");

				//Guardar el uso agricola
				if(!c_uso.SaveUsoAgricola())
				{
					_logger.Debug("Uso-Save-Parcela-error");
					ListaUsoAgricolaFallados.Add(i);
				}
			}

			//Ver si se han producido errores
			if(ListaUsoAgricolaFallados.Count > 0)
			{
				_logger.Debug("Uso-Save-Parcela-fallados > 0");
				return false;
			}
			_logger.Debug("Uso-Save-Parcela-Bien");
			return true;
		}

		/// <summary>
		/// Funcion que realiza la insercion de la parcela en sus estados de actualizar e insertar
		/// </summary>
		/// <returns>true si no exito y false si falla</returns>
		public bool SaveParcela()
		{
			if(GetIdCatastro().Length > 0 && A_Municipio > 0 && A_Paraje > 0 && A_Sector > 0 && 
				A_Suelo > 0 && A_Propietario > 0 && A_Parcela.Length > 0 && A_Poligono.Length > 0 && A_Subparcela.Length > 0)
			{
				//Comprobar si es actualizacion o Insercion
				//Si se ha de actualizar, actualizara por su Id
				if(A_Id == null)
				{
					//Consultar la existencia de la parcela antes de la inserción
					//Comprobamos si tenemos el municipio incluido para usarlo en la busqueda o no
					if(A_Municipio_Incluido)
					{
						if(!ExisteParcela(A_Municipio, A_Poligono, A_Parcela, A_Subparcela))
						{
							A_Id = Insertar();
						}
						else
						{
							err.SetCodigo("Parcela-SaveParcela-1"); //La parcela ya existe
							return false;
						}
					}
					else //No tenemos el municipio incluido por lo que tendremos que usar el poligono, parcela y subparcela individual
					{
						if(!ExisteParcela(A_Poligono, A_Parcela, A_Subparcela))
						{
							A_Id = Insertar();
						}
						else
						{
							err.SetCodigo("Parcela-SaveParcela-2"); //La parcela ya existe
							return false;
						}
					}
				}
				else
				{
					string SQLset = "";
					try
						{
						//Actualizar la parcela existente
						database.SetUpdate("parcela");		

						SQLset = "id_catastro = "+Utilidades.ComprobarNulo(GetIdCatastro())+
							", id_municipio = "+A_Municipio+
							", id_paraje = "+A_Paraje+
							", id_sector = "+A_Sector+
							", id_suelo = "+A_Suelo+
							", id_usuario_propietario = "+A_Propietario+
							", parcela = "+Utilidades.ComprobarNulo(A_Parcela)+
							", poligono = "+Utilidades.ComprobarNulo(A_Poligono)+
							", precario = "+A_Precario+
							", subparcela = "+Utilidades.ComprobarNulo(A_Subparcela)+
							", sup_catastral = "+Utilidades.ConvertirFloatDB(A_SupCatastral)+
							", sup_riego = "+Utilidades.ConvertirFloatDB(A_SupRiego);

						if(A_SectorCatastro_Incluido)
							SQLset += ", sector_catastro = "+Utilidades.ComprobarNulo(A_SectorCatastro);
						if(A_ControlCatastro_Incluido)
							SQLset += ", control_catastro = "+Utilidades.ComprobarNulo(A_ControlCatastro);

						SQLset += ", sup_precario = "+Utilidades.ConvertirFloatDB(A_SupPrecario);

						SQLset += ", notas = '"+EscaparSql(A_Notas)+"'";

						database.SetModificaciones(SQLset);
						database.SetWhere("id = "+A_Id);
						database.EjecutaUpdate();
					}
					catch
					{
						err.SetCodigo("Parcela-SaveParcela-3"); //No se ha actualizado la parcela
						_logger.Debug("Parcela-SaveParcela-3");
						return false;
					}				
				}

				//Guardar los usos
				return SaveUsos();

			}else
			{
				//Faltan datos para guardar la parcela
				err.SetCodigo("Parcela-SaveParcela-4");
				_logger.Debug("Parcela-SaveParcela-4");
				return false;
			}
		}

		private int? Insertar()
		{
			database.SetInsert("parcela");

			string cad;

			if(A_ControlCatastro_Incluido&&A_SectorCatastro_Incluido)
				database.SetInsertCampos("id_catastro, id_municipio, id_paraje, id_sector, id_suelo, id_usuario_propietario, parcela, poligono, precario, subparcela, sup_catastral, sup_riego, sup_precario, notas, sector_catastro, control_catastro");
			else
				database.SetInsertCampos("id_catastro, id_municipio, id_paraje, id_sector, id_suelo, id_usuario_propietario, parcela, poligono, precario, subparcela, sup_catastral, sup_riego, sup_precario, notas");

			cad = Utilidades.ComprobarNulo(GetIdCatastro())+","+A_Municipio+",";
			cad += A_Paraje+",";
			cad += A_Sector+","+A_Suelo+",";
			cad += A_Propietario+",";
			cad += Utilidades.ComprobarNulo(A_Parcela)+","+Utilidades.ComprobarNulo(A_Poligono)+",";
			cad += Utilidades.ConvertirBoolDB(A_Precario)+",";
			cad += Utilidades.ComprobarNulo(A_Subparcela)+",";
			cad += Utilidades.ConvertirFloatDB(A_SupCatastral)+",";
			cad += Utilidades.ConvertirFloatDB(A_SupRiego)+",";
			cad += Utilidades.ConvertirFloatDB(A_SupPrecario)+",";
			cad += "'"+EscaparSql(A_Notas)+"'";

			if(A_ControlCatastro_Incluido&&A_SectorCatastro_Incluido)
				cad += " ,"+Utilidades.ComprobarNulo(A_SectorCatastro)+", "+Utilidades.ComprobarNulo(A_ControlCatastro);


			database.SetInsertValores(cad);
			return database.EjecutaInsert();
		}
	}
}
