/*
 * Defines the creator named "GameBoardAirBattle": it reports category 0 and adds an air battle
 * board component followed by a scene component to each object.
 */
namespace ElnoNia
{

	public class GameBoardAirBattleCreator : LogicObjCreator
	{
		public const string CreatorName = "GameBoardAirBattle";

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
			obj.AddCmp(new CmpGameBoardAirBattle(obj), true);
			obj.AddCmp(new CmpSceneBase(obj), true);
		}
	}
}
