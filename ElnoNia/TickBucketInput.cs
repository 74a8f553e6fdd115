/*
 * Carries one batch of record events for a board, tagged with an input type, tail tick,
 * client-input lock flag and destination role ids, and serializes it to and from an IBuffer. write
 * emits type, lock flag, tail tick, board index, a short-counted role id list and a short-counted
 * event list, and read expects exactly that order, so the two must change together. Set fills a
 * bucket for local delivery.
 */
namespace ElnoNia
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    using JALNEDOR;
    using IntMath;
    using CyroZa;

    public class TickBucketInput
    {
        public TickBucketInputType InputType = TickBucketInputType.Null;
        public bool LockClientInput = false;
        public int TailTick = -1;
        public short BoardIndex = -1;
        public ListEx<UInt64> DesRoleIdList = new ListEx<UInt64>();
        public ListEx<RecordEvent> EventList = new ListEx<RecordEvent>();

        /// <summary>
        /// Builds a short text for logs; with four or more ids it stops after the fourth and
        /// appends "...", so ids 1 to 6 give "1,2,3,4,...".
        /// </summary>
        public string DesRoleIdStr
        {
            get
            {
                string rt = "";
                for (int i = 0; i < DesRoleIdList.Count; i++)
                {
                    rt += DesRoleIdList[i].ToString();
                    rt += ",";
                    if (i >= 3)
                    {
                        rt += "...";
                        break;
                    }
                }
                return rt;
            }
        }

        public void Set(TickBucketInputType input_type,
            bool lock_input, 
            ulong role_id, 
            int tail_tick, 
            short board_index, 
            ListEx<RecordEvent> el)
        {
            InputType = input_type;
            LockClientInput = lock_input;
            TailTick = tail_tick;
            BoardIndex = board_index;
            // The role id is appended while the event list is replaced, so each Set on the same
            // bucket adds one more destination.
            DesRoleIdList.Add(role_id);
            EventList.Clear();
            EventList.AddRange(el);
        }

        public bool read(global::IBuffer buffer)
        {
            InputType = (TickBucketInputType)buffer.ReadShort();
            LockClientInput = buffer.ReadBool();
            TailTick = buffer.ReadInt();
            BoardIndex = buffer.ReadShort();
            DesRoleIdList.Clear();
            {
                // A zero or negative count reads no ids.
                short count = buffer.ReadShort();
                for (int i = 0; i < count; i++)
                {
                    var v = buffer.ReadUInt64();
                    DesRoleIdList.Add(v);
                }
            }
            EventList.Clear();
            {
                var count = buffer.ReadShort();
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        // An event that fails to load is logged and skipped and reading goes on,
                        // so the list can end up shorter than the count.
                        var re = RecordEvent.LoadFromBuf(buffer);
                        EventList.Add(re);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex.ToString());
                    }
                }
            }
            // The result is false on every path, so it carries no success information.
            return false;
        }
        public bool write(global::IBuffer buffer)
        {
            buffer.WriteShort((short)InputType);
            buffer.WriteBool(LockClientInput);
            buffer.WriteInt(TailTick);
            buffer.WriteShort(BoardIndex);
            // Both counts are written as short, so the lists must stay within short range for read
            // to recover them.
            buffer.WriteShort((short)DesRoleIdList.Count);
            for (int i = 0; i < DesRoleIdList.Count; i++)
            {
                buffer.WriteUInt64(DesRoleIdList[i]);
            }
            buffer.WriteShort((short)EventList.Count);
            for (int i = 0; i < EventList.Count; i++)
            {
                var re = EventList[i];
                RecordEvent.SaveToBuf(buffer, re);
            }
            return true;
        }
    }
}
