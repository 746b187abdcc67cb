/*
 * Passes calls through to TaskLogic, TaskRepository and StoreRepository for the task pages' data
 * sources, creating a new repository on each call.
 */
using System.Collections.Generic;

namespace EasyTrackerDomainModel.DataAccessLayer.Service
{
    /// <summary>ObjectDataSource methods of Manage-Task (ds_UserTask) and Edit-Task (ds_AllStores, ds_Store).</summary>
    public class TaskAssignmentDataSource
    {
        public IEnumerable<Task> Find(string keyword)
        {
            return TaskLogic.Find(keyword);
        }

        /// <summary>Deletes the task; returns how many were deleted.</summary>
        public int Delete(int taskId)
        {
            // Every task that Fetch returns for the id is deleted and counted, so a result of 0
            // means nothing matched.
            TaskRepository repository = new TaskRepository();
            IList<Task> tasks = repository.Fetch(taskId);
            foreach (Task task in tasks)
            {
                repository.Delete(task);
            }
            return tasks.Count;
        }

        public IEnumerable<Store> FetchAllStores()
        {
            // Uses a new StoreRepository, not the one that RepositoryHelper keeps in application
            // state.
            return new StoreRepository().FetchAll();
        }

        public IList<Task> FetchByUserId(int userId)
        {
            return new TaskRepository().FetchByUserId(userId);
        }
    }
}
