/*
 * Reads and deletes Photos rows. Every read goes through Query, which adds a fixed SELECT and
 * ordering to the given WHERE text and maps each row with Map. Nothing is cached, so each call
 * queries the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EasyTrackerDomainModel.DataAccessLayer.Helper;

namespace EasyTrackerDomainModel
{
    /// <summary>Photo records, newest first; a range takes from inclusive and to exclusive.</summary>
    public class PhotoRepository
    {
        private static List<Photo> Query(string where, params object[] args)
        {
            // Photos with the same CreatedAt come out with the higher PhotoId first.
            return DbHelper.Query("SELECT * FROM Photos " + where + " ORDER BY CreatedAt DESC, PhotoId DESC", Map, args);
        }

        private static Photo Map(IDataRecord record)
        {
            return new Photo
            {
                PhotoId = DbHelper.Int(record, "PhotoId"),
                UserId = DbHelper.Int(record, "UserId"),
                StoreId = DbHelper.Int(record, "StoreId"),
                FileName = DbHelper.Text(record, "FileName"),
                CreatedAtDate = DbHelper.Date(record, "CreatedAt")
            };
        }

        public Photo Fetch(int photoId)
        {
            // Returns null when no photo has that id.
            return Query("WHERE PhotoId = @p0", photoId).FirstOrDefault();
        }

        public void Delete(Photo photo)
        {
            DbHelper.Execute("DELETE FROM Photos WHERE PhotoId = @p0", photo.PhotoId);
        }

        public IEnumerable<Photo> FetchByStoreId(int storeId, DateTime from, DateTime to, int maxCount)
        {
            // All matching rows are loaded first, and only the newest maxCount are kept. A
            // maxCount of zero or less gives none.
            return Query("WHERE StoreId = @p0 AND CreatedAt >= @p1 AND CreatedAt < @p2", storeId, from, to).Take(maxCount);
        }

        public IList<Photo> FetchByStoreId(int storeId)
        {
            return Query("WHERE StoreId = @p0", storeId);
        }

        public IList<Photo> FetchByUserId(int userId)
        {
            return Query("WHERE UserId = @p0", userId);
        }

        public IList<Photo> FetchByDate(DateTime from, DateTime to)
        {
            return Query("WHERE CreatedAt >= @p0 AND CreatedAt < @p1", from, to);
        }
    }
}
