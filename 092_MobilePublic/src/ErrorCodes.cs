/*
 * Numeric result codes and client blocking modes. The values are explicit, so reordering members
 * never changes the stored numbers.
 */
namespace Mobile.Public
{
    public enum ErrorCodes
    {
        Success = 0,
        DataFormatError = 1
    }

    public enum EnumBlockType
    {
        Block = 0,			//block all
        AllowSelected = 1,	//allow only selected
        BlockSelected = 2,	//block only selected
        Grandfather = 3,	//grandfather list of clients
        OnlyManaged = 4,	//accept only managed clients
        Allow = 5			//allow all
    }
}
