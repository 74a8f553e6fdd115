/*
 * Enum naming four cipher options: AES, AES_MD5, DES and TripleDES.
 */
using View;

public enum EnryptType
{
    AES,
    AES_MD5,
    DES,
    TripleDES,
}
