/*
 * Loads remote images as sprites on demand, with a disk cache under persistentDataPath/DownImage.
 * GetSprite answers from the in-memory sprite dictionary, or else queues the URL and returns null.
 * The CoDown coroutine that StartRun launches drains the queue one URL at a time, reading the
 * saved file when the URL is known locally and otherwise downloading it and saving the bytes. URLs
 * map to file names by reversible Base64, which lets RefreshLocalPathDic rebuild the URL-to-file
 * map from the folder.
 */
using CyroZa;
using ElnoNia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using JALNEDOR;

namespace View
{
    /// <summary>
    /// Cache entry pairing a URL with its sprite; LastReqTime is set in UTC at creation and
    /// refreshed by each GetSprite hit.
    /// </summary>
    public class ImageCacheInfo
    {        
        public const double TotSec = 90.0;//秒单位
        public string Url = string.Empty;
        public Sprite SpriteInst = null;
        public DateTime LastReqTime;

        public ImageCacheInfo(string url, Sprite s)
        {
            Url = url;
            SpriteInst = s;
            LastReqTime = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// 图片资源下载管理器
    /// </summary>
    public class ImageDownMgr : Singleton<ImageDownMgr>
    {
        /// <summary>
        /// Handle of the CoDown coroutine, kept so StopRun can stop it on the same Launcher object.
        /// </summary>
        Coroutine mDownTask = null;

        /// <summary>
        /// 下载请求队列
        /// </summary>
        Queue<string> mDownReqQueue = new Queue<string>();
        /// <summary>
        /// 下载请求集合
        /// </summary>
        HashSet<string> mDownReqSet = new HashSet<string>();
        /// <summary>
        /// Key是URL，Value是 文件名（不是完整路径）
        /// 本地文件集合
        /// </summary>
        Dictionary<string, string> mLocalPathDic = new Dictionary<string, string>();
        /// <summary>
        /// Absolute folder for saved images, created by the constructor if missing; the file names
        /// inside it come from UrlToFileName.
        /// </summary>
        string mDownImageFolder;
        /// <summary>
        /// 缓存
        /// </summary>
        Dictionary<string, ImageCacheInfo> mSpriteDic = new Dictionary<string, ImageCacheInfo>();
        List<ImageCacheInfo> mTempInfoList = new List<ImageCacheInfo>();

        public ImageDownMgr()
        {
            mDownImageFolder = UtilTools.StringBuilder(Application.persistentDataPath, "/DownImage");

            if (!Directory.Exists(mDownImageFolder))
            {
                Directory.CreateDirectory(mDownImageFolder);
            }
        }

        protected override void OnCreate()
        {
            
        }

        protected override void OnDispose()
        {
            
        }

        public void StartRun()
        {
            // The local map is rebuilt before the coroutine starts, so queued URLs already on disk
            // are read from file instead of downloaded again.
            RefreshLocalPathDic();
            mDownTask = Launcher.Inst.StartCoroutine(CoDown());
        }

        /// <summary>
        /// 下载图片协程函数
        /// </summary>
        /// <returns></returns>
        private IEnumerator CoDown()
        {
            while (true)
            {
                // Each pass handles one URL and only an empty queue waits 0.1 seconds, so URLs
                // skipped by continue are processed back to back in the same frame.
                if (mDownReqQueue.Count > 0)
                {
                    string url = mDownReqQueue.Dequeue();
                    // Removing the URL from the set here lets GetSprite queue it again while it
                    // loads. E.g. A is dequeued, GetSprite(A) queues A again, the load adds A to
                    // mSpriteDic, and the second A then hits the continue below.
                    mDownReqSet.Remove(url);

                    string file_name = UrlToFileName(url);
                    string path = UtilTools.StringBuilder(mDownImageFolder, "/", file_name);

                    if (mSpriteDic.ContainsKey(url))
                    {
                        continue;
                    }

                    Texture2D texture = null;
                    if (mLocalPathDic.ContainsKey(url))
                    {
                        WWW down_task;
                        try
                        {
                            down_task = new WWW("file://" + path);
                        }
                        catch(Exception exp)
                        {
                            LogHelper.ErrorFormat("Exp3839093 Exp raised when down image. url '{0}', local path '{1}'.  ", url, path);
                            LogHelper.Error("Exp3839093 " + exp.ToString());
                            // A failed request setup is logged and the loop moves on without
                            // requeuing, so a later GetSprite call must ask again.
                            continue;
                        }

                        

                        while (!down_task.isDone)
                        {
                            yield return null;
                        }

                        if (down_task.isDone)
                        {
                            texture = down_task.texture as Texture2D;
                            down_task.Dispose();
                        }
                        else
                        {
                            LogHelper.ErrorFormat("Exp3892097 Open file failed ! url '{0}'.", url);
                        }
                    }
                    else
                    {
                        if (null == texture)
                        {
                            WWW down_task;
                            try
                            {
                                down_task = new WWW(url);
                            }
                            catch (Exception exp)
                            {
                                LogHelper.ErrorFormat("Exp3839093 Exp raised when down image. url '{0}', local path '{1}'.  ",url, path);
                                LogHelper.Error("Exp3839093 " + exp.ToString());
                                continue;
                            }
                            while (!down_task.isDone)
                            {
                                yield return null;
                            }

                            // Only an error-free download is used: its bytes replace any old file
                            // and the URL joins mLocalPathDic, so later loads of that URL read the
                            // file.
                            if (null != down_task && string.IsNullOrEmpty(down_task.error))
                            {
                                texture = down_task.texture as Texture2D;
                                if (File.Exists(path))
                                {
                                    FileHelper.DeleteFile(path);
                                }
                                File.WriteAllBytes(path, down_task.bytes);
                                if (LogicSingleton<DebugConfig>.Inst.DownImageLog)
                                {
                                    LogHelper.InfoFormat("After down image from web : url '{0}', local path '{1}'.", url, path);
                                }

                                mLocalPathDic.Add(url, file_name);

                                down_task.Dispose();
                            }
                            else
                            {
                                LogHelper.ErrorFormat("Exp3892098 Download file failed ! url '{0}'.", url);
                            }
                        }
                        
                    }

                    // A null texture adds no cache entry, so GetSprite keeps returning null and
                    // queues the URL again on its next call.
                    if (null != texture)
                    {
                        // The sprite covers the whole texture, with its pivot at the centre (0.5,
                        // 0.5).
                        Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        ImageCacheInfo info = new ImageCacheInfo(url, s);
                        mSpriteDic.Add(url, info);
                    }
                }
                else
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        #region name change

        /// <summary>
        /// Base64 of the UTF-8 bytes with '/' turned into '_' and '+' into '-', so the name has no
        /// path separator; e.g. "&gt;&gt;&gt;" encodes to "Pj4+" and is stored as "Pj4-".
        /// FileNameToUrl reverses both swaps.
        /// </summary>
        public static string UrlToFileName(string url)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(url);
            return  Convert.ToBase64String(bytes).Replace('/', '_').Replace('+', '-');
        }

        public static string FileNameToUrl(string name)
        {
            byte[] bytes = Convert.FromBase64String(name.Replace('_', '/').Replace('-', '+'));
            return System.Text.Encoding.UTF8.GetString(bytes);
        }
        #endregion

        /// <summary>
        /// 刷新本地文件字典
        /// 在游戏启动时会刷新一次。 游戏开始时保存的本地图片文件
        /// 并且在 URL->Path文件字典中保存
        /// </summary>
        private void RefreshLocalPathDic()
        {
            // Clearing first keeps a repeated call from throwing on duplicate keys in Add.
            mLocalPathDic.Clear();
            if (LogicSingleton<DebugConfig>.Inst.DownImageLog)
            {
                LogHelper.InfoFormat("Refresh local path dic : ");
            }

            DirectoryInfo info = new DirectoryInfo(mDownImageFolder);
            if (null == info)
            {
                return;
            }
            FileInfo[] files_array = info.GetFiles();
            if (null == files_array || files_array.Length <= 0)
            {
                return;
            }
            string file_name = string.Empty;
            string url = string.Empty;
            for (int i = 0; i < files_array.Length; ++i)
            {
                file_name = files_array[i].Name;
                // Each file name is decoded back into its URL, so the folder must hold only names
                // made by UrlToFileName, because any other name fails Base64 decoding.
                url = FileNameToUrl(file_name);
                mLocalPathDic.Add(url, file_name);
                if (LogicSingleton<DebugConfig>.Inst.DownImageLog)
                {
                    LogHelper.InfoFormat("Add local path to dic : url '{0}', local name {1}. items x {2}.", url, file_name, mLocalPathDic.Count);
                }
            }
        }

        public void StopRun()
        {
            // Stops only the coroutine; queued URLs, the request set and cached sprites remain,
            // and a later StartRun picks them up after rebuilding the local map.
            Launcher.Inst.StopCoroutine(mDownTask);
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="url">图片下载的url网址</param>
        /// <returns></returns>
        public Sprite GetSprite(string url)
        {
            // A null or empty URL returns null and queues nothing.
            if( string.IsNullOrEmpty(url) )
            {
                return null;
            }

            ImageCacheInfo info = null;
            // A hit refreshes LastReqTime and returns the sprite; every miss returns null, so
            // callers poll until the coroutine has filled the cache.
            mSpriteDic.TryGetValue(url, out info);
            if (null != info)
            {
                info.LastReqTime = DateTime.UtcNow;//访问时间刷新
                return info.SpriteInst;
            }
            else
            {
                // The set keeps the same URL from being queued twice while it waits in the queue.
                if(mDownReqSet.Contains(url))
                {
                    //已在下载队列中，等待下载
                    return null;
                }
                else
                {
                    //缓存不存在
                    if (LogicSingleton<DebugConfig>.Inst.DownImageLog)
                    {
                        LogHelper.InfoFormat("Add req to get sprite : {0}.", url);
                    }
                    //下载队列
                    mDownReqQueue.Enqueue(url);
                    mDownReqSet.Add(url);

                    return null;
                }                
            }
        }
    }
}
