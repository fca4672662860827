using System;
using System.Collections;
using System.Collections.Generic;

using System.Globalization;
using log4net;

using System.Reflection;
using System.IO;
using System.Data;
using System.Xml;
using System.Text;



using System.Runtime.Serialization;



namespace QUAVALIO
{
	/// <summary>
	/// Descripción breve de Utilidades.
	/// </summary>
	public class Utilidades
	{

		private static readonly ILog _logger = LogManager.GetLogger("Utilidades");
	

		//Comprueba si la cadena pasada contiene algún carácter que no esté en la lista.
		public static bool ContieneCaracterDistinto(ArrayList al,string aux)
		{
			for (int c=0;c<aux.Length;c++)
				if (!al.Contains(aux[c]))
				{
					return true;
				}		

			return false;
		}


		//posicion -- indica la posicion maxima del decimal.
		public static string ComprobarFormatoNumeric(string valor,int posicion)
		{
			ArrayList al = new ArrayList();
			al.Add('0');
			al.Add('1');
			al.Add('2');
			al.Add('3');
			al.Add('4');
			al.Add('5');
			al.Add('6');
			al.Add('7');
			al.Add('8');
			al.Add('9');
			al.Add('.'); 

			string retorno = "";
			// A comma is taken as the decimal mark and turned into a point before the character
			// check.
			string aux = valor.Replace(",",".");


			// Any character other than digits or a point, a sign included, gives an empty string.
			if (Utilidades.ContieneCaracterDistinto(al,aux))
			{
				retorno="";
			}
			else if(aux.IndexOf(".") > posicion  ||(aux.IndexOf(".")==-1 && aux.Length > posicion))
			{
				retorno = "";			
			}
				else
			{
				retorno = aux;
			}

			return retorno;

		}
		public static string ComprobarNulo(string dato)
		{
			if (dato.Length>0)
			{
				// Single quotes are doubled so the value can sit inside an SQL string literal. An
				// empty string becomes SQL null, not ''.
				return "'"+ dato.Replace("'", "''") +"'";
			}
				else
			{
				return "null";
			}
		}

    
		public static string ComprobarNulo(int? dato)
		{
			if(dato.HasValue)
			{
				return ""+dato;
			}
			else
			{
				return "null";
			}
		}

		public static string ComprobarNulo(long? dato)
		{
			if(dato.HasValue)
			{
				return ""+dato;
			}
			else
			{
				return "null";
			}
		}


		public static string ComprobarClaveAjena(int? id)
		{
			if(id.HasValue)
			{
				return id.ToString();
			}
			else
			{
				return "null";
			}
    
		}

		public static string ComprobarClaveAjena(long? id)
		{
			if(id.HasValue)
			{
				return id.ToString();
			}
			else
			{
				return "null";
			}
    
		}

		public static string ConvertirBoolDB(bool val)
		{
			if(val)
				return "true";
			else 
				return "false";

		}
		

		public static string ConvertirFloatDB(double valor)
		{
			// Replacing the comma makes a culture with a comma decimal mark still give a point in
			// the SQL literal.
			string aux = valor.ToString().Replace(",",".");
			return aux;
		}
		

		public static string ConvertirFloatDB(double? valor)
		{
			string aux = "null";
			if(valor.HasValue)
				aux = valor.ToString().Replace(",",".");
			return aux;
		}


		
		// devuelve la primera fila de la lista leida de la BD
		public static Hashtable LeerArray(ArrayList lista_query)
		{
			IEnumerator iEnum = lista_query.GetEnumerator();

			// The result of MoveNext is not checked; an empty list makes Current throw.
			iEnum.MoveNext();
						

			Hashtable pais = (Hashtable) iEnum.Current;


			return pais;
		}


		/// <summary>
		/// Funcion que rellena un string con el numero de "0" que le sobran hasta llegar a la longitud deseada
		/// </summary>
		/// <param name="cadena">Cadena original</param>
		/// <param name="longitud">Longitud final de la cadena</param>
		public static string RellenarCon0(string cadena, int longitud)
		{
			int tamanyo_cadena_inicial = cadena.Length;

			if (tamanyo_cadena_inicial<longitud)
			{
				int contador = longitud-tamanyo_cadena_inicial;
				string retorno = "";
    
				for (int i=0;i<contador;i++)
				{
					retorno += "0";
				}

				return retorno+cadena;
			}
				else
			{
				return cadena;
			}
		}

		public static bool ComprobrarLongitud(string cadena,int longitud)
		{
			if (cadena.Length==longitud)
			{
				return true;
			}
			else
			{
				return false;
			}
    
		}

		public static bool ComprobrarLongitudNumeros(string cadena,int longitud)
		{
			ArrayList al = new ArrayList();
			al.Add('0');
			al.Add('1');
			al.Add('2');
			al.Add('3');
			al.Add('4');
			al.Add('5');
			al.Add('6');
			al.Add('7');
			al.Add('8');
			al.Add('9');

			if (ContieneCaracterDistinto(al,cadena))
			{
				return false;
			}

			return ComprobrarLongitud(cadena,longitud);
		}



		/// <summary>
		/// Funcion que genera una condicion where que busca una cadena con mayusculas y minusculas
		/// </summary>
		/// <param name="nombre">String que se busca</param>
		/// <param name="nombreCampo">Campo de la base de datos</param>
		public static string GenerarWhereMayMin(string nombre, string nombreCampo)
		{

			// Lista de palabras que se cogen minisculas
			ArrayList palmin = new ArrayList();
			palmin.Add("de");
			palmin.Add("la");

			string[] aux= nombre.Split(' ');
			string primeraletramay="";
			string resto_palabra="";
			string palabraFinal = "";
			string pal_minuscula = "";
			string pal_mayuscula = "";
			bool noMaysYSiMin = false;
			int tamanyo_palabra;

			for (int j=0;j<aux.Length;j++)
			{
  
				noMaysYSiMin = false;
  
				// comprobamos que la palabra no esté en la lista de palabras excepciones minusculas
				for (int k=0;k<palmin.Count;k++)
				{
      
					// si está la dejamos en minuscula
					if (aux[j].ToString()==palmin[k].ToString() && j>0)
					{
						pal_minuscula = palmin[k].ToString();
						noMaysYSiMin = true;
					}	  
				  
				}

				if (!noMaysYSiMin)
				{
					// An empty word, as from two spaces in a row, makes Substring throw here.
					pal_mayuscula = aux[j].Substring(0,1).ToString().ToUpper();
					tamanyo_palabra = aux[j].Length;
					resto_palabra = aux[j].Substring(1,(tamanyo_palabra-1));
					palabraFinal = pal_mayuscula+resto_palabra; 
				}
					else
				{
					palabraFinal = pal_minuscula;
				}


				primeraletramay += " "+palabraFinal;
			}
	
			// Matches the field against four spellings: all upper case, all lower case, each word
			// capitalised, and the text as given. Other mixed-case spellings are not found.
			string where = nombreCampo+" = '"+nombre.ToUpper().Trim().Replace("'", "''")+"' or "+nombreCampo+" = '"+nombre.ToLower().Trim().Replace("'", "''")+"' or "+nombreCampo+" = '"+primeraletramay.Trim().Replace("'", "''")+"' or "+nombreCampo+" = '"+nombre.Replace("'", "''")+"'";


			return where;

		}


		/// <summary>
		/// Funcion que comprueba que tenga elementos en un array
		/// </summary>
		/// <param name="elementos">Array de elementos</param>
		public static bool TieneElementos(ArrayList elementos)
		{
			if (elementos.Count>0)
				return true;
			else
				return false;

		}




		public static string NuloToString(int? valor)
		{
			if (valor.HasValue)
				return valor.ToString();
			else
				return "null";

		}

		public static string NuloToString(double? valor)
		{
			if (valor.HasValue)
				return valor.ToString();
			else
				return "null";

		}




		public static string NuloToString(DateTime? valor)
		{
			if (valor.HasValue)
				return valor.ToString();
			else
				return "null";

		}


		public static double? ComprobarValores(string valor,int posicion)
		{
			string retorno = ComprobarFormatoNumeric(valor, posicion);
			try
			{
				// An empty string from ComprobarFormatoNumeric fails to parse and becomes null.
				// Parsing uses the invariant culture, so the point is always read as the decimal
				// mark.
				return System.Double.Parse(retorno, CultureInfo.InvariantCulture);
			}
			catch
			{
				return null;
			}
		}





		public static bool   ComprobarFormatoNumerico(double? valor,int? tamanyo,int? long_decimal)
		{
			if (!valor.HasValue || !tamanyo.HasValue || !long_decimal.HasValue)
				return false;

			// The number is turned into text with the current culture, so the decimal mark checked
			// must be that culture's separator.
			string AUX_DECIMAL = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
			ArrayList al = new ArrayList();
			al.Add('0');
			al.Add('1');
			al.Add('2');
			al.Add('3');
			al.Add('4');
			al.Add('5');
			al.Add('6');
			al.Add('7');
			al.Add('8');
			al.Add('9');
			al.Add('-');
			al.Add(Char.Parse(AUX_DECIMAL));
			string retorno = "";

			string aux= valor.ToString();
			int posDecimal=aux.IndexOf(AUX_DECIMAL);

			if (Utilidades.ContieneCaracterDistinto(al,aux))
			{
				retorno=""; //Hay caracteres raros y no es considerado numero.
			}  
			else //Es numero
			{
      
				if (posDecimal==-1) //no hay decimales el numero, no le pone nada
				{
				
					// With no decimals, the whole part may use only tamanyo minus long_decimal
					// digits. Example: tamanyo 5, long_decimal 2 allows up to "999". A minus sign
					// counts as a digit.
					if (aux.Length<= tamanyo.Value-long_decimal.Value)
						retorno = aux;
					else
						retorno = "";

				}
				else //hay decimales
				{
					// Whole digits are capped at tamanyo - long_decimal, decimals at long_decimal,
					// and all digits together at tamanyo.
					if (posDecimal<= tamanyo.Value-long_decimal.Value && aux.Length-1-posDecimal <= long_decimal.Value && aux.Length-1 <= tamanyo.Value)
						retorno = aux ;
					else
						retorno = "";
				}
			}

			if (retorno.Length==0)
				return false;
			else
				return true;



		}// fin ComprobarFormatoNumerico





		/// <summary>
		/// Funcion que recupera del xml una variable integer
		/// </summary>
		/// <param name="nombre_xml">Nombre del archivo XML donde se encuentra la variable</param>
		/// <param name="variable">Nombre de la variable</param>
		/// <param name="etiqueta">Nombre de la etiqueta</param>
		public static int? GetVariableXml(string nombre_xml,string variable, string etiqueta)
		{
			object valor = GetObjetoXml(nombre_xml,variable,etiqueta,0);

			if (valor!=null)
			{
				// A value that is not an integer makes int.Parse throw; only a missing value gives
				// null.
				int? retorno = int.Parse(valor.ToString());

				return retorno;
			}
			else
			{
				return null;
			}
    
    
		}

		/// <summary>
		/// Funcion que recupera del xml una variable string
		/// </summary>
		/// <param name="nombre_xml">Nombre del archivo XML donde se encuentra la variable</param>
		/// <param name="variable">Nombre de la variable</param>
		/// <param name="etiqueta">Nombre de la etiqueta</param>
		public static string GetCadenaXml(string nombre_xml,string variable, string etiqueta)
		{
			object valor = GetObjetoXml(nombre_xml,variable,etiqueta,0);

			if (valor!=null)
			{
				_logger.Debug("Cadena recuperada en fichero xml "+valor.ToString());
				return valor.ToString();
			}
			else
			{
				// A missing value comes back as "-", not null.
				return "-";
			}

		}


		/// <summary>
		/// Funcion que recupera del xml una variable string
		/// </summary>
		/// <param name="nombre_xml">Nombre del archivo XML donde se encuentra la variable</param>
		/// <param name="variable">Nombre de la variable</param>
		/// <param name="etiqueta">Nombre de la etiqueta</param>
		public static string GetSetCadenaXml(string nombre_xml,string variable, string etiqueta, string valorDefecto)
		{
			object valor = GetObjetoXml(nombre_xml,variable,etiqueta,0);

			if (valor!=null)
			{
				_logger.Debug("Cadena recuperada en fichero xml "+valor.ToString());
				return valor.ToString();
			}
			else
			{
				return valorDefecto;
			}

		}




		/// <summary>
		/// Funcion que devuelve la ruta del archivo xml
		/// </summary>
		/// <param name="nombre_xml">Nombre del archivo XML</param>
		public static string GetRutaArchivoXml(string nombre_xml)
		{
			string dir_binario = Assembly.GetExecutingAssembly().Location;
			_logger.Debug("Busco archivo xml "+nombre_xml);
			// Goes up two levels from the assembly path: the file name is dropped, then its
			// folder. The settings file is looked for in the "Ejecutable" folder beside that
			// folder.
			int pos1 =  dir_binario.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
			int pos2 =  dir_binario.LastIndexOf(System.IO.Path.DirectorySeparatorChar,pos1-1);
			string path_parent = dir_binario.Substring(0,pos2);

			string path_archivo = path_parent+@"\Ejecutable\"+nombre_xml;

			return path_archivo;
		}



		/// <summary>
		/// Funcion que recupera el dataset del xml
		/// </summary>
		/// <param name="nombre_xml">Nombre del archivo XML</param>
		public static DataSet GetDataSetXml(string nombre_xml)
		{
			DataSet ds = null;

			ds= new DataSet();
			_logger.Debug("Recuperar datasetXML");

			string path_archivo = GetRutaArchivoXml(nombre_xml);



			if (System.IO.File.Exists(path_archivo)) 
			{
				_logger.Debug("existe archivo xml "+nombre_xml);
				XmlReaderSettings settings = new XmlReaderSettings();
				// The settings XML is read with DTDs rejected and no resolver, so the file cannot
				// pull in outside entities.
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				using (XmlReader reader = XmlReader.Create(path_archivo, settings))
				{
					ds.ReadXml(reader);
				}
				return ds;
			}
				
			
			// A missing file gives null, not an empty DataSet; the readers below treat null as "no
			// value".
			return null;
		}


		/// <summary>
		/// Funcion que calcula cuantos item tiene una variable
		/// </summary>
		/// <param name="ds_xml">DataSet del archivo XML</param>
		/// <param name="variable">Nombre variable</param>
		public static int CuantosElementosXml(DataSet ds_xml, string variable)
		{
			int retorno=0;
			if (ds_xml!=null)
			{
				// A DataSet without a table of that name throws here; only a null DataSet gives 0.
				retorno = ds_xml.Tables[variable].Rows.Count;
			}	
  
		
			return retorno;
		}


		/// <summary>
		/// Funcion que recupera el orden de la lista
		/// </summary>
		/// <param name="nombre_xml">Nombre del archivo XML</param>
		public static string GetOrdenLista(string nombre_xml)
		{
			string retorno ="";

			DataSet ds_xml = Utilidades.GetDataSetXml(nombre_xml);

			int nElementos =  Utilidades.CuantosElementosXml(ds_xml,"ElementoOrden");
			for (int i=0; i<nElementos ; i++)
			{
				if (i!=0)
					retorno+=", ";
      
				// Builds an ORDER BY list such as "Nombre asc, Fecha desc" from the ElementoOrden
				// rows, in file order.
				retorno+= Utilidades.GetObjetoXml(ds_xml,"ElementoOrden","Campo",i).ToString()+" "+ Utilidades.GetObjetoXml(ds_xml,"ElementoOrden","Orden",i).ToString()+"";
			}	  

			return retorno;
		}




		/// <summary>
		/// Funcion que recupera una variable xml generica
		/// </summary>
		/// <param name="nombre_xml">Nombre del archivo XML</param>
		/// <param name="variable">Nombre variable</param>
		/// <param name="etiqueta">Nombre etiqueta</param>
		public static object GetObjetoXml(string nombre_xml,string variable, string etiqueta,int indice)
		{
			DataSet ds =GetDataSetXml(nombre_xml);
			return GetObjetoXml(ds,variable,etiqueta,indice);
		}



		public static object GetObjetoXml(DataSet ds,string variable, string etiqueta,int indice)
		{
			if (ds !=null) 
			{
				try
				{
					// A missing table, row or column is all caught and turned into null, so
					// callers cannot tell which one was absent.
					return ds.Tables[variable].Rows[indice][etiqueta];
				}
				catch
				{
					_logger.Debug("No existe cadena xml variable "+variable+" etiqueta "+etiqueta);
					return null;
				}
			}
			else
			{
				_logger.Debug("No existe fichero xml");
			}
			return null;
		}

    public static bool DiaJulianoValido(int? juliano)
    {
      // Values from 1 to 731 are accepted; anything else or null is rejected.
      const int DIAS_ANO = 731;

      if (!juliano.HasValue)
        return false;

      if (juliano <= DIAS_ANO && juliano > 0)
        return true; 
      else
        return false; 
			
    }

    public static string DateTimeToDB(DateTime? fecha)
    {
      if (fecha.HasValue)
        return "'" + fecha.Value.ToShortDateString() + "'";
      else
        return "null";  
    }

    public static string TimeToDB(DateTime? hora)
    {
      if (hora.HasValue)
        return "'" + hora.Value.ToShortTimeString() + "'";
      else
        return "null";
    }



    /// <summary>
    /// Funcion que calcula path de el direcotrio de los ejecutables
    /// </summary>
    public static string GetPathServer()
    {
      string dir_binario = Assembly.GetExecutingAssembly().Location;
      // Same two-level climb as GetRutaArchivoXml; the assembly path needs at least two
      // backslashes or the search index goes negative.
      int pos1 =  dir_binario.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
      int pos2 =  dir_binario.LastIndexOf(System.IO.Path.DirectorySeparatorChar,pos1-1);
      string path_parent = dir_binario.Substring(0,pos2);
      return path_parent;
    }

    /// <summary>
    /// Funcion que calcula path del directorio temporal
    /// </summary>
    public static string GetPathTmp()
    {
      return Utilidades.GetPathServer()+@"\Ejecutable\Tmp\";
    }

    /// <summary>
    /// Funcion que calcula path donde se encuentran los XML de aplicacion
    /// </summary>
    public static string GetPathXML()
    {
      return Utilidades.GetPathServer()+@"\Ejecutable\";
    }

    /// <summary>
    /// Funcion que calcula path donde se encuentran los archivos json cargados 
    /// para su posterior comprobacion y vuelco en la base de datos.
    /// </summary>
    public static string GetPathUPLOAD()
    {
      return Utilidades.GetPathServer()+@"\upload\";
    }


    /// <summary>
    /// Funcion que pasa una cadena string a DateTime con la localizacion de la cultura
    /// </summary>
    public static DateTime String2DateTime(string cultura,string strFecha)
    {
      IFormatProvider culture = new CultureInfo(cultura, true);
      // NoCurrentDateDefault makes a time-only string take the date 0001-01-01 rather than today.
      DateTime dates = DateTime.Parse(strFecha, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
      return dates;
    }



    public static string CalcularDC97(string NumeroCuenta,string CodigoPais)
    {
      _logger.Info("Entro en CalcularDC97");

      // Only a two-letter country code gives check digits; any other length returns an empty
      // string.
      if (CodigoPais.Length == 2)
      {
        int longitudDlguarismos;
        _logger.Debug("Codigo Pais Longitud Bien cadena inicial numero cuenta " + NumeroCuenta); 
        var digitos = NumeroCuenta.ToUpper().ToCharArray();
        string Numeros = "";
        for (int i = 0; i < digitos.Length; i++)
        {
          _logger.Debug("Antes de concatenar " + digitos[i]);
          // Letters become two-digit numbers (A=10 … Z=35) so the account can be read as one long
          // decimal string. Any other non-digit character also gets its code minus 55.
          Numeros+=Char.IsDigit(digitos[i]) ? digitos[i].ToString() : (Convert.ToInt32(digitos[i]) - 55).ToString();
        }
        NumeroCuenta = Numeros;
        _logger.Debug("Antes de calcular Numero Cuenta para modulo 97 " + NumeroCuenta); 
        // Appends the country code as letter values (A=10 … Z=35, from char code minus 55)
        // followed by "00", so the remainder taken over the whole string gives the check digits as
        // 98 minus that remainder.
        NumeroCuenta = NumeroCuenta + System.Convert.ToString(Convert.ToInt32(Convert.ToChar(CodigoPais.Substring(0, 1).ToUpper())) - 55) + System.Convert.ToString(Convert.ToInt32(Convert.ToChar(CodigoPais.Substring(1, 1).ToUpper())) - 55) + "00";
        _logger.Debug("Resultado Numero Cuenta " + NumeroCuenta);



        // The remainder is worked in pieces so every parse fits in Int64. It starts with the first
        // 9 digits and carries the two-digit remainder into each next chunk.
        string Auxiliar = string.Format("{0:00}", Int64.Parse(NumeroCuenta.Substring(0, 9)) % 97);
        _logger.Debug("Resultado Auxiliar "+Auxiliar); 
        NumeroCuenta = NumeroCuenta.Substring(9, NumeroCuenta.Length - 9);
        _logger.Debug("Substring numero de cuenta " + NumeroCuenta); 
        while (NumeroCuenta != "")
        {
          // A carried remainder of two digits leaves room for 7 new digits and one of a single
          // digit leaves room for 8, so every chunk parsed stays at 9 digits.
          if (int.Parse(Auxiliar) >= 10)
            longitudDlguarismos = 7;
          else
            longitudDlguarismos = 8;
          if (NumeroCuenta.Length < longitudDlguarismos)
          {
            _logger.Debug("En bucle longitud menor caracteres siguientes"); 
            Auxiliar = Auxiliar + NumeroCuenta;
            NumeroCuenta = "";
          }
          else
          {
            _logger.Debug("En bucle NumeroCuenta distinto vacio longitud mayor caracteres siguientes"); 
            Auxiliar = Auxiliar + NumeroCuenta.Substring(0, longitudDlguarismos);
            NumeroCuenta = NumeroCuenta.Substring(longitudDlguarismos, NumeroCuenta.Length - longitudDlguarismos);
          }
          Auxiliar = string.Format("{0:00}", Int64.Parse(Auxiliar) % 97);
        } // fin del WHILE
        _logger.Debug("Fin bucle modulo 97");
        // Example: a remainder of 1 gives "97" and a remainder of 96 gives "02". The {0:00} format
        // keeps the result at two digits.
        return string.Format("{0:00}", 98 - Int64.Parse(Auxiliar));
      } // FIN if (CodigoPais.Length == 2)
      else
        return "";
    }

    /// <summary>
    /// Funcion que convierte una cadena a Windows-1252
    /// </summary>
    public static string convertToISO(string strToConvert)
    {
      // Characters that Windows-1252 lacks come back as the encoder's replacement character.
      Encoding ascii = Encoding.GetEncoding("Windows-1252");

      // Convert Unicode String to UTF8 Bytes
      Encoding utf8 = Encoding.UTF8;
      byte[] utf8Bytes = utf8.GetBytes(strToConvert);

      // Convert UTF8 bytes to Windows-1252 bytes
      byte[] asciiBytes = Encoding.Convert(utf8, ascii, utf8Bytes);

      // Convert Windows-1252 bytes to text
      string finalString = ascii.GetString(asciiBytes);     
      return finalString;

    }

    public static string replaceCharacterNoValidISO20022XML(string cadena)
    {
      string retorno="";

      //& ampersand &amp;
      //< less than &lt;
      //> greater than &gt;
      //" quotation marks &quot;
      //' apostrophe &apos;
      retorno = cadena.Replace("&", "&amp;");
      retorno = retorno.Replace("<", "&lt;");
      retorno = retorno.Replace(">", "&gt;");
      retorno = retorno.Replace("\"", "&quot;");
      retorno = retorno.Replace("'", "&apos;");
      // The ordinal signs are dropped, not escaped.
      retorno = retorno.Replace("º", "");
      retorno = retorno.Replace("ª", "");
      return retorno;
    }


    public static ArrayList GetListaArray(ArrayList lista_query)
    {
      ArrayList Retorno = new ArrayList();

      foreach (Hashtable unaFila in lista_query)
      {
        ListItemHash item = new ListItemHash();
        foreach (DictionaryEntry dict in unaFila)
        {
          // A DBNull value becomes an empty string, but a null key or value would throw.
          DataItem dataItem = new DataItem(dict.Key.ToString(), dict.Value.ToString());
          item.Add(dataItem);
        }
        Retorno.Add(item);
      }      
      return Retorno;

    }



	}

  [Serializable]
  public class ListItemHash : ISerializable 
  {
    private List<DataItem> lista = new List<DataItem>();

    public ListItemHash()
    {
    }

    public List<DataItem> GetLista()
    {
      return lista;
    }

    public void Add(DataItem dataItem)
    {
      lista.Add(dataItem);
    }

    #region ISerializable Members

    public virtual void GetObjectData(SerializationInfo info,
                                      StreamingContext context)
    {
      foreach (DataItem data in lista)
      {
        // Each item's key becomes a serialized field name. Keys must therefore be distinct,
        // because AddValue rejects a name that is already used.
        info.AddValue(data.getClave(), data.getValor());
      }
    }

    #endregion
}

  public class DataItem
  {
    string clave="";
    string valor = "";

    public DataItem(string clave,string valor)
    {
      this.clave = clave;
      this.valor = valor ;
    }

    public string getClave()
    {
      return clave;
    }

    public string getValor()
    {
      return valor ;
    }

  }


	
	




	
	}
