/*
 * Pairs an id_catastro string with a regante string through two unvalidated read-write properties.
 */
namespace QUAVALIO
{
    public class WebRegantesParcelas
    {

        /// <summary>
        /// Both backing fields stay null until their property is assigned.
        /// </summary>
        string ic; string r;
        
        
        public string id_catastro
        {
            get { return this.ic; }
            set { this.ic = value; }
        }


        public string regante
        {
            get { return this.r; }
            set { this.r = value; }
        }
    }
}
