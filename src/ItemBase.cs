/*
 * Base for view items that wrap a Transform; CloneInnerItem sets RootTrans, then calls OnInit and
 * OnShow.
 */
using UnityEngine;

public abstract class ItemBase
{

    public Transform RootTrans { get; set; }

    public abstract void OnInit();

    public virtual void OnRelease()
    {
    }

    public virtual void OnShow()
    {
    }
    
    public virtual void OnHide()
    {
    }


}
