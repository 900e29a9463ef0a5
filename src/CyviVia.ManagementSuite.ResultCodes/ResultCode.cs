/*
 * A device result code in the suite's HRESULT form: the severity bit (31, set for a failure), the
 * facility (bits 16-28; 0 for a plain exit code that is not in this form) and the code (bits 0-15).
 */
namespace CyviVia.ManagementSuite.ResultCodes
{
	public class ResultCode
	{
		private readonly uint _hresult;

		public ResultCode(uint hresult)
		{
			_hresult = hresult;
		}

		public ResultCode(uint severity, uint facility, uint code)
		{
			_hresult = ((severity & 1) << 31) | ((facility & 0x1FFF) << 16) | (code & 0xFFFF);
		}

		public uint HRESULT
		{
			get { return _hresult; }
		}

		public uint Facility
		{
			get { return (_hresult >> 16) & 0x1FFF; }
		}

		public uint Code
		{
			get { return _hresult & 0xFFFF; }
		}

		public bool Failed
		{
			get { return 0 != (_hresult & 0x80000000); }
		}

		public bool Successful
		{
			get { return !Failed; }
		}
	}

	/// <summary>
	/// The result codes the software distribution handlers record for a machine they could not
	/// deliver to (facility 3500, failures).
	/// </summary>
	public class ResultCodes
	{
		public const int SWD_RET_INVALID_RESP = unchecked((int)0x8DAC4101);
		public const int SWD_RET_FAILED_MULTICAST = unchecked((int)0x8DAC4102);
		public const int SWD_RET_MULTICAST_UNNECESSARY = unchecked((int)0x8DAC4103);
		public const int SWD_RET_RFS_NOT_PATH = unchecked((int)0x8DAC4104);
		public const int SWD_RET_RFS_CLIENT_NO_SUPPORT = unchecked((int)0x8DAC4105);
		public const int AMT_CLIENT_NOT_TO_DOWNGRADE = unchecked((int)0x8DAC4106);
		public const int AMT_BAT_RETRIES_NOT_SUPPORTED = unchecked((int)0x8DAC4107);
		public const int AMT_DEPENDENCY_MANIFEST_FAILURE = unchecked((int)0x8DAC4108);
		public const int AMT_MULTIPLE_ADDITIONAL_PACKAGES = unchecked((int)0x8DAC4109);
		public const int AMT_PREREQ_QUERY_FAILURE = unchecked((int)0x8DAC410A);
	}
}
