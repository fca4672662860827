/*
 * Holds one record's five nullable kc values, plus size and decimal limits shared by all
 * instances, read once from an XML file on first construction and checked by every kc setter.
 */
using System;
namespace QUAVALIO
{
	public partial class KcFaoGeneral : RelZonaRegadioCultivo
	{
        //Valores de la tabla kc_fao_general
        private System.Nullable<double> A_kc1;
        /// <summary>
        /// Each kc value stays null until a setter accepts it or a loaded row has a non-empty
        /// column.
        /// </summary>
        private System.Nullable<double> A_kc2;
        private System.Nullable<double> A_kc3;
        private System.Nullable<double> A_kc4;
        private System.Nullable<double> A_kc5;

        //Parametros conocidos del xml
        static System.Nullable<int> A_kc_tamanyo = new System.Nullable<int> ();
        //kc_pDecimal
        static System.Nullable<int> A_kc_pDecimal = new System.Nullable<int> ();

        //variables comunes
        private static bool check_init = false;

	}
}
