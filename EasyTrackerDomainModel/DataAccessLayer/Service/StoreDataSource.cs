using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace EasyTrackerDomainModel.DataAccessLayer.Service
{
    /// <summary>The stores pages' ObjectDataSource (TypeName): stores from the application cache, their photos and task notes.</summary>
    public class StoreDataSource
    {
        private static StoreRepository Stores
        {
            get { return RepositoryHelper.FetchStore(HttpContext.Current.Application); }
        }

        /// <summary>The store with the id, or every store for 0.</summary>
        public List<Store> Fetch(int storeId)
        {
            return Stores.FetchAll().Where(i => storeId == 0 || i.StoreId == storeId).ToList();
        }

        /// <summary>Stores whose name, alias, chain or manager name holds the keyword.</summary>
        public List<Store> Find(string keyword)
        {
            keyword = keyword ?? "";
            return Stores.FetchAll().Where(i => new[] { i.StoreName, i.Alias, i.ChainStoreName, i.ManagerName }
                .Any(text => text != null && text.Contains(keyword))).ToList();
        }

        /// <summary>
        /// Find under the name Fetch: the page's view state keeps a search's parameter but not its
        /// select method, so an export after a search calls Fetch with keyword.
        /// </summary>
        public List<Store> Fetch(string keyword)
        {
            return Find(keyword);
        }

        /// <summary>Deletes a store without tasks: affectedRows 1; 0 when it still has tasks; -1 on an error.</summary>
        public void Delete(int storeId, out int affectedRows)
        {
            try
            {
                if (new TaskRepository().FetchByStoreId(storeId).Any())
                {
                    affectedRows = 0;
                    return;
                }

                StoreLogic.HardDelete(storeId);
                affectedRows = 1;
            }
            catch (Exception)
            {
                affectedRows = -1;
            }
        }

        public void Update(int storeId, double latitude, double longitude, int importanceLevel, int chainStoreId, int managerId)
        {
            StoreRepository stores = Stores;
            Store store = stores.Fetch(storeId);
            store.StoreCoordinate = new Coordinate(latitude, longitude);
            store.ImportanceLevel = (StoreImportanceLevel)importanceLevel;
            store.ChainStoreId = chainStoreId;
            store.ManagerId = managerId;
            stores.Upsert(store);
        }

        /// <summary>One page of the store's photos taken from fromDate up to toDate, newest first.</summary>
        public List<Photo> FetchPhotos(int storeId, string fromDate, string toDate, int pageIndex, int pageSize, out int StorePhotosCount)
        {
            DateTime from = DateTime.Parse(fromDate), to = DateTime.Parse(toDate);
            List<Photo> photos = new PhotoRepository().FetchByStoreId(storeId).Where(i => i.CreatedAtDate >= from && i.CreatedAtDate < to).ToList();
            StorePhotosCount = photos.Count;
            return photos.Skip(pageIndex * pageSize).Take(pageSize).ToList();
        }

        /// <summary>The notes of the store's task check-ins in the range, with who wrote them.</summary>
        public IEnumerable<object> FetchTaskNotes(int storeId, string from, string to)
        {
            UserRepository users = RepositoryHelper.FetchEmployee(HttpContext.Current.Application);
            return new CheckInRepository().FetchCheckInByStoreId(storeId, DateTime.Parse(from), DateTime.Parse(to))
                .Where(i => i.TheCheckInType == CheckInType.TaskCheckIn && !string.IsNullOrEmpty(i.Notes))
                .Select(i => new { i.CreatedAt, FullName = users.Fetch(i.UserId) == null ? "" : users.Fetch(i.UserId).FullName, i.Notes })
                .ToList();
        }
    }
}
