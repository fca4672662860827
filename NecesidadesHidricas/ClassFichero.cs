/*
 * Wraps one file path, set through setNombreFichero before the other calls, and offers an
 * existence check, an overwriting copy and a line-by-line read; failures come back as false or as
 * a partial list instead of exceptions.
 */
using System;
using System.IO;
using System.Collections;

namespace NecesidadesHidricas
{
    class ClassFichero
    {
        String A_nombreFichero = "";

        public ClassFichero() { }
                
        public bool Existe()
        {
            return File.Exists(A_nombreFichero); 
        }

        public bool Copiar( String rutaDestino)
        {
            try
            {
                // The third argument lets an existing destination be overwritten; any exception
                // yields false.
                File.Copy(A_nombreFichero, rutaDestino, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void setNombreFichero(String nomFichero)
        {
            A_nombreFichero = nomFichero;
        }


        public  ArrayList leerFichero()
        {
            ArrayList arrayValores = new ArrayList();
            try
            {
                using (StreamReader archivo = new StreamReader(A_nombreFichero))
                {
                    String registro;

                    while ((registro = archivo.ReadLine()) != null)
                    {
                        arrayValores.Add(registro);                       
                    }
                    
                    archivo.Close();
                }
            }

            catch (Exception)
            {

                // Lines read before the failure stay in the list, so a partial read looks like a
                // full one.
                return arrayValores;

            }

            return arrayValores;
        }

    }
}
