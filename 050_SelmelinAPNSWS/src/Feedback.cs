/*
 * One token and timestamp pair that GetFeedback reads from a feedback file.
 */
using System;

namespace Selmelin.APNSWS
{
	public class Feedback
	{
		public string Token;
		public DateTime Timestamp;

	}
}
