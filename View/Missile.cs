/*
 * Each time this pooled item is enabled, a coroutine waits three seconds and then calls Recycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Missile : GameObjectPoolItem
{
    void OnEnable()
    {
        StartCoroutine(test());
    }
    void Update()
    {
    }

    IEnumerator test()
    {
        yield return new WaitForSeconds(3f);
        Recycle();
    }

}
