/*
 * Service order filter with optional search, status and worker, a pending-only switch, and Take
 * defaulting to 200.
 */
namespace JalneVik.Application.DTOs
{
    public class ServiceOrderFilter
    {
        public string? Search { get; set; }
        public int?    StatusId { get; set; }
        public int?    WorkerId { get; set; }
        public bool    PendingOnly { get; set; }
        public int     Take { get; set; } = 200;
    }
}
