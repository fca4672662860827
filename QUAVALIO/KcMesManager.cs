/*
 * Exposes a KcMes record of twelve nullable monthly Kc values plus an Id to .NET Remoting clients
 * over SOAP, forwarding each call to a KcMes held in a private field. Setters pass values through
 * and return KcMes's bool result, while getters turn the stored value into a string with
 * Utilidades.NuloToString. A typical session is to set the values and Id and then call SaveKcMes,
 * or to call LoadKcMes before reading. UpdateKcMes stands apart: it works on a fresh KcMes built
 * for that call and leaves the field untouched.
 */
using System;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
    /// <summary>
    /// The SOAP namespace here and the SoapAction on each method fix the names that remote SOAP
    /// clients must use, so renaming them breaks existing callers.
    /// </summary>
    [SoapType(XmlNamespace = "uri:KcMesManager")]
    public class KcMesManager : MarshalByRefObject
    {
        /// <summary>
        /// Created in the constructor and never replaced, so every Set, Get, Load, Save and Clean
        /// call on one manager instance reads and writes this same KcMes. Through remoting, that
        /// state lives on the server side of the proxy.
        /// </summary>
        private KcMes kc;

        /// <summary>
        /// Reports whatever error the shared KcMes recorded from its last operation, so call it
        /// right after a Set, Load or Save that returned false.
        /// </summary>
        [SoapMethod(SoapAction = "uri:KcMesManager/GetError")]
        public Error GetError()
        {
            return this.kc.GetError();
        }

        /// <summary>
        /// Each SetKcN forwards the nullable value unchanged, and the returned bool is KcMes's own
        /// answer. The twelve setters differ only in which slot they target.
        /// </summary>
        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc1")]
        public bool SetKc1(double? kc1)
        {
            return this.kc.SetKc1(kc1);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc1")]
        public string GetKc1()
        {
            // Each GetKcN returns the string form from Utilidades.NuloToString rather than a
            // double?, so remote callers receive text even for an unset value.
            return Utilidades.NuloToString(this.kc.GetKc1());
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc2")]
        public bool SetKc2(double? kc2)
        {
            return this.kc.SetKc2(kc2);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc2")]
        public string GetKc2()
        {
            return Utilidades.NuloToString(this.kc.GetKc2());
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc3")]
        public bool SetKc3(double? kc3)
        {
            return this.kc.SetKc3(kc3);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc3")]
        public string GetKc3()
        {
            return Utilidades.NuloToString(this.kc.GetKc3());
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc4")]
        public bool SetKc4(double? kc4)
        {
            return this.kc.SetKc4(kc4);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc4")]
        public string GetKc4()
        {
            return Utilidades.NuloToString(this.kc.GetKc4());
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc5")]
        public bool SetKc5(double? kc5)
        {
            return this.kc.SetKc5(kc5);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc5")]
        public string GetKc5()
        {
            return Utilidades.NuloToString(this.kc.GetKc5());
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc6")]
        public bool SetKc6(double? kc6)
        {
            return this.kc.SetKc6(kc6);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc6")]
        public string GetKc6()
        {
            return Utilidades.NuloToString(this.kc.GetKc6());
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc7")]
        public bool SetKc7(double? kc7)
        {
            return this.kc.SetKc7(kc7);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc7")]
        public string GetKc7()
        {
            return Utilidades.NuloToString(this.kc.GetKc7());
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc8")]
        public bool SetKc8(double? kc8)
        {
            return this.kc.SetKc8(kc8);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc8")]
        public string GetKc8()
        {
            return Utilidades.NuloToString(this.kc.GetKc8());
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc9")]
        public bool SetKc9(double? kc9)
        {
            return this.kc.SetKc9(kc9);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc9")]
        public string GetKc9()
        {
            return Utilidades.NuloToString(this.kc.GetKc9());
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc10")]
        public bool SetKc10(double? kc10)
        {
            return this.kc.SetKc10(kc10);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc10")]
        public string GetKc10()
        {
            return Utilidades.NuloToString(this.kc.GetKc10());
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc11")]
        public bool SetKc11(double? kc11)
        {
            return this.kc.SetKc11(kc11);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc11")]
        public string GetKc11()
        {
            return Utilidades.NuloToString(this.kc.GetKc11());
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/SetKc12")]
        public bool SetKc12(double? kc12)
        {
            return this.kc.SetKc12(kc12);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetKc12")]
        public string GetKc12()
        {
            return Utilidades.NuloToString(this.kc.GetKc12());
        }

        /// <summary>
        /// The Id set here is held in the same KcMes that SaveKcMes later persists.
        /// </summary>
        [SoapMethod(SoapAction = "uri:KcMesManager/SetId")]
        public bool SetId(int? p_Id)
        {
            return this.kc.SetId(p_Id);
        }

        [SoapMethod(SoapAction = "uri:KcMesManager/GetId")]
        public string GetId()
        {
            return Utilidades.NuloToString(this.kc.GetId());
        }

        /// <summary>
        /// Builds the single KcMes that all forwarding members share, so calls made before any Load
        /// act on an empty record.
        /// </summary>
        public KcMesManager()
        {
            kc = new KcMes();
        }

        /// <summary>
        /// Persists the current contents of the shared KcMes, so set its values first.
        /// </summary>
        [SoapMethod(SoapAction = "uri:KcMesManager/SaveKcMes")]
        public bool SaveKcMes()
        {
            return this.kc.SaveKcMes();
        }

        /// <summary>
        /// Fills the shared KcMes from the record with this id. Getters called afterwards return
        /// the loaded values.
        /// </summary>
        [SoapMethod(SoapAction = "uri:KcMesManager/LoadKcMes")]
        public bool LoadKcMes(int? id)
        {
            return this.kc.LoadKcMes(id);
        }

        /// <summary>
        /// Resets the shared KcMes so one manager instance can be reused for another record.
        /// </summary>
        [SoapMethod(SoapAction = "uri:KcMesManager/CleanKcMes")]
        public void CleanKcMes()
        {
            this.kc.CleanKcMes();
        }

        /// <summary>
        /// Updates a stored record in one call from string inputs and returns either the saved
        /// KcMes or its error, so callers must check the runtime type of the result. Both int.Parse
        /// and double.Parse throw on text they cannot parse, a null argument throws when its Length
        /// is read, and double.Parse reads decimals by the current culture.
        /// </summary>
        [SoapMethod(SoapAction = "uri:KcMesManager/UpdateKcMes")]
        public object UpdateKcMes(string id, string kc1, string kc2, string kc3, string kc4, string kc5, string kc6, string kc7, string kc8, string kc9, string kc10, string kc11, string kc12)
        {
            // This local shadows the field, so the update never changes the shared record that the
            // forwarding methods use.
            KcMes kc = new KcMes();
            bool error = false;          
            // If id is "7", record 7 is loaded. If loading returns false, every assignment and the
            // save are skipped, and the method falls through to return the load error.
            if (kc.LoadKcMes(int.Parse(id)))
            {
                // The same rule repeats for all twelve values: a non-empty string such as "12.5"
                // becomes 12.5, and an empty string becomes 0.0 rather than null.
                if (kc1.Length > 0)
                {
                    kc.SetKc1((double?)double.Parse(kc1));
                }
                else
                {
                    // An empty field is stored as zero, so a cleared value reads back as 0 instead
                    // of as missing.
                    kc.SetKc1((double?)0.0);
                }
                if (kc2.Length > 0)
                {
                    kc.SetKc2((double?)double.Parse(kc2));
                }
                else
                {
                    kc.SetKc2((double?)0.0);
                }
                if (kc3.Length > 0)
                {
                    kc.SetKc3((double?)double.Parse(kc3));
                }
                else
                {
                    kc.SetKc3((double?)0.0);
                }
                if (kc4.Length > 0)
                {
                    kc.SetKc4((double?)double.Parse(kc4));
                }
                else
                {
                    kc.SetKc4((double?)0.0);
                }
                if (kc5.Length > 0)
                {
                    kc.SetKc5((double?)double.Parse(kc5));
                }
                else
                {
                    kc.SetKc5((double?)0.0);
                }
                if (kc6.Length > 0)
                {
                    kc.SetKc6((double?)double.Parse(kc6));
                }
                else
                {
                    kc.SetKc6((double?)0.0);
                }
                if (kc7.Length > 0)
                {
                    kc.SetKc7((double?)double.Parse(kc7));
                }
                else
                {
                    kc.SetKc7((double?)0.0);
                }
                if (kc8.Length > 0)
                {
                    kc.SetKc8((double?)double.Parse(kc8));
                }
                else
                {
                    kc.SetKc8((double?)0.0);
                }
                if (kc9.Length > 0)
                {
                    kc.SetKc9((double?)double.Parse(kc9));
                }
                else
                {
                    kc.SetKc9((double?)0.0);
                }
                if (kc10.Length > 0)
                {
                    kc.SetKc10((double?)double.Parse(kc10));
                }
                else
                {
                    kc.SetKc10((double?)0.0);
                }
                if (kc11.Length > 0)
                {
                    kc.SetKc11((double?)double.Parse(kc11));
                }
                else
                {
                    kc.SetKc11((double?)0.0);
                }
                if (kc12.Length > 0)
                {
                    kc.SetKc12((double?)double.Parse(kc12));
                }
                else
                {
                    kc.SetKc12((double?)0.0);
                }

                // The variable holds SaveKcMes's result, and a true result means the save
                // succeeded.
                error = kc.SaveKcMes();
                if (error)
                {
                    // On success the whole KcMes is returned, so a remote client receives the
                    // updated record.
                    return kc;
                }
            }
            // Reached when the load or the save returns false. The method then returns the Error
            // that this local KcMes recorded, not the error held by the shared field.
            return kc.GetError();
        }
    }
}
