/*
 * Static helpers for UI code: removing a transform's children, cloning a template under a parent,
 * mapping quality levels to colors or bracketed hex tags, formatting numbers, times and prices,
 * converting world positions to canvas coordinates, drawing random values or strings, and building
 * an MD5 signature over key-sorted parameters. The methods keep no state between calls except the
 * shared StringBuilder, which WriteConstomNumTex replaces on each call. Each method stands alone.
 * The one internal chain is SetWeChatPaySignature, which passes AsciiDicToStr's output to
 * GetMD5Hash.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using IntMath;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using CyroZa; 
public class GameDefine
{
    /// <summary>
    /// Regex pattern matching one or more digits.
    /// </summary>
    private const string checkNums = "\\d\\d*";
    /// <summary>
    /// Channels are written as 0-255 values divided by 255f because Unity's Color takes 0-1 floats;
    /// Red and Gold below are given directly as fractions.
    /// </summary>
    public static Color Orange = new Color(255/ 255f, 188 /255f, 31/ 255f);
    public static Color WhiteGery = new Color(219 / 255f, 219 / 255f, 219 / 255f);
    public static Color UnUsedColor = new Color(130 / 255f, 130 / 255f, 130 / 255f);
    public static Color UnUsedPhotoColor = new Color(125 / 255f, 125 / 255f, 125 / 255f);
    public static Color Blue = new Color(0 / 255f, 222 / 255f, 255 / 255f);
    public static Color Puple = new Color(240 / 255f, 72 / 255f, 255 / 255f);
    public static Color Red = new Color(1f, 0.17f, 0.03f);
    public static Color Gold = new Color(1f, 0.94f, 0.07f);

    public static void ClearChildrens(Transform tran)
    {
        var childrenCount = tran.childCount;
        // Walks from the last child down to index 1, so the first child (index 0) survives; going
        // backwards keeps the lower indices valid while DestroyImmediate removes each child at
        // once.
        for (var i = childrenCount - 1; i > 0; i--)
        {
            UnityEngine.Object.DestroyImmediate(tran.GetChild(i).gameObject);
        }
    }

    public static void ClearChildrens2(Transform tran, int createObjEnd)
    {
        var childrenCount = tran.childCount;
        // Starts at childCount - createObjEnd and stops above 0, so the first child and the last
        // createObjEnd - 1 children remain; with 10 children and createObjEnd 3 it destroys
        // indices 7 down to 1 and keeps 0, 8 and 9.
        for (var i = childrenCount - createObjEnd; i > 0; i--)
        {
            UnityEngine.Object.DestroyImmediate(tran.GetChild(i).gameObject);
        }
    }

    public static void ClearAllChildrens(Transform tran)
    {
        var childrenCount = tran.childCount;
        // Unlike ClearChildrens this goes down to index 0, so no child is left.
        for (var i = childrenCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.DestroyImmediate(tran.GetChild(i).gameObject);
        }
    }

    #region 实例化模块
    /// <summary>
    /// Clones the template and renames it only when flag is non-empty; the clone is activated even
    /// if the template was inactive.
    /// </summary>
    public static GameObject Instantice(GameObject templat, GameObject parent, string flag, int index = 0)
    {

        GameObject go = GameObject.Instantiate(templat) as GameObject;

        if (!string.IsNullOrEmpty(flag))
        {
            go.name = flag;
        }

        // SetParent here keeps the world position, so local position and scale are set afterwards
        // to override what that produced.
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = templat.transform.localScale;
        go.SetActive(true);

        return go;
    }

    /// <summary>
    /// Performs the same steps as Instantice.
    /// </summary>
    public static GameObject Instantice2(GameObject templat, GameObject parent, string flag, int index = 0)
    {

        GameObject go = GameObject.Instantiate(templat) as GameObject;
        if (!string.IsNullOrEmpty(flag))
        {
            go.name = flag;
        }
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale =  templat.transform.localScale;
       
        go.SetActive(true);
        return go;
    }
    /// <summary>
    /// 安全设置activeSelf用于ugui流程优化
    /// </summary>
    public static void SetActiveSafe(GameObject obj, bool value)
    {
        // Skips the SetActive call when the object is already in the requested state.
        if (obj.activeSelf != value)
        {
            obj.SetActive(value);
        }
    }
    #endregion
    #region 颜色相关
    /// <summary>
    /// colorLevel为0蓝色1紫色2橙色3红色4金色
    /// </summary>
    public static Color GetColor(int colorLevel)
    {
        // Compares against QualityType's integer values, so 0 gives Blue and 4 gives Gold; any
        // other level falls back to white.
        switch (colorLevel)
        {
            case (int)QualityType.Blue:
                return Blue;
            case (int)QualityType.Purple:
                return Puple;
            case (int)QualityType.Orange:
                return Orange;
            case (int)QualityType.Red:
                return Red;
            case (int)QualityType.Gold:
                return Gold;
            default:
                return Color.white;
        }
    }

    public static string GetInt16Color(int colorLevel)
    {
        // Returns the same levels as bracketed six-digit hex tags, e.g. QualityType.Red (3) gives
        // [FF2C09]; unknown levels give [FFFFFF].
        switch (colorLevel)
        {
            case (int)QualityType.Blue:
                return "[01DEFF]";
            case (int)QualityType.Orange:
                return "[FFBD1F]";
            case (int)QualityType.Purple:
                return "[F048FF]";
            case (int)QualityType.Red:
                return "[FF2C09]";
            case (int)QualityType.Gold:
                return "[FFF112]";
            default:
                return "[FFFFFF]";
        }
    }
    /// <summary>
    /// quality为0白色1绿色2蓝色3紫色4橙色5红色
    /// </summary>
    public static string GetItemNameColor(int quality)
    {
        // Each ItemQualityType value maps to a lowercase hex tag, e.g. 2 (Blue) gives [22a8f3];
        // values outside 0 to 5 fall back to [ffffff].
        switch (quality)
        {
            case (int)ItemQualityType.White:
                return "[e6e6e6]";
            case (int)ItemQualityType.Green:
                return "[43f02b]";
            case (int)ItemQualityType.Blue:
                return "[22a8f3]";
            case (int)ItemQualityType.Purple:
                return "[c631fe]";
            case (int)ItemQualityType.Orange:
                return "[ff6100]";
            case (int)ItemQualityType.Red:
                return "[ff1800]";
            default:
                return "[ffffff]";
        }
    }
    /// <summary>
    /// Shared builder that WriteConstomNumTex replaces with a new instance on every call.
    /// </summary>
    static StringBuilder strB = new StringBuilder();
    #endregion
    //把整数字符串str的每项加上flag
    public static string WriteConstomNumTex(string str, string flag)
    {
        // Puts flag before every character, so str 305 with flag # becomes #3#0#5; an empty str
        // yields an empty string.
        char[] tmpChar = str.ToCharArray();
        int charLength = tmpChar.Length;
        strB = new StringBuilder();
        for (int i = 0; i < charLength; i++)
        {
            strB.Append(flag);
            strB.Append(tmpChar[i]);
        }
        return strB.ToString();
    }
    /// <summary>
    /// 将秒转换为分：秒格式
    /// </summary>
    public static string ConvertSecsToTime(int t)
    {
        // Negative input is shown as 00:00.
        if (t < 0) {
            t = 0;
        }
        string showT;
        string min, sec;
        // Adds the seconds to DateTime's default value (midnight of its first day) and reads only
        // Minute and Second, so whole hours are dropped: 3725 seconds is 1 h 2 min 5 s and shows
        // as 02:05.
        System.DateTime dt = new System.DateTime();
        System.DateTime dt2 = dt.AddSeconds(t);
        min = dt2.Minute.ToString("00");
        sec = dt2.Second.ToString("00");

        showT = min + ":" + sec;

        return showT;
    }
    /// <summary>
    /// texture2D转换成sprite
    /// </summary>
    public static Sprite SpriteTransition(Texture2D texture)
    {
        // Uses the whole texture as the sprite rectangle, with the pivot at its centre.
        Sprite tempSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        return tempSprite;
    }
    /// <summary>
    /// 通过金币数量得到金币堆的数量
    /// </summary>
    /// <param name="gold">金币数量</param>
    /// <param name="multiple">最大最小值系数</param>
    public static int SetGoldPileCont(int gold, int multiple)
    {
        int goldPilesCount = 0;
        // Integer division, so a multiple of 0 throws DivideByZeroException. The result is clamped
        // to 5..15: gold 1000 with multiple 50 gives 20, which is capped to 15, while gold 100
        // gives 2, which is raised to 5.
        goldPilesCount = gold / multiple;
        if (goldPilesCount < 5)
        {
            goldPilesCount = 5;
        }
        else if (goldPilesCount > 15)
        {
            goldPilesCount = 15;
        }
        return goldPilesCount;

    }
    #region 战场世界转本地坐标
    /// <summary>
    /// 世界转画布坐标
    /// </summary>
    /// <param name="canvas">大本Canvas</param>
    public static Vector2 WorldToUIPoint(GameObject canvas, Vector3 obj)
    {
        // Converts the world position to a screen point, offsets it to the screen centre, then
        // scales by canvas size over screen size. Example: on a 1920x1080 screen with a 1280x720
        // canvas, screen point (1440, 540) becomes (480, 0) and then (320, 0).
        Vector2 sizeDelta = canvas.GetComponent<RectTransform>().sizeDelta;
        Vector2 p = Camera.main.WorldToScreenPoint(obj);

        //p移动到画布正中心为中心
        Vector2 CanvasCenter = new Vector2();
        // Screen.width / 2 is integer division, so on an odd width the centre is rounded down.
        CanvasCenter.x = p.x - Screen.width / 2;
        CanvasCenter.y = p.y - Screen.height / 2;

        Vector2 _ =new Vector2();
        _.x = CanvasCenter.x / Screen.width * sizeDelta.x;
        _.y = CanvasCenter.y / Screen.height * sizeDelta.y;
        return _;
    }
    #endregion
    #region 获取随机数
    /// <summary>
    /// 获取不重复的角标
    /// </summary>

    public static int GetRandomValue(int maxCount)
    {
        // When maxCount is 0 or less the drawing loop never runs and 0 is returned.
        int locationCount = 0;

        List<int> array = new List<int>();
        
        for (int i = 0; i < maxCount; i++)
        {
            array.Add(i);
        }

        // The loop breaks after its first pass, so only one index is drawn, from 0 to maxCount -
        // 1. Random.Next's upper bound is exclusive.
        for (int i = maxCount - 1; i >= 0; i--)
        {
            //通过随机数获取数组中的随机数的位置
            System.Random random = new System.Random(Guid.NewGuid().GetHashCode());
            // The Random is seeded from the hash of a fresh Guid on each call instead of the
            // default seed.
            locationCount = random.Next(0, i + 1);
            array.RemoveAt(locationCount);
            break;
        }
        return locationCount;
    }
    /// <summary>
    /// 获得指定范围内的指定个数个不重复随机数
    /// </summary>
    public static int[] GetRandomUnrepeatArray(int minValue, int maxValue, int count)
    {
        System.Random rd = new System.Random();
        // Shuffles every value from minValue to maxValue inclusive by sorting them against random
        // byte keys, then keeps the first count; for 3..7 and count 2 it returns two distinct
        // values from {3,4,5,6,7}.
        int nLength = maxValue - minValue + 1;
        byte[] keys = new byte[nLength];  //随机数排序关键字数组
        rd.NextBytes(keys);//用随机数填充该数组
        int[] values = new int[nLength];  //初始数组
        for (int i = 0; i < nLength; i++)
        {
            values[i] = i + minValue;
        }
        Array.Sort(keys, values);//根据用于排序的关键字数组keys对数组values进行排序
        int[] resultArray = new int[count];//排序结果数组
        // Array.Copy throws ArgumentException when count exceeds the range size maxValue -
        // minValue + 1.
        Array.Copy(values, resultArray, count);//count为要取的不重复的随机数个数
        return resultArray;
    }

    #endregion
    #region 通过资源数量获得带万字
    /// <param name="count">数量</param>
    public static string SetResourceQuantity(string count)
    {
        string strCount = string.Empty;
        // Only values strictly above 10000 are shortened: 25000 becomes 2.5万, while 10000 stays as
        // given. Text that float.Parse cannot read throws FormatException.
        if (float.Parse(count) > 10000)
        {
            strCount = float.Parse(count) / 10000 + "万";
        }
        else
        {
            strCount = count;
        }
        return strCount;
    }
    #endregion
    #region 获得钻石充值金额
    /// <param name="Cost">RMB 125</param>
    public static string SetShopValueInfo(string Cost)
    {
        string strCost = string.Empty;
        // Expects a currency code and an amount in hundredths separated by a comma: RMB,12500
        // gives a price of 125, passed with the 元 suffix to UtilTools.StringBuilder. Any other
        // code returns an empty string.
        string[] strArry = Cost.Split(',');
        if (strArry[0] == "RMB")
        {
            double price = double.Parse(strArry[1]) / 100;
            strCost = UtilTools.StringBuilder(price, "元");
        }
        return strCost;
    }
    #endregion
    /// <summary>
    /// Puts the six parameters into a dictionary, joins them as key=value pairs in ordinal key
    /// order through AsciiDicToStr, and returns the uppercase MD5 hex of that text; a fixed
    /// Sign=WXPay entry uses the same text as key and value.
    /// </summary>
    public static string SetWeChatPaySignature(string appid, string partnerid, string prepayid, string timestamp, string noncestr)
    {
        string str = string.Empty;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("appid", appid);
        dic.Add("partnerid", partnerid);
        dic.Add("prepayid", prepayid);
        dic.Add("Sign=WXPay", "Sign=WXPay");
        dic.Add("timestamp", timestamp);
        dic.Add("noncestr", noncestr);
        str = GetMD5Hash(AsciiDicToStr(dic));
        return str;
    }
    /// <summary>
    /// 根据字典获得排序数组字符串
    /// </summary>
    public static string AsciiDicToStr(Dictionary<string, string> dir)
    {
        string[] sortedKey = dir.Keys.ToArray<string>();
        // 进行排序所用
        Array.Sort(sortedKey, (x, y) => { return string.CompareOrdinal(x, y); });
        StringBuilder sbSQLkey = new StringBuilder();
        foreach (var key in sortedKey)
        {
            string value = dir[key];
            sbSQLkey.Append(key + "=" + value + "&");
        }
        // Drops the trailing &, so {b:2, a:1} becomes a=1&b=2; an empty dictionary makes the
        // length -1 and Substring throws ArgumentOutOfRangeException.
        return sbSQLkey.ToString().Substring(0, sbSQLkey.ToString().Length - 1);
    }
    /// <summary>
    /// md5加密
    /// </summary>
    public static string GetMD5Hash(string str)
    {
        StringBuilder sb = new StringBuilder();
        using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
        {
            // Hashes the UTF-8 bytes of the text; each of the 16 digest bytes becomes two
            // uppercase hex digits, giving a 32-character string.
            byte[] s = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(str));
            for (int i = 0, len = s.Length; i < len; i++)
            {
                sb.Append(s[i].ToString("X2"));
            }
        }

        return sb.ToString();
    }
    public static string GetRandomString(int length, bool useNum, bool useLow, bool useUpp, bool useSpe, string custom)
    {
        // Seeds System.Random with four bytes from the cryptographic generator, then draws every
        // character from that Random.
        byte[] b = new byte[4];
        new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(b);
        System.Random ran = new System.Random(System.BitConverter.ToInt32(b, 0));
        string s = null, str = custom;
        // The alphabet is custom followed by the enabled sets; a character that appears twice in
        // it is drawn more often.
        if (useNum == true) { str += "0123456789"; }
        if (useLow == true) { str += "abcdefghijklmnopqrstuvwxyz"; }
        if (useUpp == true) { str += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; }
        if (useSpe == true) { str += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~"; }
        // Characters are picked independently and may repeat. A length of 0 returns null because s
        // starts as null, and an empty alphabet with a positive length makes Substring throw.
        for (int i = 0; i < length; i++)
        {
            s += str.Substring(ran.Next(0, str.Length), 1);
        }
        return s;
    }
}

/// <summary>
/// The levels GetColor and GetInt16Color take (its comment: 0 blue, 1 purple, 2 orange, 3 red, 4 gold).
/// </summary>
public enum QualityType
{
    Blue,
    Purple,
    Orange,
    Red,
    Gold
}

/// <summary>
/// The item quality scale GetItemNameColor takes, lowest first.
/// </summary>
public enum ItemQualityType
{
    White,
    Green,
    Blue,
    Purple,
    Orange,
    Red
}
