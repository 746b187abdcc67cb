/*
 * Reads issues newest first, with the store name and the reporter's name joined in, and deletes
 * issues by id. Every read goes through Query, which takes a WHERE clause on the Issues alias i
 * and its values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EasyTrackerDomainModel.DataAccessLayer.Helper;

namespace EasyTrackerDomainModel.DataAccessLayer.Repository
{
    /// <summary>An issue that an employee reported at a store.</summary>
    public interface IIssue
    {
        int IssueId { get; }
        int StoreId { get; }
        string StoreName { get; }
        int UserId { get; }
        string UserFullName { get; }
        DateTime CreatedAt { get; }
        string IssueDescription { get; }
    }

    public class Issue : IIssue
    {
        public int IssueId { get; set; }
        public int StoreId { get; set; }
        public string StoreName { get; set; }
        public int UserId { get; set; }
        public string UserFullName { get; set; }
        public DateTime CreatedAt { get; set; }
        public string IssueDescription { get; set; }
    }

    public class IssueRepository
    {
        private static List<IIssue> Query(string where, params object[] args)
        {
            // The LEFT JOINs keep an issue whose store or user row is missing; StoreName or
            // UserFullName is then NULL and Text gives null. LastName || FirstName joins the two
            // parts with no space between them, and the result is NULL if either part is NULL.
            return DbHelper.Query(
                "SELECT i.*, s.StoreName, u.LastName || u.FirstName AS UserFullName FROM Issues i " +
                "LEFT JOIN Stores s ON s.StoreId = i.StoreId LEFT JOIN Users u ON u.UserId = i.UserId " + where + " ORDER BY i.CreatedAt DESC",
                record => (IIssue)new Issue
                {
                    IssueId = DbHelper.Int(record, "IssueId"),
                    StoreId = DbHelper.Int(record, "StoreId"),
                    StoreName = DbHelper.Text(record, "StoreName"),
                    UserId = DbHelper.Int(record, "UserId"),
                    UserFullName = DbHelper.Text(record, "UserFullName"),
                    CreatedAt = DbHelper.Date(record, "CreatedAt"),
                    IssueDescription = DbHelper.Text(record, "IssueDescription")
                }, args);
        }

        public IEnumerable<IIssue> FetchByDate(DateTime from, DateTime to)
        {
            // from is inclusive and to is exclusive, both compared as DbHelper's date text.
            return Query("WHERE i.CreatedAt >= @p0 AND i.CreatedAt < @p1", from, to);
        }

        public IIssue Fetch(int issueId)
        {
            // Null when no issue has the id.
            return Query("WHERE i.IssueId = @p0", issueId).FirstOrDefault();
        }

        public void Delete(IIssue issue)
        {
            // Only IssueId is read from the issue; its other fields can hold anything.
            DbHelper.Execute("DELETE FROM Issues WHERE IssueId = @p0", issue.IssueId);
        }
    }
}
