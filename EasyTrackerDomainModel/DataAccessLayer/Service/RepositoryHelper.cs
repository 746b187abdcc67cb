using System.Web;

namespace EasyTrackerDomainModel.DataAccessLayer.Service
{
    /// <summary>The application-level caches: one UserRepository and one StoreRepository kept in application state.</summary>
    public static class RepositoryHelper
    {
        private const string EmployeesKey = "Employees";
        private const string StoresKey = "Stores";

        public static UserRepository FetchEmployee(HttpApplicationState application)
        {
            if (application[EmployeesKey] == null)
            {
                LoadEmployees(application);
            }
            return (UserRepository)application[EmployeesKey];
        }

        public static StoreRepository FetchStore(HttpApplicationState application)
        {
            if (application[StoresKey] == null)
            {
                LoadStores(application);
            }
            return (StoreRepository)application[StoresKey];
        }

        /// <summary>Replaces the cached employees with a fresh read, after employees were written.</summary>
        public static void LoadEmployees(HttpApplicationState application)
        {
            UserRepository repository = new UserRepository();
            repository.FetchAll();
            application[EmployeesKey] = repository;
        }

        /// <summary>Replaces the cached stores with a fresh read, after stores were written.</summary>
        public static void LoadStores(HttpApplicationState application)
        {
            StoreRepository repository = new StoreRepository();
            repository.FetchAll();
            application[StoresKey] = repository;
        }
    }
}
