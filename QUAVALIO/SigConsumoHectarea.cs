using System;

namespace QUAVALIO
{
    /// <summary>
    /// Consumption per hectare of one cadastral plot, as ListaSigConsumoHectarea fills it. It is
    /// serializable because ConsultaSigManager.ConsumoHectarea returns it over remoting.
    /// </summary>
    [Serializable]
    public class SigConsumoHectarea
    {
        public double A_consumoHectarea;
        public string A_idCatastro;
    }
}
