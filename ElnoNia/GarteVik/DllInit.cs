/*
 * Defines one static Init that returns the fixed string "GarteVik".
 */
using UnityEngine;

using CyroZa;

#region 还没用起来的
#endregion

namespace GarteVik
{
	public static class DllInit
	{

		static public string Init()
		{
			return "GarteVik";
		}


	}
}
