using System;
using System.Collections;
using System.Runtime.Serialization;
namespace QUAVALIO
{
	[Serializable]
	/// <summary>
	/// Representa un registro de relación con tabla de <see cref="ZonaRegadio">zonas de regadio</see>
	/// asociado un <see cref="Cultivo">cultivo</see> con un <see cref="TipoCalculo">tipo de c&aacute;lculo</see>, y que
    /// se registra con informaci&oacute;n
	/// sobre el coeficiente de cultivo representativo mensual (Kc<sub>m</sub>) (<cite>Allen et al. 1998 cap. 6
	/// y Anexo 2</cite>).
	/// Durante la asociacion de Kcs a una zona se comprueba que los valores del coeficiente de cultivo
	/// tengan el tama&ntilde;o y decimales indicados en la configuraci&oacute;n.
	/// </summary>
	public class KcMesGeneral : RelZonaRegadioCultivo, ISerializable
	{
		private static Nullable<int> A_kc_tamanyo = null;
		private static Nullable<int> A_kc_pDecimal = null;
		private static bool check_init;
		private Nullable<double> A_kc1;
		private Nullable<double> A_kc2;
		private Nullable<double> A_kc3;
		private Nullable<double> A_kc4;
		private Nullable<double> A_kc5;
		private Nullable<double> A_kc6;
		private Nullable<double> A_kc7;
		private Nullable<double> A_kc8;
		private Nullable<double> A_kc9;
		private Nullable<double> A_kc10;
		private Nullable<double> A_kc11;
		private Nullable<double> A_kc12;
		/// <summary>
		/// Asigna el valor de <code>kc1</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc1">Coeficiente de cultivo representativo en el primer mes</param>
		/// <returns><code>True</code> si el kc1 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc1(Nullable<double> kc1)
		{
			// The value is stored only when it passes the configured size and decimal check; on
			// failure the previous value is kept and the error code is set instead.
			if(Utilidades.ComprobarFormatoNumerico(kc1,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc1=kc1;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc1-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc1</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el primer mes</returns>
		/// <returns>null si el kc1 no esta inicializado</returns>
		public Nullable<double>GetKc1()
		{
			return A_kc1;
		}
		
		/// <summary>
		/// Asigna el valor de <code>kc2</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc2">Coeficiente de cultivo representativo en el segundo mes</param>
		/// <returns><code>True</code> si el kc2 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc2(Nullable<double> kc2)
		{
			if(Utilidades.ComprobarFormatoNumerico(kc2,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc2=kc2;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc2-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc2</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el segundo mes</returns>
		/// <returns>null si el kc2 no esta inicializado</returns>
		public Nullable<double>GetKc2()
		{
			return A_kc2;
		}
		
		/// <summary>
		/// Asigna el valor de <code>kc3</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc3">Coeficiente de cultivo representativo en el tercer mes</param>
		/// <returns><code>True</code> si el kc3 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc3(Nullable<double> kc3)
		{
			if(Utilidades.ComprobarFormatoNumerico(kc3,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc3=kc3;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc3-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc3</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el tercer mes</returns>
		/// <returns>null si el kc3 no esta inicializado</returns>
		public Nullable<double>GetKc3()
		{
			return A_kc3;
		}
		
		/// <summary>
		/// Asigna el valor de <code>kc4</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc4">Coeficiente de cultivo representativo en el cuarto mes</param>
		/// <returns><code>True</code> si el kc4 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc4(Nullable<double> kc4)
		{
			if(Utilidades.ComprobarFormatoNumerico(kc4,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc4=kc4;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc4-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc4</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el cuarto mes</returns>
		/// <returns>null si el kc4 no esta inicializado</returns>
		public Nullable<double>GetKc4()
		{
			return A_kc4;
		}
		
		/// <summary>
		/// Asigna el valor de <code>kc5</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc5">Coeficiente de cultivo representativo en el quinto mes</param>
		/// <returns><code>True</code> si el kc5 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc5(Nullable<double> kc5)
		{
			if(Utilidades.ComprobarFormatoNumerico(kc5,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc5=kc5;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc5-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc5</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el quinto mes</returns>
		/// <returns>null si el kc5 no esta inicializado</returns>
		public Nullable<double>GetKc5()
		{
			return A_kc5;
		}
		
		/// <summary>
		/// Asigna el valor de <code>kc6</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc6">Coeficiente de cultivo representativo en el sexto mes</param>
		/// <returns><code>True</code> si el kc6 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc6(Nullable<double> kc6)
		{
			if(Utilidades.ComprobarFormatoNumerico(kc6,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc6=kc6;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc6-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc6</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el sexto mes</returns>
		/// <returns>null si el kc6 no esta inicializado</returns>
		public Nullable<double>GetKc6()
		{
			return A_kc6;
		}
		
		/// <summary>
		/// Asigna el valor de <code>kc7</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc7">Coeficiente de cultivo representativo en el séptimo mes</param>
		/// <returns><code>True</code> si el kc7 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc7(Nullable<double> kc7)
		{
			if(Utilidades.ComprobarFormatoNumerico(kc7,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc7=kc7;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc7-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc7</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el séptimo mes</returns>
		/// <returns>null si el kc7 no esta inicializado</returns>
		public Nullable<double>GetKc7()
		{
			return A_kc7;
		}
		
		/// <summary>
		/// Asigna el valor de <code>kc8</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc8">Coeficiente de cultivo representativo en el octavo mes</param>
		/// <returns><code>True</code> si el kc8 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc8(Nullable<double> kc8)
		{
			if(Utilidades.ComprobarFormatoNumerico(kc8,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc8=kc8;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc8-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc8</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el octavo mes</returns>
		/// <returns>null si el kc8 no esta inicializado</returns>
		public Nullable<double>GetKc8()
		{
			return A_kc8;
		}
		
		/// <summary>
		/// Asigna el valor de <code>kc9</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc9">Coeficiente de cultivo representativo en el noveno mes</param>
		/// <returns><code>True</code> si el kc9 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc9(Nullable<double> kc9)
		{
			if(Utilidades.ComprobarFormatoNumerico(kc9,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc9=kc9;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc9-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc9</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el noveno mes</returns>
		/// <returns>null si el kc9 no esta inicializado</returns>
		public Nullable<double>GetKc9()
		{
			return A_kc9;
		}
		
		/// <summary>
		/// Asigna el valor de <code>kc10</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc10">Coeficiente de cultivo representativo en el décimo mes</param>
		/// <returns><code>True</code> si el kc10 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc10(Nullable<double> kc10)
		{
			if(Utilidades.ComprobarFormatoNumerico(kc10,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc10=kc10;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc10-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc10</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el décimo mes</returns>
		/// <returns>null si el kc10 no esta inicializado</returns>
		public Nullable<double>GetKc10()
		{
			return A_kc10;
		}
		
		/// <summary>
		/// Asigna el valor de <code>kc11</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc11">Coeficiente de cultivo representativo en el undécimo mes</param>
		/// <returns><code>True</code> si el kc11 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc11(Nullable<double> kc11)
		{
			if(Utilidades.ComprobarFormatoNumerico(kc11,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc11=kc11;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc11-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc11</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el undécimo mes</returns>
		/// <returns>null si el kc11 no esta inicializado</returns>
		public Nullable<double>GetKc11()
		{
			return A_kc11;
		}
		
		/// <summary>
		/// Asigna el valor de <code>kc12</code> a la instancia actual.
		/// Comprueba si el kc tiene el tamaño y decimales indicados en la configuración.
		/// </summary>
		/// <param name="kc12">Coeficiente de cultivo representativo en el doceavo mes</param>
		/// <returns><code>True</code> si el kc12 tiene el tamaño y decimales correcto.
		/// En otro caso <code>False</code>.</returns>
		public bool SetKc12(Nullable<double> kc12)
		{
			if(Utilidades.ComprobarFormatoNumerico(kc12,A_kc_tamanyo,A_kc_pDecimal))
			{
				A_kc12=kc12;
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-SetKc12-1");
			return false;
			}
		}
		/// <summary>
		/// Devuelve el valor de <code>kc12</code> de la instancia actual.
		/// </summary>
		/// <returns>Coeficiente de cultivo representativo en el doceavo mes</returns>
		/// <returns>null si el kc12 no esta inicializado</returns>
		public Nullable<double>GetKc12()
		{
			return A_kc12;
		}
		
		/// <summary>
		/// Inicializa la clase
		/// </summary>
		public KcMesGeneral()
		{
			// The calculation type is fixed to KcMes before the limits are loaded, so every
			// instance of this class belongs to that type.
			SetTipoCalculo("KcMes");
			InitParameters();
		}
		private void InitParameters()
		{
			// Size and decimal limits are read from the configuration file once per process and
			// shared by every instance; changes to the file are not seen until restart.
			if(!check_init)
			{
				string fichConfXml="KcMesGeneral_conf.xml";
				// If the file lacks these entries the limits stay null, and every setter then
				// depends on how ComprobarFormatoNumerico treats null limits.
				A_kc_tamanyo=Utilidades.GetVariableXml(fichConfXml,"kc","tamanyo");//NumericMaxLength
				A_kc_pDecimal=Utilidades.GetVariableXml(fichConfXml,"kc","parteDecimal");//NumericPart
				check_init=true;
			}
		}
		/// <summary>
		/// Inicializa un nuevo kc por defecto
		/// </summary>
		protected KcMesGeneral(SerializationInfo info, StreamingContext context)
		{
		}
		/// <summary>
		/// Guarda el kc en el stream info para serializar
		/// </summary>
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)] //se serializa el error
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Every month is stored under its own key, Kc1 to Kc12, with the identifying relation
			// and the base class dates and error after them.
			info.AddValue("Kc1",A_kc1);
			info.AddValue("Kc2",A_kc2);
			info.AddValue("Kc3",A_kc3);
			info.AddValue("Kc4",A_kc4);
			info.AddValue("Kc5",A_kc5);
			info.AddValue("Kc6",A_kc6);
			info.AddValue("Kc7",A_kc7);
			info.AddValue("Kc8",A_kc8);
			info.AddValue("Kc9",A_kc9);
			info.AddValue("Kc10",A_kc10);
			info.AddValue("Kc11",A_kc11);
			info.AddValue("Kc12",A_kc12);
			info.AddValue("Id",A_Id);
			info.AddValue("Cultivo",A_obj_Cultivo);
			info.AddValue("TipoCalculo",A_obj_TipoCalculo);
			info.AddValue("ZonaRegadio",A_obj_ZonaRegadio);
			//parámetros de clases extendidas
			info.AddValue("Fecha1",A_fecha1);
			info.AddValue("Fecha2",A_fecha2);
			info.AddValue("Fecha3",A_fecha3);
			info.AddValue("Fecha4",A_fecha4);
			info.AddValue("Fecha5",A_fecha5);
			info.AddValue("Error",err);
		}
		/// <summary>
		/// Comprueba si existe un kc mensual general con la condicion dada
		/// </summary>
		/// <param name="where">La condicion que han de cumplir los kc</param>
		/// <returns>true si existe un kc mensual con todos los parametros del filtro
		/// false si no es asi</returns>
		private bool ExisteKcMesGeneralByWhere(string where)
		{
			database.SetSelect("id_rel_zona_regadio_cultivo");
			database.SetFrom("kc_mes_general","","");
			database.SetWhere(where);
			// Database errors are copied into this object's error list even when the query
			// succeeds, so callers should inspect err after a false result.
			bool result=Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());
			return result;
		}
		/// <summary>
		/// Comprueba si existe un kc mensual general con el id dado
		/// </summary>
		/// <param name="id">identificador de la fila a buscar en kc_mes_general</param>
		/// <returns>true si existe el kc mensual general en kc_mes_general
		/// false si no es asi o el id es null</returns>
		private bool ExisteKcMesGeneral(Nullable<int> id)
		{
			// A null id is never looked up and counts as not existing, so saving a record without
			// id always takes the insert path.
			if(id!=null)
				return ExisteKcMesGeneralByWhere("id_rel_zona_regadio_cultivo = '"+id+"'");
			else
				return false;
		}
		/// <summary>
		/// Guarda el Kc general mensual identificado por A_Id. Y con toda la informacion de la instancia actual:
		/// Identificador, cultivo, tipo de calculo, zona de riego, fecha1, Fecha2, Fecha3, Fecha4, Fecha5, kc1, kc2,
		/// kc3, kc4, kc5, kc6, kc7, kc8, kc9, kc10, kc11, kc12, todo ello sobrescribiendo en caso
		/// de existir otro kc ya guardado con la misma informacion
		/// </summary>
		/// <returns>
		/// true si se ha podido guardar en base de datos lo almacenado en este kc_mes_general
		/// false si no se ha podido guardar la relacion o el kc en la base de datos
		/// </returns>
		public bool SaveKcMesGeneral()
		{
			// The base relation row is saved first because kc_mes_general rows are keyed by its
			// id_rel_zona_regadio_cultivo; if that save fails nothing is written to
			// kc_mes_general.
			bool result=SaveRelZonaRegadioCultivo();
			if(!result)
			{
				err.SetCodigo("KcMesGeneral-SaveKcMesGeneral-1");
				return false;
			}
			// Existence decides between insert and update, so saving the same record twice updates
			// the row rather than inserting a duplicate key.
			result=ExisteKcMesGeneral(A_Id);
			if(!result)
			{
				database.SetInsert("kc_mes_general");
				database.SetInsertCampos("id_rel_zona_regadio_cultivo, kc1, kc2, kc3, kc4, kc5, kc6, kc7, kc8, kc9, kc10, kc11, kc12");
				// Null kc values go through DoubleToNumeric like the rest, so a month that was
				// never set is written in whatever form that conversion gives for null.
				database.SetInsertValores(A_Id+","+
										   database.DoubleToNumeric(A_kc1)+","+
										   database.DoubleToNumeric(A_kc2)+","+
										   database.DoubleToNumeric(A_kc3)+","+
										   database.DoubleToNumeric(A_kc4)+","+
										   database.DoubleToNumeric(A_kc5)+","+
										   database.DoubleToNumeric(A_kc6)+","+
										   database.DoubleToNumeric(A_kc7)+","+
										   database.DoubleToNumeric(A_kc8)+","+
										   database.DoubleToNumeric(A_kc9)+","+
										   database.DoubleToNumeric(A_kc10)+","+
										   database.DoubleToNumeric(A_kc11)+","+
										   database.DoubleToNumeric(A_kc12));
				// Only a result of -1 is treated as failure; any other count, including zero rows,
				// counts as success.
				result=(database.EjecutaInsert()!=-1);
				if(!result)
				{
				err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
			}
			else
			{
				database.SetUpdate("kc_mes_general");
				database.SetModificaciones("kc1 = "+database.DoubleToNumeric(A_kc1)+","+
											"kc2 = "+database.DoubleToNumeric(A_kc2)+","+
											"kc3 = "+database.DoubleToNumeric(A_kc3)+","+
											"kc4 = "+database.DoubleToNumeric(A_kc4)+","+
											"kc5 = "+database.DoubleToNumeric(A_kc5)+","+
											"kc6 = "+database.DoubleToNumeric(A_kc6)+","+
											"kc7 = "+database.DoubleToNumeric(A_kc7)+","+
											"kc8 = "+database.DoubleToNumeric(A_kc8)+","+
											"kc9 = "+database.DoubleToNumeric(A_kc9)+","+
											"kc10 = "+database.DoubleToNumeric(A_kc10)+","+
											"kc11 = "+database.DoubleToNumeric(A_kc11)+","+
											"kc12 = "+database.DoubleToNumeric(A_kc12));
				// The update is limited to this record's id; only the twelve kc columns are
				// rewritten, the key itself is never changed here.
				database.SetWhere("id_rel_zona_regadio_cultivo = "+A_Id);
				result=(database.EjecutaUpdate()!=-1);
				if(!result)
				{
				err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Carga el kc que cumple con la condicion dada por where, sobrescribiendo en caso de existir otro sin guardar
		/// </summary>
		/// <param name="where">cadena que especifica la condicion del select</param>
		/// <returns>true si se ha podido cargar el kc</returns>
		private bool LoadKcMesGeneralByWhere(string where)
		{
			database.SetSelect("id_rel_zona_regadio_cultivo, kc1, kc2, kc3, kc4, kc5, kc6, kc7, kc8, kc9, kc10, kc11, kc12");
			database.SetFrom("kc_mes_general","","");
			database.SetWhere(where);
			// Whatever the select returns is passed straight to the loader, so this method returns
			// true whether or not a row was actually read; callers go through
			// LoadKcMesGeneral(id), which checks existence first.
			LoadKcMesGeneral(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
			return true;
		}
		
		/// <summary>
		/// Carga el kc identificado por id_rel_zona_regadio_cultivo
		/// </summary>
		/// <param name="id">El entero que representa el id_rel_zona_regadio_cultivo de kc_mes_general</param>
		/// <returns>true si se ha podido cargar kc, false si no (id=null o no existe en la bd</returns>
		public bool LoadKcMesGeneral(Nullable<int> id)
		{
			if(id!=null)
			{
				// Checking existence first lets a missing id report its own error code instead of
				// failing while reading an empty result.
				if(ExisteKcMesGeneral(id))
					return LoadKcMesGeneralByWhere("id_rel_zona_regadio_cultivo = "+id);
				else
				{
				err.SetCodigo("KcMesGeneral-LoadKcMesGeneral-1");
					return false;
				}
			}
			else
			{
			err.SetCodigo("KcMesGeneral-LoadKcMesGeneral-2");
			return false;
			}
			
		}
		/// <summary>
		/// Carga el kc identificado por sus datos sobrescribiendo si existe el contenido nuevo en el kc
		/// </summary>
		/// <param name="datos">Tabla hash que contienen los datos a cargar en la instancia actual</param>
		/// <returns>true en cualquier caso, ya que confia en la buena información de datos, para que el lector haga
		/// comprobaciones</returns>
		public bool LoadKcMesGeneral(Hashtable datos)
		{
			// Clearing first means any kc whose column is empty stays null instead of keeping a
			// value from a previous load, and the error list is reset as well.
			CleanKcMesGeneral();//para asegurarnos de que no hay nada raro
			// The row for this record must hold an integer id_rel_zona_regadio_cultivo; int.Parse
			// throws if it is missing or not numeric, and ToString on a missing key throws before
			// any field is loaded.
			LoadRelZonaRegadioCultivo(int.Parse(datos["id_rel_zona_regadio_cultivo"].ToString()));
			// An empty column value means the kc was never set, so it is left null; any non-empty
			// text must parse as a double with the current culture or double.Parse throws.
			if(datos["kc1"].ToString().Length>0)
			{
				A_kc1=double.Parse(datos["kc1"].ToString());
			}
			if(datos["kc2"].ToString().Length>0)
			{
				A_kc2=double.Parse(datos["kc2"].ToString());
			}
			if(datos["kc3"].ToString().Length>0)
			{
				A_kc3=double.Parse(datos["kc3"].ToString());
			}
			if(datos["kc4"].ToString().Length>0)
			{
				A_kc4=double.Parse(datos["kc4"].ToString());
			}
			if(datos["kc5"].ToString().Length>0)
			{
				A_kc5=double.Parse(datos["kc5"].ToString());
			}
			if(datos["kc6"].ToString().Length>0)
			{
				A_kc6=double.Parse(datos["kc6"].ToString());
			}
			if(datos["kc7"].ToString().Length>0)
			{
				A_kc7=double.Parse(datos["kc7"].ToString());
			}
			if(datos["kc8"].ToString().Length>0)
			{
				A_kc8=double.Parse(datos["kc8"].ToString());
			}
			if(datos["kc9"].ToString().Length>0)
			{
				A_kc9=double.Parse(datos["kc9"].ToString());
			}
			if(datos["kc10"].ToString().Length>0)
			{
				A_kc10=double.Parse(datos["kc10"].ToString());
			}
			if(datos["kc11"].ToString().Length>0)
			{
				A_kc11=double.Parse(datos["kc11"].ToString());
			}
			if(datos["kc12"].ToString().Length>0)
			{
				A_kc12=double.Parse(datos["kc12"].ToString());
			}
			return true;
		}
		/// <summary>
		/// Limpia el kc reiniciando todos sus campos
		/// </summary>
		public void CleanKcMesGeneral()
		{
			CleanRelZonaRegadioCultivo();
			A_kc1=null;
			A_kc2=null;
			A_kc3=null;
			A_kc4=null;
			A_kc5=null;
			A_kc6=null;
			A_kc7=null;
			A_kc8=null;
			A_kc9=null;
			A_kc10=null;
			A_kc11=null;
			A_kc12=null;
			err.Clean();
		}
		/// <summary>
		/// Borra de la base de datos la relacion kc,cultivo
		/// </summary>
		/// <returns>true si se ha sido capaz de eliminar el kc actual,
		/// false en caso de que no exista el kc en la base de datos(no tiene sentido borrarlo por tanto)</returns>
		public bool DeleteKcMesGeneral()
		{
			// Deleting is only attempted when the row exists, so a record that was never saved
			// reports an error code instead of running a delete.
			bool result=ExisteKcMesGeneral(A_Id);
			if(result)
			{
				// The kc_mes_general row is deleted before the base relation, and the outcome of
				// both is checked.
				database.SetDelete("kc_mes_general");
				database.SetWhere("id_rel_zona_regadio_cultivo = "+A_Id);
				result=(database.EjecutaDelete()!=-1);
				if(!result)
				{
				err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
				if(!DeleteRelZonaRegadioCultivo())
				{
					err.SetCodigo("KcMesGeneral-DeleteKcMesGeneral-2");
					return false;
				}
				return true;
			}
			else
			{
			err.SetCodigo("KcMesGeneral-DeleteKcMesGeneral-1");
			return false;
			}
		}
		
		
	}
}
