/*
 * Describes one UI panel row, read from XML elements named Property whose attributes map onto the
 * properties here. GetKey returns ID, so a TemplateDict can index rows by it. Each XML-mapped
 * property wraps a private field that Unity also serializes. Layer, the two animation types and
 * the two remaining settings are stored as shorts.
 */
using System;
using ElnoNia;
using System.Xml.Serialization;

[System.Serializable]
[XmlType("Property")]
public class UiPanelTpl : ITemplate<string>
{
	[UnityEngine.SerializeField]
	private string _ID;

	[UnityEngine.SerializeField]
	private string _ResPath;

	[UnityEngine.SerializeField]
	private short _Layer;

	[UnityEngine.SerializeField]
	private short _OpenPanelAnimType;

	[UnityEngine.SerializeField]
	private short _ClosePanelAnimType;

	[UnityEngine.SerializeField]
	private short _HideNoDestroy;

	[UnityEngine.SerializeField]
	private short _IgnoreForeUninstall;

	[XmlAttribute("ID")]
	public string ID
	{
		get { return _ID; }
		set { _ID = value; }
	}

	[XmlAttribute("ResPath")]
	public string ResPath
	{
		get { return _ResPath; }
		set { _ResPath = value; }
	}

	[XmlAttribute("Layer")]
	public short Layer
	{
		get { return _Layer; }
		set { _Layer = value; }
	}

	[XmlAttribute("OpenPanelAnimType")]
	public short OpenPanelAnimType
	{
		get { return _OpenPanelAnimType; }
		set { _OpenPanelAnimType = value; }
	}

	[XmlAttribute("ClosePanelAnimType")]
	public short ClosePanelAnimType
	{
		get { return _ClosePanelAnimType; }
		set { _ClosePanelAnimType = value; }
	}

	[XmlAttribute("HideNoDestroy")]
	public short HideNoDestroy
	{
		get { return _HideNoDestroy; }
		set { _HideNoDestroy = value; }
	}

	[XmlAttribute("IgnoreForeUninstall")]
	public short IgnoreForeUninstall
	{
		get { return _IgnoreForeUninstall; }
		set { _IgnoreForeUninstall = value; }
	}

	public string GetKey()
	{
		return ID;
	}

	/// <summary>
	/// Init has an empty body, so a row needs no setup after its attributes are set.
	/// </summary>
	public void Init()
	{

	}



}
