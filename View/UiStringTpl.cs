/*
 * Holds a key and a text read from a Property XML element's Key and Text attributes; GetKey
 * returns Key, so a TemplateDict can index the pair.
 */
using System;
using ElnoNia;
using System.Xml.Serialization;

[System.Serializable]
[XmlType("Property")]
public class UiStringTpl : ITemplate<string>
{
	[UnityEngine.SerializeField]
	private string _Key;

	[UnityEngine.SerializeField]
	private string _Text;

	[XmlAttribute("Key")]
	public string Key
	{
		get { return _Key; }
		set { _Key = value; }
	}

	[XmlAttribute("Text")]
	public string Text
	{
		get { return _Text; }
		set { _Text = value; }
	}

	public string GetKey()
	{
		return Key;
	}

	public void Init()
	{

	}



}
