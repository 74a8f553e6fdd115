/*
 * Keeps UiStringTpl text rows keyed by string; GetTpl checks HasTemplate first and returns null
 * for a missing key.
 */
using ElnoNia;

public class UiStringData : TemplateDict<string, UiStringTpl>
{
	public UiStringData()
    {

    }
	
    public override void Init()
    {
        base.Init();

    }

    public UiStringTpl GetTpl(string id)
    {
        if (HasTemplate(id))
        {
            return GetTemplate(id, false);
        }
        return null;
    }

}
