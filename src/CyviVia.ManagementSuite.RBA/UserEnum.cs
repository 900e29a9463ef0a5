/*
 * Console users every core holds: Public owns the items all users share (ConsoleUser_Idn 1).
 */
namespace CyviVia.ManagementSuite.RBA
{
	public enum UserEnum
	{
		Public = 1
	}
}
