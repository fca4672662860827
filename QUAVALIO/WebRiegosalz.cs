using System;
using System.Collections.Generic;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using MathParserNet;

namespace QUAVALIO
{
    public class WebRiegosalz : CapaNegocioBase
    {
        // Inicializo el logger
        private static readonly ILog _logger = LogManager.GetLogger("WebRiegosalz");

        #region Constructor

        public WebRiegosalz()
        {
        }



        #endregion Constructor


        /// <summary>
        /// Metodo para grabar las concesiones recibidas de webriegosalz 
        /// </summary>
        /// <returns></returns>
        public string grabarConcesionesWeb(String dataJSON)
        {
            //Variable para controlar elementos insertados y no insertados
            String resultado = "";
            //Variable para contabilizar los elementos insertados.
            int nInsertados = 0;
            int noInsertados = 0;
            //Se hace el parse del JSON
            dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(dataJSON);

            _logger.Debug("Lista de concesiones con numero elementos " + jsonObj.ToString());

            // The JSON dates are parsed with an English culture so their format does not depend on
            // the server culture. They are later saved through ToShortDateString, which does use
            // the server culture.
            IFormatProvider culture = new System.Globalization.CultureInfo("en-US", true);

            ConcesionManager concesMangager = new ConcesionManager();

            //Concesiones descargadas de Web 
            foreach (var concesion in jsonObj["lstConcesiones"])
            {

                //Día de inicio de la Petición - caudal concedido
                DateTime inicioPeticion = DateTime.Parse((string)concesion.fecha_inicio_uso, culture);
                //Día de fin de la Peticion - consumo concedido
                DateTime finPeticion = DateTime.Parse((string)concesion.fecha_fin_uso, culture); ;
                //Observaciones
                String observaciones = "";
                // observaciones, numero_vale and servicio_riego are optional in the JSON and fall
                // back to an empty string or false. fecha_inicio_uso, fecha_fin_uso and fecha are
                // required, and a missing one makes the parse throw.
                if (concesion.observaciones != null)
                {
                    _logger.Debug("es distinto de null " + concesion.observaciones);
                    observaciones = (string)concesion.observaciones;
                }
                DateTime fechaInicioSolicitud = DateTime.Parse((string)concesion.fecha, culture);
                //Numero de Vale
                string numeroVale = "";
                if (concesion.numero_vale != null)
                {
                    numeroVale = (string)concesion.numero_vale;
                }
                //Sevicio Riego
                Boolean servicioRiego = false;
                if (concesion.servicio_riego != null)
                {
                    servicioRiego = (Boolean)concesion.servicio_riego;
                }

                String usos = "";
                String valorUso = "";

                int id_UsoSAT = 0;

                //Usos de la concesion 
                foreach (var uso in concesion.usos)
                {
                    // This builds a comma-separated list of use ids, for example "3,7". It serves
                    // as part of the duplicate key. id_UsoSAT ends up holding the id of the last
                    // use.
                    usos = usos + valorUso + (string)uso.id_uso;
                    valorUso = ",";
                    id_UsoSAT = (int)uso.id_uso;
                }

                _logger.Debug("Usos concesion " + usos);

                //miro que no hay ya una concesion con esos datos
                if (!(concesMangager.ExisteConcesionUsuario(usos, (string)concesion.hora_inicio_uso, (string)concesion.hora_fin_uso, inicioPeticion.ToShortDateString(), finPeticion.ToShortDateString())))
                {
                    UsuarioManager _userManager = new UsuarioManager();

                    //Caudal concedido para el hidrante 
                    double caudalConcedido = (double)concesion.caudal_concedido;
                    //Consumo concedido para el total de la concesión
                    int consumoConcedido = (int)concesion.consumo_concedido;
                    //Horas de inicio y fin de uso
                    String hora_inicio_uso = (string)concesion.hora_inicio_uso;
                    String hora_fin_uso = (string)concesion.hora_fin_uso;

                    //Recupero el dato servicio de riego desde la tabla usoSat por el id_uso recuperado del JSON
                    servicioRiego = _userManager.GetServicioRiegoByUso(id_UsoSAT);

                    //Grabo los datos de la concesion
                    Concesion nuevaConcesion = (Concesion)concesMangager.SaveConcesion(caudalConcedido, consumoConcedido, hora_inicio_uso, hora_fin_uso, inicioPeticion.ToShortDateString(), finPeticion.ToShortDateString(), observaciones, fechaInicioSolicitud.ToShortDateString(), numeroVale, servicioRiego);
                    _logger.Debug("Concesion grabada " + nuevaConcesion.GetId().ToString());
                    int usosSize = (int)concesion.usos.Count;
                    int posicion = 1;

                    Int32? transaccion_metadatos = nuevaConcesion.GetId();
                    Int32? id_volumenes = nuevaConcesion.GetNumTransaccion();

                    //Una vez hecho el insert de la concesion grabo los datos del Uso Horario
                    foreach (var usoHorario in concesion.usos)
                    {
                        // The last use in the list goes through SaveUltimoUsoPorConcesion and
                        // every earlier one through SaveUsoPorConcesion. With a single use,
                        // posicion starts at 1 and equals the count, so that use is saved as the
                        // last one.
                        if (posicion == usosSize)
                        {
                            concesMangager.SaveUltimoUsoPorConcesion((int)usoHorario.dias_uso, (double)usoHorario.horas_uso, (double)usoHorario.consumo_total, (int)usoHorario.id_uso, (int)transaccion_metadatos, (int)id_volumenes);

                        }
                        else
                        {
                            concesMangager.SaveUsoPorConcesion((int)usoHorario.dias_uso, (double)usoHorario.horas_uso, (double)usoHorario.consumo_total, (int)usoHorario.id_uso, (int)transaccion_metadatos, (int)id_volumenes);
                            posicion = posicion + 1;
                        }
                    }

                    // The header and its per-use rows are executed together only after every use
                    // has been saved. They are keyed by the concesion id and the transaction
                    // number returned by SaveConcesion.
                    concesMangager.EjecutaTransaccion((int)transaccion_metadatos, (int)id_volumenes);
                    _logger.Debug("Concesion Grabada");
                    nInsertados++;

                }
                else
                {
                    noInsertados++;
                }

            }

            resultado = resultado + "Se han grabado descargando de la web " + nInsertados.ToString() + " ";
            resultado = resultado + "\nNO Se han grabado porque existia una igual " + noInsertados.ToString();

            return resultado;
        }

        /// <summary>
        /// Obtener el Hidrante por Id de la Concesion
        /// </summary>
        /// <param name="idConcesion"></param>
        /// <returns></returns>
        public PuntoHidrante getHidranteConcesion(int idConcesion)
        {
            ConcesionManager concesionManager = new ConcesionManager();
            PuntoHidrante ptoHidrante= (PuntoHidrante) concesionManager.GetHidranteByConcesion(idConcesion);
            return ptoHidrante;
        }
        /// <summary>
        /// Método para calcular el Caudal Medio
        /// </summary>
        /// <returns></returns>
        public double getCaudalMedio(String response, PuntoHidrante ptoHidrante, String fechaInicioUso, String fechaFinUso, String horaInicio, String horaFin)
        {
            double caudal = 0.0;
            FormulaManager formulaManager = new FormulaManager();
            //Me recupero la Formula
            Formula formula = (Formula) formulaManager.LoadFormulaByHidrante((long)ptoHidrante.GetId());

            //Compruebo la existencia de la Fórmula
            string vacio = formula.GetStringFormula();
            int valor = vacio.Length;
            _logger.Debug("--------------------------------------------------------------------------------------");
            _logger.Debug("Longitud GetStringFormula ----------- " + formula.GetStringFormula().Length);
            _logger.Debug("Formula " + formula.GetStringFormula() + "\n");
            _logger.Debug("Formula " + formula.ToString() + "\n");
            _logger.Debug("--------------------------------------------------------------------------------------");
            //Primero hago un parce de la fecha inicio y fin
            if (valor > 0 && response.Length>0)
            {
                DateTime fechaInicio = DateTime.Parse(fechaInicioUso);
                DateTime fechaFin = DateTime.Parse(fechaFinUso);
                //Adjuntamos a la parte de fecha la hora
                fechaInicio = fechaInicio.Date + TimeSpan.Parse(horaInicio);
                fechaFin = fechaFin.Date + TimeSpan.Parse(horaFin);
                _logger.Debug("Valor de Fecha Inicio " + fechaInicio.ToString() + " y Fecha Fin " + fechaFin.ToString());

                dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(response);
                _logger.Debug("Lista de concesiones con numero elementos " + jsonObj.ToString());

                //Guarda la fecha con sus medidas
                SortedList<DateTime, double> listMeasures = new SortedList<DateTime, double>();
                Parser parser = new Parser();
                foreach (var elemento in jsonObj)
                {
                    //Fecha del objeto
                    DateTime fecha = elemento.fecha;
                    //Valor del objeto
                    double valorNivel = (double)elemento.valor;

                    //Compruebo que las fechas entran en el rango
                    if (fecha.CompareTo(fechaInicio) >=0 && fecha.CompareTo(fechaFin) <=0)
                    {
                        _logger.Debug("--------------------------------------------------------------------------------------");
                        _logger.Debug("Formula " + vacio + "\n");
                        //Pasamos el Nivel a la fórmula  
                        var valorx = vacio.Replace("NIVEL", valorNivel.ToString());
                        valorx = valorx.Replace(",", "."); // De la forma que sea asegura que utilizas como separador el punto y no la coma
                        //Ejecutamos la formula con el nuevo valor
                        double resultado = parser.SimplifyDouble(valorx);

                        // SortedList.Add throws if two readings inside the window share the same
                        // date and time, so one repeated timestamp aborts the whole calculation.
                        listMeasures.Add(fecha, resultado);

                        _logger.Debug("fecha " + fecha.ToShortDateString() + " - " + fecha.ToShortTimeString());
                        _logger.Debug("valor Nivel " + valorNivel.ToString());
                        _logger.Debug("valor Caudal" + resultado.ToString());
                        _logger.Debug("--------------------------------------------------------------------------------------");
                    }
                }
                //Una vez he pasado las medidas de Nivel a Caudal
                //Paso aun array las medidas y las ordeno de menor a mayor
                double[] medidas = new double[listMeasures.Count];
                int posicion = 0;
                _logger.Debug("Paso los valores a un array y lo ordeno  ");
                foreach (KeyValuePair<DateTime, double> par in listMeasures)
                {
                    double valorCaudal = par.Value;
                    medidas[posicion] = valorCaudal;
                    _logger.Debug("caudal  " + valorCaudal.ToString()+" -- "+medidas[posicion].ToString());
                    posicion++;
                }
                //Ordeno el array de caudales
                Array.Sort(medidas);
                _logger.Debug("Array ordenado  ");
                //Recorro el array sumando los caudales para obtener la media aritmética
                double suma = 0.0;
                double count = 0.0;
                for (int i = 0; i < medidas.Length; i++)
                {
                    suma = suma + medidas[i];
                    count = count + 1.0;
                    _logger.Debug("caudal a usar " + medidas[i].ToString());
                }
                //Cuando la suma de los valores sea 0.0 la media será 0.0
                if (suma > 0.0 && count > 0.0)
                {
                    _logger.Debug("Media Aritmética " + suma.ToString() + " -- " + count.ToString());
                    caudal = suma / count;
                }
                else
                {
                    caudal = 0.0;
                    _logger.Debug("Valor 0 ");
                }
            }
            _logger.Debug("valor que se devuelve de caudal" + caudal.ToString());
            return caudal;

        }
        /// <summary>
        /// Método para calcular el volumen acumulado
        /// </summary>
        /// <param name="response"></param>
        /// <param name="ptoHidrante"></param>
        /// <param name="concesion"></param>
        /// <returns></returns>
        public double recuperarVolumenAcumulado(String response, PuntoHidrante ptoHidrante, Concesion concesion)
        {
            double volumen = 0.0;
            FormulaManager formulaManager = new FormulaManager();
            //Me recupero la Formula
            Formula formula = (Formula)formulaManager.LoadFormulaByHidrante((long)ptoHidrante.GetId());

            //Compruebo la existencia de la Fórmula
            string vacio = formula.GetStringFormula();
            int valor = vacio.Length;
            _logger.Debug("--------------------------------------------------------------------------------------");
            _logger.Debug("Longitud GetStringFormula ----------- " + formula.GetStringFormula().Length);
            _logger.Debug("Formula " + formula.GetStringFormula() + "\n");
            _logger.Debug("Formula " + formula.ToString() + "\n");
            _logger.Debug("--------------------------------------------------------------------------------------");
            //Primero hago un parce de la fecha inicio y fin
            if (valor > 0){

                DateTime fechaInicio = DateTime.Parse(concesion.GetFechaInicioUso());
                DateTime fechaFin = DateTime.Parse(concesion.GetFechaFinUso());

                //Adjuntamos a la parte de fecha la hora
                fechaInicio = fechaInicio.Date + concesion.GetHoraInicioUso();
                fechaFin = fechaFin.Date + concesion.GetHoraFinUso();

                dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(response);
                _logger.Debug("Lista de concesiones con numero elementos " + jsonObj.ToString());

                ConcesionManager concesManager=new ConcesionManager();
                //Guarda la fecha con sus medidas
                SortedList<DateTime, double> listMeasures = new SortedList<DateTime, double>();
                Parser parser = new Parser();
                foreach (var elemento in jsonObj)
                {
                    //Fecha del objeto
                    DateTime fecha = elemento.fecha;
                    //Valor del objeto
                    double valorNivel=(double)elemento.valor;

                    //Compruebo que las fechas entran en el rango
                    if (fecha.CompareTo(fechaInicio) >= 0 && fecha.CompareTo(fechaFin) <= 0)
                    {
                        _logger.Debug("--------------------------------------------------------------------------------------");
                        _logger.Debug("Formula " + vacio + "\n");
                        //Pasamos el Nivel a la fórmula  
                        var valorx = vacio.Replace("NIVEL", valorNivel.ToString());
                        valorx = valorx.Replace(",", "."); // De la forma que sea asegura que utilizas como separador el punto y no la coma
                        //Ejecutamos la formula con el nuevo valor
                        double resultado = parser.SimplifyDouble(valorx);

                        // Each result is divided by 1000 before it is stored, so the trapezoid sum
                        // below is built on that scaled flow. A SortedList keyed by the reading
                        // date throws on a second reading with the same timestamp inside the
                        // window.
                        listMeasures.Add(fecha, resultado / 1000);

                        _logger.Debug("fecha " + fecha.ToShortDateString() + " - " + fecha.ToShortTimeString());
                        _logger.Debug("valor Nivel " + valorNivel.ToString());
                        _logger.Debug("valor Caudal" + resultado.ToString());
                        _logger.Debug("--------------------------------------------------------------------------------------");
                    }
                }
                //Una vez he pasado las medidas de Nivel a Caudal
                DateTime fechaIzquierda = new DateTime(1970,1,1);
                DateTime fechaDerecha = new DateTime(1970,1,1);
                double valorIzquierda = -100;
                double valorDerecha = -100;
                foreach (KeyValuePair<DateTime, double> par in listMeasures)
                {
                    _logger.Debug("Bucle para calcular el Volumen Acumulado  ");
                    fechaIzquierda = par.Key;
                    valorIzquierda = (double)par.Value;

                    //Miro a ver si hay dos valores ya para calcular el promedio
                    _logger.Debug("Compruebo que hay dos valores para calcular promedio ");
                    // The -100 starting value acts as a marker meaning no earlier point exists
                    // yet, so the first reading only seeds the pair. A stored value below zero
                    // also stops the next interval from being added.
                    if (valorDerecha >=0)
                    {
                        //Calculo el promedio
                        //Calculo el total de segundos entre valorIzquierda y valorDerecha
                        TimeSpan segundosTiempo = fechaIzquierda - fechaDerecha;
                        // The cast to int keeps only whole seconds. Because the list is sorted by
                        // date, each interval is zero or positive.
                        int segundosIntervalo = (int)segundosTiempo.TotalSeconds;
                        //Calculo el promedio de los volumenes
                        double volumenPromedio = (valorIzquierda + valorDerecha) / 2;
                        //Calculo el volumen aculumado hasta la fecha
                        volumen = volumen + (volumenPromedio * segundosIntervalo);

                        _logger.Debug("valores  " + valorIzquierda.ToString()+" "+valorDerecha.ToString());
                        _logger.Debug("valor Medio " + volumenPromedio.ToString());
                        _logger.Debug("valor Acumulado " + volumen.ToString());
                    }

                    //asigno el valor actual al segundo valor
                    _logger.Debug("Asigno el valor actual al segundo valor  ");
                    valorDerecha = valorIzquierda;
                    fechaDerecha = fechaIzquierda;
                }
            }
             _logger.Debug("valor Acumulado Total" + volumen.ToString());
            return volumen;

        }

    }

}
