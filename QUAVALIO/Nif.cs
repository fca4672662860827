using System;

namespace QUAVALIO
{
    /// <summary>
    /// Checks a Spanish tax identifier: NIF (8 digits and letter), NIE (X/Y/Z, 7 digits and
    /// letter) or CIF (letter, 7 digits and a control digit or letter). The callers keep the
    /// text they passed; this class only says whether its check character is right.
    /// </summary>
    [Serializable]
    public class Nif
    {
        private const string LetrasNif = "TRWAGMYFPDXBNJZSQVHLCKE";
        private const string LetrasCif = "JABCDEFGHI";

        private string A_Nif = "";

        public bool SetNif(string nif)
        {
            string valor = (nif ?? "").Trim().ToUpperInvariant().Replace("-", "").Replace(" ", "");
            // An empty identifier is not checked: the record simply has none.
            if (valor.Length == 0 || Comprobar(valor))
            {
                A_Nif = valor;
                return true;
            }
            return false;
        }

        public void CleanNif()
        {
            A_Nif = "";
        }

        private static bool Comprobar(string valor)
        {
            if (valor.Length != 9)
                return false;
            char primero = valor[0];
            int pos = "XYZ".IndexOf(primero);
            if (pos >= 0 || char.IsDigit(primero))
            {
                string numero = (pos >= 0 ? pos.ToString() : primero.ToString()) + valor.Substring(1, 7);
                if (!SoloDigitos(numero))
                    return false;
                return LetrasNif[(int)(long.Parse(numero) % 23)] == valor[8];
            }
            if ("ABCDEFGHJNPQRSUVW".IndexOf(primero) < 0 || !SoloDigitos(valor.Substring(1, 7)))
                return false;
            int suma = 0;
            for (int i = 1; i <= 7; i++)
            {
                int d = valor[i] - '0';
                if (i % 2 == 1)
                {
                    d *= 2;
                    d = d / 10 + d % 10;
                }
                suma += d;
            }
            int control = (10 - suma % 10) % 10;
            char ultimo = valor[8];
            if ("PQRSNW".IndexOf(primero) >= 0)
                return ultimo == LetrasCif[control];
            if ("ABEH".IndexOf(primero) >= 0)
                return ultimo == (char)('0' + control);
            return ultimo == LetrasCif[control] || ultimo == (char)('0' + control);
        }

        private static bool SoloDigitos(string s)
        {
            foreach (char c in s)
                if (!char.IsDigit(c))
                    return false;
            return true;
        }
    }
}
