/*
 * Contract for building a user's content package for a given device platform.
 */
using LaunchPad.Common.DataContracts;

namespace LaunchPad.Business.Client
{
    /// <summary>
    ///     Interface to create LaunchPad package based on user and platform
    /// </summary>
    public interface IPackageCreator
    {
        Package GetPackageForPlatform(Platform platform);
    }
}
