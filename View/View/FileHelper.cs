/*
 * Path and file helpers for asset handling: conversion between project, Assets-relative, streaming
 * and persistent paths, most of them normalised to forward slashes through Format. Moving a file
 * is CopyFile followed by DeleteFile. HashFile streams a file through HashData to get an MD5 or
 * SHA-1 hex digest. GetRuntimePlatform maps the running platform to one of the platform name
 * fields.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using Object = UnityEngine.Object;

namespace View
{
    public class FileHelper
    {
        public static string AssetSuffix = ".assetbundle";
        public static string SceneSuffix = ".unity3d";

        public static string PlatformWin = "Windows";
        public static string PlatformOSX = "OSX";
        public static string PlatformAndroid = "Android";
        public static string PlatformIOS = "IOS";

        public static string Md5 = "md5";
        public static string SHA1 = "sha1";

        public FileHelper()
        {

        }

        public static string Format(string path)
        {
            return path.Replace("\\", "/");
        }

        /// <summary>
        /// Replaces the project's Assets folder path with "Assets"; e.g. with dataPath
        /// "/proj/Assets", "/proj/Assets/Tex/a.png" becomes "Assets/Tex/a.png".
        /// </summary>
        public string FileUrlToAssetUrl(string path)
        {
            return Format(path.Replace(Application.dataPath, "Assets"));
        }

        public string AssetUrlToFileUrl(string path)
        {
            // Drops the first six characters, the length of "Assets", and prepends dataPath, so
            // the input must begin with "Assets"; "Assets/Tex/a.png" becomes dataPath +
            // "/Tex/a.png".
            return Format(Application.dataPath + path.Substring("Assets".Length));
        }

        public string ResourcesUrlToStreamingAssetsUrl(string path)
        {
            // Every occurrence of "Resources" in the path is replaced, not just one folder
            // segment.
            return Format(path.Replace("Resources", "StreamingAssets"));
        }

        public string GetDirectoryPath(string path)
        {
            return Format(Path.GetDirectoryName(path));
        }

        public string GetRelativePath(string path)
        {
            // Removes both roots wherever they occur and leaves any leading separator in place;
            // the result is not passed through Format.
            path = path.Replace(Application.streamingAssetsPath, string.Empty);
            path = path.Replace(Application.persistentDataPath, string.Empty);
            return path;
        }

        public string GetAbsolutePath(string path, PathType type = PathType.Streaming)
        {
            // Leading separators are trimmed because Path.Combine returns the second argument
            // unchanged when it is rooted, which would drop the base folder.
            string temp = GetRelativePath(path).TrimStart('/', '\\');
            switch (type)
            {
                case PathType.Persistent:
                    return Format(Path.Combine(Application.persistentDataPath, temp));
                case PathType.Streaming:
                    return Format(Path.Combine(Application.streamingAssetsPath, temp));
            }
            // Any PathType other than Persistent or Streaming yields an empty string.
            return string.Empty;
        }

        public static void MoveFile(string oldPath, string newPath, bool deleteOld = true)
        {
            // A missing source does nothing; the copy overwrites newPath, and the source is
            // deleted only after CopyFile returns.
            if (File.Exists(oldPath))
            {
                CopyFile(oldPath, newPath);
                if (deleteOld)
                {
                    DeleteFile(oldPath);
                }
            }
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static void CopyFile(string oldPath, string newPath)
        {
            if (!File.Exists(oldPath))
            {
                Debug.LogError(string.Format("File does not exists ! '{0}'.", oldPath));
                return;
            }
            File.Copy(oldPath, newPath, true);
        }

        public static string GetRuntimePlatform()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return PlatformAndroid;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return PlatformIOS;
            }
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                return PlatformWin;
            }
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            {
                return PlatformOSX;
            }
            // Platforms other than Android, iOS, Windows and macOS map to an empty string.
            return string.Empty;
        }

        #region check sum
        public static string HashFile(string fileName, string algName)
        {
            if (!File.Exists(fileName))
            {
                return string.Empty;
            }

            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            byte[] data = HashData(fs, algName);
            fs.Close();

            // An empty string means the file is missing; otherwise the digest bytes become
            // uppercase hex with BitConverter's dashes removed, 32 characters for MD5 and 40 for
            // SHA-1.
            return BitConverter.ToString(data).Replace("-", string.Empty);
        }

        private static byte[] HashData(Stream stream, string algName)
        {
            if (algName == null)
            {
                throw new ArgumentNullException("algName 不能为 null");
            }

            HashAlgorithm algorithm;
            // Name matching ignores case, so "MD5" and "Sha1" are both accepted; any other name
            // throws.
            if (string.Compare(algName, SHA1, true) == 0)
            {
                algorithm = System.Security.Cryptography.SHA1.Create();
            }
            else if (string.Compare(algName, Md5, true) == 0)
            {
                algorithm = MD5.Create();
            }
            else
            {
                throw new Exception("algName 只能使用 sha1 或 md5");
            }

            return algorithm.ComputeHash(stream);
        }
        #endregion
    }
}
