/*
 * Keeps UiPanelTpl rows keyed by string ID; GetTpl checks HasTemplate first and returns null for
 * an unknown ID.
 */
using ElnoNia;

public class UiPanelData : TemplateDict<string, UiPanelTpl>
{
	public UiPanelData()
    {

    }
	
    public override void Init()
    {
        base.Init();

    }

    public UiPanelTpl GetTpl(string id)
    {
        if (HasTemplate(id))
        {
            return GetTemplate(id, false);
        }
        return null;
    }

}
