namespace QUAVALIO
{
	using System;
	using System.Collections;
	using System.Runtime.Serialization;

	/// <summary>
	/// Holds the parts of an account number: a Banco object for the entity, branch, control digit
	/// and account digits, plus an IBAN that is stored without checks. Setters reject bad input by
	/// recording a code in err and returning false.
	/// </summary>
	[Serializable]
	[KnownType( typeof( Error ) )]
	public class Cuenta : CapaNegocioBase
	{
		protected string A_Sucursal="";
		protected int A_Id = 0;
		protected string A_DigitoControl = "";
		protected string A_Iban = "";
		protected string A_CuentaCorriente = "";
		protected Banco A_Objeto_Banco;
		
		[NonSerialized]
		protected ArrayList lista_numeros = new ArrayList();

		/// <summary>
		/// The three sizes are static, so every instance shares them. They are read from
		/// Cuenta_conf.xml only by the first constructor that runs. If a size is null, the lifted
		/// comparison `Length &lt;= null` is false, and that setter rejects every input.
		/// </summary>
		[ NonSerialized ]
		private static bool check_init = false;
		private static int? A_DigitoControl_Tamanyo  = null;
		private static int? A_Sucursal_Tamanyo       = null;
		private static int? A_CuentaCorriente_Tamanyo = null;

		public Cuenta()
		{
			InitParameters();

			// These are the ten digit characters that each setter passes to
			// Utilidades.ContieneCaracterDistinto along with the input.
			lista_numeros.Add('0');
			lista_numeros.Add('1');
			lista_numeros.Add('2');
			lista_numeros.Add('3');
			lista_numeros.Add('4');
			lista_numeros.Add('5');
			lista_numeros.Add('6');
			lista_numeros.Add('7');
			lista_numeros.Add('8');
			lista_numeros.Add('9');

			A_Objeto_Banco = new Banco();
		}

		private void InitParameters()
		{
			if( ! check_init )
			{
				A_DigitoControl_Tamanyo   = Utilidades.GetVariableXml( "Cuenta_conf.xml",  "DigitoControl",    "tamanyo" );
				A_Sucursal_Tamanyo        = Utilidades.GetVariableXml( "Cuenta_conf.xml",  "Sucursal",         "tamanyo" );
				A_CuentaCorriente_Tamanyo = Utilidades.GetVariableXml( "Cuenta_conf.xml",  "CuentaCorriente",  "tamanyo" );

				check_init = true;
			}
		}

		/// <summary>
		/// The control digit must be set last, because SetDigitoControl checks it against
		/// CalcularDC, which reads the bank entity, branch and account already stored. The
		/// &amp;&amp; stops at the first failure, so fields set before that point keep their new
		/// values.
		/// </summary>
		public bool SaveCuenta(string banco, string sucursal, string dc, string ccc)
		{
			return  SetBanco( banco ) &&
					SetSucursal( sucursal ) &&
					SetCuentaCorriente( ccc ) &&
					SetDigitoControl( dc );
		}

		//**********************************************************************
		public bool SetSucursal(string p_Sucursal)
		{
			if( p_Sucursal.Length <= A_Sucursal_Tamanyo && !Utilidades.ContieneCaracterDistinto( lista_numeros, p_Sucursal ) )
			{
				A_Sucursal = p_Sucursal;
				return true;
			}
			else
			{
                err.SetCodigo("Cuenta-SetSucursal-1"); // Error SetSucursal
				return false;
			}
		}
		

		//**********************************************************************
		public string GetSucursal()
		{
			return A_Sucursal;
		}

		//**********************************************************************
		public bool SetBanco(string p_Banco)
		{
			if (A_Objeto_Banco.LoadBanco(p_Banco))
			{
				return true;
			}
			else
			{
                err.SetCodigo("Cuenta-SetBanco-1"); // Error SetBanco
                return false;
				
			}
			
		}

		//**********************************************************************
		public Banco GetBanco()
		{
			if (A_Objeto_Banco.GetEntidad().Length > 0)
			{
				return A_Objeto_Banco;

			}
			else
			{
                err.SetCodigo("Cuenta-GetBanco-1"); // Error GetBanco
                return null;
			}
		}

		//**********************************************************************
		public bool SetDigitoControl(string p_DigitoControl)
		{
			// CalcularDC returns "error" when the entity plus branch is not 8 characters or the
			// account is not 10. In that case this comparison fails unless the input is that same
			// text.
			if( CalcularDC().ToString() == p_DigitoControl && p_DigitoControl.Length <= A_DigitoControl_Tamanyo &&!Utilidades.ContieneCaracterDistinto(lista_numeros,p_DigitoControl))
			{
				A_DigitoControl = p_DigitoControl;
				return true;
			}
			else
			{
                err.SetCodigo("Cuenta-SetDigitoControl-1"); // Error SetDigito
                return false;
			}

		}

		//**********************************************************************
		public string GetDigitoControl()
		{
			return A_DigitoControl;
		}
		
		//**********************************************************************
		public bool SetCuentaCorriente(string p_CuentaCorriente)
		{
			if( p_CuentaCorriente.Length <= A_CuentaCorriente_Tamanyo && !Utilidades.ContieneCaracterDistinto(lista_numeros,p_CuentaCorriente))
			{
				A_CuentaCorriente = p_CuentaCorriente;
				return true;
			}
			else
			{
                err.SetCodigo("Cuenta-SetCuentaCorriente-1"); // Error SetCuentaCorriente
                return false;
			}
		}

		//**********************************************************************
		public string GetCuentaCorriente()
		{
			return A_CuentaCorriente;
		}

		//**********************************************************************
		public string GetDcAndCccWithSpaces()
		{
			string s = (A_DigitoControl + A_CuentaCorriente);
			// Inserting at 8 before 4 keeps index 8 unshifted. For example, "55" + "0123456789"
			// becomes "5501 2345 6789". The combined text needs at least 8 characters, or Insert
			// throws.
			s = s.Insert(8," ").Insert(4," ");
		
			return s;
		}

		//**********************************************************************
		public bool SetIban(string p_Iban)
		{
			A_Iban = p_Iban;
			return true;
		}
		
		//**********************************************************************
		public string GetIban()
		{
			return A_Iban;
		}

		//**********************************************************************
		protected string CalcularDC()
		{
			int[] coeficientes = { 1, 2, 4, 8, 5, 10, 9, 7, 3, 6 };
			int digitos = 0, digitosCtc=0;	

			int tmpDig;
			string tmpSt;		
			tmpSt = A_Objeto_Banco.GetEntidad() + A_Sucursal;
		
			if(tmpSt.Length==8 && A_CuentaCorriente.Length == 10)
			{
				// Position p (0-based) of the 8-character entity plus branch is weighted by
				// coeficientes[p+2], giving weights 4,8,5,10,9,7,3,6. For example, "00000001" sums
				// to 6, so the digit is 11-6=5.
				for (int i = 8; i > 0; i--)
				{
					tmpDig = Int32.Parse(tmpSt.Substring(i - 1, 1));
					digitos = digitos + coeficientes[(i + 1)] * tmpDig;
				}
				// A result of 11 (sum divisible by 11) maps to 0, and 10 maps to 1, so each part
				// stays a single digit.
				digitos = (11 - (digitos % 11));

				if (digitos == 10)
					digitos = 1;

				if (digitos == 11)
					digitos = 0;

				// The 10 account digits use the weights in order, 1 through 6 as listed. For
				// example, "0000000001" sums to 6, giving 5, so the example above yields "55".
				for (int i = 10; i > 0; i--)
				{
					tmpDig = Int32.Parse(A_CuentaCorriente.Substring(i - 1, 1));
					digitosCtc = digitosCtc + coeficientes[(i - 1)] * tmpDig;
				}
				digitosCtc = (11 - (digitosCtc % 11));

				if (digitosCtc == 10)
					digitosCtc = 1;

				if (digitosCtc == 11)
					digitosCtc = 0;

				return digitos.ToString()+digitosCtc.ToString();
			}
			
			return "error";
		}

		//**********************************************************************
		public bool CalcularDigitoControl()
        {
			// The result of the second CalcularDC call is the one stored.
			if( CalcularDC() != "error" )
            {
                A_DigitoControl = CalcularDC();
                return true;
            }
            else
            {
                err.SetCodigo("Cuenta-CalcularDigitoControl-1"); // Error DigitoControl
                return false;
            }
		}

		//**********************************************************************
		public bool ComprobarCuenta()
		{
			// A_DigitoControl is only ever set to a two-digit result. A "error" result from
			// CalcularDC therefore never matches a stored digit and makes this return false.
			if( CalcularDC() == A_DigitoControl )
				return true;
			else
				return false;
		}
	}
}
