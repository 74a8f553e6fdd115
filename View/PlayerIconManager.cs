/*
 * Exposes one shared instance through Instance, created on first access; the class declares no
 * fields or methods besides that accessor.
 */
using UnityEngine;
using CyroZa;
using View;
using UnityEngine.UI;
using IntMath;
public class PlayerIconManager 
{  
    private static PlayerIconManager m_Instance = null;
    public static PlayerIconManager Instance
    {
       get
       {
           if (m_Instance == null)
           {
               m_Instance = new PlayerIconManager();
           }
           return m_Instance;
       }
    }
}
