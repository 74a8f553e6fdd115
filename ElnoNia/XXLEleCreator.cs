/*
 * Creator named XXLEle with the Null category; its AttachCmpForObj adds no components to the
 * objects it builds.
 */
using System;
using JALNEDOR;
using IntMath;
using CyroZa;

namespace ElnoNia {
	public class XXLEleCreator : LogicObjCreator {
		public const String CreatorName = "XXLEle";
		override public String GetCreatorName() {
			return CreatorName;
		}
		override public Int32 GetCategory() {
			return (Int32) EObjCategory.Null;
		}
		override public void AttachCmpForObj(LogicObj obj) {
		}
	}
}
