/*
 * Base loop holding a pause flag set through SetPause, with virtual Init, Exit and Update hooks
 * that all report success by default.
 */
using ElnoNia;
using CyroZa;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLoop
{
    bool mPause;
    public bool Pause { get { return mPause; } }

    public GameLoop()
    {

    }

    public void SetPause(bool v)
    {
        mPause = v;
    }

    public virtual bool Init()
    {
        return true;
    }

    public virtual bool Exit(bool restart = false)
    {
        return true;
    }

    public virtual bool Update()
    {
        return true;
    }
}
