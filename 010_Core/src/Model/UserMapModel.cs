/*
 * Maps a user id to its SID, its uuid and a UserState status.
 */
namespace Core.Model
{
    public class UserMapModel
    {
        public string UserId { get; set; }

        public string UserSid { get; set; }

        public UserState Status { get; set; }

        public string UserUuid { get; set; }
    }
}
