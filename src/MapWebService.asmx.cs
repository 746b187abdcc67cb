/*
 * Builds JSON for a map page from employees, stores, check-ins and photos, and serves it through
 * ASMX script methods. Each web method creates its own repositories: the employee and store
 * repositories come from application state through RepositoryHelper, and the rest are new
 * instances. Each method queries a time window, projects the rows into anonymous objects and
 * serializes them with Json.NET. GetLatestUpdatesCount, GetTrackingUpdate and GetStoreUpdate take
 * an elapsed time in milliseconds and query the window that ends now. GetLatestUpdates keeps its
 * last result in session and calls GetLatestUpdatesCount to decide whether to reuse it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using EasyTrackerDomainModel;
using EasyTrackerDomainModel.Utility;
using EasyTrackerDomainModel.DataAccessLayer;
using EasyTrackerDomainModel.DataAccessLayer.ValueObject;
using EasyTrackerDomainModel.DataAccessLayer.Service;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using ICheckIn = EasyTrackerDomainModel.ICheckIn;


namespace EasyTrackerSolution
{
	[WebService(Namespace = "http://fieldmap.example/")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[System.ComponentModel.ToolboxItem(false)]
	[System.Web.Script.Services.ScriptService]
	public class MapWebService : System.Web.Services.WebService
	{
		#region Contracts
		/// <summary>
		/// Returned by GetUserLocationsAll: Status true carries the JSON in LocationResponse;
		/// Status false carries the exception text instead.
		/// </summary>
		[DataContract]
		public class GetUserLocationResponse
		{
			[DataMember]
			public bool Status;
			[DataMember]
			public string LocationResponse;
		}

		[DataContract]
		public class GetCheckInStatsResponse
		{
			[DataMember]
			public int StoreId;

			[DataMember]
			public string StoreName;

			[DataMember]
			public double Latitude;

			[DataMember]
			public double Longitude;

			[DataMember]
			public int CheckInCount;

			[DataMember]
			public int PhotoCount;

			[DataMember]
			public List<DateTime> Records; 
		}
		#endregion Contracts

		private struct manager
		{
			public string id;
			public string name;
		}

		[WebMethod]
		public string GetLastestStoreUpdates(int storeId)
		{
			var employeeRepo = RepositoryHelper.FetchEmployee(HttpContext.Current.Application);
			var storeRepo = RepositoryHelper.FetchStore(HttpContext.Current.Application);
			var taskRepo = new TaskRepository();
			var checkInRepo = new CheckInRepository();
			var photoRepo = new PhotoRepository();

			// PhotosTaken check-ins are dropped before ordering newest first and keeping three.
			// The window runs from six days before now to one day after, so at 10:00 on day D it
			// is D-6 10:00 to D+1 10:00. The query is deferred, so employeeRepo.Fetch runs once
			// per check-in while SerializeObject enumerates it.
			var checkIns =
			checkInRepo.FetchCheckInByStoreId(storeId, DateTime.Now.AddDays(-6), DateTime.Now.AddDays(1)).Where(i=>i.TheCheckInType != CheckInType.PhotosTaken)
				.OrderByDescending(i => i.CreatedAt)
				.Take(3).Select(i => new { name = employeeRepo.Fetch(i.UserId).FullName, time = i.CreatedAt.ToString("HH:mm yyyy-MM-dd") });


			// The photo window is three days back to one day ahead, and each file name becomes a
			// relative "Public/Images/" path.
			var photos =
				photoRepo.FetchByStoreId(storeId, DateTime.Now.AddDays(-3), DateTime.Now.AddDays(1), 3).OrderByDescending(i => i.CreatedAtDate).Select(
					i => new { message = "Public/Images/" + i.FileName});

			var updates = new {CheckIns = checkIns, Photos = photos};

			return JsonConvert.SerializeObject(updates);
		}

		[WebMethod(EnableSession = true)]
		public string GetLatestUpdates()
		{
            // Both keys are needed because the stored ticks give the elapsed time. The snapshot is
            // re-serialized only when GetLatestUpdatesCount finds zero new non-photo check-ins and
            // photos.
            if (Session["LatestUpdates"] != null && Session["LatestUpdatedAt"]!= null)
			{
				// Ticks are converted to milliseconds: a snapshot 10 seconds old gives 100,000,000
				// ticks / 10,000 = 10,000 ms.
				var results = GetLatestUpdatesCount((DateTime.Now.Ticks-(long)Session["LatestUpdatedAt"])/TimeSpan.TicksPerMillisecond);
				if (results == 0)
					return JsonConvert.SerializeObject(Session["LatestUpdates"]);
			}

			var employeeRepo = RepositoryHelper.FetchEmployee(HttpContext.Current.Application);
			var storeRepo = RepositoryHelper.FetchStore(HttpContext.Current.Application);
			var taskRepo = new TaskRepository();
			var checkInRepo = new CheckInRepository();
			var photoRepo = new PhotoRepository();

			// Check-in and notes counts cover today only, from midnight to the next midnight.
			// PhotoCount uses FetchByUserId with no dates. NotesCount counts today's check-ins
			// whose Notes is non-empty.
			var employees =
				employeeRepo.FetchAll().Select(
					employee =>
					new
					{
						EmployeeId = employee.UserId,
						FullName = employee.FullName,
						ImagePath = "1",
						Stores = taskRepo.FetchByUserId(employee.UserId).Select(store => store.StoreId),
						CheckInCount = checkInRepo.FetchCheckInByUserId(employee.UserId, DateTime.Now.Date, DateTime.Now.Date.AddDays(1)).Count,
						PhotoCount = photoRepo.FetchByUserId(employee.UserId).Count,
						NotesCount = checkInRepo.FetchCheckInByUserId(employee.UserId, DateTime.Now.Date, DateTime.Now.Date.AddDays(1)).Where(i=>!string.IsNullOrEmpty(i.Notes)).Count()
					});

			// The per-store counts follow the same rules as the employee counts. LatLng holds both
			// coordinates as strings formatted with the current culture.
			var stores = storeRepo.FetchAll().Select(store =>
			new
			{
				StoreId = store.StoreId,
				StoreName = store.StoreName,
				ImagePath = "1",
				Mangers = taskRepo.FetchByStoreId(store.StoreId).Select(i => new { Id = i.UserId, Name = i.UserFullName }).ToList(),
				CheckInCount = checkInRepo.FetchCheckInByStoreId(store.StoreId, DateTime.Now.Date, DateTime.Now.Date.AddDays(1)).Count,
				PhotoCount = photoRepo.FetchByStoreId(store.StoreId).Count,
				NotesCount = checkInRepo.FetchCheckInByStoreId(store.StoreId, DateTime.Now.Date, DateTime.Now.Date.AddDays(1)).Where(i=>!string.IsNullOrEmpty(i.Notes)).Count(),
				ImportanceLevelDescription = store.ImportanceLevelDescription,
				ImportanceLevel = (int)store.ImportanceLevel,
				ChainStoreName= store.ChainStoreName,
				ChainStoreId = store.ChainStoreId,
				LatLng = new string[]{store.StoreCoordinate.Latitude.ToString(), store.StoreCoordinate.Longitude.ToString()}
			});

			var locations =
			    new
			        {
			            EmployeeLocation = employees,
                        StoreLocation = stores
			        };

		    // These queries are deferred, so serializing the cached object later enumerates them
		    // again and calls the repositories afresh.
		    Session["LatestUpdates"] = locations;
		    Session["LatestUpdatedAt"] = DateTime.Now.Ticks;

			return JsonConvert.SerializeObject(locations);
		}


		[WebMethod]
		public int GetLatestUpdatesCount(long elasp)
		{
			var to = DateTime.Now;
		    var from = to.AddTicks((-elasp*TimeSpan.TicksPerMillisecond));

			var checkInRepo = new CheckInRepository();
			var checkIns =
				checkInRepo.FetchCheckInByDate(from, to).Where(i => i.TheCheckInType != CheckInType.PhotosTaken);

			var photoRepo = new PhotoRepository();
			var photos =
				photoRepo.FetchByDate(from, to);

			return checkIns.Count() + photos.Count;
		}

		[WebMethod]
		public string GetTaskStats(int employeeId, DateTime from, DateTime to)
		{
		    var checkInRepo = new CheckInRepository();
			
			var checkIns =
				CheckInLogic.FetchCheckInsByDate(from,to).Where(i => i.UserId == employeeId);
			
			var storeRepo = RepositoryHelper.FetchStore(HttpContext.Current.Application);
		    var taskRepo = new TaskRepository();
			var stores = storeRepo.FetchAll();
            var tasks = taskRepo.FetchByUserId(employeeId).ToList();

		    // Keeps the stores the employee has tasks at. A store with two tasks for this employee
		    // appears twice.
		    var enumStores = stores.Join(tasks, store => store.StoreId, 
		        task => task.StoreId, 
		        (store, task)=>store);


			// Pairs each check-in with its matching assigned stores. If none match, it falls back
			// to storeRepo.Fetch for that StoreId, and a null store is dropped. The output has one
			// entry per check-in and store pair: two check-ins at store 5 with one task there give
			// two identical store 5 entries. The counts and Records inside each entry cover all of
			// the employee's check-ins at that store.
			var results = checkIns.GroupJoin(enumStores, 
                                            checkIn => checkIn.StoreId, 
                                            store => store.StoreId, 
                                            (checkIn, checkInGroup) => new {checkIn, checkInGroup}).SelectMany(
				e => e.checkInGroup.DefaultIfEmpty(storeRepo.Fetch(e.checkIn.StoreId)).Where(s => s != null), (e, s) => new
				{
					StoreName = s.StoreName,
					StoreId = s.StoreId,
					Latitude = s.Latitude,
					Longitude = s.Longitude,
					PhotosCount = checkIns.Count(i=>i.TheUpdateType == UpdateType.Photo && i.StoreId == s.StoreId),
					CheckInCount = checkIns.Count(i => i.TheUpdateType == UpdateType.CheckIn && i.StoreId == s.StoreId),
					Records = checkIns.Where(i => i.TheUpdateType == UpdateType.CheckIn && i.StoreId == s.StoreId).ToList().Select(checkIn=> new {time=checkIn.CreatedAt , managerId=checkIn.UserId , managerName = checkIn.UserFullName})
				});
		    return JsonConvert.SerializeObject(results);
		}

        [WebMethod]
        public string GetCheckInStats(int employeeId, DateTime from, DateTime to)
        {
            var stats = CheckInLogic.FetchCheckInsStatByUserId(employeeId, from, to);


            var results = stats.Select(
                stat =>
                new
                {
                    PhotoUrls = stat.PhotoUrls,
                    StoreName = stat.StoreName,
                    StoreId = stat.StoreId,
                    Latitude = stat.Latitude,
                    Longitude = stat.Longitude,
                    PhotoCount = stat.PhotoCount,
                    StoreCheckInCount = stat.StoreCheckInCount,
                    StoreCheckInNotes = "",
                }
                );

            return JsonConvert.SerializeObject(results);
        }

		[WebMethod]
		public int GetTrackingUpdate(int employeeId, long elasp)
		{
			var to = DateTime.Now;
		    var from = to.AddTicks((-elasp*TimeSpan.TicksPerMillisecond));
			
			var checkInRepo = new CheckInRepository();
		    var checkIns =
		        checkInRepo.FetchCheckInByUserId(employeeId, from, to);

			return checkIns.Count;
		}

		[WebMethod]
		public int GetStoreUpdate(int storeId, long elasp)
        {
            var to = DateTime.Now;
            var from = to.AddTicks((-elasp * TimeSpan.TicksPerMillisecond));

            return CheckInLogic.FetchTaskCheckInsCountByStoreId(storeId, from, to);
        }

		public ICheckIn AccumulateCheckIn(ICheckIn previous, ICheckIn next)
		{
			return previous;
		}

		[WebMethod]
		public GetUserLocationResponse GetUserLocationsAll(int employeeId, DateTime from, DateTime to)
		{
			try
			{
				var checkInRepo = new CheckInRepository();
				var photoRepo = new PhotoRepository();
				var taskRepo = new TaskRepository();

				var tasks = taskRepo.FetchAll();
				// Newest first, so the first element is kept and later ones are compared against
				// it.
				var checkIns = checkInRepo.FetchCheckInByUserId(employeeId, from, to).OrderByDescending(i => i.CreatedAt.Ticks);

				var deduceCheckInCoordinates = new List<ICheckIn>();
				if (checkIns.Count() > 0)
				{
					var previousCheckIn = checkIns.ElementAt(0);
					deduceCheckInCoordinates.Add(previousCheckIn);

					for (var curIndex = 1; curIndex < checkIns.Count(); curIndex++ )
					{
						var currentCheckIn = checkIns.ElementAt(curIndex);
						var distance = Coordinate.Distance(previousCheckIn.CheckInCoordinate, currentCheckIn.CheckInCoordinate);
						// A check-in is kept when its type differs from the last kept one, it lies
						// more than 200 away by Coordinate.Distance, or its Date string differs.
						// The comparison is against the last kept check-in, not the previous row.
						// Example: A kept; B has the same type and day and lies 50 away, so it is
						// skipped; C lies 250 from A, so it is kept and becomes the new base.
						if (previousCheckIn.TheCheckInType != currentCheckIn.TheCheckInType || distance > 200 || string.Compare(previousCheckIn.Date,currentCheckIn.Date)!=0)
						{
							deduceCheckInCoordinates.Add(currentCheckIn);
							previousCheckIn = currentCheckIn;
						}
					}
				}

				// Date is a string key, sorted as text and parsed back with Convert.ToDateTime to
				// count that day's photos by this employee.
				var groupByDate = deduceCheckInCoordinates.GroupBy(checkIn => new {Date = checkIn.Date})
					.OrderByDescending(checkInGroup => checkInGroup.Key.Date)
					.Select(
						checkInGroup =>
						new
							{
								Date = checkInGroup.Key.Date,
								CheckInTask = checkInGroup.Count(i => i.TheCheckInType == CheckInType.TaskCheckIn),
								CheckInBreak = checkInGroup.Count(i => i.TheCheckInType == CheckInType.OnBreak),
								CheckInPhoto = photoRepo.FetchByDate(Convert.ToDateTime(checkInGroup.Key.Date), Convert.ToDateTime(checkInGroup.Key.Date).AddDays(1)).Count(i=>i.UserId == employeeId),
								Coordinates = checkInGroup.OrderByDescending(checkInCoordinate => checkInCoordinate.CreatedAt.Ticks).Select(checkInCoordinate => new
								{
									Coordinate = checkInCoordinate.CheckInCoordinate,
									TimeDescription = (checkInGroup.Last() != checkInCoordinate)?string.Format("{0:HH:mm} - {1:HH:mm}", checkInGroup.ElementAt(checkInGroup.ToList().IndexOf(checkInCoordinate) + 1).CreatedAt, checkInCoordinate.CreatedAt):string.Format("{0:HH:mm}", checkInCoordinate.CreatedAt),
									Stores = tasks.Where(task => checkInCoordinate.TheCheckInType == CheckInType.TaskCheckIn && checkInCoordinate.TaskId == task.TaskId).Select(task => new {StoreId = task.StoreId,StoreName = task.StoreName}),
									TheCheckInType = checkInCoordinate.TheCheckInType
								})
							});

				// The converter is passed so dates are written in ISO 8601 form.
				var settings = new IsoDateTimeConverter();
				var results = JsonConvert.SerializeObject(groupByDate, settings);

				return new GetUserLocationResponse () { Status = true, LocationResponse = results };
			}
			catch (Exception ex)
			{
				return new GetUserLocationResponse() { Status = false, LocationResponse = ex.ToString() };
			}
		}

		/// <summary>
		/// Recursively summarizes the times at one coordinate after sorting them ascending. One or
		/// two times go straight to PrintTime. Otherwise the first gap over 5 minutes splits the
		/// list: the part before it is printed and the rest recurses. 09:00, 09:03, 09:20, 09:22
		/// gives "09:00 , 09:03, 09:20 , 09:22". With no such gap, 09:00, 09:02, 09:04 gives "09:00
		/// --- 09:04".
		/// </summary>
		private static Func<IEnumerable<ICheckIn>, string> GetTimeSpans = (i) =>
			{
				var orderedCheckIns = i.OrderBy(checkedIn => checkedIn.CreatedAt);
				if (orderedCheckIns.Count() == 1)
					return PrintTime(orderedCheckIns);

				if (orderedCheckIns.Count() == 2)
					return PrintTime(orderedCheckIns);

				for (var index = 1; index < i.Count(); index++)
				{
					var diff = orderedCheckIns.ElementAt(index).CreatedAt - orderedCheckIns.ElementAt(index - 1).CreatedAt;
					if (diff.TotalMinutes > 5)
					{
						return string.Concat(PrintTime(orderedCheckIns.Take(index)), ", ",GetTimeSpans(orderedCheckIns.Skip(index)));
					}
				}

				return PrintTime(orderedCheckIns);
			};

		/// <summary>
		/// Prints one time, two times joined by " , ", or the first and last joined by " --- ". An
		/// empty input makes First throw.
		/// </summary>
		private static string PrintTime(IEnumerable<ICheckIn> checkIns)
		{
			if (checkIns.Count() == 1)
				return String.Format("{0:HH:mm}", checkIns.First().CreatedAt);
			if (checkIns.Count() == 2)
				return String.Format("{0:HH:mm} , {1:HH:mm}", checkIns.First().CreatedAt, checkIns.Last().CreatedAt);
			return String.Format("{0:HH:mm} --- {1:HH:mm}", checkIns.First().CreatedAt, checkIns.Last().CreatedAt);
		}

		[WebMethod]
		public String GetUserLocations(int employeeId, DateTime fromDate, DateTime to)
		{
			var checkInRepo = new CheckInRepository();
			var taskRepo = new TaskRepository();
			var photoRepo = new PhotoRepository();

			var tasks = taskRepo.FetchAll();
			var checkIns = checkInRepo.FetchCheckInByUserId(employeeId, fromDate, to);
			var results = checkIns.GroupBy(checkIn => new { Date = checkIn.Date, TheCheckInType = checkIn.TheCheckInType })
								  .OrderBy(checkInGroup => checkInGroup.Key.Date)
								  .Select(checkInGroup => new
									{
										Date = checkInGroup.Key.Date,
										CheckInType = checkInGroup.Key.TheCheckInType,
										Coordinates = checkInGroup.GroupBy(coordinate => new { coordinate.CheckInCoordinate.Latitude, coordinate.CheckInCoordinate.Longitude })
												.Select(coordinateGroup => new
												{
													Coordinate = coordinateGroup.Key,
													TimeDescription = GetTimeSpans(coordinateGroup)
												}),
										PhotoTakenTasks = (from task in tasks
														   join taskCheckIn in checkInGroup
														   on task.TaskId equals taskCheckIn.TaskId
                                                           where taskCheckIn.TheCheckInType == CheckInType.TaskCheckIn
														   select new { task = task, taskCheckIn = taskCheckIn })
														   .Select(e => new
														   {
															   e.task.StoreId,
															   e.task.StoreName,
															   PhotoTaken = photoRepo.FetchByStoreId(e.task.StoreId, fromDate, to, int.MaxValue).Count(i=>i.UserId == employeeId) > 0,
														   })
									});

			var settings = new IsoDateTimeConverter();
			return JsonConvert.SerializeObject(results, settings);
		}
	}
}
