/*
 * Object component that holds a BlockBoard and an integer base x value; its lifecycle overrides do
 * nothing, so it only keeps state that other code reads and writes through Board and SetLastBaseX.
 */
namespace ElnoNia
{
	using JALNEDOR;

	using IntMath;

	public class CmpMelt : ObjCmp
	{
		public int lastBaseX { get { return mLastBaseX; } }
		public void SetLastBaseX(int v) { mLastBaseX = v; }

		public BlockBoard Board { get { return mBoard; } }
		/// <summary>
		/// Created together with the component, so Board is never null.
		/// </summary>
		private BlockBoard mBoard = new BlockBoard();
		private int mLastBaseX = 0;

		public CmpMelt(LogicObj obj) : base(obj)
		{

		}

        public override void OnAttach(ILogicObjFactory factory)
        {
			
		}

		public override void OnStart()
		{
			
		}

		public override void OnUpdateMS(long ElapseMS)
		{
			
		}

		public override void PreDestroy(string reason = "")
		{
		}

		public override void OnLogicEvent(int event_id, params object[] args)
		{
			
		}
	}
}
