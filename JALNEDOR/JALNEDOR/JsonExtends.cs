/*
 * Converts objects to and from JSON text and BSON bytes through Newtonsoft.Json, and turns message
 * objects into byte payloads: Bean subclasses use their own binary read and write through a
 * DynamicBuffer, other types are UTF-8 JSON. CFMultiStepAffairMgr keeps timed multi-step affairs
 * by id; each Update measures wall time since the previous call, passes it to OnUpdate, adds it to
 * the elapsed time, asks CheckTimeout, then disposes and removes every affair that reports Ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using CyroZa;

namespace JALNEDOR
{
    public static class JsonExtends
    {
        /// <summary>
        /// 1024 * 10 * 8 is 81920, the limit passed to every DynamicBuffer built here;
        /// MaxMsgSizeToSend is 65536.
        /// </summary>
        public const int MaxBufSize = 1024 * 10 * 8;
        public const int MaxMsgSizeToSend = 64 * 1024;
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
        public static T FromJson<T>(string str)
        {
            return JsonConvert.DeserializeObject<T>(str);
        }
        public static object FromJson(Type type, string str)
        {
            return JsonConvert.DeserializeObject(str, type);
        }

        public static byte[] ToBson(this object obj)
        {
            using (var ms = new MemoryStream())
            {
                using (BsonWriter writer = new BsonWriter(ms))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Serialize(writer, obj);
                }
                return ms.ToArray();

            }
        }
        public static object FromBson(Type type, byte[] bytes)
        {
            using (MemoryStream memoryStream = new MemoryStream(bytes))
            {
                return FromBson(memoryStream, type);
            }
        }

        static object FromBson(MemoryStream memoryStream, Type type)
        {

            using (BsonReader reader = new BsonReader(memoryStream))
            {
                // A BSON root is read as a document unless ReadRootValueAsArray is set, so array
                // targets must set it before reading. Only these type tests turn it on.
                if (type.IsArray || type == typeof(ICollection) || (type.IsGenericType &&
                    (type.GetGenericTypeDefinition() == typeof(ICollection<>) || type.GetGenericTypeDefinition() == typeof(List<>))))
                {
                    reader.ReadRootValueAsArray = true;
                }

                var serializer = new JsonSerializer();
                return serializer.Deserialize(reader, type);
            }
        }

        public static object FromBson(Type type, byte[] bytes, int index, int count)
        {
            // The stream covers only bytes index to index + count - 1, so a message can be read
            // out of a larger receive buffer.
            using (MemoryStream memoryStream = new MemoryStream(bytes, index, count))
            {
                return FromBson(memoryStream, type);
            }
        }

        public static T FromBson<T>(byte[] bytes)
        {
            using (MemoryStream memoryStream = new MemoryStream(bytes))
            {
                return (T)FromBson(memoryStream, typeof(T));
            }
        }

        public static T FromBson<T>(byte[] bytes, int index, int count)
        {

            return (T)FromBson(typeof(T), bytes, index, count);
        }

        public static T Clone<T>(T t)
        {

            // Deep copy by a BSON round trip, so only members the serializer writes and reads are
            // carried over.
            return FromBson<T>(ToBson(t));
        }

        // utf8 json序列化
        public static byte[] ToBytes(object obj)
        {
            // obj must not be null. IsSubclassOf is false for Bean itself, so only derived types
            // take the binary path; anything else becomes JSON text.
            if (obj.GetType().IsSubclassOf(typeof(Bean)))
            {
                Bean msg = obj as Bean;
                return BeanWriteToBytes(msg);
            }

            string json = ToJson(obj);
            return Encoding.UTF8.GetBytes(json);
        }
        // utf8 json反序列化
        public static object ToObject(Type type, byte[] buffer, int offset, int len)
        {
            // The test is on the whole array, not on len. A Bean subclass needs a public
            // parameterless constructor for Activator; if its read fails, the same bytes are
            // retried as JSON below.
            if (buffer.Length != 0)
            {
                if (type.IsSubclassOf(typeof(Bean)))
                {
                    var back = Activator.CreateInstance(type);
                    if(BeanLoadFromBytes( buffer, offset, len, back as Bean))
                        return back;
                }
            }
            
            string str = Encoding.UTF8.GetString(buffer, offset, len);
            try
            {
                // On a parse failure the raw bytes are logged as hex beside the decoded text and
                // null is returned, so callers must check for null.
                return FromJson(type, str);

            }
            catch (Exception)
            {
                string msg = Base.StringUtil.BytesToHexString(buffer, offset, len);
                LogHelper.ErrorFormat("From json failed ! bytes '{0}', json str '{1}'.", msg, str);
                return null;
            }

        }

        public static byte[] BeanWriteToBytes(Bean msg)
        {
            DynamicBuffer d_buff = new DynamicBuffer(1024, MaxBufSize);
            // The bean writes itself into a fresh buffer whose contents are then returned as an
            // array.
            d_buff.reset();
            msg.write(d_buff);
            return d_buff.ToBytes();
        }
        public static bool BeanLoadFromBytes(byte[] buffer, int offset, int len, Bean result_bean)
        {
            DynamicBuffer d_buff = new DynamicBuffer(1024, MaxBufSize);
            d_buff.reset();
            // The slice is copied into a fresh buffer that the bean then reads; a failed read logs
            // the type, offset, length and a hex dump of the slice and returns false.
            d_buff.write(buffer, offset, len);
            
            if (!result_bean.read(d_buff))
            {
                Base.Context.ErrorFormat("Exp9087554 Read Front 2 Backend failed ! Type '{0}', buff offset {1}, len {2}. Type '{3}'.", result_bean.GetType(), offset,
                    len, result_bean.GetType().ToString());
                Base.Context.ErrorFormat("Raw data : " + Base.StringUtil.BytesToHexString(buffer, offset, len));
                return false;
            }
            return true;
        }
        public static T ToObject<T>(byte[] buf)
        {
  
            return (T)ToObject(typeof(T),buf, 0, buf.Length);
        }
        public static T ToObject<T>(byte[] buf, int offset, int len)
        {
            return (T)ToObject(typeof(T), buf, offset, len);
        }

    }

    /// <summary>
    /// A long-running task with an id and an optional timeout; subclasses override OnUpdate,
    /// OnTimeout, PreDispose and HandleMessageFromNode, and the manager feeds it elapsed time.
    /// </summary>
    public class CFMultiStepAffair : IDisposable
    {
        long mAffairId = 0;
        long mTimeOutMS = 0;  // 0为无超时时间
        long mElapseMS = 0;   // 流逝的时间
        bool mDisposed= false;
        public CFMultiStepAffair(CFMultiStepAffairMgr mgr, long time_out_ms = 0)
        {
            // Ids from the manager start at 1 and rise by one per call, so they are positive as
            // AddAffair requires.
            mAffairId = mgr.GenerateAffairId();
            mTimeOutMS = time_out_ms;
        }
        public CFMultiStepAffair(long affair_id, long time_out_ms = 0)
        {
            mAffairId = affair_id;
            mTimeOutMS = time_out_ms;
        }

        public void Dispose()
        {
            // PreDispose runs at most once; the manager disposes an ended affair and then Remove
            // disposes it again, which this flag turns into a no-op.
            if (!mDisposed)
            {
                PreDispose();
                mDisposed = true;
            }
        }

        public long AffairId { get { return mAffairId; } }
        public void ChangeElapseMS(long delta)
        {
            mElapseMS += delta;
        }
        public long ElapseMS => mElapseMS;

        public CFMultiStepAffairStatus CheckTimeout()
        {
            // With a 5000 ms timeout and 5200 ms elapsed, OnTimeout runs; if it answers Running
            // the elapsed count restarts at 0, giving another full window. A timeout of 0 never
            // fires.
            if (mTimeOutMS > 0 && mElapseMS >= mTimeOutMS)
            {
                var ret = OnTimeout();
                if (ret == CFMultiStepAffairStatus.Running)
                    mElapseMS = 0;
                return ret;
            }
            else
                return CFMultiStepAffairStatus.Running;
        }
        public virtual void PreDispose()
        {

        }
        public virtual CFMultiStepAffairStatus OnUpdate(long elapse_ms)
        {
            return CFMultiStepAffairStatus.Running;
        }
        public virtual CFMultiStepAffairStatus OnTimeout()
        {
            return CFMultiStepAffairStatus.Ended;
        }
        // 处理驱动任务的节点的消息回包
        public virtual int HandleMessageFromNode(object session, object msg)
        {
            return 0;
        }
    };
    public enum CFMultiStepAffairStatus
    {
        Running,
        Ended,
    };


    public class CFMultiStepAffairMgr : global::JALNEDOR.Base.ManagerNoSingleton<long, CFMultiStepAffair>
    {

        long mLastAffairId = 0;
        List<long> mToDelKeyList = new List<long>();
        DateTime mLastUpdateTime = DateTime.MinValue;
        public string locusNodeName = "";
        public CFMultiStepAffairMgr(string node_name)
        {
            locusNodeName = node_name;
        }
        ~CFMultiStepAffairMgr()
        {
        }

        public override bool Add(long key, CFMultiStepAffair value)
        {
            return base.Add(key, value);
        }

        public override bool Remove(long key)
        {
            return base.Remove(key);
        }

        public override void Clear()
        {
            // The base clear drops affairs without disposing them.
            base.Clear();
            mToDelKeyList.Clear();
        }

        public long GenerateAffairId()
        {
            ++mLastAffairId; return mLastAffairId;
        }

        public void AddAffair(CFMultiStepAffair af)
        {
            if (af == null) throw new Exception("Exp393023");
            // Ids must be positive; a key already present with another affair has that affair
            // disposed and replaced by Put.
            if (af.AffairId <= 0) throw new Exception("Exp393024 Invalid affair id " + af.AffairId);
            Add(af.AffairId, af);
        }

        public void Update()
        {
            mToDelKeyList.Clear();
            var curr_time = DateTime.Now;

            long delta = 0;
            // The first Update passes delta 0 because no earlier time exists; after that, calls
            // 120 ms apart pass 120.
            if (mLastUpdateTime != DateTime.MinValue)
                delta = (long)(curr_time - mLastUpdateTime).TotalMilliseconds;

            // OnUpdate and OnTimeout must not add or remove affairs, since changing mMap during
            // this foreach throws InvalidOperationException.
            foreach (var kv in mMap)
            {
                var k = kv.Key;
                var v = kv.Value;

                // OnUpdate sees the delta before it is added to the elapsed time, and the timeout
                // is checked only for affairs still Running.
                var st = v.OnUpdate(delta);
                v.ChangeElapseMS(delta);
                if (CFMultiStepAffairStatus.Ended != st)
                    st = v.CheckTimeout();
                if (CFMultiStepAffairStatus.Ended == st)
                {
                    v.Dispose();
                    mToDelKeyList.Add(k);
                }
            }


            // Removal waits until after the loop for the same reason.
            for (int i = 0; i < mToDelKeyList.Count; i++)
            {
                var k = mToDelKeyList[i];
                Remove(k);
            }

            mLastUpdateTime = curr_time;

        }
    }
}
