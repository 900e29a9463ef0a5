/*
 * Defines content-rating levels for apps, movies and TV as integer enums. Each Region occupies its
 * own block of 10000. A regional rating is its Region value plus an offset of at most 600, so the
 * region and the level can be told apart from a single number. DontAllow (0) and AllowAll (1000)
 * sit below every region block, so they never clash with a regional value. Within each country's
 * list the offsets rise in declaration order, so comparing two values from the same region orders
 * them as declared.
 */
namespace SolraNor
{
    /// <summary>
    /// Bases are spaced 10000 apart. None shares the value 0 with each rating enum's DontAllow.
    /// </summary>
    public enum Region
    {
        None = 0,
        US = 10000,
        AU = 20000,
        CA = 30000,
        DE = 40000,
        FR = 50000,
        IE = 60000,
        JP = 70000,
        NZ = 80000,
        GB = 90000
    }

    /// <summary>
    /// All nine regions use the same four offsets, 100, 200, 300 and 600. For example, CA_12 is
    /// 30000 + 300 = 30300.
    /// </summary>
    public enum AppRestrictionRating
    {
        Unknown = -1,
        DontAllow = 0,
        AllowAll = 1000,

        US_4 = (int)Region.US + 100,
        US_9 = (int)Region.US + 200,
        US_12 = (int)Region.US + 300,
        US_17 = (int)Region.US + 600,

        AU_4 = (int)Region.AU + 100,
        AU_9 = (int)Region.AU + 200,
        AU_12 = (int)Region.AU + 300,
        AU_17 = (int)Region.AU + 600,

        CA_4 = (int)Region.CA + 100,
        CA_9 = (int)Region.CA + 200,
        CA_12 = (int)Region.CA + 300,
        CA_17 = (int)Region.CA + 600,

        DE_4 = (int)Region.DE + 100,
        DE_9 = (int)Region.DE + 200,
        DE_12 = (int)Region.DE + 300,
        DE_17 = (int)Region.DE + 600,

        FR_4 = (int)Region.FR + 100,
        FR_9 = (int)Region.FR + 200,
        FR_12 = (int)Region.FR + 300,
        FR_17 = (int)Region.FR + 600,

        IE_4 = (int)Region.IE + 100,
        IE_9 = (int)Region.IE + 200,
        IE_12 = (int)Region.IE + 300,
        IE_17 = (int)Region.IE + 600,

        JP_4 = (int)Region.JP + 100,
        JP_9 = (int)Region.JP + 200,
        JP_12 = (int)Region.JP + 300,
        JP_17 = (int)Region.JP + 600,

        NZ_4 = (int)Region.NZ + 100,
        NZ_9 = (int)Region.NZ + 200,
        NZ_12 = (int)Region.NZ + 300,
        NZ_17 = (int)Region.NZ + 600,

        GB_4 = (int)Region.GB + 100,
        GB_9 = (int)Region.GB + 200,
        GB_12 = (int)Region.GB + 300,
        GB_17 = (int)Region.GB + 600
    }

    /// <summary>
    /// Offsets differ by country, and some fall between the round hundreds. For example, AU_M =
    /// 20000 + 350 = 20350 lies between AU_PG (20200) and AU_R (20400).
    /// </summary>
    public enum MovieRestrictionRating
    {
        Unknown = -1,
        DontAllow = 0,
        AllowAll = 1000,

        US_G = (int)Region.US + 100,
        US_PG = (int)Region.US + 200,
        US_PG13 = (int)Region.US + 300,
        US_R = (int)Region.US + 400,
        US_NC17 = (int)Region.US + 500,

        AU_G = (int)Region.AU + 100,
        AU_PG = (int)Region.AU + 200,
        AU_M = (int)Region.AU + 350,
        AU_M15 = (int)Region.AU + 375,
        AU_R = (int)Region.AU + 400,

        CA_G = (int)Region.CA + 100,
        CA_PG = (int)Region.CA + 200,
        CA_14A = (int)Region.CA + 325,
        CA_18A = (int)Region.CA + 400,
        CA_R = (int)Region.CA + 500,

        /// <summary>
        /// DE_0 uses offset 75, placing it below DE_6 at 40100.
        /// </summary>
        DE_0 = (int)Region.DE + 75,
        DE_6 = (int)Region.DE + 100,
        DE_12 = (int)Region.DE + 200,
        DE_16 = (int)Region.DE + 500,
        DE_18 = (int)Region.DE + 600,

        FR_10 = (int)Region.FR + 100,
        FR_12 = (int)Region.FR + 200,
        FR_16 = (int)Region.FR + 500,
        FR_18 = (int)Region.FR + 600,

        IE_G = (int)Region.IE + 100,
        IE_PG = (int)Region.IE + 200,
        IE_12 = (int)Region.IE + 300,
        IE_15 = (int)Region.IE + 350,
        IE_16 = (int)Region.IE + 375,
        IE_18 = (int)Region.IE + 400,

        JP_G = (int)Region.JP + 100,
        JP_PG = (int)Region.JP + 200,
        JP_15 = (int)Region.JP + 300,
        JP_18 = (int)Region.JP + 400,

        NZ_G = (int)Region.NZ + 100,
        NZ_PG = (int)Region.NZ + 200,
        NZ_M = (int)Region.NZ + 300,
        NZ_R13 = (int)Region.NZ + 325,
        NZ_R15 = (int)Region.NZ + 350,
        NZ_R16 = (int)Region.NZ + 375,
        NZ_R18 = (int)Region.NZ + 400,
        NZ_R = (int)Region.NZ + 500,
        NZ_RP16 = (int)Region.NZ + 600,

        /// <summary>
        /// GB_UC (90150) lies between GB_U and GB_PG. GB_12A (90325) lies between GB_12 and GB_15.
        /// </summary>
        GB_U = (int)Region.GB + 100,
        GB_UC = (int)Region.GB + 150,
        GB_PG = (int)Region.GB + 200,
        GB_12 = (int)Region.GB + 300,
        GB_12A = (int)Region.GB + 325,
        GB_15 = (int)Region.GB + 350,
        GB_18 = (int)Region.GB + 400
    }

    /// <summary>
    /// TV offsets are assigned separately from movie offsets. Some regions list only a few levels,
    /// such as a single JP_E at 70500.
    /// </summary>
    public enum TVRestrictionRating
    {
        Unknown = -1,
        DontAllow = 0,
        AllowAll = 1000,

        US_TVY = (int)Region.US + 100,
        US_TVY7 = (int)Region.US + 200,
        US_TVG = (int)Region.US + 300,
        US_TVPG = (int)Region.US + 400,
        US_TV14 = (int)Region.US + 500,
        US_TVM = (int)Region.US + 600,

        AU_P = (int)Region.AU + 100,
        AU_C = (int)Region.AU + 200,
        AU_G = (int)Region.AU + 300,
        AU_PG = (int)Region.AU + 400,
        AU_M = (int)Region.AU + 500,
        AU_MA15 = (int)Region.AU + 550,
        AU_AV15 = (int)Region.AU + 575,

        CA_C = (int)Region.CA + 100,
        CA_C8 = (int)Region.CA + 200,
        CA_G = (int)Region.CA + 300,
        CA_PG = (int)Region.CA + 400,
        CA_14 = (int)Region.CA + 500,
        CA_18 = (int)Region.CA + 600,

        /// <summary>
        /// The German and French entries repeat the movie offsets exactly. For example, DE_16 is
        /// 40500 in both enums.
        /// </summary>
        DE_0 = (int)Region.DE + 75,
        DE_6 = (int)Region.DE + 100,
        DE_12 = (int)Region.DE + 200,
        DE_16 = (int)Region.DE + 500,
        DE_18 = (int)Region.DE + 600,

        FR_10 = (int)Region.FR + 100,
        FR_12 = (int)Region.FR + 200,
        FR_16 = (int)Region.FR + 500,
        FR_18 = (int)Region.FR + 600,

        IE_GA = (int)Region.IE + 100,
        IE_CH = (int)Region.IE + 200,
        IE_YA = (int)Region.IE + 400,
        IE_PS = (int)Region.IE + 500,
        IE_MA = (int)Region.IE + 600,

        JP_E = (int)Region.JP + 500,

        NZ_G = (int)Region.NZ + 200,
        NZ_PGR = (int)Region.NZ + 400,
        NZ_AO = (int)Region.NZ + 600,

        GB_C = (int)Region.GB + 500
    }
}
