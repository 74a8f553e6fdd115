/*
 * Defines the creator named "GameRoom": it reports category 0 and gives each object it builds a
 * single CmpGameRoom component.
 */
namespace ElnoNia
{
    public class CmpGameRoomCreator : LogicObjCreator
    {
        public const string CreatorName = "GameRoom";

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
            obj.AddCmp(new CmpGameRoom(obj), true);
        }
    }
}
