/*
 * A two-state Allow or Block value used for permission settings.
 */
namespace Mobile.Business.Database
{
	public enum EnumPermission
	{
		Allow,
		Block
	}
}
