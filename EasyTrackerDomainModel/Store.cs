/*
 * Value types for a store: its address, its coordinate with a great-circle distance, and its
 * importance level. Store combines them with chain and manager data that StoreRepository fills
 * from joined columns. Address and Coordinate can only be set through their constructors.
 */
using System;

namespace EasyTrackerDomainModel
{
    public enum StoreImportanceLevel
    {
        /// <summary>
        /// These numbers are what StoreRepository writes to and reads from the ImportanceLevel
        /// column.
        /// </summary>
        Normal = 0,
        EveryDay = 1
    }

    public class Address
    {
        public Address(string name, string street1, string street2, string district, string city, string province)
        {
            Name = name;
            Street1 = street1;
            Street2 = street2;
            District = district;
            City = city;
            Province = province;
        }

        public string Name { get; private set; }
        public string Street1 { get; private set; }
        public string Street2 { get; private set; }
        public string District { get; private set; }
        public string City { get; private set; }
        public string Province { get; private set; }

        public override string ToString()
        {
            // The parts are joined from province down to street with no separators, and Name is
            // left out. Null parts add nothing.
            return Province + City + District + Street1 + Street2;
        }
    }

    public class Coordinate
    {
        public Coordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public Coordinate(decimal latitude, decimal longitude) : this((double)latitude, (double)longitude)
        {
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }

        /// <summary>Great-circle distance in metres.</summary>
        public static double Distance(Coordinate a, Coordinate b)
        {
            // Haversine formula on a sphere of radius 6,371 km. Example: points 1° of latitude
            // apart on one meridian give dLat ≈ 0.017453, h ≈ 7.615e-5 and sqrt(h) ≈ 0.008727, so
            // the result is about 111,195 m.
            const double earthRadius = 6371000;
            double dLat = ToRadians(b.Latitude - a.Latitude);
            double dLng = ToRadians(b.Longitude - a.Longitude);
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(ToRadians(a.Latitude)) * Math.Cos(ToRadians(b.Latitude)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            // Math.Min keeps rounding from pushing Asin's argument above 1, where it would return
            // NaN.
            return 2 * earthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }

    public class Store
    {
        public Store(string storeName, Address address, Coordinate coordinate, string phoneNumber)
        {
            StoreName = storeName;
            TheAddress = address;
            StoreCoordinate = coordinate;
            PhoneNumber = phoneNumber;
        }

        public int StoreId { get; set; }
        public string StoreName { get; set; }
        public string Alias { get; set; }
        public string StoreCode { get; set; }
        public string PhoneNumber { get; set; }
        public Address TheAddress { get; set; }
        public Coordinate StoreCoordinate { get; set; }
        /// <summary>
        /// Latitude and Longitude throw NullReferenceException while StoreCoordinate is null.
        /// </summary>
        public double Latitude { get { return StoreCoordinate.Latitude; } }
        public double Longitude { get { return StoreCoordinate.Longitude; } }
        public StoreImportanceLevel ImportanceLevel { get; set; }
        public string ImportanceLevelDescription
        {
            // EveryDay gets one label. Every other value, including Normal and any unnamed number
            // cast from the database, gets the other.
            get { return ImportanceLevel == StoreImportanceLevel.EveryDay ? "每天" : "普通"; }
        }
        public int ChainStoreId { get; set; }
        public string ChainStoreName { get; set; }
        public int ManagerId { get; set; }
        public string ManagerName { get; set; }
    }
}
