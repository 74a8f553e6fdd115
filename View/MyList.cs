/*
 * The XmlRoot attribute names the XML list's root element Object.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

[Serializable]
[XmlRoot("Object")]
public class MyList<T> : List<T>
{
}
