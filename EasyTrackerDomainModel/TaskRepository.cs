/*
 * Inserts, deletes and reads Tasks rows. There is no cache. Every read goes through Query, which
 * joins in the user's full name, the store name and the chain name, and orders rows by TaskId.
 * Query is internal so that TaskLogic.Find can pass its own WHERE text.
 */
using System.Collections.Generic;
using System.Data;
using EasyTrackerDomainModel.DataAccessLayer.Helper;

namespace EasyTrackerDomainModel
{
    public class TaskRepository
    {
        private const string Select =
            "SELECT t.*, u.LastName || u.FirstName AS UserFullName, s.StoreName, c.ChainStoreName FROM Tasks t " +
            "LEFT JOIN Users u ON u.UserId = t.UserId LEFT JOIN Stores s ON s.StoreId = t.StoreId LEFT JOIN ChainStores c ON c.ChainStoreId = s.ChainStoreId";

        /// <summary>
        /// The WHERE text must use the aliases t, u, s and c. An empty string applies no filter.
        /// </summary>
        internal static List<Task> Query(string where, params object[] args)
        {
            return DbHelper.Query(Select + " " + where + " ORDER BY t.TaskId", Map, args);
        }

        private static Task Map(IDataRecord record)
        {
            // Left joins give null names for a missing user, store or chain.
            return new Task(DbHelper.Int(record, "UserId"), DbHelper.Int(record, "StoreId"), DbHelper.Text(record, "Description"))
            {
                TaskId = DbHelper.Int(record, "TaskId"),
                UserFullName = DbHelper.Text(record, "UserFullName"),
                StoreName = DbHelper.Text(record, "StoreName"),
                ChainStoreName = DbHelper.Text(record, "ChainStoreName")
            };
        }

        public void Insert(Task task)
        {
            // A null description is stored as the empty string. TaskId receives the new row's id.
            task.TaskId = DbHelper.Insert("INSERT INTO Tasks (UserId, StoreId, Description) VALUES (@p0, @p1, @p2)",
                task.UserId, task.StoreId, task.Description ?? "");
        }

        public void Delete(Task task)
        {
            // Only TaskId is used to choose the row.
            DbHelper.Execute("DELETE FROM Tasks WHERE TaskId = @p0", task.TaskId);
        }

        /// <summary>The task with that id, as a list of one (or none).</summary>
        public IList<Task> Fetch(int taskId)
        {
            return Query("WHERE t.TaskId = @p0", taskId);
        }

        public IList<Task> FetchByUserId(int userId)
        {
            return Query("WHERE t.UserId = @p0", userId);
        }

        public IEnumerable<Task> FetchByStoreId(int storeId)
        {
            return Query("WHERE t.StoreId = @p0", storeId);
        }

        public IEnumerable<Task> FetchAll()
        {
            // The empty WHERE returns every task.
            return Query("");
        }
    }
}
