/*
 * Loads check-ins through DbHelper. Each public fetch passes a WHERE clause and its values to
 * Query, which adds the ordering and turns every row into a StoreCheckIn through Map.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EasyTrackerDomainModel.DataAccessLayer.Helper;

namespace EasyTrackerDomainModel
{
    /// <summary>Check-ins, newest first; a range takes from inclusive and to exclusive.</summary>
    public class CheckInRepository
    {
        private static IList<ICheckIn> Query(string where, params object[] args)
        {
            // CheckInId breaks ties between check-ins with equal CreatedAt, so the order stays the
            // same from one call to the next.
            return DbHelper.Query("SELECT * FROM CheckIns " + where + " ORDER BY CreatedAt DESC, CheckInId DESC", Map, args).ToList<ICheckIn>();
        }

        private static StoreCheckIn Map(IDataRecord record)
        {
            // StoreId is tested for DBNull directly because DbHelper.Int would turn NULL into 0;
            // the other integer and real columns do get 0 when NULL.
            return new StoreCheckIn
            {
                CheckInId = DbHelper.Int(record, "CheckInId"),
                TheCheckInType = (CheckInType)DbHelper.Int(record, "CheckInType"),
                CreatedAt = DbHelper.Date(record, "CreatedAt"),
                UserId = DbHelper.Int(record, "UserId"),
                StoreId = record["StoreId"] == DBNull.Value ? (int?)null : DbHelper.Int(record, "StoreId"),
                TaskId = DbHelper.Int(record, "TaskId"),
                Notes = DbHelper.Text(record, "Notes"),
                CheckInCoordinate = new Coordinate(DbHelper.Real(record, "Latitude"), DbHelper.Real(record, "Longitude"))
            };
        }

        public ICheckIn Fetch(int checkInId)
        {
            // Null when no row has the id.
            return Query("WHERE CheckInId = @p0", checkInId).FirstOrDefault();
        }

        public IList<ICheckIn> FetchCheckInByDate(DateTime from, DateTime to)
        {
            // A one-day range runs from that day's midnight to the next day's midnight; DbHelper
            // sends both bounds as text in its DateFormat.
            return Query("WHERE CreatedAt >= @p0 AND CreatedAt < @p1", from, to);
        }

        public IList<ICheckIn> FetchCheckInByStoreId(int storeId, DateTime from, DateTime to)
        {
            return Query("WHERE StoreId = @p0 AND CreatedAt >= @p1 AND CreatedAt < @p2", storeId, from, to);
        }

        public IList<ICheckIn> FetchCheckInByUserId(int userId, DateTime from, DateTime to)
        {
            return Query("WHERE UserId = @p0 AND CreatedAt >= @p1 AND CreatedAt < @p2", userId, from, to);
        }
    }
}
