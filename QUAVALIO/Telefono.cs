using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using  QUAVALIO;



namespace QUAVALIO
{
    [Serializable()]
    public class Telefono : CapaNegocioBase, ISerializable
    {
        #region datos Serializables
        private String A_telefono = "";
        #endregion

        #region Serialize

        protected Telefono(SerializationInfo info, StreamingContext context)
            : 
            base()
        {
            A_telefono = info.GetString("Telefono");
            InitParameters();
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The value is stored under the key "Telefono".
            info.AddValue("Telefono", A_telefono);
        }
        #endregion

        #region datos Estaticos
        static private Dictionary<String, Int32?> A_tamanyos = new Dictionary<String, Int32?>();
        private Int32? A_telefono_tamanyo = null;

        static bool check_init = false;
        #endregion

        #region Valor del xml
        String defXmlTamanyo = "telefono";
        #endregion

        #region Constructores
        public Telefono()
        {
            
            InitParameters();
        }
        public Telefono( String defTipoTelefono )
        {
            defXmlTamanyo = defTipoTelefono;
            InitParameters();
        }

        #endregion

        #region Init metodos estaticos
        private void InitParameters()
        {
            String file_config = "Telefono_conf.xml";
            // The length is read once per XML key and cached, so each instance uses the key it was given.
            lock (A_tamanyos)
            {
                if (!A_tamanyos.TryGetValue(defXmlTamanyo, out A_telefono_tamanyo))
                {
                    A_telefono_tamanyo = Utilidades.GetVariableXml(file_config, defXmlTamanyo, "tamanyo");
                    A_tamanyos[defXmlTamanyo] = A_telefono_tamanyo;
                    
                    check_init = true;
                }
            }
            
        }
        #endregion

        #region SetTelefono
        /**
         * Entran los parámetros y se comprueba que esten bien (o que el telefono este vacío)
         * En ese caso, se guarda el telefono y se devuelve true
         * 
         * Si falla, dejamos vacío el telefono y se devuelve false
         */
        public bool SetTelefono(String telefono)
        {

            // The check runs before the empty test, so an empty number is still accepted but may
            // leave an error code set. A null number throws on Length.
            if (ComprobarTelefono(telefono) || telefono.Length == 0)
            {
                A_telefono = telefono;
                return true;
            }
            else
            {
                    // A rejected number also clears any number stored before.
                    A_telefono = "";
                    return false;
            }
        }



        #endregion

        #region ComprobarTelefono
        /*
         * Función para comprobar los parámetros
         * 
         * @return true si todo ha ido bien, false en caso contrario
         * 
         * Se encarga de comprobar que los valores son correctos, si no guarda un código de error
         */
        bool ComprobarTelefono(String telefono)
        {
            int n;
            
            //Si el tamaño es 9 o menor
            if ( A_telefono_tamanyo.Value <= 9)
            {
                // For sizes up to 9 the length must match exactly and the text must parse as
                // Int32. Nine digits always fit, since 999999999 is below 2147483647.
                if (telefono.Length == A_telefono_tamanyo.GetValueOrDefault())
                {
                    try
                    {
                        n = Int32.Parse(telefono);
                        return true;
                    }
                    catch
                    {
                        err.SetCodigo("Telefono-ComprobarTelefono-1");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("Telefono-ComprobarTelefono-2");
                    return false;
                }
            }
            //Si no.
            else
            {
                // Above 9 only a maximum length applies and digits are not checked; with size 12,
                // "12345" passes and a 13-character value fails.
                if (telefono.Length <= A_telefono_tamanyo.GetValueOrDefault())
                {
                    return true;
                }
                else
                {
                    err.SetCodigo("Telefono-ComprobarTelefono-4");
                    return false;
                }
            }
            
        }
        #endregion

        #region clean

        public void CleanTelefono()
        {
            A_telefono = "";
        }
        #endregion



    }




}
