using System.Collections.Generic;
using System.Linq;
using System.Web;
using EasyTrackerDomainModel.DataAccessLayer.Helper;

namespace EasyTrackerDomainModel.DataAccessLayer.Service
{
    /// <summary>The employees' ObjectDataSource type: reads the application's employee cache, writes through to the database.</summary>
    public class EmployeeDataSource
    {
        private static HttpApplicationState Application
        {
            get { return HttpContext.Current.Application; }
        }

        /// <summary>The employee with the id, or every employee for 0.</summary>
        public IList<User> Fetch(int userId)
        {
            return RepositoryHelper.FetchEmployee(Application).FetchAll().Where(i => userId == 0 || i.UserId == userId).ToList();
        }

        /// <summary>Employees whose full name holds the keyword.</summary>
        public IList<User> Find(string keyword)
        {
            return RepositoryHelper.FetchEmployee(Application).FetchAll().Where(i => i.FullName.Contains(keyword ?? "")).ToList();
        }

        /// <summary>
        /// Find under the name Fetch: the page's view state keeps a search's parameter but not its
        /// select method, so postbacks after a search call Fetch with keyword.
        /// </summary>
        public IList<User> Fetch(string keyword)
        {
            return Find(keyword);
        }

        public void Update(int userId, string lastName, string firstName, string userName, string phoneNumber, string deviceId, int userStatusId)
        {
            DbHelper.Execute("UPDATE Users SET LastName = @p0, FirstName = @p1, UserName = @p2, PhoneNumber = @p3, DeviceId = @p4, UserStatusId = @p5 WHERE UserId = @p6",
                lastName ?? "", firstName ?? "", userName, phoneNumber, deviceId, userStatusId, userId);
            RepositoryHelper.LoadEmployees(Application);
        }
    }
}
