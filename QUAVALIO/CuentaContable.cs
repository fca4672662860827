/*
 * Stores an account code that is accepted only if its length fits a limit read once from an XML
 * configuration file and it passes a digit check; otherwise an error code is recorded. Each set
 * clears the old value and error first, so a failed set leaves an empty code.
 */
using System;
using System.Collections;
using QUAVALIO;

namespace QUAVALIO {
/// <summary>
/// Descripción breve de CuentaContable.
/// </summary>
[Serializable()]
public class CuentaContable:CapaNegocioBase, System.Runtime.Serialization.ISerializable{
    private static int? A_CuentaContable_Tamanyo;
    private static bool check_init = false;

    private void InitParameters()
    {
        // The flag is static, so the limit is read from the file once and then shared by all
        // instances.
        if (!check_init) {
        A_CuentaContable_Tamanyo = Utilidades.GetVariableXml("CuentaContable_conf.xml","CuentaContable","tamanyo");
        check_init = true;
        }
    }

    private string A_CuentaContable = "";

    private ArrayList lista_numeros = new ArrayList();

    public CuentaContable()
    {
        InitParameters();

        // The allowed characters are char values '0' to '9', used by the digit check in
        // SetCuentaContable.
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
    }

    protected CuentaContable(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
    }

    public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        info.AddValue("CuentaContable", (object)A_CuentaContable);
        info.AddValue("Error", (object)err);
    }

    //Metodos set.

    public bool SetCuentaContable(string p_CuentaContable)
    {
        CleanCuentaContable();

        // A null limit makes the lifted comparison false, so every value is rejected; with a limit
        // of 10, "12345" passes the length test.
        if (p_CuentaContable.Length <= A_CuentaContable_Tamanyo && !(Utilidades.ContieneCaracterDistinto(lista_numeros,p_CuentaContable)))
        {
            A_CuentaContable = p_CuentaContable;
            return true;
        }
        else
        {
            err.SetCodigo("CuentaContable-SetCuentaContable-1");
            return false;
        }
    }

    //Metodos get.

    public string GetCuentaContable()
    {
        return A_CuentaContable;
    }
    
    //Clean de particulares.

    public void CleanCuentaContable()
{
    A_CuentaContable="";
    err.Clean();
}
    
}
}
