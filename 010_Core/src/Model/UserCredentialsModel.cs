/*
 * LiteDB record holding a user name and password, keyed by the integer Id.
 */
using LiteDB;

namespace Core.Model
{
    public class UserCredentialsModel
    {
        [BsonId]
        public int Id { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
