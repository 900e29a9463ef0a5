/*
 * Declares platform reads, either by content key or all at once, and a save that takes a Content.
 */
using System.Collections.Generic;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.Business.Database
{
    public interface IPlatformDb
    {
        Platform GetPlatformByContentId(int contentId);
        void Save(Content content);
        List<Platform> GetAllPlatforms();
    }
}
