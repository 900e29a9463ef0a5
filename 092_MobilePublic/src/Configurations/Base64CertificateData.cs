/*
 * Certificate content held as a Base64 string, in a property that carries localised name and
 * description keys.
 */
using System.Runtime.Serialization;
using System.Reflection;

namespace Mobile.Public.Configurations {
	[DataContract]
	public class Base64CertificateData : GlobalizedObject {
		public Base64CertificateData() {
		}
		/// <summary>
		/// Hands the given assembly to the inherited SetResourceAssembly.
		/// </summary>
		public Base64CertificateData(Assembly resourceAssembly) {
			this.SetResourceAssembly(resourceAssembly);
		}

		[DataMember, GlobalizedProperty("Base64CertificateData_Name", Description = "Base64CertificateData_Desc", Table = "DeviceConfigProperties")]
		public string Data { get; set; }
	}
}
