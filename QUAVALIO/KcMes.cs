/*
 * Holds an id and twelve optional kc values, checks each value against a size and decimal-part
 * limit, and saves, loads and deletes them as one row of table kc_mes keyed by id_uso_cultivo. The
 * two limits are static: the first instance built through the public constructor reads them from
 * an XML file, and every instance's setters then share them. Saving and loading each run an
 * existence query first. Saving then picks an INSERT or an UPDATE. Loading selects the row and
 * hands it to the Hashtable overload, which clears the object before filling it. Failures return
 * false and are recorded in the inherited err object, either as a single code or as the database's
 * error list.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    [Serializable]
    public class KcMes : CapaNegocioBase, ISerializable
    {
        /// <summary>
        /// Key written to and matched against column id_uso_cultivo. SetId refuses null, but
        /// CleanKcMes and the deserializing constructor can leave it null, and then saving and
        /// deleting both fail.
        /// </summary>
        private int? A_Id;
        /// <summary>
        /// A_kc1 to A_kc12 map in order to columns kc1 to kc12. Null means no value, and a load
        /// leaves null for any column that comes back as an empty string.
        /// </summary>
        private double? A_kc1;
        private double? A_kc2;
        private double? A_kc3;
        private double? A_kc4;
        private double? A_kc5;
        private double? A_kc6;
        private double? A_kc7;
        private double? A_kc8;
        private double? A_kc9;
        private double? A_kc10;
        private double? A_kc11;
        private double? A_kc12;

        /// <summary>
        /// Shared by all instances. These stay null until InitParameters runs, so setters called
        /// before then are checked against null limits.
        /// </summary>
        private static int? A_kc_tamanyo = null;
        private static int? A_kc_pDecimal = null;
        /// <summary>
        /// Set only after both reads finish. If GetVariableXml throws, the flag stays false and the
        /// next public construction tries the file again.
        /// </summary>
        private static bool check_init = false;
	
	
        // Funcion de inicializacion
        private void InitParameters()
        {
            if (!check_init)
            {
                String file = "KcMes_conf.xml";

                // The same pair from the "kc" section of the file is used to check all twelve
                // values; no value has a limit of its own.
                A_kc_tamanyo = Utilidades.GetVariableXml(file,"kc","tamanyo");
                A_kc_pDecimal = Utilidades.GetVariableXml(file, "kc", "parteDecimal");

                check_init = true;
            }
        }
        
        //Setters y Getters
        public bool SetKc1(double? kc1)
        {
            // The value is stored only if ComprobarFormatoNumerico accepts it against the shared
            // size and decimal limits. On rejection the field keeps its previous value, so a
            // failed set never clears an existing number.
            if(Utilidades.ComprobarFormatoNumerico(kc1, A_kc_tamanyo, A_kc_pDecimal))
            {    
                A_kc1 = kc1;
                return true;
            }
            else
            {
                // The code names the setter that failed, so a caller reading err can tell which of
                // the twelve values was rejected. SetKc2 to SetKc12 follow the same pattern, each
                // with its own code.
                this.err.SetCodigo("KcMes-SetKc1-1");
                return false;
            }
        }

        /// <summary>
        /// Returns the stored value unchecked: null if it was never set, was cleared, or was empty
        /// in the loaded row.
        /// </summary>
        public double? GetKc1()
        {
            return A_kc1;
        }

        public bool SetKc2(double? kc2)
        {
            if(Utilidades.ComprobarFormatoNumerico(kc2, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc2 = kc2;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetKc2-1");
                return false;
            }
        }

        public double? GetKc2()
        {
            return A_kc2;
        }

        public bool SetKc3(double? kc3)
        {
            if(Utilidades.ComprobarFormatoNumerico(kc3, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc3 = kc3;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetKc3-1");
                return false;
            }
        }

        public double? GetKc3()
        {
            return A_kc3;
        }

        public bool SetKc4(double? kc4)
        {
            if(Utilidades.ComprobarFormatoNumerico(kc4, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc4 = kc4;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetKc4-1");
                return false;
            }
        }

        public double? GetKc4()
        {
            return A_kc4;
        }

        public bool SetKc5(double? kc5)
        {
            if(Utilidades.ComprobarFormatoNumerico(kc5, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc5 = kc5;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetKc5-1");
                return false;
            }
        }

        public double? GetKc5()
        {
            return A_kc5;
        }

        public bool SetKc6(double? kc6)
        {
            if(Utilidades.ComprobarFormatoNumerico(kc6, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc6 = kc6;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetKc6-1");
                return false;
            }
        }

        public double? GetKc6()
        {
            return A_kc6;
        }

        public bool SetKc7(double? kc7)
        {
            if(Utilidades.ComprobarFormatoNumerico(kc7, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc7 = kc7;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetKc7-1");
                return false;
            }
        }

        public double? GetKc7()
        {
            return A_kc7;
        }

        public bool SetKc8(double? kc8)
        {
            if(Utilidades.ComprobarFormatoNumerico(kc8, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc8 = kc8;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetKc8-1");
                return false;
            }
        }
        
        public double? GetKc8()
        {
            return A_kc8;
        }


        public bool SetKc9(double? kc9)
        {
            if(Utilidades.ComprobarFormatoNumerico(kc9, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc9 = kc9;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetKc9-1");
                return false;
            }
        }

        public double? GetKc9()
        {
            return A_kc9;
        }

        public bool SetKc10(double? kc10)
        {
            if(Utilidades.ComprobarFormatoNumerico(kc10, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc10 = kc10;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetKc10-1");
                return false;
            }
        }

        public double? GetKc10()
        {
            return A_kc10;
        }

        public bool SetKc11(double? kc11)
        {
            if(Utilidades.ComprobarFormatoNumerico(kc11, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc11 = kc11;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetKc11-1");
                return false;
            }
        }

        public double? GetKc11()
        {
            return A_kc11;
        }

        /// <summary>
        /// The twelfth setter uses the same shared limits as the others. Nothing ties one value to
        /// another, so any subset of the twelve may be set.
        /// </summary>
        public bool SetKc12(double? kc12)
        {
            if(Utilidades.ComprobarFormatoNumerico(kc12, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc12 = kc12;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetKc12-1");
                return false;
            }
        }

        public double? GetKc12()
        {
            return A_kc12;
        }

        public bool SetId(int? p_Id)
        {
            // Only null is refused. Whether a row with this id exists is decided later, when
            // SaveKcMes picks INSERT or UPDATE.
            if (p_Id.HasValue)
            {
                A_Id = p_Id;
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SetId-1");
                return false;
            }
        }

        public int? GetId()
        {
            return A_Id;
        }
        
	    
        /// <summary>
        /// Loads the shared limits before any setter can run on this instance.
        /// </summary>
        public KcMes()
        {
            this.InitParameters();
        }
        
        /// <summary>
        /// This constructor restores the id and the twelve kc values from info. It does not call
        /// InitParameters, so the format limits
        /// are loaded only if some other instance has already been built through the public
        /// constructor.
        /// </summary>
        protected KcMes(SerializationInfo info, StreamingContext context) 
        {
            // Each value was stored boxed by GetObjectData. A stored null unboxes to a null
            // double?, so empty fields survive the round trip. The key names must match those
            // written by GetObjectData exactly.
            A_kc1 = (double?)info.GetValue("Kc1", typeof(object));
            A_kc2 = (double?)info.GetValue("Kc2", typeof(object));
            A_kc3 = (double?)info.GetValue("Kc3", typeof(object));
            A_kc4 = (double?)info.GetValue("Kc4", typeof(object));
            A_kc5 = (double?)info.GetValue("Kc5", typeof(object));
            A_kc6 = (double?)info.GetValue("Kc6", typeof(object));
            A_kc7 = (double?)info.GetValue("Kc7", typeof(object));
            A_kc8 = (double?)info.GetValue("Kc8", typeof(object));
            A_kc9 = (double?)info.GetValue("Kc9", typeof(object));
            A_kc10 = (double?)info.GetValue("Kc10", typeof(object));
            A_kc11 = (double?)info.GetValue("Kc11", typeof(object));
            A_kc12 = (double?)info.GetValue("Kc12", typeof(object));

            A_Id = (int?)info.GetValue("Id", typeof(object));
        }
        
        //Serialización
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the keys that the protected constructor reads back. Renaming a key on only
            // one side breaks deserialization.
            info.AddValue("Kc1", A_kc1);
            info.AddValue("Kc2", A_kc2);
            info.AddValue("Kc3", A_kc3);
            info.AddValue("Kc4", A_kc4);
            info.AddValue("Kc5", A_kc5);
            info.AddValue("Kc6", A_kc6);
            info.AddValue("Kc7", A_kc7);
            info.AddValue("Kc8", A_kc8);
            info.AddValue("Kc9", A_kc9);
            info.AddValue("Kc10", A_kc10);
            info.AddValue("Kc11", A_kc11);
            info.AddValue("Kc12", A_kc12);

            info.AddValue("Id", A_Id);
            // The error object is written, but the deserializing constructor never reads "Error"
            // back.
            info.AddValue("Error", this.err);
        }
        
        //metodos privados
        private bool ExisteKcMesByWhere(string where)
        {
            // Selects only the key column. The answer comes from whether the result has any rows.
            // Database errors are merged into err whatever the outcome.
            this.database.SetSelect("id_uso_cultivo");
            this.database.SetFrom("kc_mes", "", "");
            this.database.SetWhere(where);
            bool resultado = Utilidades.TieneElementos(this.database.EjecutaSelect());
            this.err.AddListaErrores(this.database.GetError().GetLista());
            return resultado;
        }

        private bool ExisteKcMes(int? id)
        {
            if (id.HasValue)
            {
                // A null id returns false without querying. Here the id is wrapped in quotes,
                // unlike the unquoted id used by save, load and delete.
                return this.ExisteKcMesByWhere("id_uso_cultivo = '" + id + "'");
            }
            else
                return false;
        }

        //metodos
        public bool SaveKcMes()
        {
            // With id 7 and no row yet, this INSERTs 7 followed by the twelve values, in the
            // column order listed. If the row exists, it UPDATEs all twelve columns WHERE
            // id_uso_cultivo = 7. Each kc value, null included, goes through DoubleToNumeric, so
            // the SQL text depends on how that method renders a value. The id column itself is
            // never updated.
            if (this.A_Id.HasValue)
            {
                if (!this.ExisteKcMes(this.A_Id))
                {
                    this.database.SetInsert("kc_mes");
                    this.database.SetInsertCampos("id_uso_cultivo, kc1, kc2, kc3, kc4, kc5, kc6, kc7, " +
                                                    "kc8, kc9, kc10, kc11, kc12");
                    this.database.SetInsertValores(
                            this.A_Id + "," +
                            database.DoubleToNumeric(this.A_kc1) + "," +
                            database.DoubleToNumeric(this.A_kc2) + "," +
                            database.DoubleToNumeric(this.A_kc3) + "," +
                            database.DoubleToNumeric(this.A_kc4) + "," +
                            database.DoubleToNumeric(this.A_kc5) + "," +
                            database.DoubleToNumeric(this.A_kc6) + "," +
                            database.DoubleToNumeric(this.A_kc7) + "," +
                            database.DoubleToNumeric(this.A_kc8) + "," +
                            database.DoubleToNumeric(this.A_kc9) + "," +
                            database.DoubleToNumeric(this.A_kc10) + "," +
                            database.DoubleToNumeric(this.A_kc11) + "," +
                            database.DoubleToNumeric(this.A_kc12));

                    // EjecutaInsert signals failure with -1. The database's error list is then
                    // copied into err so the caller sees why.
                    if (this.database.EjecutaInsert() == -1)
                    {
                        this.err.AddListaErrores(this.database.GetError().GetLista());
                        return false;
                    }
                }
                else
                {
                    this.database.SetUpdate("kc_mes");
                    this.database.SetModificaciones("kc1 = " + database.DoubleToNumeric(this.A_kc1) +
                                                    ", kc2 = " + database.DoubleToNumeric(this.A_kc2) +
                                                    ", kc3 = " + database.DoubleToNumeric(this.A_kc3) +
                                                    ", kc4 = " + database.DoubleToNumeric(this.A_kc4) +
                                                    ", kc5 = " + database.DoubleToNumeric(this.A_kc5) +
                                                    ", kc6 = " + database.DoubleToNumeric(this.A_kc6) +
                                                    ", kc7 = " + database.DoubleToNumeric(this.A_kc7) +
                                                    ", kc8 = " + database.DoubleToNumeric(this.A_kc8) +
                                                    ", kc9 = " + database.DoubleToNumeric(this.A_kc9) +
                                                    ", kc10 = " + database.DoubleToNumeric(this.A_kc10) +
                                                    ", kc11 = " + database.DoubleToNumeric(this.A_kc11) +
                                                    ", kc12 = " + database.DoubleToNumeric(this.A_kc12));
                    this.database.SetWhere("id_uso_cultivo = " + this.A_Id);

                    if (this.database.EjecutaUpdate() == -1)
                    {
                        this.err.AddListaErrores(this.database.GetError().GetLista());
                        return false;
                    }
                }
                // Reached only after the INSERT or the UPDATE reports success.
                return true;
            }
            else
            {
                this.err.SetCodigo("KcMes-SaveKcMes-1");
                return false;
            }
        }

        private bool LoadKcMesByWhere(string where)
        {
            // The selected column names must match the keys that LoadKcMes(Hashtable) reads, or
            // that overload fails on a missing key.
            this.database.SetSelect("id_uso_cultivo, kc1, kc2, kc3, kc4, kc5, kc6, kc7, kc8, kc9, kc10, kc11, kc12");
            this.database.SetFrom("kc_mes", "", "");
            this.database.SetWhere(where);
            // The parsed row is applied before the select's errors are added. The clearing done
            // inside LoadKcMes therefore does not erase them.
            LoadKcMes(Utilidades.LeerArray(this.database.EjecutaSelect()));
            this.err.AddListaErrores(this.database.GetError().GetLista());
                    
            // Always returns true, even when the select reported errors. Callers must inspect err
            // to spot a failed read.
            return true;
        }

        public bool LoadKcMes(int? id)
        {
            if ( id.HasValue  )
            {
        
                 // Runs two queries: an existence check, then the load. A missing row gives code
                 // -1 and a null id gives code -2, and in both cases the object's fields are left
                 // untouched.
                 if ( this.ExisteKcMes(id) )
                 {
                        return this.LoadKcMesByWhere("id_uso_cultivo = " + id.ToString() );
                 }
                 else
                 {
                        this.err.SetCodigo("KcMes-LoadKcMes-1");
                        return false;
                 }       
            }
            else
            {
                 this.err.SetCodigo("KcMes-LoadKcMes-2");
                return false;
            }
        }
    
        public bool LoadKcMes(Hashtable datos)
        {
            // Clearing first ensures that a column empty in this row ends up null instead of
            // keeping a value from an earlier load. It also resets err, which discards any errors
            // collected by the existence check in the LoadKcMes(int?) path.
            this.CleanKcMes();
            // The id must be present and parse as an int; int.Parse throws on a bad value rather
            // than returning false.
            this.A_Id = int.Parse(datos["id_uso_cultivo"].ToString());
            // An empty string leaves the field null. With "kc1" = "" and "kc2" = "0.85", A_kc1
            // stays null and A_kc2 becomes 0.85. double.Parse follows the current culture's number
            // format.
            if (datos["kc1"].ToString().Length > 0)
            {
                this.A_kc1 = double.Parse(datos["kc1"].ToString());
            }
            if (datos["kc2"].ToString().Length > 0)
            {
                this.A_kc2 = double.Parse(datos["kc2"].ToString());
            }
            if (datos["kc3"].ToString().Length > 0)
            {
                this.A_kc3 = double.Parse(datos["kc3"].ToString());
            }
            if (datos["kc4"].ToString().Length > 0)
            {
                this.A_kc4 = double.Parse(datos["kc4"].ToString());
            }
            if (datos["kc5"].ToString().Length > 0)
            {
                this.A_kc5 = double.Parse(datos["kc5"].ToString());
            }
            if (datos["kc6"].ToString().Length > 0)
            {
                this.A_kc6 = double.Parse(datos["kc6"].ToString());
            }
            if (datos["kc7"].ToString().Length > 0)
            {
                this.A_kc7 = double.Parse(datos["kc7"].ToString());
            }
            if (datos["kc8"].ToString().Length > 0)
            {
                this.A_kc8 = double.Parse(datos["kc8"].ToString());
            }
            if (datos["kc9"].ToString().Length > 0)
            {
                this.A_kc9 = double.Parse(datos["kc9"].ToString());
            }
            if (datos["kc10"].ToString().Length > 0)
            {
                this.A_kc10 = double.Parse(datos["kc10"].ToString());
            }
            if (datos["kc11"].ToString().Length > 0)
            {
                this.A_kc11 = double.Parse(datos["kc11"].ToString());
            }
            if (datos["kc12"].ToString().Length > 0)
            {
                this.A_kc12 = double.Parse(datos["kc12"].ToString());
            }
            
            // Returns true on every path that does not throw. A value that cannot be parsed raises
            // an exception instead of producing false.
            return true;
        }

	public void CleanKcMes()
	{
        // Resets only this instance's id, values and error list. The static format limits stay as
        // they were loaded.
        this.A_Id = null;
        this.A_kc1 = null;
        this.A_kc2 = null;
        this.A_kc3 = null;
        this.A_kc4 = null;
        this.A_kc5 = null;
        this.A_kc6 = null;
        this.A_kc7 = null;
        this.A_kc8 = null;
        this.A_kc9 = null;
        this.A_kc10 = null;
        this.A_kc11 = null;
        this.A_kc12 = null;
        this.err.Clean();
	}

        public bool DeleteKcMes()
	{
	     // A null id makes the existence check false with no query. The delete is attempted only
	     // for a row that was found, and the error code below is set otherwise.
	     if ( this.ExisteKcMes(this.A_Id) )
	     {
     	         this.database.SetDelete("kc_mes");
	         // The id alone selects the row, so exactly the row matched by the existence check is
	         // removed.
	         this.database.SetWhere( "id_uso_cultivo = " + this.A_Id );
   	         // As with insert and update, -1 means the delete failed, and the database's errors
   	         // are copied into err.
   	         if ( this.database.EjecutaDelete() == -1 )
		 {
		    this.err.AddListaErrores(this.database.GetError().GetLista());
		    return false;
		 }
		 else
	      	    return true;
	     }
	     else
	     {
		this.err.SetCodigo("KcFao-DeleteKcMes-1");
		return false;
	     }

	}
    }
}
