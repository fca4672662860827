namespace QUAVALIO
{
    public class ListaBancosComunidad : ListaPadre
    {
        public ListaBancosComunidad()
        {
            string strSelect; // Parte select de la consulta SQL
            string strFrom; // Parte from de la consulta SQL						

            strSelect = "cuenta_contable, cuenta_corriente, digito_control, id, id_banco, id_comunidad, principal, sucursal, " +
                        "iban, sufijo";
            strFrom = "banco_comunidad";

            // Creamos el string
            SetSelect(strSelect);
            SetFrom(strFrom, "", "");

            // Protogeneracion lista, ha de especificarse en cada hijo
            const_lista.SetMetodo("LoadBancoComunidad");
            const_lista.SetClase("BancoComunidad");
            const_lista.SetLibreria("BancoComunidad.dll");
        }

        //+Función LoadBancosComunidad
        public BancoComunidad[] LoadBancosComunidad()
        {
            // Returned unchanged when there are no rows.
            BancoComunidad[] aRet = new BancoComunidad[0];
            object[] aTemp = new object[0];

            try
            {
                aTemp = const_lista.GetLista();
            }
            catch
            {
                err.SetCodigo("ListaBancosComunidad-LoadBancosComunidad-1");
                // A failed load returns null rather than an empty array, so callers can tell an
                // error apart from a community with no accounts.
                return null;
            }

            if (aTemp.Length > 0)
            {
                // Alocatamos
                aRet = new BancoComunidad[aTemp.Length];

                // Vamos apasando los Banco_Comunidades
                for (int i = 0; i < aTemp.Length; i++)
                {
                    // This cast is outside the try, so an element that is not a BancoComunidad
                    // throws instead of setting the error code.
                    aRet[i] = (BancoComunidad)aTemp[i];
                }
            }

            return aRet;
        }
        //-Función LoadBancosComunidad
    }
}
