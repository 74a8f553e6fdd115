/*
 * Defines the creator named "BlockPlayer": it reports category 0 and gives each object it builds a
 * single CmpBlockPlayerData component.
 */
namespace ElnoNia
{
    public class BlockPlayerCreator : LogicObjCreator
    {
        public const string CreatorName = "BlockPlayer";

        public override string GetCreatorName()
        {
            return CreatorName;
        }

        public override int GetCategory()
        {
            return 0;
        }

        public override void AttachCmpForObj(LogicObj obj)
        {
            obj.AddCmp(new CmpBlockPlayerData(obj), true);
        }
    }
}
