/*
 * Stores one row of the rel_estacion_cultivo table, which links one station to one crop and holds
 * six integer dates and six coefficients, and moves that row between memory and the database.
 * Setters fill the fields: dates are checked by Utilidades.DiaJulianoValido, and the crop and
 * station are filled by loading their own objects. SaveRelEstacionCultivo inserts when no id is
 * held and otherwise updates the row with that id. The load methods first check that the row
 * exists, then read it into a Hashtable that the Hashtable overload parses into the fields. Most
 * methods report failure by returning false and leave an error code, or the database's error list,
 * in the inherited err object.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;

namespace QUAVALIO
{
    /// <summary>
    /// Every query goes through the inherited database builder in a set-clauses-then-execute order.
    /// Errors build up in the inherited err object until CleanRelEstacionCultivo or a Hashtable
    /// load clears them.
    /// </summary>
    [Serializable]
    public class RelEstacionCultivo : CapaNegocioBase, ISerializable
    {
        /************************************ ATRIBUTOS ******************************************/

        protected int? A_Id = null;
        private int? A_numTransaccion = null;

        /// <summary>
        /// Each date stays null until it is set or loaded. When the row is written, every date is
        /// passed through Utilidades.ComprobarNulo, whether it is null or not.
        /// </summary>
        protected int? A_fecha1, A_fecha2, A_fecha3, A_fecha4, A_fecha5, A_fecha6;

        /// <summary>
        /// The coefficients are nullable and their setters do no range check. They reach SQL
        /// through database.DoubleToNumeric on both insert and update.
        /// </summary>
        protected double? A_kc_i, A_kc_m, A_kc_f;
        protected double? A_krd_ma, A_krd_mb, A_krd_f;

        /// <summary>
        /// Both objects are created up front, so Get, Load and Clean calls never meet a null
        /// reference. A crop or station counts as set only when its GetId() is non-null, and Save
        /// requires both to be set.
        /// </summary>
        protected Cultivo A_obj_Cultivo = new Cultivo();
        protected Estacion A_obj_Estacion = new Estacion();
        
        /// <summary>
        /// This field is static, so all instances share it: the first constructor call sets it to
        /// true and later calls leave it unchanged.
        /// </summary>
        private static bool check_init = false;

        /************************************ ATRIBUTOS ******************************************/

        /********************************** CONSTRUCTORES *****************************************/
        public RelEstacionCultivo()
        {
            InitParameters();
        }

        /// <summary>
        /// The runtime uses this constructor when deserializing. Its body reads nothing from info,
        /// so the object keeps only the field initializers: empty Cultivo and Estacion objects and
        /// null values.
        /// </summary>
        protected RelEstacionCultivo(SerializationInfo info, StreamingContext context)
        {
        }
        /********************************** CONSTRUCTORES *****************************************/

        /************************************ MÉTODOS ********************************************/
        private void InitParameters()
        {
            if (check_init == false)
            {
                check_init = true;
            }
        }

        /// <summary>
        /// The id, the crop's id, the six dates, the six coefficients and err are written under
        /// fixed key names. The station is not written.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", A_Id);
            info.AddValue("IdCultivo", A_obj_Cultivo.GetId());
            info.AddValue("Fecha1", A_fecha1);
            info.AddValue("Fecha2", A_fecha2);
            info.AddValue("Fecha3", A_fecha3);
            info.AddValue("Fecha4", A_fecha4);
            info.AddValue("Fecha5", A_fecha5);
            info.AddValue("Fecha6", A_fecha6);
            info.AddValue("Kci", A_kc_i);
            info.AddValue("Kcm", A_kc_m);
            info.AddValue("Kcf", A_kc_f);
            info.AddValue("KrdMa", A_krd_ma);
            info.AddValue("KrdMb", A_krd_mb);
            info.AddValue("KrdF", A_krd_f);
            info.AddValue("Error", err);
        }

        /************************************ SETs ***********************************************/
        public bool SetId(int? id)//Perfil-SetId
        {
            // The id is stored without checking that a row exists. If no row has this id, a later
            // Save takes the update path and fails with code 2.
            A_Id = id;
            return true;
        }

        public bool SetFecha1(int? p_fecha1)//Estacion-SetFecha1
        {
            // A rejected value leaves the previous date in place and records an error code.
            // SetFecha2 to SetFecha6 follow the same pattern.
            if (Utilidades.DiaJulianoValido(p_fecha1))
            {
                A_fecha1 = p_fecha1;
                return true;
            }
            err.SetCodigo("RelZonaRegadioCultivo-SetFecha1");
            return false;
        }

        public bool SetFecha2(int? p_fecha2)//Estacion-SetFecha2
        {
            if (Utilidades.DiaJulianoValido(p_fecha2))
            {
                A_fecha2 = p_fecha2;
                return true;
            }
            err.SetCodigo("RelZonaRegadioCultivo-SetFecha2");
            return false;
        }

        public bool SetFecha3(int? p_fecha3)//Estacion-SetFecha3
        {
            if (Utilidades.DiaJulianoValido(p_fecha3))
            {
                A_fecha3 = p_fecha3;
                return true;
            }
            err.SetCodigo("RelZonaRegadioCultivo-SetFecha3");
            return false;
        }

        public bool SetFecha4(int? p_fecha4)//Estacion-SetFecha4
        {
            if (Utilidades.DiaJulianoValido(p_fecha4))
            {
                A_fecha4 = p_fecha4;
                return true;
            }
            err.SetCodigo("RelZonaRegadioCultivo-SetFecha4");
            return false;
        }

        public bool SetFecha5(int? p_fecha5)//Estacion-SetFecha5
        {
            if (Utilidades.DiaJulianoValido(p_fecha5))
            {
                A_fecha5 = p_fecha5;
                return true;
            }
            err.SetCodigo("RelZonaRegadioCultivo-SetFecha5");
            return false;
        }

        public bool SetFecha6(int? p_fecha6)//Estacion-SetFecha6
        {
            if (Utilidades.DiaJulianoValido(p_fecha6))
            {
                A_fecha6 = p_fecha6;
                return true;
            }
            err.SetCodigo("RelZonaRegadioCultivo-SetFecha6");
            return false;
        }

        /// <summary>
        /// Like the other coefficient setters, this accepts any value, including null, and always
        /// returns true.
        /// </summary>
        public bool SetKcI(double? kc_i)//RelEstacionCultivo-SetKcI
        {
           A_kc_i = kc_i;
           return true;
        }

        public bool SetKcM(double? kc_m)//RelEstacionCultivo-SetKcM
        {
            A_kc_m = kc_m;
            return true;
        }

        public bool SetKcF(double? kc_f)//RelEstacionCultivo-SetKcF
        {
            A_kc_f = kc_f;
            return true;
        }

        public bool SetKrdMa(double? krd_ma)//RelEstacionCultivo-SetKrdMa
        {
            A_krd_ma = krd_ma;
            return true;
        }

        public bool SetKrdMb(double? krd_mb)//RelEstacionCultivo-SetKrdMb
        {
            A_krd_mb = krd_mb;
            return true;
        }

        public bool SetKrdF(double? krd_f)//RelEstacionCultivo-SetKrdF
        {
            A_krd_f = krd_f;
            return true;
        }

        public bool SetCultivo(int? id_cultivo)//RelZonaRegCultCIe-SetId_cultivo
        {
            // On success the crop object holds the loaded record, and Save later writes that
            // record's id as id_cultivo.
            if (A_obj_Cultivo.LoadCultivo(id_cultivo) == true)
                return true;
            err.SetCodigo("RelZonaRegadioCultivo-SetCultivo-int?-1");
            return false;
        }

        public bool SetCultivo(string nombre_cultivo)//RelEstacionCultivo-SetId_cultivo
        {
            // This works like the id overload, except that the crop is looked up by its name.
            if (A_obj_Cultivo.LoadCultivo(nombre_cultivo) == true)
                return true;
            err.SetCodigo("RelZonaRegadioCultivo-SetCultivo-string-1");
            return false;
        }

        public bool SetIdEstacion(int? idEstacion)//RelEstacionCultivo-SetIdEstacion
        {
            // The string "id" is passed as the second argument, as the Hashtable load also does.
            // On success the station's id becomes the id_estacion that Save writes.
            if(this.A_obj_Estacion.LoadEstacion(idEstacion,"id"))
                return true;
            err.SetCodigo("RelEstacionCultivo-SetIdEstacion-1");
            return false;
        }
        /********************************** SETs ***********************************************/

        /********************************** GETs ***********************************************/
        public int? GetId()
        {
            return A_Id;
        }
        
        public int? GetFecha1()
        {
            return A_fecha1;
        }

        public int? GetFecha2()
        {
            return A_fecha2;
        }

        public int? GetFecha3()
        {
            return A_fecha3;
        }

        public int? GetFecha4()
        {
            return A_fecha4;
        }

        public int? GetFecha5()
        {
            return A_fecha5;
        }

        public int? GetFecha6()
        {
            return A_fecha6;
        }

        public double? GetKcI()
        {
            return A_kc_i;
        }

        public double? GetKcM()
        {
            return A_kc_m;
        }

        public double? GetKcF()
        {
            return A_kc_f;
        }

        public double? GetKrdMa()
        {
            return A_krd_ma;
        }

        public double? GetKrdMb()
        {
            return A_krd_mb;
        }

        public double? GetKrdF()
        {
            return A_krd_f;
        }

        public Cultivo GetCultivo()
        {
            // The crop is returned only once it has an id, from SetCultivo or a load. Otherwise
            // the method returns null and sets an error code, so callers must check for null.
            if (A_obj_Cultivo.GetId() != null)
                return A_obj_Cultivo;

            err.SetCodigo("RelZonaRegadioCultivo-GetCultivo-1");
            return null;
        }
        /********************************** GETs ***********************************************/

        /********************************** FUNCIONES ***********************************************/

        private bool ExisteRelEstacionCultivoByWhere(string where)
        {
            // Builds SELECT id FROM rel_estacion_cultivo WHERE followed by the caller's condition,
            // and treats any returned row as proof that the row exists.
            database.SetSelect("id");
            database.SetFrom("rel_estacion_cultivo", "", "");
            database.SetWhere(where);

            bool existe = Utilidades.TieneElementos(database.EjecutaSelect());

            // Database errors are merged into err whether or not rows were found. A failed query
            // therefore reads as "not found", but its errors are kept.
            err.AddListaErrores(database.GetError().GetLista());

            return existe;
        }

        private bool ExisteRelEstacionCultivo(int? id_estacion, int? id_cultivo)
        {
            // If either id is null the method returns false without running a query.
            if (id_estacion != null && id_cultivo != null)
                return ExisteRelEstacionCultivoByWhere("id_cultivo = " + id_cultivo + " and id_estacion = " + id_estacion);
            return false;
        }

        private bool ExisteRelEstacionCultivo(int? id)
        {
            // A null id returns false without a query. This is how Load and Delete reject an
            // object that has no id.
            if (id != null)
                return ExisteRelEstacionCultivoByWhere("id = '" + id + "'");
            return false;
        }

        /************************************ FUNCIONES ***********************************************/
        public bool SetNumTransaccion(int? numTransaccion)//RelEstacionCultivo-SetNumTransaccion
        {
            A_numTransaccion = numTransaccion;
            return true;
        }

        public bool SaveRelEstacionCultivo()
        {
            // The crop and the station must both be loaded first. Otherwise nothing is written and
            // error code 1 is set.
            if (A_obj_Cultivo.GetId() != null && A_obj_Estacion.GetId() != null)
            {
                // A new row is inserted only when no row already links this crop to this station.
                // For example, if crop 4 and station 7 are already linked, the insert is skipped
                // and code 3 is set.
                if (A_Id == null)
                {
                    if (ExisteRelEstacionCultivoByWhere("id_cultivo = " + A_obj_Cultivo.GetId() + " and id_estacion = " + A_obj_Estacion.GetId()) == false)
                    {
                        database.SetInsert("rel_estacion_cultivo");
                        // The column order here must match the value order built below: crop id,
                        // station id, the six dates, then the six coefficients.
                        database.SetInsertCampos("id_cultivo, id_estacion, fecha1, fecha2, fecha3, fecha4, fecha5, fecha6,kc_i, kc_m, kc_f, krd_ma, krd_mb, krd_f");
                        database.SetInsertValores(A_obj_Cultivo.GetId() + "," +
                                                  A_obj_Estacion.GetId() + "," +
                                                  Utilidades.ComprobarNulo(A_fecha1) + "," +
                                                  Utilidades.ComprobarNulo(A_fecha2) + "," +
                                                  Utilidades.ComprobarNulo(A_fecha3) + "," +
                                                  Utilidades.ComprobarNulo(A_fecha4) + "," +
                                                  Utilidades.ComprobarNulo(A_fecha5) + "," +
                                                  Utilidades.ComprobarNulo(A_fecha6) + "," +
                                                  database.DoubleToNumeric(A_kc_i) + "," +
                                                  database.DoubleToNumeric(A_kc_m) + "," +
                                                  database.DoubleToNumeric(A_kc_f) + "," +
                                                  database.DoubleToNumeric(A_krd_ma) + "," +
                                                  database.DoubleToNumeric(A_krd_mb) + "," +
                                                  database.DoubleToNumeric(A_krd_f));
                        // EjecutaInsert returns the new row's id, or -1 on failure. On failure the
                        // id is reset to null, so a later Save retries as an insert instead of
                        // updating row -1.
                        A_Id = database.EjecutaInsert();
                        if (A_Id == -1)
                        {
                            err.AddListaErrores(database.GetError().GetLista());
                            A_Id = null;
                            return false;
                        }
                        return true;
                    }
                    err.SetCodigo("RelEstacionCultivo-SaveRelEstacionCultivo-3");
                    return false;
                }
                // A held id must match an existing row, or code 2 is set. This happens, for
                // example, after SetId with an id that was never saved, or after a delete.
                if (ExisteRelEstacionCultivo(A_Id) == true)
                {
                    // The id <> clause leaves this row out of the search. So re-saving row 5 with
                    // its own unchanged pair, crop 4 and station 7, passes, because the only match
                    // is row 5 itself.
                    if (ExisteRelEstacionCultivoByWhere("id_cultivo = " + A_obj_Cultivo.GetId() + " and id_estacion = " + A_obj_Estacion.GetId() + " and id <> " + A_Id) == true)
                    {
                        err.SetCodigo("RelEstacionCultivo-SaveRelEstacionCultivo-3");
                        return false;
                    }
                    database.SetUpdate("rel_estacion_cultivo");
                    // An update rewrites every column, including the crop and station ids, so it
                    // can move the record to another pair. As on insert, a pair already held by
                    // another row is refused with error code 3.
                    database.SetModificaciones("id_cultivo = " + A_obj_Cultivo.GetId() +
                                                ", id_estacion = " + A_obj_Estacion.GetId() +
                                                ", fecha1 = " + Utilidades.ComprobarNulo(A_fecha1) +
                                                ", fecha2 = " + Utilidades.ComprobarNulo(A_fecha2) +
                                                ", fecha3 = " + Utilidades.ComprobarNulo(A_fecha3) +
                                                ", fecha4 = " + Utilidades.ComprobarNulo(A_fecha4) +
                                                ", fecha5 = " + Utilidades.ComprobarNulo(A_fecha5) +
                                                ", fecha6 = " + Utilidades.ComprobarNulo(A_fecha6) +
                                                ", kc_i = " + database.DoubleToNumeric(A_kc_i) +
                                                ", kc_m = " + database.DoubleToNumeric(A_kc_m) +
                                                ", kc_f = " + database.DoubleToNumeric(A_kc_f) +
                                                ", krd_ma = " + database.DoubleToNumeric(A_krd_ma) +
                                                ",krd_mb = " + database.DoubleToNumeric(A_krd_mb) +
                                                ", krd_f = " + database.DoubleToNumeric(A_krd_f));
                    // Only the row with this object's id is changed.
                    database.SetWhere("id = " + A_Id);
                    // -1 means the update failed: the database errors are copied into err and A_Id
                    // is kept.
                    if (database.EjecutaUpdate() == -1)
                    {
                        err.AddListaErrores(database.GetError().GetLista());
                        return false;
                    }
                    return true;
                }
                err.SetCodigo("RelEstacionCultivo-SaveRelEstacionCultivo-2");
                return false;
            }
            err.SetCodigo("RelEstacionCultivo-SaveRelEstacionCultivo-1");
            return false;
        }

        private bool LoadRelEstacionCultivoByWhere(string where)
        {
            // Every column that the Hashtable overload reads by key is selected here, so dropping
            // a column would make that overload fail.
            database.SetSelect("id, id_cultivo, id_estacion, fecha1, fecha2, fecha3, fecha4, fecha5, fecha6, kc_i, kc_m, kc_f, krd_ma, krd_mb, krd_f ");
            database.SetFrom("rel_estacion_cultivo", "", "");
            database.SetWhere(where);

            // Utilidades.LeerArray turns the query result into a Hashtable, which the Hashtable
            // overload parses after clearing this object.
            LoadRelEstacionCultivo(Utilidades.LeerArray(database.EjecutaSelect()));

            err.AddListaErrores(database.GetError().GetLista());
            // This returns true whatever the query result. The public callers check existence
            // first, and any database errors end up only in err.
            return true;
        }

        public bool LoadRelEstacionCultivo(int? id)
        {
            // A null id sets code 2 and a missing row sets code 1. In both cases the fields are
            // left unchanged, because loading only starts after the existence check.
            if (id != null)
            {
                if (ExisteRelEstacionCultivo(id) == true)
                    return LoadRelEstacionCultivoByWhere("id = " + id);
                err.SetCodigo("RelEstacionCultivo-LoadRelEstacionCultivo-int?-1");
                return false;
            }
            err.SetCodigo("RelEstacionCultivo-LoadRelEstacionCultivo-int?-2");
            return false;
        }

        public bool LoadRelEstacionCultivo(int? id_estacion, int? id_cultivo)
        {
            // This follows the id overload. A null station or crop id sets code 2, a pair with no
            // row sets code 1, and the object stays unchanged on either failure.
            if (id_estacion != null && id_cultivo != null)
            {
                if (ExisteRelEstacionCultivo(id_estacion, id_cultivo) == true)
                    return LoadRelEstacionCultivoByWhere("id_cultivo = " + id_cultivo + " and id_estacion = " + id_estacion);
                err.SetCodigo("RelEstacionCultivo-LoadRelEstacionCultivo-int?-int?-1");
                return false;
            }
            err.SetCodigo("RelEstacionCultivo-LoadRelEstacionCultivo-int?-int?-2");
            return false;
        }

        public bool LoadRelEstacionCultivo(Hashtable datos)//LoadRelEstacionCultivo-hashtable
        {
            // Clearing first means a value with empty text leaves its field null instead of
            // keeping a value from an earlier load. It also clears err.
            CleanRelEstacionCultivo();

            // The id is cast directly, so datos["id"] must hold a boxed int or null. Every other
            // field is parsed from its text.
            A_Id = (int?)datos["id"];
            // Empty text leaves the field null. Any other text goes to int.Parse or double.Parse,
            // which use the current culture and throw on text they cannot read. For example,
            // "0,85" and "0.85" read differently depending on the decimal separator.
            if (datos["fecha1"].ToString().Length > 0)
                A_fecha1 = int.Parse(datos["fecha1"].ToString());
            if (datos["fecha2"].ToString().Length > 0)
                A_fecha2 = int.Parse(datos["fecha2"].ToString());
            if (datos["fecha3"].ToString().Length > 0)
                A_fecha3 = int.Parse(datos["fecha3"].ToString());
            if (datos["fecha4"].ToString().Length > 0)
                A_fecha4 = int.Parse(datos["fecha4"].ToString());
            if (datos["fecha5"].ToString().Length > 0)
                A_fecha5 = int.Parse(datos["fecha5"].ToString());
            if (datos["fecha6"].ToString().Length > 0)
                A_fecha6 = int.Parse(datos["fecha6"].ToString());
            if (datos["kc_i"].ToString().Length > 0)
                A_kc_i = double.Parse(datos["kc_i"].ToString());
            if (datos["kc_m"].ToString().Length > 0)
                A_kc_m = double.Parse(datos["kc_m"].ToString());
            if (datos["kc_f"].ToString().Length > 0)
                A_kc_f = double.Parse(datos["kc_f"].ToString());
            if (datos["krd_ma"].ToString().Length > 0)
                A_krd_ma = double.Parse(datos["krd_ma"].ToString());
            if (datos["krd_mb"].ToString().Length > 0)
                A_krd_mb = double.Parse(datos["krd_mb"].ToString());
            if (datos["krd_f"].ToString().Length > 0)
                A_krd_f = double.Parse(datos["krd_f"].ToString());
            // The crop and station ids are parsed without an empty-text check, so both keys must
            // hold numeric text. The results of both loads are ignored, and the method returns
            // true.
            A_obj_Cultivo.LoadCultivo(int.Parse(datos["id_cultivo"].ToString()));
            A_obj_Estacion.LoadEstacion(int.Parse(datos["id_estacion"].ToString()),"id");

            return true;
        }
        
        public void CleanRelEstacionCultivo()//RelZonaRegsCult-CleanRelEstacionCultivo
        {
            // With the id null, a later Save takes the insert path.
            A_Id = null;
            A_fecha1 = null;
            A_fecha2 = null;
            A_fecha3 = null;
            A_fecha4 = null;
            A_fecha5 = null;
            A_fecha6 = null;
            A_kc_i =  null;
            A_kc_m =  null;
            A_kc_f =  null;
            A_krd_ma =  null;
            A_krd_mb =  null;
            A_krd_f =  null;
            
            // The crop and station objects are cleared in place, so Save fails with code 1 until
            // both are set again.
            A_obj_Cultivo.CleanCultivo();
            A_obj_Estacion.CleanEstacion();

            err.Clean();
        }

        public bool DeleteRelEstacionCultivo()
        {
            // A null or unknown id fails the existence check, which sets code 1 without running a
            // delete.
            if (ExisteRelEstacionCultivo(A_Id) == true)
            {
                database.SetDelete("rel_estacion_cultivo");
                database.SetWhere("id = " + A_Id);

                // -1 means the delete failed, and the database errors are copied into err.
                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
                // After a successful delete A_Id still holds the deleted id, so a later Save takes
                // the update path and fails with code 2.
                return true;
            }
            err.SetCodigo("RelEstacionCultivo-DeleteRelEstacionCultivo-1");
            return false;
        }
    }
}
