/*
 * One selectable entry of a ToggleItemsGroup, identified by Key. When selected it shows mOnObj and
 * hides mOffObj, and deselecting does the reverse. Clicks and release report to the group by Key,
 * and both do nothing while no group is set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 切换物体
/// </summary>
public class ToggleItem : ItemBase
{
    protected Button mToggleBtn;
    protected ToggleItemsGroup mGroup;

    public int Key { get; protected set; } = 0;

    protected GameObject mOnObj = null;
    protected GameObject mOffObj = null;

    public ToggleItem() { }

    public ToggleItem(int key)
    {
        SetKey(key);
    }

    public override void OnInit()
    {
    }

    /// <summary>
    /// Removes by Key, so Key must still equal the key the group stored this toggle under.
    /// </summary>
    public override void OnRelease()
    {
        base.OnRelease();
        if (mGroup != null)
            mGroup.RemoveToggle(Key);
    }

    /// <summary>
    /// 监听toggle点击事件
    /// </summary>
    protected virtual void OnClickToggle()
    {
        if (mGroup != null)
            mGroup.OnSelectToggle(Key);

    }

    public void SetGroup(ToggleItemsGroup group)
    {
        this.mGroup = group;
    }

    public void SetKey(int key)
    {
        this.Key = key;
    }

    /// <summary>
    /// Either object may be unset; a null one is skipped.
    /// </summary>
    public virtual void OnToggleValueOn()
    {
        if (mOnObj != null) mOnObj.SetActive(true);
        if (mOffObj != null) mOffObj.SetActive(false);
    }

    public virtual void OnToggleValueOff()
    {
        if (mOnObj != null) mOnObj.SetActive(false);
        if (mOffObj != null) mOffObj.SetActive(true);
    }
}
