/*
 * Exposes a script-callable web service that creates users and stores, syncs a user's store task
 * list, and answers prefix lookups with JSON. User and store repositories come from
 * HttpContext.Current.Application. After a successful user insert, and after every store insert,
 * the matching Load call refreshes that application-held data. Task operations instead build a new
 * TaskRepository on each call. The three create and sync methods report through the nested
 * InsertResponse, and the lookup methods return JSON strings produced by Json.NET.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace EasyTrackerSolution
{
    [WebService(Namespace="http://tracking.example")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class manage : System.Web.Services.WebService
    {
        [WebMethod]
        public InsertResponse Insert(string fullName, string deviceId, string phoneNumber, string userName)
        {
            // The insert path runs only when the lookup returns a negative id for this user name;
            // otherwise the method skips straight to the failure response.
            if (EasyTrackerDomainModel.UserHelper.FetchUserIdByUserName(userName) < 0)
            {
                EasyTrackerDomainModel.UserRepository repository = EasyTrackerDomainModel.DataAccessLayer.Service.RepositoryHelper.FetchEmployee(HttpContext.Current.Application);

                // Splits the full name at its first character: for "ABC" the constructor gets "BC"
                // first and "A" second, with an empty string between them. A null or empty
                // fullName makes this line throw.
                EasyTrackerDomainModel.User user = new EasyTrackerDomainModel.User(fullName.Substring(1), fullName.Substring(0, 1),
                    "",
                    phoneNumber, userName);

                repository.Insert(user);
                // A UserId that is not positive after the insert counts as failure and also falls
                // through to the final response.
                if (user.UserId > 0)
                {
                    // 自动绑定
                    EasyTrackerDomainModel.UserHelper.Bind(user.UserName, deviceId);

                    // Reloads employee data into application state so that later repository
                    // fetches include the user added above.
                    EasyTrackerDomainModel.DataAccessLayer.Service.RepositoryHelper.LoadEmployees(HttpContext.Current.Application);

                    return new InsertResponse()
                    {
                        Status = true,
                        Message = ""
                    };
                }
            }

            // Returns the user-name-already-exists message.
            return new InsertResponse()
            {
                Status = false,
                Message = "用户名（电子邮箱）已存在"
            };
        }

        [WebMethod]
        public InsertResponse InsertStore(string storeName, string alias, string street1, string street2, string district, string city, string provience, double latitude, double longitude, string phoneNumber, int importanceLevel, int chainStoreId, int managerId)
        {
            EasyTrackerDomainModel.StoreRepository repository = EasyTrackerDomainModel.DataAccessLayer.Service.RepositoryHelper.FetchStore(HttpContext.Current.Application);

            // Rejects a duplicate store name before anything is built or saved.
            if (repository.ExistsName(storeName))
            {
                return new InsertResponse()
                {
                    Status = false,
                    Message = "店铺名称已存在"
                };
            }

            EasyTrackerDomainModel.Store store = new EasyTrackerDomainModel.Store(
                storeName,
                new EasyTrackerDomainModel.Address(storeName, street1, street2, district, city, provience),
                new EasyTrackerDomainModel.Coordinate(latitude, longitude),
                phoneNumber);
            // The int is cast without a range check, so any value becomes a StoreImportanceLevel.
            store.ImportanceLevel = (EasyTrackerDomainModel.StoreImportanceLevel)importanceLevel;
            store.ChainStoreId = chainStoreId;
            store.ManagerId = managerId;
            store.Alias = alias;

            repository.Insert(store);

            // Runs before the StoreId check, so application state is reloaded whether or not the
            // insert produced an id.
            EasyTrackerDomainModel.DataAccessLayer.Service.RepositoryHelper.LoadStores(HttpContext.Current.Application);

            if (store.StoreId != 0)
            {
                return new InsertResponse()
                {
                    Status = true,
                    Message = ""
                };
            }

            return new InsertResponse()
            {
                Status = false,
                Message = "不知是何原因，创建店铺失败"
            };
        }

        /// <summary>
        /// Status and Message are serialised data members, and Message is empty on success.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute]
        public class InsertResponse
        {
            [System.Runtime.Serialization.DataMember]
            public bool Status;
            [System.Runtime.Serialization.DataMember]
            public string Message;
        }

        [WebMethod]
        public InsertResponse InsertUserTask(int userId, string storeIdList, string userTaskDescription)
        {
            EasyTrackerDomainModel.TaskRepository repository = new EasyTrackerDomainModel.TaskRepository();
            // Empty items in the comma list are dropped, so "1,,2," yields two ids.
            String[] storeIdArray = storeIdList.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            // Reconciles the stored tasks with the requested ids. For existing stores {1,2,3} and
            // input "2,4", store 4 gets a new task, 2 is removed from newStoreIdList, and the
            // leftover 1 and 3 are deleted.
            List<EasyTrackerDomainModel.Task> currentUserTasks = EasyTrackerDomainModel.TaskLogic.FetchByUserId(userId).ToList();
            List<int> newStoreIdList = currentUserTasks.Select(i => i.StoreId).ToList();

            foreach (String storeIdString in storeIdArray)
            {
                // A non-numeric entry throws FormatException here, and any tasks already inserted
                // for earlier entries in this call stay inserted.
                int storeIdVal = Convert.ToInt32(storeIdString);
                // currentUserTasks is not updated after inserts, so an id repeated in the input,
                // such as "4,4", is inserted once per occurrence.
                if (!currentUserTasks.Exists(i => i.StoreId == storeIdVal))
                {
                    EasyTrackerDomainModel.Task newTask = new EasyTrackerDomainModel.Task(userId, storeIdVal, userTaskDescription);
                    repository.Insert(newTask);
                }
                else
                {
                    newStoreIdList.Remove(storeIdVal);
                }
            }

            // 剩下的都是需要删除的
            foreach (int storeId in newStoreIdList)
            {
                // Finds the original task object for the store, matched on both user and store,
                // and passes it to Delete.
                repository.Delete(currentUserTasks.Find(i => i.UserId == userId && i.StoreId == storeId));
            }

            return new InsertResponse()
            {
                Status = true,
                Message = ""
            };
        }

        [WebMethod]
        public string GetDistricts(string name_startsWith, int maxRows)
        {
            // Each matching district fills both slots of the tuple, giving value and label pairs
            // of the same string.
            var result = EasyTrackerDomainModel.DistrictDataSource.Instance.FetchByShortCap(name_startsWith).Select(district => new EasyTrackerDomainModel.Base.Tuple<string, string>(district, district));
            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
        }

        [WebMethod]
        public string GetEmployeeName(string name_startsWith, int maxRows)
        {
            EasyTrackerDomainModel.UserRepository repository = EasyTrackerDomainModel.DataAccessLayer.Service.RepositoryHelper.FetchEmployee(HttpContext.Current.Application);
            // Matches users by user name prefix and pairs each user's FullName with its UserId.
            var result = repository.FetchByUserName(name_startsWith).Select(user => new EasyTrackerDomainModel.Base.Tuple<string, int>(user.FullName, user.UserId));
            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
        }

        [WebMethod]
        public string GetStoreName(string name_startsWith, int maxRows)
        {
            EasyTrackerDomainModel.StoreRepository repository = EasyTrackerDomainModel.DataAccessLayer.Service.RepositoryHelper.FetchStore(HttpContext.Current.Application);
            var result = repository.FetchByName(name_startsWith).Select(store => new EasyTrackerDomainModel.Base.Tuple<string, int>(store.StoreName, store.StoreId));
            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
        }

        [WebMethod]
        public string GetTasksByEmployeeId(int userId)
        {
            EasyTrackerDomainModel.TaskRepository repository = new EasyTrackerDomainModel.TaskRepository();
            // Reads the tasks through the repository directly and serialises each StoreId with its
            // StoreName.
            IList<EasyTrackerDomainModel.Task> tasks = repository.FetchByUserId(userId);

            var result = tasks.Select(i => new EasyTrackerDomainModel.Base.Tuple<int, string>(i.StoreId, i.StoreName));
            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
        }
    }
}
