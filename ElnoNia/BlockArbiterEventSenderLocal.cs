/*
 * Queues each server record-event batch as a TickBucketInput and feeds the queue back into the
 * CmpGameRoom given to the constructor, so batches reach the room only when Update runs. Viewer
 * sends and game-over tick notices do nothing here, and cup changes are fixed numbers.
 */
namespace ElnoNia
{
    using System.Collections;
    using System.Collections.Generic;
    using CyroZa;

    public class BlockArbiterEventSenderLocal : ArbiterEventSender
    {
        CmpGameRoom mCmpBlockGameScene;
        /// <summary>
        /// Caps delivery per Update; with five queued batches, one call delivers three and the next
        /// delivers the remaining two.
        /// </summary>
        const int MAX_SEND_COUNT_PER_TIME = 3;
        private Queue<TickBucketInput> mSendBuffer = new Queue<TickBucketInput>();

        public BlockArbiterEventSenderLocal(CmpGameRoom scene)
        {
            mCmpBlockGameScene = scene;
        }
        public override void SendSrvRecordEvent(ulong role_id, int tail_tick, short board_index, ListEx<RecordEvent> el)
        {
            TickBucketInput tbi = new TickBucketInput();
            // The bucket is new, so the role id becomes its only destination, and client input is
            // left unlocked.
            tbi.Set(TickBucketInputType.Srv, false, role_id, tail_tick, board_index, el);
            mSendBuffer.Enqueue(tbi);
        }

        public override void SendRecordEventToViewers(ICollection<ulong> viewer_list, int tail_tick, short board_index, ListEx<RecordEvent> el, bool lock_input)
        { }

        public override void GetCupChange(out int WinCup, out int DrawCup, out int LoseCup)
        {
            WinCup = 26;
            DrawCup = 0;
            LoseCup = 21;
        }

        public override void Update()
        {
            for (int i = 0; i < MAX_SEND_COUNT_PER_TIME; i++)
            {
                if (mSendBuffer.Count == 0) return;
                TickBucketInput tbi = mSendBuffer.Dequeue();
                if (tbi == null) return;
                mCmpBlockGameScene.ReceiveTickBucketInputFromArbiter(tbi);
            }
        }

        public override void OnSetGameOverTick(ulong role_id, int tick, short board_index)
        { }
    }
}
