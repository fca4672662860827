using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;

namespace QUAVALIO
{
    [Serializable]
    public class CodigoPostal : CapaNegocioBase, ISerializable
    {
        new static readonly ILog _logger = LogManager.GetLogger(typeof(CodigoPostal));

        private static int? A_Codigo_Tamanyo;

        private static bool check_init = false;

        private void InitParameters()
        {
            if (!check_init)
            {
                // The size is read from the configuration file only once per process and shared by
                // every instance, because check_init is static.
                A_Codigo_Tamanyo = Utilidades.GetVariableXml("CodigoPostal_conf.xml", "Codigo", "tamanyo");
                check_init = true;
            }
        }

        private String A_Codigo = "";
        private ArrayList lista_numeros = new ArrayList();

        protected CodigoPostal(SerializationInfo info, StreamingContext context)
        {

        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Codigo", A_Codigo);
            info.AddValue("Error", err);
        }

        /// <summary>
        /// Metodo que asigna el codigo al codigo postal
        /// <para>Atencion si el codigo es inferior al número de digitos del codigo postal
        /// 	<para>se asignaran ceros por la izquierda para que siempre se tenga el mismo número</para>
        /// 	<para>de digitos</para></para>
        /// </summary>
        public Boolean SetCodigo(String p_Codigo)
        {
            // p_Codigo must not be null, since Length is read first. If the configured size is
            // null, the lifted comparison is false and every code is rejected.
            if (p_Codigo.Length <= A_Codigo_Tamanyo && !Utilidades.ContieneCaracterDistinto(lista_numeros, p_Codigo))
            {
                // For example, with a size of 5, "801" gives 2 fillers and is stored as "00801".
                int? rellenos = A_Codigo_Tamanyo - p_Codigo.Length;

                // A_Codigo is only overwritten here, so a rejected code leaves the previous value
                // in place.
                A_Codigo = "";

                for (int i = 0; i < rellenos; i++)
                {
                    A_Codigo += "0";
                }

                A_Codigo += p_Codigo;

                return true;
            }
            else
            {
                // On failure only the error code is recorded and false is returned.
                err.SetCodigo("CodigoPostal-SetCodigo-1");

                return false;
            }

        }

        /// <summary>
        /// Metodo que devuelve el codigo del codigo postal
        /// </summary>
        public String GetCodigo()
        {
            return A_Codigo;
        }

        /// <summary>
        /// Constructor de la clase CodigoPostal
        /// </summary>
        public CodigoPostal() : base()
        {
            InitParameters();

            // Only these digit characters are accepted by SetCodigo.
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

        /**
         * Metodo que limpia los datos de la clase CodigoPostal
         */
        public void CleanCodigoPostal()
        {
            // The recorded error is cleared along with the code.
            A_Codigo = "";

            err.Clean();
        }
    }
}
