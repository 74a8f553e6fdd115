/*
 * Holds a room's id and its free-text info, nothing more.
 */
namespace model.game
{
    internal class RoomInfo
    {
        public string Id { get; set; }
        public string Info { get; set; }
    }
};
