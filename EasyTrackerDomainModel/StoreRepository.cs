/*
 * Persists stores. Reads come from a CachedList filled by one joined query. Every write calls
 * CachedList<Store>.Written() before its SQL so that later reads load again.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using EasyTrackerDomainModel.DataAccessLayer.Helper;

namespace EasyTrackerDomainModel
{
    /// <summary>
    /// Stores in the database, with their chain and manager names. Reads answer from a list loaded
    /// on first use and again after any StoreRepository wrote (see UserRepository).
    /// </summary>
    public class StoreRepository
    {
        /// <summary>
        /// The left joins keep a store whose chain or manager is missing, such as a ManagerId that
        /// matches no user, with a null ChainStoreName or ManagerName.
        /// </summary>
        private const string Select =
            "SELECT s.*, c.ChainStoreName, u.LastName || u.FirstName AS ManagerName FROM Stores s " +
            "LEFT JOIN ChainStores c ON c.ChainStoreId = s.ChainStoreId LEFT JOIN Users u ON u.UserId = s.ManagerId";

        private readonly CachedList<Store> stores = new CachedList<Store>(() => DbHelper.Query(Select + " ORDER BY s.StoreId", Map));

        private IEnumerable<Store> All
        {
            get { return stores.Items; }
        }

        /// <summary>
        /// The address takes the store name as its Name.
        /// </summary>
        private static Store Map(IDataRecord record)
        {
            return new Store(
                DbHelper.Text(record, "StoreName"),
                new Address(DbHelper.Text(record, "StoreName"), DbHelper.Text(record, "Street1"), DbHelper.Text(record, "Street2"),
                    DbHelper.Text(record, "District"), DbHelper.Text(record, "City"), DbHelper.Text(record, "Province")),
                new Coordinate(DbHelper.Real(record, "Latitude"), DbHelper.Real(record, "Longitude")),
                DbHelper.Text(record, "PhoneNumber"))
            {
                // An ImportanceLevel number other than 0 or 1 still casts to an enum value, one
                // with no name.
                StoreId = DbHelper.Int(record, "StoreId"),
                Alias = DbHelper.Text(record, "Alias"),
                StoreCode = DbHelper.Text(record, "StoreCode"),
                ImportanceLevel = (StoreImportanceLevel)DbHelper.Int(record, "ImportanceLevel"),
                ChainStoreId = DbHelper.Int(record, "ChainStoreId"),
                ChainStoreName = DbHelper.Text(record, "ChainStoreName"),
                ManagerId = DbHelper.Int(record, "ManagerId"),
                ManagerName = DbHelper.Text(record, "ManagerName")
            };
        }

        public bool ExistsName(string storeName)
        {
            // This is an exact, case-sensitive comparison against the loaded list.
            return All.Any(i => i.StoreName == storeName);
        }

        public bool HaveStore(int storeId)
        {
            return Fetch(storeId) != null;
        }

        /// <summary>Stores a new store and sets its StoreId; a name already taken leaves StoreId at 0.</summary>
        public void Insert(Store store)
        {
            // Written is called before the insert, so the list is reloaded even when the insert
            // fails.
            CachedList<Store>.Written();
            try
            {
                store.StoreId = DbHelper.Insert(
                    "INSERT INTO Stores (StoreName, Alias, StoreCode, PhoneNumber, Street1, Street2, District, City, Province, Latitude, Longitude, ImportanceLevel, ChainStoreId, ManagerId) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13)", Values(store));
            }
            catch (DbException)
            {
                // Any DbException, not only a duplicate name, ends here and sets StoreId to 0.
                store.StoreId = 0;
            }
        }

        /// <summary>Updates a stored store (StoreId set), else inserts it.</summary>
        public void Upsert(Store store)
        {
            // A StoreId of 0 marks a store that has not been stored yet.
            if (store.StoreId == 0)
            {
                Insert(store);
                return;
            }

            CachedList<Store>.Written();
            // StoreId becomes the fifteenth value and so fills @p14 in the WHERE clause.
            List<object> values = new List<object>(Values(store)) { store.StoreId };
            DbHelper.Execute(
                "UPDATE Stores SET StoreName = @p0, Alias = @p1, StoreCode = @p2, PhoneNumber = @p3, Street1 = @p4, Street2 = @p5, District = @p6, City = @p7, " +
                "Province = @p8, Latitude = @p9, Longitude = @p10, ImportanceLevel = @p11, ChainStoreId = @p12, ManagerId = @p13 WHERE StoreId = @p14", values.ToArray());
        }

        private static object[] Values(Store store)
        {
            Address address = store.TheAddress;
            // The order must match the column list @p0 to @p13 in Insert and Upsert. TheAddress
            // and StoreCoordinate must not be null.
            return new object[]
            {
                store.StoreName, store.Alias, store.StoreCode, store.PhoneNumber, address.Street1, address.Street2, address.District, address.City,
                address.Province, store.Latitude, store.Longitude, (int)store.ImportanceLevel, store.ChainStoreId, store.ManagerId
            };
        }

        /// <summary>Stores whose name starts with the text, the exact name first.</summary>
        public IEnumerable<Store> FetchByName(string name)
        {
            name = name ?? "";
            // A null name becomes "", which every name starts with. OrderBy is stable, so the
            // exact match comes first and the rest stay in StoreId order. For example, "Mart"
            // returns "Mart" before "Mart 2".
            return All.Where(i => i.StoreName.StartsWith(name)).OrderBy(i => i.StoreName == name ? 0 : 1).ToList();
        }

        public Store Fetch(int storeId)
        {
            // Returns null when no loaded store has that id.
            return All.FirstOrDefault(i => i.StoreId == storeId);
        }

        public IEnumerable<Store> FetchAll()
        {
            // Each call returns a new list, so the caller can change it without touching the
            // loaded one.
            return All.ToList();
        }
    }
}
