/*
 * Defines the check-in and photo records that the repositories fill from database rows, and the
 * entry type of the merged update stream. StoreCheckIn is the ICheckIn that the check-in
 * repository builds. UpdateStream keeps CreatedAt as text and tags each entry with an UpdateType.
 */
using System;

namespace EasyTrackerDomainModel
{
    public enum CheckInType
    {
        /// <summary>
        /// The explicit values are the integers stored in the CheckInType column, which the
        /// repository casts back; an integer outside 1-4 becomes an unnamed enum value rather than
        /// an error.
        /// </summary>
        TaskCheckIn = 1,
        SingleCheckIn = 2,
        OnBreak = 3,
        PhotosTaken = 4
    }

    /// <summary>A check-in that the Android client recorded.</summary>
    public interface ICheckIn
    {
        int CheckInId { get; }
        CheckInType TheCheckInType { get; }
        DateTime CreatedAt { get; }
        /// <summary>The day of CreatedAt, "yyyy-MM-dd".</summary>
        string Date { get; }
        int UserId { get; }
        int? StoreId { get; }
        int TaskId { get; }
        string Notes { get; }
        Coordinate CheckInCoordinate { get; }
    }

    public class StoreCheckIn : ICheckIn
    {
        public int CheckInId { get; set; }
        public CheckInType TheCheckInType { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// Computed from CreatedAt on each read, so it never goes out of step with it; the time of
        /// day is dropped.
        /// </summary>
        public string Date { get { return CreatedAt.ToString("yyyy-MM-dd"); } }
        public int UserId { get; set; }
        /// <summary>
        /// Null when the row's StoreId column is NULL.
        /// </summary>
        public int? StoreId { get; set; }
        public int TaskId { get; set; }
        public string Notes { get; set; }
        public Coordinate CheckInCoordinate { get; set; }
    }

    public class Photo
    {
        public int PhotoId { get; set; }
        public int UserId { get; set; }
        public int StoreId { get; set; }
        /// <summary>The file under Public/Images/.</summary>
        public string FileName { get; set; }
        public DateTime CreatedAtDate { get; set; }
    }

    public enum UpdateType
    {
        CheckIn,
        Photo
    }

    /// <summary>One entry of the merged stream of check-ins and photos.</summary>
    public class UpdateStream
    {
        public UpdateType TheUpdateType { get; set; }
        public string CreatedAt { get; set; }
        public int StoreId { get; set; }
        public string StoreName { get; set; }
        public int UserId { get; set; }
        public string UserFullName { get; set; }
        public string FileName { get; set; }
    }
}
