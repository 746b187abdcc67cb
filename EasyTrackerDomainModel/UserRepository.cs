using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using EasyTrackerDomainModel.DataAccessLayer.Helper;

namespace EasyTrackerDomainModel
{
    /// <summary>
    /// Users in the database. Reads answer from a list loaded on first use and again after any
    /// UserRepository wrote, so RepositoryHelper can keep one instance as the application's cache.
    /// </summary>
    public class UserRepository
    {
        private const string Select = "SELECT * FROM Users";

        private readonly CachedList<User> users = new CachedList<User>(() => DbHelper.Query(Select + " ORDER BY UserId", Map));

        private IEnumerable<User> All
        {
            get { return users.Items; }
        }

        /// <summary>The users with a name. A row without one is a site account made by Register, not an employee.</summary>
        private IEnumerable<User> Employees
        {
            get { return All.Where(i => i.FullName != ""); }
        }

        private static User Map(IDataRecord record)
        {
            return new User
            {
                UserId = DbHelper.Int(record, "UserId"),
                FirstName = DbHelper.Text(record, "FirstName"),
                LastName = DbHelper.Text(record, "LastName"),
                UserName = DbHelper.Text(record, "UserName"),
                Email = DbHelper.Text(record, "Email"),
                MobilePhone = DbHelper.Text(record, "MobilePhone"),
                PhoneNumber = DbHelper.Text(record, "PhoneNumber"),
                DeviceId = DbHelper.Text(record, "DeviceId"),
                EmployeeCode = DbHelper.Text(record, "EmployeeCode"),
                UserStatusId = DbHelper.Int(record, "UserStatusId")
            };
        }

        /// <summary>Stores a new user and sets its UserId; a user name already taken leaves UserId at 0.</summary>
        public void Insert(User user)
        {
            CachedList<User>.Written();
            try
            {
                user.UserId = DbHelper.Insert(
                    "INSERT INTO Users (FirstName, LastName, UserName, Email, MobilePhone, PhoneNumber, DeviceId, EmployeeCode, UserStatusId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                    user.FirstName ?? "", user.LastName ?? "", string.IsNullOrEmpty(user.UserName) ? null : user.UserName, user.Email,
                    user.MobilePhone, user.PhoneNumber, user.DeviceId, user.EmployeeCode, user.UserStatusId);
            }
            catch (DbException)
            {
                user.UserId = 0;
            }
        }

        public User Fetch(int userId)
        {
            return All.FirstOrDefault(i => i.UserId == userId);
        }

        /// <summary>Deletes the user with the tasks, check-ins, photos and issues that belong to it.</summary>
        public void HardDelete(User user)
        {
            CachedList<User>.Written();
            foreach (string table in new[] { "Tasks", "CheckIns", "Photos", "Issues", "Users" })
            {
                DbHelper.Execute("DELETE FROM " + table + " WHERE UserId = @p0", user.UserId);
            }
        }

        public IList<User> FetchByFullName(string fullName)
        {
            return Employees.Where(i => i.FullName == fullName).ToList();
        }

        /// <summary>Users whose full name or user name starts with the text.</summary>
        public IEnumerable<User> FetchByUserName(string prefix)
        {
            prefix = prefix ?? "";
            return Employees.Where(i => i.FullName.StartsWith(prefix) || (i.UserName ?? "").StartsWith(prefix)).ToList();
        }

        public IEnumerable<User> FetchAll()
        {
            return Employees.ToList();
        }
    }
}
