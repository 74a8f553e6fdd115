/*
 * Recognises finger-tap rhythms from pointer-down timestamps. Each tap is appended to a list. Once
 * six are held, the five gaps between them are each classed as Short (under 600 ms) or Long (under
 * 1800 ms); a longer gap rejects the whole sequence. The resulting beat list is compared with five
 * fixed patterns. A match is logged and plays a sound; a miss logs a plain click. The list is then
 * cleared either way, and an end of drag also clears it.
 */
using System;
using System.Collections.Generic;
using ElnoNia;
using PWClientLogic;

namespace View
{
    /// <summary>
    /// if step between last point down time and this is less than 600 ms , count it Short
    /// if step between last point down time and this is bigger than 600 ms, but less than 1800 ms, count it Long 
    /// if step between last point down time and this is bigger than 1800 ms, count it TooLong
    /// </summary>
    public class GMUtil
    {
        /// <summary>
        /// Gap thresholds in milliseconds: a gap is Short below 600, Long from 600 up to below
        /// 1800, and from 1800 up the sequence is rejected.
        /// </summary>
        const int LongStepMaxMS = 1800;
        const int ShortStepMaxMS = 600;
        /// <summary>
        /// Six timestamps give exactly five gaps, the same length as every beat pattern below.
        /// </summary>
        const int CachePtDownTimeCount = 6;

        enum EStepType
        {
            Short,
            Long,
            TooLong,
        }
        /// <summary>
        /// Static, so it is shared by all instances; MatchGMStep clears it and refills it on every
        /// evaluation.
        /// </summary>
        static List<GMUtil.EStepType> mInputBeats = new List<EStepType>();

        /// <summary>
        /// All five patterns differ from one another, so at most one can match a given beat list,
        /// and the order of the checks in MatchGMStep does not change the result.
        /// </summary>
        static readonly EStepType [] AddProp_BeatArray = new EStepType[] { EStepType.Long, EStepType.Short, EStepType.Long, EStepType.Long, EStepType.Short };
        static readonly EStepType [] ResetProp_BeatArray = new EStepType[] { EStepType.Short, EStepType.Long, EStepType.Long, EStepType.Short, EStepType.Long };
        static readonly EStepType [] IncLevel_BeatArray = new EStepType[] { EStepType.Long, EStepType.Short, EStepType.Long, EStepType.Short, EStepType.Short };
        static readonly EStepType [] DecLevel_BeatArray = new EStepType[] { EStepType.Short, EStepType.Short, EStepType.Long, EStepType.Short, EStepType.Long };
        static readonly EStepType [] LogUI_BeatArray = new EStepType[] { EStepType.Short, EStepType.Short, EStepType.Long, EStepType.Long, EStepType.Long };

        /// <summary>
        /// Pointer-down times of the current attempt, in UTC; it holds at most six entries before
        /// it is evaluated and cleared.
        /// </summary>
        List<DateTime> mLastPtDownTimeList = new List<DateTime>();
        DateTime mLastMatchGMStepTime = DateTime.MinValue;

        /// <summary>
        /// Clearing here stops taps made before and after a drag from being joined into one rhythm.
        /// </summary>
        public void HandleEndDrag()
        {
            ResetStep();
        }

        public void HandlePointDown()
        {
            PushStep();
        }

        public void ResetStep()
        {
            mLastPtDownTimeList.Clear();
        }

        public void PushStep()
        {
            PushPtDownTimeList();
        }

        void PushPtDownTimeList()
        {
            // UtcNow is used so the gaps are not affected by local clock changes.
            var now = DateTime.UtcNow;
            mLastPtDownTimeList.Add(now);
            // The check runs on the tap that brings the count to six, and the clear at the end
            // sets it back to zero, so sequences never overlap. A seventh tap starts a new
            // attempt.
            if (mLastPtDownTimeList.Count >= CachePtDownTimeCount)
            {
                var matchEvent = MatchGMStep(mLastPtDownTimeList);

                switch (matchEvent)
                {
                    case EFingerGMCmd.AddProp:
                        break;
                    case EFingerGMCmd.ResetProp:
                        break;
                    case EFingerGMCmd.IncLevel:
                        break;
                    case EFingerGMCmd.DecLevel:
                        break;
                    case EFingerGMCmd.UILog:
                        break;
                }

                // Any recognised command gives the same log line and sound; Null means no pattern
                // matched or a gap was too long.
                if (matchEvent != EFingerGMCmd.Null)
                {
                    CyroZa.LogHelper.InfoFormat("Get the beat !");

                    SingletonView<SoundManager>.Instance.Play("Audio/Anim/SL_XXL_MUC_Match1Ver2");
                }
                else
                {
                    CyroZa.LogHelper.InfoFormat("Click ... ");
                }
                
                // Cleared whether or not a pattern matched, so a failed rhythm has to be started
                // again from the first tap.
                ResetStep();
            }
        }

        public static void AddPropForGM()
        {
        }

        public static void ResetPropForGM()
        {
        }

        EFingerGMCmd MatchGMStep(List<DateTime> time_list)
        {
            try
            {
                if (time_list.Count < CachePtDownTimeCount)
                {
                    return EFingerGMCmd.Null;
                }

                mInputBeats.Clear();

                for (int i = 1; i < CachePtDownTimeCount; ++i)
                {
                    // The cast truncates fractional milliseconds, e.g. a gap of 599.9 ms becomes
                    // 599 and counts as Short.
                    int diff_ms = (int)(time_list[i] - time_list[i - 1]).TotalMilliseconds;
                    if (CyroZa.LogicSingleton<DebugConfig>.Inst.InputLog)
                    {
                        CyroZa.LogHelper.InfoFormat("Match GM Step : collect step, {0}, {1}.", i - 1, diff_ms);
                    }

                    // Worked example: gaps of 700, 300, 900, 1000 and 200 ms give Long, Short,
                    // Long, Long, Short, which equals AddProp_BeatArray.
                    if (diff_ms < ShortStepMaxMS)
                    {
                        mInputBeats.Add(EStepType.Short);
                    }
                    else if (diff_ms < LongStepMaxMS)
                    {
                        mInputBeats.Add(EStepType.Long);
                    }
                    else
                    {
                        if (CyroZa.LogicSingleton<DebugConfig>.Inst.InputLog)
                        {
                            CyroZa.LogHelper.InfoFormat("One step too long ! {0}.", i - 1);
                        }

                        // A single gap of 1800 ms or more returns Null at once, without
                        // classifying the remaining gaps.
                        return EFingerGMCmd.Null;
                    }
                }

                if (IsMathBeatArray(AddProp_BeatArray, mInputBeats))
                {
                    return EFingerGMCmd.AddProp;
                }
                else if (IsMathBeatArray(ResetProp_BeatArray, mInputBeats))
                {
                    return EFingerGMCmd.ResetProp;
                }
                else if (IsMathBeatArray(IncLevel_BeatArray, mInputBeats))
                {
                    return EFingerGMCmd.IncLevel;
                }
                else if (IsMathBeatArray(DecLevel_BeatArray, mInputBeats))
                {
                    return EFingerGMCmd.DecLevel;
                }
                else if(IsMathBeatArray(LogUI_BeatArray, mInputBeats))
                {
                    return EFingerGMCmd.UILog;
                }
            }
            catch (Exception)
            {

            }

            return EFingerGMCmd.Null;
        }

        /// <summary>
        /// Compares position by position over the input's length and returns false at the first
        /// difference. The caller always passes five beats, matching each pattern's length.
        /// </summary>
        static bool IsMathBeatArray(EStepType[] target_array, List<EStepType> input)
        {
            for (int i = 0; i < input.Count; ++i)
            {
                if (target_array[i] != input[i])
                {
                    if (CyroZa.LogicSingleton<DebugConfig>.Inst.InputLog)
                    {
                        CyroZa.LogHelper.InfoFormat("Match fail at {0}, {1}.", i, input[i]);
                    }

                    return false;
                }
            }

            return true;
        }
    }
}
