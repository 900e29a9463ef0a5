/*
 * Defines the XML-serializable shape of handheld system-information samples and reads a whole
 * batch of them from a stream in one call. Each SystemInformationSample holds identifying fields,
 * an error name and text, and a nested SystemInformation with device, power, storage, screen and
 * locale values. ReadSystemInfo deserializes an array of samples and returns it typed as object,
 * so callers must cast the result back to SystemInformationSample[]. On any failure it logs a
 * warning and returns null instead of throwing.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Data.OleDb;
using System;
using System.IO;

namespace PelmeVio.BBSystemInfoDataTypes
{
	/// <summary>
	/// All fields in this structure map to values in the StationInformation object.
	/// </summary>
	[Serializable]
	[System.Xml.Serialization.SoapType("SystemInformation", "urn:OSI-SCCM")]
	public class SystemInformation
	{
		/// <summary>
		/// HostName
		/// </summary>
		public string HostName;

		/// <summary>
		/// HostVersion
		/// </summary>
		public string HostVersion;

		/// <summary>
		/// DeviceId
		/// </summary>
		public string DeviceId;

		/// <summary>
		/// DevicePin
		/// </summary>
		public string DevicePin;

		/// <summary>
		/// DevicePhone
		/// </summary>
		public string DevicePhone;

		/// <summary>
		/// DeviceModel
		/// </summary>
		public string DeviceModel;

		/// <summary>
		/// DeviceVersion
		/// </summary>
		public string DeviceVersion;

		/// <summary>
		/// DeviceESN
		/// </summary>
		public string DeviceESN;

		/// <summary>
		/// DeviceIMEI
		/// </summary>
		public string DeviceIMEI;

		/// <summary>
		/// OwnerName
		/// </summary>
		public string OwnerName;

		/// <summary>
		/// OwnerInformation
		/// </summary>
		public string OwnerInformation;

		/// <summary>
		/// DeviceTime
		/// </summary>
		public DateTime DeviceTime;

		/// <summary>
		/// TimeZone
		/// </summary>
		public string TimeZone;

		/// <summary>
		/// FlashFree
		/// </summary>
		public long FlashFree;

		/// <summary>
		/// FlashTotal
		/// </summary>
		public long FlashTotal;

		/// <summary>
		/// ScreenWidth
		/// </summary>
		public int ScreenWidth;

		/// <summary>
		/// ScreenHeight
		/// </summary>
		public int ScreenHeight;

		/// <summary>
		/// DisplayableColors
		/// </summary>
		public int DisplayableColors;

		/// <summary>
		/// IdleTime
		/// </summary>
		public long IdleTime;

		/// <summary>
		/// LockTimeout
		/// </summary>
		public long LockTimeout;

		/// <summary>
		/// PasswordEnabled
		/// </summary>
		public bool PasswordEnabled;

		/// <summary>
		/// BatteryLevel
		/// </summary>
		public int BatteryLevel;

		/// <summary>
		/// BatteryVoltage
		/// </summary>
		public int BatteryVoltage;

		/// <summary>
		/// BatteryTemperature
		/// </summary>
		public int BatteryTemperature;

		/// <summary>
		/// BatteryIsCharging
		/// </summary>
		public bool BatteryIsCharging;

		/// <summary>
		/// BatteryIsChargingSlowly
		/// </summary>
		public bool BatteryIsChargingSlowly;

		/// <summary>
		/// BatteryIsChargingFromAC
		/// </summary>
		public bool BatteryIsChargingFromAC;

		/// <summary>
		/// DeviceIsExternallyPowered
		/// </summary>
		public bool DeviceIsExternallyPowered;

		/// <summary>
		/// BatteryIsLow
		/// </summary>
		public bool BatteryIsLow;

		/// <summary>
		/// BatteryIsTooLowForRadio
		/// </summary>
		public bool BatteryIsTooLowForRadio;

		/// <summary>
		/// BatteryIsTooLowForFlash
		/// </summary>
		public bool BatteryIsTooLowForFlash;

		/// <summary>
		/// BatteryIsTooLowForWLAN
		/// </summary>
		public bool BatteryIsTooLowForWLAN;

		/// <summary>
		/// BatteryIsDead
		/// </summary>
		public bool BatteryIsDead;

		/// <summary>
		/// BatteryIsTooHot
		/// </summary>
		public bool BatteryIsTooHot;

		/// <summary>
		/// BatteryIsTooCold
		/// </summary>
		public bool BatteryIsTooCold;

		/// <summary>
		/// BatteryIsReversed
		/// </summary>
		public bool BatteryIsReversed;

		/// <summary>
		/// BatteryIsNotPresent
		/// </summary>
		public bool BatteryIsNotPresent;

		/// <summary>
		/// BatteryIsNotRecognized
		/// </summary>
		public bool BatteryIsNotRecognized;

		/// <summary>
		/// LocaleLanguage
		/// </summary>
		public string LocaleLanguage;

		/// <summary>
		/// LocaleCountry
		/// </summary>
		public string LocaleCountry;

		/// <summary>
		/// LocaleVariant
		/// </summary>
		public string LocaleVariant;

		/// <summary>
		/// LocaleLanguageName
		/// </summary>
		public string LocaleLanguageName;

		/// <summary>
		/// LocaleCountryName
		/// </summary>
		public string LocaleCountryName;

		/// <summary>
		/// LocaleVarianName
		/// </summary>
		public string LocaleVarianName;

	}

	/// <summary>
	/// All fields in this structure map to values in the SystemSample.
	/// </summary>
	[Serializable]
	[System.Xml.Serialization.SoapType("SystemInformationSample", "urn:OSI-SCCM")]
	public class SystemInformationSample
	{
		/// <summary>
		/// SampleTime
		/// </summary>
		public DateTime SampleTime;

		/// <summary>
		/// DeviceId
		/// </summary>
		public string DeviceId;

		/// <summary>
		/// DevicePin
		/// </summary>
		public string DevicePin;

		/// <summary>
		/// ErrorName
		/// </summary>
		public string ErrorName;

		/// <summary>
		/// ErrorText
		/// </summary>
		public string ErrorText;

		/// <summary>
		/// SampleData
		/// </summary>
		public SystemInformation SampleData;

	}

	/// <summary>
	/// Methods for deserializing objects
	/// </summary>
	public static class ReadSerialized
	{
		/// <summary>
		/// Deserialize a batch of  objects from the specified stream.
		/// </summary>
		/// <param name="filedata">The stream to read.</param>
		/// <returns>The object(s) deserialized</returns>
		public static object ReadSystemInfo(Stream filedata)
		{
			// Any exception, including malformed XML (which XmlSerializer reports as
			// InvalidOperationException), is caught below, so the caller gets null rather than an
			// exception.
			try
			{
				// XmlSerializer maps public fields to elements of the same name. For this array
				// type the default root is ArrayOfSystemInformationSample, with one
				// SystemInformationSample child per entry. The SoapType attributes apply only to
				// SOAP-encoded mapping, not to this plain XML mapping.
				XmlSerializer sysCtrlSerializer = new XmlSerializer(typeof(SystemInformationSample[]));
				// Reading starts at the stream's current position, and the stream is left open for
				// the caller to dispose. Elements absent from the XML keep their defaults: null
				// strings and SampleData, 0 for numbers, false for booleans, and DateTime.MinValue
				// for times.
				SystemInformationSample[] diagSamples = (SystemInformationSample[])sysCtrlSerializer.Deserialize(filedata);
				
				// A root element with no children yields a zero-length array.
				return diagSamples;
			}
			catch (Exception ex)
			{
				// Nothing identifies the device when parsing fails, so device, MAC and IP are
				// logged as UNKNOWN. Only ex.Message is recorded, and for XML errors it gives the
				// line and position, while the detail stays in the inner exception.
				Exporting.LogStatus("UNKNOWN", "Warning", "105", "BBSystemInfo Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "SYSTEMINFO");
				return null;
			}
		}

	}
}
