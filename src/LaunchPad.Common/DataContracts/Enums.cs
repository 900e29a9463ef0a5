/*
 * The kinds the contracts carry as numbers, as stored in the LaunchPad tables. A platform row
 * (OS, Version, Target) of 1, 1, 1 stands for every device: the device query of ContentDb takes
 * it for content of any platform, and a new Platform starts there. Several names stand for one
 * value where the services and the web console name it differently: the console service groups
 * contents into three buckets (Windows, SingleApp, Catalog) that the web console reads by
 * position as apps, documents and links.
 */
namespace LaunchPad.Common.DataContracts
{
    public enum OS
    {
        any = 1,
        IOS = 2,
        IPhone = 2,
        Android = 3
    }

    public enum Target
    {
        NOTSET = 0,
        any = 1,
        iOSPhone = 2,
        IPhone = 2,
        iOSTablet = 3,
        IPad = 3,
        AndroidPhone = 4,
        Android = 4,
        AndroidTablet = 5
    }

    public enum Version
    {
        Unknown = 0,
        all = 1,
        Alpha = 1,
        GingerBread2_3 = 2,
        Honeycomb3_0 = 3,
        Honeycomb3_1 = 4,
        Honeycomb3_2 = 5,
        IceCreamSandwich4_0 = 6,
        IOS4_0 = 7,
        IOS4_1 = 8,
        IOS4_2 = 9,
        IOS4_3 = 10,
        IOS5_0 = 11
    }

    public enum GroupType
    {
        Unspecified = -1,
        Apps = 0,
        Application = 0,
        OTA = 0,
        Windows = 0,
        Docs = 1,
        Document = 1,
        SingleApp = 1,
        Links = 2,
        Link = 2,
        Catalog = 2
    }

    public enum ResourceType
    {
        Unspecified = 0,
        AppStoreApp = 1,
        EnterpriseApp = 2,
        Document = 3,
        Media = 4,
        Browser = 5,
        Application = 6
    }

    public enum UserType
    {
        User = 0,
        Group = 1
    }
}
