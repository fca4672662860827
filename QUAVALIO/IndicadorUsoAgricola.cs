/*
 * Computes irrigated-area, water-volume and per-area water indicators for agricultural uses, split
 * into ditch-fed and pipe-fed groups, by running sum queries through the inherited database
 * helper. LoadIndicadorUsoAgricola resets the fields, fills the two areas and two volumes from the
 * database, then derives each ratio from them. Each query method collects the helper's errors into
 * err. A query method returns false and sets an error code only when the select returns no rows.
 * GetObjectData writes the results and err for serialization.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
	{
		[SerializableAttribute()]
		public class IndicadorUsoAgricola:CapaNegocioBase, ISerializable
		{
		
			
		 	/// <summary>
		 	/// Nullable so that the ratio methods yield null if any operand becomes null; reset to
		 	/// 0.0 by CleanIndicadorUsoAgricola.
		 	/// </summary>
		 	private double? A_superficieRegadaAcequia = 0.0;

			private double? A_superficieRegadaTuberia = 0.0;
		
			private double? A_volumenRegadaAcequia = 0.0;
		
			private double? A_volumenRegadaTuberia = 0.0;
		
			private double? A_aguaValidadaAcequia = 0.0;
		
			private double? A_aguaValidadaTuberia = 0.0;
		
						
        	public IndicadorUsoAgricola()
			{
		
				
		  	}



			/// <summary>
			/// The ratio steps must run after the area and volume steps, since they divide those
			/// fields. The Set methods' return values are ignored, so this always returns true.
			/// </summary>
			public bool LoadIndicadorUsoAgricola()
			{
				this.CleanIndicadorUsoAgricola();
				this.SetSuperficieRegadaAcequia();
				this.SetSuperficieRegadaTuberia();
				this.SetVolumenAguaTuberia();
				this.SetVolumenAguaAcequia();
				this.SetAguaValidadaAcequia();
				this.SetAguaValidadaTuberia();
				return true;
			
			}
		

			public bool SetSuperficieRegadaAcequia()
			{

				// The inner select keeps distinct rows of area and use id, so a use
				// joined to several concession rows counts once.
				database.SetSelect("sum(superficie_uso_agricola)");

				// The derived table opens here and is closed by the ") as suma_total" text in the
				// where clause, so the from and where strings only form valid SQL together.
				string from = "(select distinct uso_agricola.superficie as superficie_uso_agricola, uso_agricola.id_uso";
				from += " from uso_agricola, uso, rel_concesion_uso";
			
				database.SetFrom(from, "", "");

				string where = "uso_agricola.id_uso = uso.id and rel_concesion_uso.id_uso = uso.id) as suma_total";

				database.SetWhere(where);

				ArrayList al = database.EjecutaSelect();

				this.err.AddListaErrores(database.GetError().GetLista());
			
				if (al.Count > 0)
				{
					Hashtable ht = Utilidades.LeerArray(al);
					// An empty sum value leaves the field unchanged, so it keeps 0.0 after a
					// reset.
					if(ht["sum_superficie_uso_agricola"].ToString().Length > 0)
					{
						this.A_superficieRegadaAcequia = double.Parse(ht["sum_superficie_uso_agricola"].ToString());
					}
					return true;
				}
				else
				{
					err.SetCodigo("IndicadorUsoAgricola-SetSuperficieRegadaAcequia-1");
					return false;
				}
			}

			public bool SetSuperficieRegadaTuberia()
			 {

				database.SetSelect("sum(superficie_uso_agricola)");

				// Pipe-fed area counts uses that have meter consumption rows; distinct on area and
				// use id keeps a use with many readings from adding its area more than once.
				string from = "(select distinct uso_agricola.superficie as superficie_uso_agricola, uso.id ";
				from += "from uso_agricola, uso, consumo_uso_contador ";
			
				database.SetFrom(from, "", "");

				string where = "uso_agricola.id_uso = uso.id and consumo_uso_contador.id_uso = uso.id) as suma_total";

				database.SetWhere(where);

				ArrayList al = database.EjecutaSelect();

				this.err.AddListaErrores(database.GetError().GetLista());
			
				if (al.Count > 0)
				{
					Hashtable ht = Utilidades.LeerArray(al);
					if(ht["sum_superficie_uso_agricola"].ToString().Length > 0)
					{
						this.A_superficieRegadaTuberia = double.Parse(ht["sum_superficie_uso_agricola"].ToString());
					}
					return true;
				}
				else
				{
					err.SetCodigo("IndicadorUsoAgricola-SetSuperficieRegadaTuberia-1");
					return false;
				}
			}

			public bool SetVolumenAguaAcequia()
			{

				database.SetSelect("sum(volumen_acequia)");

				// Each distinct combination of concession total, use id and area adds its total
				// once, so two concessions with the same total on one use still count separately
				// when their areas differ.
				string from = "(select distinct rel_concesion_uso.consumo_total as volumen_acequia, ";
				from += "uso_agricola.id_uso, uso_agricola.superficie as superficie_uso from uso_agricola, uso, rel_concesion_uso ";
			
				database.SetFrom(from, "", "");

				string where = "uso_agricola.id_uso = uso.id and uso.id = rel_concesion_uso.id_uso) as suma_total";

				database.SetWhere(where);

				ArrayList al = database.EjecutaSelect();

				this.err.AddListaErrores(database.GetError().GetLista());
			
				if (al.Count > 0)
				{
					Hashtable ht = Utilidades.LeerArray(al);
					if(ht["sum_volumen_acequia"].ToString().Length > 0)
					{
						this.A_volumenRegadaAcequia = double.Parse(ht["sum_volumen_acequia"].ToString());
					}
					return true;
				}
				else
				{
					err.SetCodigo("IndicadorUsoAgricola-SetVolumenAguaAcequia-1");
					return false;
				}
			}

			public bool SetVolumenAguaTuberia()
			{

				database.SetSelect("sum(volumen_tuberia)");

				// Including the consumption row id in the distinct list keeps readings with equal
				// volumes from collapsing into one.
				string from = "(select distinct consumo_uso_contador.volumen_consumo as volumen_tuberia, consumo_uso_contador.id ";
				from += "from uso_agricola, uso, consumo_uso_contador ";
			
				database.SetFrom(from, "", "");

				string where = "uso_agricola.id_uso = uso.id and uso.id = consumo_uso_contador.id_uso) as suma_total";

				database.SetWhere(where);

				ArrayList al = database.EjecutaSelect();

				this.err.AddListaErrores(database.GetError().GetLista());
			
				if (al.Count > 0)
				{
					Hashtable ht = Utilidades.LeerArray(al);
					if(ht["sum_volumen_tuberia"].ToString().Length > 0)
					{
						this.A_volumenRegadaTuberia = double.Parse(ht["sum_volumen_tuberia"].ToString());
					}
					return true;
				}
				else
				{
					err.SetCodigo("IndicadorUsoAgricola-SetAguaValidadaTuberia-1");
					return false;
				}
			}

			public bool SetAguaValidadaTuberia()
			{
				// For example, 1200 volume over 40 area gives 30. A zero area gives infinity, or
				// NaN if the volume is also zero.
				this.A_aguaValidadaTuberia = this.A_volumenRegadaTuberia / this.A_superficieRegadaTuberia;
				return true;
			}

			public bool SetAguaValidadaAcequia()
			{
				// Same per-area ratio as the pipe-fed case, using the ditch-fed area and volume.
				this.A_aguaValidadaAcequia = this.A_volumenRegadaAcequia / this.A_superficieRegadaAcequia;
				return true;
			}

		
			public void CleanIndicadorUsoAgricola()
			{
				this.A_superficieRegadaTuberia = 0.0;
				this.A_superficieRegadaAcequia = 0.0;
				this.A_aguaValidadaAcequia = 0.0;
				this.A_aguaValidadaTuberia = 0.0;
			}
		
		
		 protected IndicadorUsoAgricola(SerializationInfo info, StreamingContext context)
		 {
			
		 }
		 
		 /// <summary>
		 /// Stores the six indicator values and the error object under fixed names that a reader
		 /// must match.
		 /// </summary>
		 public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		 {
			info.AddValue("AguaValidadaAcequia",this.A_aguaValidadaAcequia);
			info.AddValue("AguaValidadaTuberia",this.A_aguaValidadaTuberia);
			info.AddValue("SuperficieRegadaAcequia",this.A_superficieRegadaAcequia);
			info.AddValue("SuperficieRegadaTuberia",this.A_superficieRegadaTuberia);
			info.AddValue("VolumenRegadaAcequia",this.A_volumenRegadaAcequia);
			info.AddValue("VolumenRegadaTuberia",this.A_volumenRegadaTuberia);
			info.AddValue("Error", this.err);
		 }
	
	}
}
