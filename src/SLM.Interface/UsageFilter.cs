/*
 * The shared types of software licence monitoring that 027's DAOs take: the filter and paging of the
 * usage screen, and the computer group a usage filter names. A null filter value means "any".
 */
using SLM.Interface.SharedType;

namespace SLM.Interface
{
    public class UsageFilter
    {
        public int? ProductAction { get; set; }
        public int? ManufacturerId { get; set; }
        public int? ProductGroupId { get; set; }
        public int? ProductId { get; set; }
        public string ProductName { get; set; }
        public ProductType? ProductType { get; set; }
        /// <summary>The computer group whose members the usage is limited to; 0 for all computers.</summary>
        public int DeviceFilterId { get; set; }
        public bool ShowStandaloneProducts { get; set; } = true;
        public bool ShowParentProducts { get; set; } = true;
        public bool ShowChildProducts { get; set; } = true;
        public PagingCriteria PagingCriteria { get; set; } = new PagingCriteria();
    }

    public class PagingCriteria
    {
        public int RecordsPerPage { get; set; } = 100;
        public string SortColumn { get; set; }
        public string SortDirection { get; set; }
    }

    public interface IComputerGroup
    {
        ComputerGroupType GroupType { get; }
        /// <summary>The custom device group's id, or the query's id of a data-driven group.</summary>
        int MemberID { get; }
    }
}
