/*
 * Holds a scene's id, name, config id and free-text info.
 */
namespace model.game
{
    internal class SceneInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ConfigId { get; set; }
        public string Info { get; set; }
    }
};
