/*
 * Defines serializable customer data: each Customer constructor prints a message and creates its
 * own casa and coche. casa and coche mark their nullable int fields NonSerialized, so the
 * formatter skips them and they come back null after deserialization, because constructors are not
 * rerun. ICustomerManager declares looking up a Customer by a nullable id.
 */
using System;

namespace CustomerObject
{

 [Serializable]
 public class casa
 {

[NonSerialized]
   public System.Nullable<int> nombre;
   public casa() { nombre = 7;}
   public System.Nullable<int> devuelve () { return 7;}



 }

 [Serializable]
 public class coche
 {

[NonSerialized]
   public System.Nullable<int> nombre;
   public coche() { nombre = 7;}
   public System.Nullable<int> devuelve () { return 7;}

   [NonSerialized]
   System.Nullable<int> po;

 }


 // Una clase custimer, tiene una serie de propiedades, se muestran algunos tipos de datos que se pueden serializar.

 [Serializable]
 public class Customer
   {
     public String Apellidos;
     public String Nombre;
     public DateTime FechaNacimiento;
     public casa Casa;
     public coche Coche;
     public Customer() {Console.WriteLine("Constructor Customer: Objeto Creado");
                        Casa = new casa();
                        Coche = new coche();
                        }
     

     public System.Nullable<int> getAge()
       {
	 // If FechaNacimiento was never assigned, it holds DateTime.MinValue and that date is printed.
	 Console.WriteLine("Customer.getAge():Calculating age of {0}, born on {1}.",
	     Apellidos, FechaNacimiento.ToShortDateString());
	 
	 TimeSpan sinceBirthDay = DateTime.Today.Subtract(FechaNacimiento); 

	 return null;
       }


   }

     public interface ICustomerManager
     {
      Customer getCustomer(System.Nullable<int> id);
     }


}
