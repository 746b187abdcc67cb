/*
 * Holds an employee's assignment to a store. The name fields are only filled when TaskRepository
 * reads joined rows, and it ignores them on insert.
 */
namespace EasyTrackerDomainModel
{
    /// <summary>An employee assigned to visit a store.</summary>
    public class Task
    {
        public Task()
        {
            // Without this, Description would start as null.
            Description = "";
        }

        public Task(int userId, int storeId, string description)
        {
            UserId = userId;
            StoreId = storeId;
            Description = description;
        }

        public int TaskId { get; set; }
        public int UserId { get; set; }
        public int StoreId { get; set; }
        public string Description { get; set; }
        public string UserFullName { get; set; }
        public string StoreName { get; set; }
        public string ChainStoreName { get; set; }
    }
}
