/*
 * Exposes one KcFao record for remote SOAP calls, passing each set, load, save and clean straight
 * to a KcFao the manager owns. Getters turn stored values into strings with
 * Utilidades.NuloToString. State lives in that one object, so a caller sets values or loads a
 * record, then saves, on the same manager. UpdateKcFao instead parses string inputs into a fresh
 * KcFao and returns it, or an error, in one call.
 */
using System;
using System.Runtime.Remoting.Metadata;
namespace QUAVALIO {
	[SoapType(XmlNamespace = "uri:KcFaoManager")]
	public class KcFaoManager:System.MarshalByRefObject {
		/// <summary>
		/// Created in the constructor and shared by every Set, Get, Load, Save and Clean call, so
		/// values persist between calls on one instance.
		/// </summary>
		private KcFao kc;
		[SoapMethod(SoapAction = "uri:KcFaoManager/SetKc1")]
		public bool SetKc1(Nullable<double> kc1) {
			return kc.SetKc1(kc1);
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/GetKc1")]
		public string GetKc1() {
			return Utilidades.NuloToString(kc.GetKc1());
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/SetKc2")]
		public bool SetKc2(Nullable<double> kc2) {
			return kc.SetKc2(kc2);
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/GetKc2")]
		public string GetKc2() {
			return Utilidades.NuloToString(kc.GetKc2());
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/SetKc3")]
		public bool SetKc3(Nullable<double> kc3) {
			return kc.SetKc3(kc3);
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/GetKc3")]
		public string GetKc3() {
			return Utilidades.NuloToString(kc.GetKc3());
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/SetKc4")]
		public bool SetKc4(Nullable<double> kc4) {
			return kc.SetKc4(kc4);
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/GetKc4")]
		public string GetKc4() {
			return Utilidades.NuloToString(kc.GetKc4());
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/SetKc5")]
		public bool SetKc5(Nullable<double> kc5) {
			return kc.SetKc5(kc5);
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/GetKc5")]
		public string GetKc5() {
			return Utilidades.NuloToString(kc.GetKc5());
		}
		public KcFaoManager() {
			kc = new KcFao();
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/SaveKcFao")]
		public bool SaveKcFao() {
			return kc.SaveKcFao();
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/LoadKcFao")]
		public bool LoadKcFao(Nullable<int> id) {
			return kc.LoadKcFao(id);
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/CleanKcFao")]
		public void CleanKcFao() {
			kc.CleanKcFao();
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/SetId")]
		public bool SetId(Nullable<int> p_Id){
			return kc.SetId(p_Id);
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/GetId")]
		public string GetId(){
			return Utilidades.NuloToString(kc.GetId());
		}
		[SoapMethod(SoapAction = "uri:KcFaoManager/UpdateKcFao")]
		public object UpdateKcFao(string id, string kc1, string kc2, string kc3, string kc4, string kc5)
		{
			// A separate KcFao, not the field kc, so this update leaves the manager's own state
			// untouched.
			KcFao kcFao = new KcFao();
			// int.Parse throws on non-numeric text such as "abc"; "7" loads record 7.
			if (kcFao.LoadKcFao(int.Parse(id)))
			{
				// Empty text stores 0, not null: "" gives 0, "1.15" gives 1.15 under current
				// culture; a null string throws.
				if (kc1.Length > 0)
				{
					kcFao.SetKc1(double.Parse(kc1));
				}
				else
				{
					kcFao.SetKc1(0);
				}
				if (kc2.Length > 0)
				{
					kcFao.SetKc2(double.Parse(kc2));
				}
				else
				{
					kcFao.SetKc2(0);
				}
				if (kc3.Length > 0)
				{
					kcFao.SetKc3(double.Parse(kc3));
				}
				else
				{
					kcFao.SetKc3(0);
				}
				if (kc4.Length > 0)
				{
					kcFao.SetKc4(double.Parse(kc4));
				}
				else
				{
					kcFao.SetKc4(0);
				}
				if (kc5.Length > 0)
				{
					kcFao.SetKc5(double.Parse(kc5));
				}
				else
				{
					kcFao.SetKc5(0);
				}
				if (kcFao.SaveKcFao())
					return kcFao;
			}
			// Reached when load or save fails, so callers must check which type comes back.
			return kcFao.GetError();
		}
	}
}
