/*
 * Holds one return code mapping and turns its raw text into either a single code or an inclusive
 * range. Callers set RawReturnCodeString, call Integrate to parse it, then use the collision
 * checks to compare it with other codes or ranges. Instances come only from GetInstance, which
 * starts every numeric field at the sentinel value.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    using System;

    public class InternalReturnCodeMappingItem
    {
		private InternalReturnCodeMappingItem()
		{
			ResetValues();
		}

		public static InternalReturnCodeMappingItem GetInstance()
		{
			return new InternalReturnCodeMappingItem();
		}

		public void ResetValues()
		{
			// -32769 is one below the Int16 range that RCHelpers.ParseValue accepts, so the
			// sentinel can never equal a parsed code.
			SingleValue = -32769;
			RangeFrom = -32769;
			RangeTo = -32769;
		}

		public void Integrate()
		{
			// Null or empty text leaves the values and IsSingleSelection unchanged.
			if (string.IsNullOrEmpty(RawReturnCodeString)) return;

			IsSingleSelection = !RCHelpers.IsRangeSelection(RawReturnCodeString);

			if (IsSingleSelection)
			{
				StringToSingleValue();
			}
			else
			{
				StringToRangeValues();
				// Example: "10:5" parses to From 10 and To 5, which are then swapped to 5..10 so
				// the inclusive checks work.
				SwapRangeIfNecessary();
			}
		}

		public void StringToRangeValues()
		{
			string[] values = RCHelpers.SplitRange(RawReturnCodeString);

			// Only the first two colon-separated parts are used. A part that is empty or outside
			// the Int16 range makes ParseValue throw.
			RangeFrom = RCHelpers.ParseValue(values[0]);
			RangeTo = RCHelpers.ParseValue(values[1]);
		}

		public void StringToSingleValue()
		{
			SingleValue = RCHelpers.ParseValue(RawReturnCodeString);
		}

		public bool IsSingleInRangeCollision(int iCode)
		{
			if (IsSingleSelection) return false;

			return (iCode >= RangeFrom && iCode <= RangeTo);
		}

		public bool IsRangeCollision(int iFrom, int iTo)
		{
			if ((iFrom >= RangeFrom) && (iFrom <= RangeTo)) return true;
			if ((iTo >= RangeFrom) && (iTo <= RangeTo)) return true;
			// The three tests cover a new range that starts inside, ends inside, or encloses this
			// one. For example, against 5..10 the range 1..20 matches only the third test.
			if ((iFrom < RangeFrom) && (iTo > RangeTo)) return true;

			return false;
		}

		public bool IsRangeOverlappingSingle(int iFrom, int iTo)
		{
			// Returns true only when SingleValue lies within the inclusive bounds iFrom..iTo.
			if (iFrom > SingleValue) return false;
			if (iTo < SingleValue) return false;

			return true;
		}

		public bool IsSingleCollision(int iCode)
		{
			return (SingleValue == iCode);
		}

		public void SwapRangeIfNecessary()
		{
			//Min/Max
			if ((!IsSingleSelection) && (RangeFrom > RangeTo))
			{
				int iHolder = RangeFrom;
				RangeFrom = RangeTo;
				RangeTo = iHolder;
			}
		}

		public bool IsRangeSelection()
		{
			bool bIsRange;

			bIsRange = RCHelpers.IsRangeSelection(RawReturnCodeString);

			return bIsRange;
		}

		public int SingleValue { get; set; }

    	public int RangeFrom { get; set; }

    	public int RangeTo { get; set; }

    	public string Description { get; set; }

		public DateTime LastDate { get; set; }

		public bool IsSuccessState { get; set; }

		public bool IsSingleSelection { get; set; }

		//value as dumped from the database
		public string RawReturnCodeString { get; set; }
	}
}
