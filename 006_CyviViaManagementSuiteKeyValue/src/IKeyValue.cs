/*
 * The COM interface of KeyValue: typed get/set by connection string, application and key, with
 * cached reads, string arrays and a delete. KeyValue implements it with ClassInterfaceType.None,
 * so these are the members COM clients see.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.KeyValue
{
	[ComVisible(true),
		InterfaceType(ComInterfaceType.InterfaceIsDual),
		Guid("6F1C2B7E-3D4A-4E58-9B61-0A7D2C5E8F13")]
	public interface IKeyValue
	{
		string CoreName { set; }
		string GetStringValueFromCache(string connectionString, string application, string key);
		string GetStringValue(string connectionString, string application, string key);
		bool SetStringValue(string connectionString, string application, string key, string val);
		int GetIntValueFromCache(string connectionString, string application, string key);
		int GetIntValue(string connectionString, string application, string key);
		bool SetIntValue(string connectionString, string application, string key, int val);
		byte[] GetByteArrayValueFromCache(string connectionString, string application, string key);
		byte[] GetByteArrayValue(string connectionString, string application, string key);
		bool SetByteArrayValue(string connectionString, string application, string key, byte[] val);
		string[] GetStringArrayValueFromCache(string connectionString, string application, string key);
		string[] GetStringArrayValue(string connectionString, string application, string key);
		bool SetStringArrayValue(string connectionString, string application, string key, string[] val);
		bool AddStringArrayValues(string connectionString, string application, string key, string[] val);
		bool DeleteStringArrayValues(string connectionString, string application, string key, string[] val);
		bool UpdateStringArrayValue(string connectionString, string application, string key, string oldval, string newval);
		void DeleteValue(string connectionString, string application, string key);
	}
}
