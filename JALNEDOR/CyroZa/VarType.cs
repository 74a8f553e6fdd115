using System;

namespace CyroZa
{
    //XVar
    public enum VarType : byte
    {
        /// <summary>空的, 未知类型</summary>
        Null = 0,
        /// <summary>布尔值 c#:bool, lua:boolean</summary>
        Bool = 1,
        /// <summary>有符号数 c#:int, lua:number</summary>
        Int = 2,
        /// <summary>无符号数</summary>
        UInt = 3,
        /// <summary>64位有符号整数</summary>
        Long = 4,
        /// <summary>64位无符号数</summary>
        ULong = 5,
        /// <summary>浮点型 c#:float, lua:number</summary>
        Float = 6,

        /// <summary>字符串类型</summary>
        Str = 7,
        /// <summary>三维坐标</summary>
        DVector3 = 8,
        Vector3 = DVector3,

        /// <summary>
        /// Double takes 10 and 9 is unassigned, so an array indexed by VarType needs 11 slots.
        /// </summary>
        Double = 10,
    }

}
