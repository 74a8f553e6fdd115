/*
 * Keeps, for each message type, an ordered list of callbacks that upper layers add and remove, and
 * runs every callback for a message's runtime type when RunCustomMsgCallback is called. Add and
 * remove key on the generic argument T, but dispatch keys on msg.GetType(). A callback registered
 * for a base type is therefore not run for a derived message.
 */
using System;
using System.Collections.Generic;
using JALNEDOR.Unity;
using JALNEDOR.Base;

/// Callback 供上层使用; 通过 Backend - CustomMessage 使用
public class ClientCustomMessageHandlerMgr
{
    /// <summary>
    /// Each list keeps registration order and allows duplicates, so a callback added twice runs
    /// twice. Lists are never taken out of the map, even after they become empty.
    /// </summary>
    private Dictionary<Type, List<Delegate>> mCustomMsgCallbacks = new Dictionary<Type, List<Delegate>>();
    public void AddCustomMessageCallBack<T>(Action<Client, T> callback) where T: CustomMessage
    {
        Type type = typeof(T);
        if(mCustomMsgCallbacks.ContainsKey(type))
        {
            List<Delegate> calls = mCustomMsgCallbacks[type];
            calls.Add(callback);
        }
        else
        {
            List<Delegate> callbacklist = new List<Delegate>();
            mCustomMsgCallbacks.Add(type, callbacklist);
            callbacklist.Add(callback);
        }
    }


    /// <summary>
    /// Removes only the first matching delegate from the type's list. The list itself stays in the
    /// map, even when empty.
    /// </summary>
    public void RemoveMessageCallBack<T>(Action<Client, T> callback) where T : CustomMessage
    {
        Type type = typeof(T);
        if (mCustomMsgCallbacks.ContainsKey(type))
        {
            Context.InfoFormat("Remove Message Callback ! Key {0}.", type);
            List<Delegate> callbacklist = mCustomMsgCallbacks[type];
            callbacklist.Remove(callback);
        }
        else
        {
            Log.Warning("[Client] RemoveMessageCallBack has not message:" + type + " 's callback"); 
        }
    }

    /// <summary>
    /// Returns true whenever a list exists for the message's runtime type, even an empty one left
    /// by removals. Returns false for a null message or a type with no list.
    /// </summary>
    public bool RunCustomMsgCallback<T>(T msg) where T: CustomMessage
    {
        if(msg == null)
            return false;
        Type msgType = msg.GetType();
        if (mCustomMsgCallbacks.ContainsKey(msgType))
        {
            List<Delegate> actions = mCustomMsgCallbacks[msgType];
            for (int iterCB = 0; iterCB < actions.Count; ++iterCB)
            {
                Delegate cb = actions[iterCB];
                if (cb != null)
                {
                    //userdefined for caller exception safe ( 外部调用的安全性 )
                    try
                    {
                        cb.DynamicInvoke(this, msg);
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged with the callback's method and target and then
                        // swallowed, so the remaining callbacks in the list still run.
                        Log.Error("[Client] Run CustomMsg Callback msg" + msgType.FullName + " 's callback, Method:" + cb.Method.ToString());
                        if (cb.Target != null)
                        {
                            Log.Error("On " + cb.Target.ToString());
                        }
                        Log.Error(ex.ToString());
                    }
                }
            }

            return true;
        }
        else
        {
            CyroZa.LogHelper.InfoFormat("Exp84902872 Get hander of custom msg failed : module {0}, msg '{1}'.", GetType().ToString(), msgType);
        }

        return false;
    }
}
