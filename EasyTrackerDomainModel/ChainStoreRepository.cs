/*
 * Reads chain-store and district lookup data straight from the database through DbHelper, each
 * class behind a shared static Instance. Neither class keeps the rows: every read of ChainStores
 * and every call of FetchByShortCap runs its query again.
 */
using System.Collections.Generic;
using System.Linq;
using EasyTrackerDomainModel.DataAccessLayer.Helper;

namespace EasyTrackerDomainModel
{
    public class ChainStoreRepository
    {
        public static readonly ChainStoreRepository Instance = new ChainStoreRepository();

        /// <summary>Chain id to chain name, read from the database.</summary>
        public Dictionary<int, string> ChainStores
        {
            get
            {
                // Each row becomes an id-name pair and then a dictionary entry; ToDictionary
                // throws if two rows share an id.
                return DbHelper.Query("SELECT ChainStoreId, ChainStoreName FROM ChainStores",
                    record => new KeyValuePair<int, string>(DbHelper.Int(record, "ChainStoreId"), DbHelper.Text(record, "ChainStoreName")))
                    .ToDictionary(i => i.Key, i => i.Value);
            }
        }
    }

    public class DistrictDataSource
    {
        public static readonly DistrictDataSource Instance = new DistrictDataSource();

        /// <summary>District names whose pinyin initials or name start with the text.</summary>
        public IEnumerable<string> FetchByShortCap(string prefix)
        {
            // In SQL, || joins strings, so @p0 followed by '%' makes a prefix match; a null prefix
            // becomes "" and then matches every non-NULL value.
            return DbHelper.Query("SELECT DistrictName FROM Districts WHERE ShortCap LIKE @p0 || '%' OR DistrictName LIKE @p0 || '%'",
                record => DbHelper.Text(record, "DistrictName"), prefix ?? "");
        }
    }
}
