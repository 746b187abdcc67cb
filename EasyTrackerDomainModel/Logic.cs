/*
 * Domain operations for users, tasks, stores and check-ins. Some run SQL through DbHelper and map
 * each row with a lambda; others build on the repositories and then filter, merge and count in
 * memory. Judging by how the arguments are laid out (Upsert's appended StoreId fills @p14), each
 * SQL call's trailing arguments fill @p0, @p1 and so on, in order. Nothing here caches results,
 * apart from StoreLogic reloading the application's store list after a delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EasyTrackerDomainModel.DataAccessLayer.Helper;
using EasyTrackerDomainModel.DataAccessLayer.ValueObject;
using EasyTrackerDomainModel.Utility;

namespace EasyTrackerDomainModel
{
    public static class UserHelper
    {
        /// <summary>True when the user exists and the password matches its stored hash.</summary>
        public static bool Validate(string userName, string password)
        {
            List<string[]> rows = DbHelper.Query("SELECT PasswordHash, PasswordSalt FROM Users WHERE UserName = @p0",
                record => new[] { DbHelper.Text(record, "PasswordHash"), DbHelper.Text(record, "PasswordSalt") }, userName);
            // Login fails unless exactly one row matched and it has a stored hash. A null password
            // is hashed as the empty string. The stored salt is hashed with the given password,
            // and the Base64 result must equal the stored hash exactly.
            return rows.Count == 1 && rows[0][0] != null && PasswordHasher.Hash(password ?? "", rows[0][1]) == rows[0][0];
        }

        /// <summary>The user's id, or -1 when there is no such user.</summary>
        public static int FetchUserIdByUserName(string userName)
        {
            object id = DbHelper.Scalar("SELECT UserId FROM Users WHERE UserName = @p0", userName);
            // Convert.ToInt32 accepts whatever numeric type the provider returns for the id, such
            // as a long.
            return id == null ? -1 : Convert.ToInt32(id);
        }

        /// <summary>Binds the Android device to the user.</summary>
        public static void Bind(string userName, string deviceId)
        {
            // An unknown user name updates no rows, and nothing reports it.
            DbHelper.Execute("UPDATE Users SET DeviceId = @p0 WHERE UserName = @p1", deviceId, userName);
        }

        /// <summary>The manager of a store whose manager is not found: none, the manager lists' empty item.</summary>
        public const int DefaultManagerId = 0;
    }

    public static class TaskLogic
    {
        public static IEnumerable<Task> FetchByUserId(int userId)
        {
            return new TaskRepository().FetchByUserId(userId);
        }

        /// <summary>Tasks whose employee or store name holds the keyword; "" gives all.</summary>
        public static IEnumerable<Task> Find(string keyword)
        {
            // The one keyword fills both @p0 slots. instr(...) > 0 is a substring test, so "Li"
            // matches a LastName||FirstName of "LiMing". Because of the left joins, a task whose
            // user or store row is gone has a null name there, and that side never matches.
            return TaskRepository.Query("WHERE instr(u.LastName || u.FirstName, @p0) > 0 OR instr(s.StoreName, @p0) > 0", keyword ?? "");
        }
    }

    public static class StoreLogic
    {
        /// <summary>Deletes the store with its tasks, check-ins, photos and issues, and reloads the cached stores.</summary>
        public static void HardDelete(int storeId)
        {
            // The dependent rows are deleted first and the Stores row last. The statements run one
            // by one, so a failure partway leaves the earlier tables already cleared.
            foreach (string table in new[] { "Tasks", "CheckIns", "Photos", "Issues", "Stores" })
            {
                DbHelper.Execute("DELETE FROM " + table + " WHERE StoreId = @p0", storeId);
            }
            // This needs a live web request. Outside one, HttpContext.Current is null and this
            // line throws after the rows are already deleted.
            DataAccessLayer.Service.RepositoryHelper.LoadStores(System.Web.HttpContext.Current.Application);
        }
    }

    public static class CheckInLogic
    {
        /// <summary>Check-ins (but the photos-taken kind) and photos of the range, newest first.</summary>
        public static IEnumerable<UpdateStream> FetchCheckInsByDate(DateTime from, DateTime to)
        {
            // The range is from inclusive and to exclusive.
            return Stream("WHERE CreatedAt >= @p0 AND CreatedAt < @p1", from, to);
        }

        public static IEnumerable<UpdateStream> FetchTaskCheckInByUserId(int userId, DateTime from, DateTime to)
        {
            // @p0 and @p1 are the range, so the user id takes @p2 and the type takes @p3, matching
            // the argument order. The Kind filter excludes photo rows.
            return Stream("WHERE UserId = @p2 AND CreatedAt >= @p0 AND CreatedAt < @p1 AND Kind = 'CheckIn' AND CheckInType = @p3",
                from, to, userId, (int)CheckInType.TaskCheckIn);
        }

        private static IEnumerable<UpdateStream> Stream(string where, params object[] args)
        {
            // The WHERE text is applied to the union of check-in and photo rows. It can therefore
            // only name the union's columns (Kind, CheckInType, UserId, StoreId, CreatedAt,
            // FileName). Photo rows carry a NULL CheckInType, so any CheckInType test drops them.
            // The left joins keep rows whose store or user is gone, with null names.
            return DbHelper.Query(
                "SELECT x.*, s.StoreName, u.LastName || u.FirstName AS UserFullName FROM (SELECT * FROM (" +
                "SELECT 'CheckIn' AS Kind, CheckInType, UserId, StoreId, CreatedAt, NULL AS FileName FROM CheckIns WHERE CheckInType <> " + (int)CheckInType.PhotosTaken +
                " UNION ALL SELECT 'Photo', NULL, UserId, StoreId, CreatedAt, FileName FROM Photos) " + where + ") x " +
                "LEFT JOIN Stores s ON s.StoreId = x.StoreId LEFT JOIN Users u ON u.UserId = x.UserId ORDER BY x.CreatedAt DESC",
                record => new UpdateStream
                {
                    // Only the literal Kind "Photo" maps to UpdateType.Photo.
                    TheUpdateType = DbHelper.Text(record, "Kind") == "Photo" ? UpdateType.Photo : UpdateType.CheckIn,
                    CreatedAt = DbHelper.Text(record, "CreatedAt"),
                    StoreId = DbHelper.Int(record, "StoreId"),
                    StoreName = DbHelper.Text(record, "StoreName"),
                    UserId = DbHelper.Int(record, "UserId"),
                    UserFullName = DbHelper.Text(record, "UserFullName"),
                    FileName = DbHelper.Text(record, "FileName")
                }, args);
        }

        /// <summary>A row per store where the user has a task, checked in or took photos in the range.</summary>
        public static IEnumerable<CheckInReportItemByUser> FetchCheckInsStatByUserId(int userId, DateTime from, DateTime to)
        {
            // Check-ins come back already limited to the range. Photos are loaded for all time and
            // filtered in memory below.
            IList<ICheckIn> checkIns = new CheckInRepository().FetchCheckInByUserId(userId, from, to);
            List<Photo> photos = new PhotoRepository().FetchByUserId(userId).Where(i => i.CreatedAtDate >= from && i.CreatedAtDate < to).ToList();
            StoreRepository stores = new StoreRepository();
            // Store ids come from all of the user's tasks (not limited to the range) plus the
            // ranged check-ins and photos, with duplicates removed. Check-ins without a StoreId
            // are counted nowhere.
            IEnumerable<int> storeIds = new TaskRepository().FetchByUserId(userId).Select(i => i.StoreId)
                .Concat(checkIns.Where(i => i.StoreId.HasValue).Select(i => i.StoreId.Value))
                .Concat(photos.Select(i => i.StoreId)).Distinct();

            // Ids that match no store are dropped. Example: a task at store 5, two check-ins at 5
            // (one a task check-in) and a photo at 7 give two rows. Store 5 gets 0 photos, a
            // StoreCheckInCount of 2 and a TaskCheckInCount of 1. Store 7 gets 1 photo with the
            // URL "Public/Images/" plus its file name, and 0 check-ins.
            return storeIds.Select(stores.Fetch).Where(store => store != null).Select(store => new CheckInReportItemByUser
            {
                StoreId = store.StoreId,
                StoreName = store.StoreName,
                ChainStoreName = store.ChainStoreName,
                Latitude = store.Latitude,
                Longitude = store.Longitude,
                PhotoUrls = photos.Where(i => i.StoreId == store.StoreId).Select(i => "Public/Images/" + i.FileName).ToList(),
                PhotoCount = photos.Count(i => i.StoreId == store.StoreId),
                StoreCheckInCount = checkIns.Count(i => i.StoreId == store.StoreId),
                TaskCheckInCount = checkIns.Count(i => i.StoreId == store.StoreId && i.TheCheckInType == CheckInType.TaskCheckIn)
            }).ToList();
        }

        public static int FetchTaskCheckInsCountByStoreId(int storeId, DateTime from, DateTime to)
        {
            // The count is taken in memory over the store's ranged check-ins.
            return new CheckInRepository().FetchCheckInByStoreId(storeId, from, to).Count(i => i.TheCheckInType == CheckInType.TaskCheckIn);
        }
    }
}
