/*
 * Holds the state of a sprinkler irrigation record: static format and range limits read once from
 * the XML configuration and shared by every instance, plus nullable per-instance values. Setters
 * check a value against these limits before storing it, and CleanRiegoAspersion resets the
 * instance values.
 */
using System.Data.OleDb;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace QUAVALIO
{
	/// <summary>
	/// Hereda de RiegoAspersionGoteo.
	/// </summary>
	public partial class RiegoAspersion : RiegoAspersionGoteo, System.Runtime.Serialization.ISerializable
	{
		#region atributosXml 
		/// <summary>
		/// Inclusive bounds; a null bound makes every lifted comparison false, so non-null values
		/// are rejected.
		/// </summary>
		private static int? A_altura_tamanyo = null;
		private static int? A_altura_pDecimal = null;
		private static int? A_altura_rInferior = null;
		private static int? A_altura_rSuperior = null;
		private static int? A_diametroBoqGrande_tamanyo = null;
		private static int? A_diametroBoqGrande_pDecimal = null;
		private static int? A_diametroBoqGrande_rInferior = null;
		private static int? A_diametroBoqGrande_rSuperior = null;
		private static int? A_diametroBoqPeque_tamanyo = null;
		private static int? A_diametroBoqPeque_pDecimal = null;
		private static int? A_diametroBoqPeque_rInferior = null;
		private static int? A_diametroBoqPeque_rSuperior = null;		
		private static int? A_caudalNominal_rInferior = null;
		private static int? A_cauldalNominal_rSuperior = null;
		private static int? A_mEntreLineas_rInferior = null;
		private static int? A_mEntreLineas_rSuperior = null;
		private static int? A_mEntreAspersores_rInferior = null;
		private static int? A_mEntreAspersores_rSuperior = null;
		private static string A_tipo_riego = "";
		/// <summary>
		/// Set after the first construction, so later instances skip re-reading the file.
		/// </summary>
		private static bool check_init = false;
		#endregion atributosXml

        #region constantes
            // CONSTANTES
        private const int filas_seleccionadas = 1;
            //REGISTROS
        private double? A_altura = null;
        /// <summary>
        /// Null means the database column was empty, kept distinct from zero.
        /// </summary>
        private double? A_diametroBoqGrande = null;
        private double? A_diametroBoqPeque = null;
        private int? A_mEntreAspersores = null;
        private int? A_mEntreLineas = null;
        private int? A_caudalNominal = null;
        /// <summary>
        /// EscribirAtributos parses these flags without checking for an empty value.
        /// </summary>
        private bool A_inyeccionFertilizante = false;
        private bool A_programador = false;
        private bool A_triangular = false;
		#endregion constantes 
	} // Fin class RiegoAspersion
}
