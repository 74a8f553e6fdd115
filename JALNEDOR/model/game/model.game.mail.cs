/*
 * Holds a mail's id and its free-text info, nothing more.
 */
namespace model.game
{
    internal class MailInfo
    {
        public string Id { get; set; }
        public string Info { get; set; }
    }
};
