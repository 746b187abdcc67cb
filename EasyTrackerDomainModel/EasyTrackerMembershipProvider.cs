/*
 * Connects the Users table to ASP.NET membership and roles. The membership provider validates
 * through UserHelper. It creates an account by inserting a User and then storing a freshly salted
 * hash, and it replaces the hash when a password is changed or reset; the members it does not back
 * throw NotSupportedException. The role provider reads the single Role column of each user, so a
 * user has zero or one role and roles cannot be changed through it.
 */
using System;
using System.Security.Cryptography;
using System.Web.Security;
using EasyTrackerDomainModel.DataAccessLayer.Helper;
using EasyTrackerDomainModel.Utility;

namespace EasyTrackerDomainModel
{
    /// <summary>Site accounts in the Users table: the user name is the e-mail, the password is kept salted and hashed.</summary>
    public class EasyTrackerMembershipProvider : MembershipProvider
    {
        public override string ApplicationName { get; set; }
        public override bool EnablePasswordReset { get { return true; } }
        public override bool EnablePasswordRetrieval { get { return false; } }
        public override bool RequiresQuestionAndAnswer { get { return false; } }
        public override bool RequiresUniqueEmail { get { return false; } }
        /// <summary>
        /// These values are reported settings only; nothing in this class counts failed attempts.
        /// </summary>
        public override int MaxInvalidPasswordAttempts { get { return int.MaxValue; } }
        public override int PasswordAttemptWindow { get { return 0; } }
        public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Hashed; } }
        /// <summary>
        /// CreateUser and ChangePassword use this as the lower bound on password length: a
        /// 5-character password is rejected and a 6-character one is accepted.
        /// </summary>
        public override int MinRequiredPasswordLength { get { return 6; } }
        public override int MinRequiredNonAlphanumericCharacters { get { return 0; } }
        public override string PasswordStrengthRegularExpression { get { return ""; } }

        public override bool ValidateUser(string username, string password)
        {
            return UserHelper.Validate(username, password);
        }

        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer,
            bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            // The password is checked first, so a short password reports InvalidPassword even when
            // the name is already taken.
            if (string.IsNullOrEmpty(password) || password.Length < MinRequiredPasswordLength)
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }
            // A negative id from FetchUserIdByUserName is taken to mean there is no such user; an
            // id of 0 or above means the name is taken.
            if (UserHelper.FetchUserIdByUserName(username) >= 0)
            {
                status = MembershipCreateStatus.DuplicateUserName;
                return null;
            }

            User user = new User("", "", "", "", username) { Email = email };
            new UserRepository().Insert(user);
            // An id still at 0 or below after Insert is taken as a failed insert.
            if (user.UserId <= 0)
            {
                status = MembershipCreateStatus.ProviderError;
                return null;
            }
            // This must follow Insert: SetPassword is an UPDATE by UserName and changes nothing
            // until the row exists.
            SetPassword(username, password);
            status = MembershipCreateStatus.Success;
            return GetUser(username, false);
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            // The old password must validate before the new one's length is checked; any failure
            // returns false without saying which check failed.
            if (!ValidateUser(username, oldPassword) || string.IsNullOrEmpty(newPassword) || newPassword.Length < MinRequiredPasswordLength)
            {
                return false;
            }
            SetPassword(username, newPassword);
            return true;
        }

        /// <summary>Gives the user a new random password and returns it.</summary>
        public override string ResetPassword(string username, string answer)
        {
            // answer is never read, which matches RequiresQuestionAndAnswer being false.
            if (UserHelper.FetchUserIdByUserName(username) < 0)
            {
                throw new MembershipPasswordException("该用户不存在：" + username);
            }

            // 56 characters: letters and digits without look-alikes such as l, I, O, 0 and 1.
            const string letters = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            byte[] bytes = new byte[8];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            char[] password = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each random byte picks a character by remainder; for example, byte 200 gives 200
                // % 56 = 32, which is the 'J' of the upper-case run.
                password[i] = letters[bytes[i] % letters.Length];
            }
            // The same string is stored and returned, so the caller gets the plain password that
            // now validates.
            SetPassword(username, new string(password));
            return new string(password);
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            int userId = UserHelper.FetchUserIdByUserName(username);
            if (userId < 0)
            {
                return null;
            }
            User user = new UserRepository().Fetch(userId);
            // Name is the provider's configured name and the user id is the provider key; the
            // account always shows as approved and not locked out, and every date is
            // DateTime.MinValue.
            return new MembershipUser(Name, user.UserName, user.UserId, user.Email, null, null, true, false,
                DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
        }

        private static void SetPassword(string username, string password)
        {
            // Each call makes a new salt and stores it beside the hash in one UPDATE, so the old
            // salt and hash are replaced together.
            string salt = PasswordHasher.NewSalt();
            DbHelper.Execute("UPDATE Users SET PasswordHash = @p0, PasswordSalt = @p1 WHERE UserName = @p2", PasswordHasher.Hash(password, salt), salt, username);
        }

        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
        public override bool DeleteUser(string username, bool deleteAllRelatedData) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override int GetNumberOfUsersOnline() { throw new NotSupportedException(); }
        public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { throw new NotSupportedException(); }
        public override string GetUserNameByEmail(string email) { throw new NotSupportedException(); }
        public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
        public override void UpdateUser(MembershipUser user) { throw new NotSupportedException(); }
    }

    /// <summary>Each user holds at most one role, the Role column of Users ("Admin" or "StoreManager").</summary>
    public class EasyTrackerRoleProvider : RoleProvider
    {
        public override string ApplicationName { get; set; }

        public override string[] GetRolesForUser(string username)
        {
            // Scalar gives null when there is no row or Role is NULL, and as string gives null for
            // a non-text value; in each case the user has no roles.
            string role = DbHelper.Scalar("SELECT Role FROM Users WHERE UserName = @p0", username) as string;
            return string.IsNullOrEmpty(role) ? new string[0] : new[] { role };
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            // An exact, case-sensitive match against the user's one role.
            return Array.IndexOf(GetRolesForUser(username), roleName) >= 0;
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
        public override void CreateRole(string roleName) { throw new NotSupportedException(); }
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) { throw new NotSupportedException(); }
        public override string[] FindUsersInRole(string roleName, string usernameToMatch) { throw new NotSupportedException(); }
        public override string[] GetAllRoles() { throw new NotSupportedException(); }
        public override string[] GetUsersInRole(string roleName) { throw new NotSupportedException(); }
        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
        public override bool RoleExists(string roleName) { throw new NotSupportedException(); }
    }
}
