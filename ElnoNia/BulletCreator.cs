/*
 * Creator named Bullet in the Bullet object category; it gives each object it builds a transform
 * component and then a CmpBullet component.
 */
using System;
using JALNEDOR;

namespace ElnoNia {
	public class BulletCreator : LogicObjCreator {
        public const String CreatorName = "Bullet";
		public override string GetCreatorName()
        {
			return CreatorName;
		}
        public override Int32 GetCategory() {
            return (Int32)EObjCategory.Bullet;
        }
        public override void AttachCmpForObj(LogicObj obj)
        {
            obj.AddCmp(new CmpTransform(obj), true);
            obj.AddCmp(new CmpBullet(obj), true);
        }
    }
}
