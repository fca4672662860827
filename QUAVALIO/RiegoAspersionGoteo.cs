/*
 * Stores the data for a sprinkler or drip irrigation entry: a pumping flag, an efficiency and a
 * nominal pressure. The first constructor call reads the efficiency bounds from an XML file into
 * static fields that every instance then shares. Setters return true on success. A rejected
 * efficiency returns false and records an error code on the inherited err object. Clean resets
 * this class's fields, then the base fields, then the error.
 */
using System;

namespace QUAVALIO
{
    /// <summary>
    /// Tipo de riego localizado  por aspersión o por goteo
    /// </summary>
    public partial class RiegoAspersionGoteo : RelTipoRiegoParcela
    {
        protected bool A_bombeo;
        protected int? A_eficiencia;
        protected double? A_presionNominal;
        protected static int? A_presionNominal_tamanyo, A_presionNominal_pDecimal, A_presionNominal_rInferior, A_presionNominal_rSuperior, A_eficiencia_rInferior, A_eficiencia_rSuperior;
        /// <summary>
        /// Becomes true after the first load, so later instances reuse the static bounds without
        /// reading the XML file again.
        /// </summary>
        private static bool check_init;

        static RiegoAspersionGoteo()
        {
            A_presionNominal_tamanyo = null;
            A_presionNominal_pDecimal = null;
            A_presionNominal_rInferior = null;
            A_presionNominal_rSuperior = null;
            A_eficiencia_rInferior = null;
            A_eficiencia_rSuperior = null;
            check_init = false;
        }

        public RiegoAspersionGoteo()
        {
            this.A_bombeo = false;
            this.A_eficiencia = null;
            this.A_presionNominal = null;
            // Runs on every construction so the efficiency bounds are loaded before SetEficiencia
            // can compare against them.
            this.InitParameters();

        }


        //Cargar los datos del XML si no están cargados

        private void InitParameters()
        {
            const String nombreFichero = "RiegoAspersionGoteo_conf.xml";
            if (!check_init)
            {
                // recorremos las variables para cargar los coeficientes en la variable estática
                A_eficiencia_rInferior = Utilidades.GetVariableXml(nombreFichero, "eficiencia", "rangoInferior");
                A_eficiencia_rSuperior = Utilidades.GetVariableXml(nombreFichero, "eficiencia", "rangoSuperior");
                check_init = true;
            }
        }

  


        //***Getters**

        public bool GetBombeo() { return this.A_bombeo; }
        public int? GetEficiencia() { return this.A_eficiencia; }
        public double? GetPresionNominal() { return this.A_presionNominal; }


        //***Setters***

        public bool SetBombeo(bool bombeo)
        {
            this.A_bombeo = bombeo;
            return true;
        }

        public bool SetEficiencia(int? eficiencia)
        {
            // Lifted nullable comparisons are false when either side is null, so a null efficiency
            // or an unloaded bound rejects the value. With bounds 0 and 100, 85 is stored and 120
            // is refused.
            if((eficiencia>=A_eficiencia_rInferior) && (eficiencia<=A_eficiencia_rSuperior))
            {
            this.A_eficiencia = eficiencia;
            return true;
            }
            else
            {
                // The previous efficiency is kept when the new value is refused.
                this.err.SetCodigo("RiegoAspersionGoteo-SetEficiencia-1");
                return false;
            }

        }

        public virtual bool SetPresionNominal(double? presionNominal)
        {
            // No range check is applied, and null is accepted.
            this.A_presionNominal = presionNominal;
            return true;
        }      
    

        public void CleanRiegoAspersionGoteo()
        {
            this.A_presionNominal = null;
            this.A_eficiencia = null;
            this.A_bombeo = false;
            this.CleanRelTipoRiegoParcela();
            // Runs after the base cleanup, so any error code is also cleared.
            this.err.Clean();
        }

       
       
      }
    }
