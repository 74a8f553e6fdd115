/*
 * Plain internal record pairing a unit config, an air line and a CDMS count.
 */
using ElnoNia;

namespace ElnoNia
{
	internal class BornUnitTask
	{
		internal UnitCfgData Cfg;
		internal AirLine Line;
		internal long CDMS;
	}
}
