/*
 * Turns DataVessel contents into bytes and back through lists of DirtyData change records, and
 * holds the small value types those records carry. Saving asks the vessel for a snapshot list via
 * MakeSnapData. It then writes a UInt16 record count and, for each record, a header of serial
 * number, name and UInt16 type tag followed by the record's own body. Loading reads the count and
 * headers, builds the matching record class for each tag, lets it read its body, and hands the
 * list to the vessel's LoadDirtyData. DataSerialize is a separate helper that runs any object
 * through the .NET BinaryFormatter on a MemoryStream.
 */
using System.Collections.Generic;
using System;

namespace CyroZa
{


    /// <summary>
    /// Writes at the stream's current position and reads from it, so callers must position the
    /// stream between SaveMS and LoadMS.
    /// </summary>
    public class DataSerialize
    {
        public static void SaveMS(object d, System.IO.MemoryStream s)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            b.Serialize(s, d);
        }
        public static object LoadMS(System.IO.MemoryStream s)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            return b.Deserialize(s);
        }
    }

    /// <summary>
    /// One variable's name and value; the parameterless form starts with an empty name and a new
    /// XVar so stream reads can fill it.
    /// </summary>
    public class NameVarTeam
    {
        public string Name = null;
        public XVar Value = null;
        public NameVarTeam(string n, XVar v)
        {
            Name = n;
            Value = v;
        }
        public NameVarTeam()
        {
            Name = "";
            Value = new XVar();
        }
    }


    public class RowDataToInsert
    {
        public List<XVar> m_FieldValues = new List<XVar>();
        /// <summary>
        /// Copies the given values into its own list, so later adds or removals on d do not change
        /// this row.
        /// </summary>
        public RowDataToInsert(List<XVar> d)
        {
            m_FieldValues.AddRange(d);
        }
        public RowDataToInsert()
        {
        }
    }

    /// <summary>
    /// Base of all change records; it holds the serial number and name set at construction, which
    /// the list save writes as the header before calling Save.
    /// </summary>
    public abstract class DirtyData
    {
        public DirtyData() { }
        public DirtyData(uint DDSN, string DataName)
        {
            m_DDSN = DDSN;
            m_DataName = DataName;
        }
        private uint m_DDSN = 0;
        public uint GetDDSN()
        {
            return m_DDSN;
        }
        private string m_DataName = "";
        public string GetName()
        {
            return m_DataName;
        }
        /// <summary>
        /// Subclasses override this; the tag is what SaveHead writes and what LoadDirtyDataList
        /// switches on to pick a class.
        /// </summary>
        public virtual DirtyDataType GetDDType()
        {
            return DirtyDataType.NullType;
        }
        public string HeadToString()
        {

            // E.g. a VarSet record with serial 5 and name "hp" prints "VarSet,5,'hp'
            // ----------------------------".
            return string.Format("{0},{1},'{2}' ----------------------------",GetDDType(),m_DDSN,m_DataName);
        }

        /** 存盘和读盘接口
         * @ 虚拟接口
         * @ 失败返回非0，（这个一般不会，读盘成功表示不一定正确的），且返回对象一定要置0
         */
        public abstract void Save(XStream s);
        public abstract int Load(XStream s);

        /// <summary>
        /// Header layout is a uint serial, the name string, then the type tag narrowed to UInt16;
        /// LoadHead reads the same three in that order.
        /// </summary>
        public static void SaveHead(XStream s, uint dd_sn, string data_name, DirtyDataType dd_type)
        {
            s.Write(dd_sn);
            s.Write(data_name);
            s.Write((UInt16)dd_type);
            return;
        }
        public static int LoadHead(XStream s, ref uint dd_sn, ref string data_name, ref DirtyDataType dd_type)
        {

            // -1, -2 and -3 name the header field that could not be read.
            if (!s.Read(ref dd_sn)) return -1;
            if (!s.Read(ref data_name)) return -2;
            UInt16 t = 0;
            if (!s.Read(ref t)) return -3;

            dd_type = (DirtyDataType)t;

            return 0;
        }

        /// <summary>
        /// Appends each record's ToString followed by a newline; an empty list gives "".
        /// </summary>
        public static string DirtyDataListToString(List<DirtyData> dd_list)
        {
            string rt = "";
            for (int i = 0; i < dd_list.Count; ++i)
            {
                DirtyData dd = dd_list[i];
                rt += dd.ToString();
                rt += "\n";
            }

            return rt;
        }



        /*****************************************************

                整体的存盘，读盘

         *******************************************************/



        public static byte[] SaveDataVesselToBytes(DataVessel dv, bool print = false)
        {
            XStream s = new XStream();
            List<DirtyData> dd_list = new List<DirtyData>();

            s.Reset();
            dd_list.Clear();

            // The vessel fills dd_list with records describing its current contents; print is
            // passed through.
            dv.MakeSnapData(dd_list, null, 0, print);


            SaveDirtyDataList(s, dd_list);


            byte[] by = new byte[s.Length];

            // Writing left the position at the end, so it is rewound before all s.Length bytes are
            // copied out.
            s.Position = 0;
            s.Read(by, 0, (int)s.Length);

            return by;
        }

        /**
         * 清除原有变量，再从字节数组装载
         */
        public static int LoadDataVesselFromBytes(byte[] bytes, DataVessel dv, bool clear_pre_load = true)
        {
            XStream s = new XStream();
            List<DirtyData> dd_list = new List<DirtyData>();
            // Clearing happens before the null check, so a null array still empties the vessel
            // when clear_pre_load is true.
            if (clear_pre_load) dv.Clear(false);
            if (bytes == null) return 89006;


            s.Reset();
            dd_list.Clear();

            s.Write(bytes, 0, bytes.Length);
            // Rewound so LoadDirtyDataList reads from the first byte just written.
            s.Position = 0;

            int ret = LoadDirtyDataList(s, dd_list);
            // Applied even when ret is nonzero, so records read before a failure still reach the
            // vessel; ret is returned for the caller to check.
            dv.LoadDirtyData(dd_list);

            return ret;

        }



        public static void SaveDirtyDataList(XStream s, List<DirtyData> dd_list)
        {
            // Records go out in list order with a UInt16 count in front.
            UInt16 count = (UInt16)dd_list.Count;
            s.Write(count);

            for (UInt16 i = 0; i < count; ++i)
            {
                DirtyData dd = dd_list[i];
                DirtyData.SaveHead(s, dd.GetDDSN(), dd.GetName(), dd.GetDDType());
                // Header first, then body, matching the read order in LoadDirtyDataList.
                dd.Save(s);
            }
        }

        static public int LoadDirtyDataList(XStream s, List<DirtyData> dd_list)
        {
            UInt16 count = 0;
            // -10113 means the record count was missing and -10121 a header; a body failure
            // returns that record's own Load code unchanged.
            if (!s.Read(ref count)) return -10113;

            for (UInt16 i = 0; i < count; ++i)
            {
                UInt32 dd_sn = 0;
                string data_name = "";
                DirtyDataType dd_type = DirtyDataType.NullType;

                if (0 != LoadHead(s, ref dd_sn, ref data_name, ref dd_type)) return -10121;

                // Each case builds the class for the tag with the header's serial and name, reads
                // its body, and keeps the record only on success; the first failure stops the
                // whole load.
                switch (dd_type)
                {
                case DirtyDataType.VarSet:
                    {
                        DDVarSet dd = new DDVarSet(dd_sn, data_name);
                        int r = dd.Load(s);
                        if (r == 0) dd_list.Add(dd);
                        else return r;
                    }
                    break;
                case DirtyDataType.VarDel:
                    {
                        DDVarDel dd = new DDVarDel(dd_sn, data_name);
                        int r = dd.Load(s);
                        if (r == 0) dd_list.Add(dd);
                        else return r;
                    }
                    break;
                case DirtyDataType.VarDelAll:
                    {
                        DDVarDelAll dd = new DDVarDelAll(dd_sn, data_name);
                        int r = dd.Load(s);
                        if (r == 0) dd_list.Add(dd);
                        else return r;
                    }
                    break;
                case DirtyDataType.TableAdd:
                    {
                        DDTableAdd dd = new DDTableAdd( dd_sn, data_name);
                        int r = dd.Load(s);
                        if (r == 0) dd_list.Add(dd);
                        else return r;
                    }
                    break;
                case DirtyDataType.TableDelAll:
                    {
                        DDTableDelAll dd = new DDTableDelAll(dd_sn);
                        int r = dd.Load(s);
                        if (r == 0) dd_list.Add(dd);
                        else return r;
                    }
                    break;
                case DirtyDataType.TableDel:
                    {
                        DDTableDel dd = new DDTableDel( dd_sn, data_name);
                        int r = dd.Load(s);
                        if (r == 0) dd_list.Add(dd);
                        else return r;
                    }
                    break;
                case DirtyDataType.TableClearRows:
                    {
                        DDTableClearRows dd = new DDTableClearRows( dd_sn, data_name);
                        int r = dd.Load(s);
                        if (r == 0) dd_list.Add(dd);
                        else return r;
                    }
                    break;
                case DirtyDataType.TableRowInsert:
                    {
                        DDTableRowInsert dd = new DDTableRowInsert( dd_sn, data_name);
                        int r = dd.Load(s);
                        if (r == 0) dd_list.Add(dd);
                        else return r;
                    }
                    break;
                case DirtyDataType.TableRowDel:
                    {
                        DDTableRowDel dd = new DDTableRowDel( dd_sn, data_name);
                        int r = dd.Load(s);
                        if (r == 0) dd_list.Add(dd);
                        else return r;
                    }
                    break;
                case DirtyDataType.TableRowSwap:
                    {
                        DDTableRowSwap dd = new DDTableRowSwap( dd_sn, data_name);
                        int r = dd.Load(s);
                        if (r == 0) dd_list.Add(dd);
                        else return r;
                    }
                    break;
                case DirtyDataType.TableFieldSet:
                    {
                        DDTableFieldSet dd = new DDTableFieldSet( dd_sn, data_name);
                        int r = dd.Load(s);
                        if (r == 0) dd_list.Add(dd);
                        else return r;
                    }
                    break;
                }

            }

            return 0;
        }
    }

}
