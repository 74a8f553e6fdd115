/*
 * Pairs an element id with a count, which starts at zero.
 */
namespace ElnoNia
{
	public class CollectTargetInfo
	{
		public EEleCfgId Ele;
		public int Count = 0;
	}
}
