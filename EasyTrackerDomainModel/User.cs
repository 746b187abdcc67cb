/*
 * User holds one Users row. FullName puts LastName before FirstName, the same order as the
 * u.LastName || u.FirstName expressions in the SQL elsewhere. When both parts are empty,
 * UserRepository treats the row as a site account rather than an employee.
 */
namespace EasyTrackerDomainModel
{
    /// <summary>An employee or a site account; the name splits into LastName (the first character) and FirstName.</summary>
    public class User
    {
        public User()
        {
            // New users start with status 1, active.
            UserStatusId = 1;
        }

        /// <summary>
        /// Calling this() keeps the default status of 1.
        /// </summary>
        public User(string firstName, string lastName, string mobilePhone, string phoneNumber, string userName) : this()
        {
            FirstName = firstName;
            LastName = lastName;
            MobilePhone = mobilePhone;
            PhoneNumber = phoneNumber;
            UserName = userName;
        }

        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Null parts count as empty, so a user with neither name has a FullName of "".
        /// </summary>
        public string FullName { get { return LastName + FirstName; } }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        public string PhoneNumber { get; set; }
        public string DeviceId { get; set; }
        public string EmployeeCode { get; set; }
        /// <summary>1 = active, 0 = inactive.</summary>
        public int UserStatusId { get; set; }
    }
}
