using System;
using System.Collections;

using QUAVALIO;

namespace QUAVALIO
{
    /// <summary>
    /// Exposes station–crop relations to SOAP remoting clients; deriving from MarshalByRefObject
    /// lets callers in other application domains work with an instance by reference.
    /// </summary>
    [
        System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:RelEstacionCultivoManager")
    ]
    public class RelEstacionCultivoManager : System.MarshalByRefObject
    {
        public RelEstacionCultivoManager(){}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:RelEstacionCultivoManager/LoadRelEstacionCultivoById")]
        public object LoadRelEstacionCultivoById(int idRel)
        {
			RelEstacionCultivo rel = new RelEstacionCultivo();

			if(rel.LoadRelEstacionCultivo(idRel))
				return rel;
			else
				return rel.GetError();
        }

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:RelEstacionCultivoManager/SaveRelEstacionCultivo")]
        public object SaveRelEstacionCultivo(int idCultivo, int idEstacion, int fecha1, int fecha2, int fecha3, int fecha4, int fecha5, int fecha6, double kc_i, double kc_m, double kc_f, double krd_ma, double krd_mb, double krd_f)
        {
			RelEstacionCultivo rel = new RelEstacionCultivo();
			int idRelEstacionCultivo;

			// The setters and the save are chained with &&, so the first one that fails skips
			// every later call and the method returns that error object.
			if(rel.SetFecha1(fecha1) &&
				rel.SetFecha2(fecha2) &&
				rel.SetFecha3(fecha3) &&
				rel.SetFecha4(fecha4) &&
				rel.SetFecha5(fecha5) &&
				rel.SetFecha6(fecha6) &&
				rel.SetKcI(kc_i) &&
				rel.SetKcM(kc_m) &&
				rel.SetKcF(kc_f) &&
				rel.SetKrdMa(krd_ma) &&
				rel.SetKrdMb(krd_mb) &&
				rel.SetKrdF(krd_f) &&
				rel.SetCultivo(idCultivo) &&
				rel.SetIdEstacion(idEstacion) &&
                rel.SaveRelEstacionCultivo())
			{
				idRelEstacionCultivo = rel.GetId().Value;
                // The 366 daily Kc rows for the new relation are written before the relation is
                // returned.
                CalculoKcNuevoCultivo(idRelEstacionCultivo, fecha1, fecha2, fecha3, fecha4, fecha5, fecha6, kc_i, kc_m, kc_f, krd_ma, krd_mb, krd_f);
				return rel;
			}
			else
				return rel.GetError();
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:RelEstacionCultivoManager/CalculoKcNuevoCultivo")]
        public void CalculoKcNuevoCultivo(int idRelEstacionCultivo, int fecha1, int fecha2, int fecha3, int fecha4, int fecha5, int fecha6, double kc_i, double kc_m, double kc_f, double krd_ma, double krd_mb, double krd_f)
        {
			double Kc = 0;

			// Builds a piecewise daily crop-coefficient curve over days 1 to 366, where fecha1 to
			// fecha6 are day numbers that mark the stage boundaries.
			for(int dia = 1; dia <= 366; dia++)
				{
				if (dia <= fecha1)
					{
					// When fecha1 is 1, day 1 gets kc_i instead of zero.
					if (fecha1 == 1)
						{
						Kc = kc_i;
						}
					else
						{
						Kc = 0;	// not planted yet
						}
					}
				else if (dia < fecha2)
					{
					Kc = kc_i;	// no growth yet
					}
				else if (dia < fecha3)
					{
					if (fecha3 == fecha2)
						{
						Kc = kc_i;
						}
					else
						{
						// Linear rise from kc_i to kc_m; with fecha2=100, fecha3=150, kc_i=0.3,
						// kc_m=1.1, day 125 gives 0.3 + 25*0.8/50 = 0.7.
						Kc = kc_i + (dia - fecha2) * (kc_m - kc_i) / (fecha3 - fecha2);	// calc planting-to-mid coefficient
						}
					}
				else if (dia < fecha4)
					{
					// Mid-season plateau, with kc_m scaled by krd_ma and then by krd_mb from
					// fecha4 on.
					Kc = krd_ma * kc_m;
					}
				else if (dia < fecha5)
					{
					Kc = krd_mb * kc_m;
					}
				else if (dia <= fecha6)
					{
					// With equal dates only day fecha5 reaches here, and this check avoids
					// dividing by zero.
					if (fecha6 == fecha5)
						{
						Kc = krd_mb * kc_m;
						}
					else
						{
						// With fecha5=200, fecha6=250, kc_m=1.1, kc_f=0.5, krd_f=1, day 225 gives
						// 1.1 + 25*(-0.6)/50 = 0.8.
						Kc = krd_f * (kc_m + ((dia - fecha5) * (kc_f - kc_m) / (fecha6 - fecha5)));	// calc final coefficients
						}
					}
				else
					{
					Kc = 0;	// no crop
					}

				InsertarKcCultivoNuevo(idRelEstacionCultivo, dia, Math.Round(Kc, 2));
				}
        }

		public bool InsertarKcCultivoNuevo(int idRelEstacionCultivo, int dia_juliano, double kc)
        {
			CapaNegocioBase CNB = new CapaNegocioBase();

			CNB.database.SetInsert("kc_referencia");
			CNB.database.SetInsertCampos("dia_juliano, kc, id_rel_estacion_cultivo");
			CNB.database.SetInsertValores(dia_juliano + "," + CNB.database.DoubleToNumeric(kc) + "," + idRelEstacionCultivo);
			// Only a result of -1 counts as failure, so a null id is reported as success.
			int? TempId = CNB.database.EjecutaInsert();
			if(TempId == -1)
				return false;
			
			return true;
        }

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:RelEstacionCultivoManager/GetLista")]
        public object GetLista()
        {
            CapaNegocioBase CNB = new CapaNegocioBase();
            ArrayList Lista = new ArrayList();

            // The relation and crop tables are joined through the WHERE condition, giving one row
            // per relation with its crop name.
            CNB.database.SetSelect("rel_estacion_cultivo.id, rel_estacion_cultivo.id_estacion, rel_estacion_cultivo.id_cultivo, cultivo.nombre");
            string From = "rel_estacion_cultivo, cultivo";
            CNB.database.SetFrom(From, "", "");
            CNB.database.SetWhere("rel_estacion_cultivo.id_cultivo = cultivo.id");

            Lista = CNB.database.EjecutaSelect();

            return Lista;
        }
	}
}
