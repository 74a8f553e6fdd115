/*
 * Creator named UnitAirBattle for army-category objects; it gives each object a unit base,
 * transform, movement and shooting component, added in that order.
 */
using JALNEDOR;

namespace ElnoNia {
    public class UnitAirBattleCreator : LogicObjCreator {
        public const string CreatorName = "UnitAirBattle";
        override public string GetCreatorName() {
            return CreatorName;
        }
        override public int GetCategory() {
            return (int)EObjCategory.UnitArmy;
        }
        override public void AttachCmpForObj(LogicObj obj) {
            obj.AddCmp(new CmpUnitBase(obj), true);
            obj.AddCmp(new CmpTransform(obj), true);
            obj.AddCmp(new CmpUnitMove(obj), true);
            obj.AddCmp(new CmpUnitShoot(obj), true);
        }
    }
}
