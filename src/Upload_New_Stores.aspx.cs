/*
 * Reads an uploaded tab-separated GB2312 text file of stores and creates each store whose name is
 * not yet taken, writing success or failure per line into the response. For each line it maps the
 * chain store name through ChainStoreRepository.Instance and looks up the manager and three
 * visitor names through UserRepository. It then inserts the store through StoreRepository. Only
 * once the store has a nonzero id does it insert one Task per matched visitor through
 * TaskRepository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EasyTrackerDomainModel;

namespace EasyTrackerSolution
{
    public partial class Upload_New_Stores : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Field order per line: chain store name, store code, alias, store name, address,
        /// "latitude,longitude", phone, manager name, then three visitor names.
        /// </summary>
        protected void btn_UploadStore_Click(object sender, EventArgs e)
        {
            var storeRepository = new StoreRepository();
            var userRepository = new UserRepository();
            var taskRepository = new TaskRepository();
            if (fu_UploadStore.HasFile)
            {
                using (var reader = new StreamReader(fu_UploadStore.PostedFile.InputStream, Encoding.GetEncoding("GB2312")))
                {
                    while (reader.Peek() >= 0)
                    {
                        var arraystring = reader.ReadLine().Split('\t');
                        // Lines that do not have exactly eleven fields are skipped without any
                        // message.
                        if (arraystring.Count() != 11) continue;
                        var chainStoreName = arraystring[0];
                        var scode = arraystring[1];
                        var salias = arraystring[2];
                        var sname = arraystring[3];
                        var saddress = arraystring[4];
                        // Field 5 must hold "latitude,longitude". A line without the comma is
                        // reported as failed and skipped.
                        if (!arraystring[5].Contains(","))
                        {
                            Response.Write(Server.HtmlEncode(sname) + " failed");
                            continue;
                        }
                        // For example, "31.2,121.4" gives latitude "31.2" and longitude "121.4";
                        // any parts after a second comma are ignored.
                        var latitude = arraystring[5].Split(',')[0];
                        var longitude = arraystring[5].Split(',')[1];
                        var phoneNumber = arraystring[6];
                        var managerName = arraystring[7];
                        var visitorName1 = arraystring[8];
                        var visitorName2 = arraystring[9];
                        var visitorName3 = arraystring[10];

                        // Store names must be unique; an existing name is reported as failed and
                        // nothing is inserted for that line.
                        if (storeRepository.ExistsName(sname))
                        {
                            Response.Write(Server.HtmlEncode(sname) + " failed");
                        }
                        else
                        {
                            Store store;

                            // The store name doubles as the address name, and the other four
                            // address fields are left empty. Both coordinate strings are parsed
                            // with Convert.ToDecimal under the current culture.
                            store = new Store(sname, new Address(sname, saddress, "", "", "", ""), new Coordinate(Convert.ToDecimal(latitude), Convert.ToDecimal(longitude)), phoneNumber);

                            store.ImportanceLevel = StoreImportanceLevel.Normal;

                            // ChainStores maps ids to names; the first key whose value equals the
                            // given name becomes ChainStoreId. An unknown name leaves ChainStoreId
                            // unset.
                            if (ChainStoreRepository.Instance.ChainStores.ContainsValue(chainStoreName))
                                store.ChainStoreId = ChainStoreRepository.Instance.ChainStores.First(i => i.Value.Equals(chainStoreName)).Key;
                            // A name lookup may return several users. Every match for each visitor
                            // name is collected, so one name can produce several tasks, and a name
                            // that matches nobody adds none.
                            var managerList = userRepository.FetchByFullName(managerName);
                            var userList = new List<User>();
                            userList.AddRange(userRepository.FetchByFullName(visitorName1));
                            userList.AddRange(userRepository.FetchByFullName(visitorName2));
                            userList.AddRange(userRepository.FetchByFullName(visitorName3));
                            // The first user matching the manager name becomes manager; with no
                            // match, UserHelper.DefaultManagerId is used.
                            store.ManagerId = managerList.Count > 0 ? managerList[0].UserId : UserHelper.DefaultManagerId;

                            store.Alias = salias;
                            store.StoreCode = scode;

                            storeRepository.Insert(store);

                            // A nonzero StoreId after Insert is read as success. Tasks are created
                            // only in that case, each with an empty third argument.
                            if (store.StoreId != 0)
                            {
                                Response.Write(Server.HtmlEncode(sname) + " successful");

                                foreach (var user in userList)
                                {
                                    taskRepository.Insert(new Task(user.UserId, store.StoreId, ""));
                                }
                            }
                            else
                            {
                                Response.Write(Server.HtmlEncode(sname) + " failed");
                            }
                        }
                    }
                }

            }
        }
    }
}
