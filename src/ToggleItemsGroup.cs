using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps at most one toggle on at a time, keyed by int.
/// </summary>
public class ToggleItemsGroup : ItemBase
{

    public int CurValue { get; private set; }    // 当前选中值
    Dictionary<int, ToggleItem> mTogglesDic;    // toggle实例集合
    ToggleItem curSelectToggle = null;          // 当前选中toggle 
    Action<int> OnSelectToggleCallback;         // 选中toggle回调

    // 生成1个toggle组实例
    // <param name="_selectCallback">点击toggle回调</param>
    public ToggleItemsGroup(Action<int> _selectCallback)
    {
        mTogglesDic = new Dictionary<int, ToggleItem>();
        OnSelectToggleCallback = _selectCallback;
    }

    // 生成包含多个toggle的组实例
    // <param name="togglesDic">toggle字典</param>
    // <param name="_defaultKey">默认选择的toggle值</param>
    // <param name="_selectCallback">选中toggle回调</param>
    public ToggleItemsGroup(Dictionary<int, ToggleItem> togglesDic, int _defaultKey, Action<int> _selectCallback) : this(_selectCallback)
    {
        // The default selection below runs after all toggles are added, so the default toggle
        // turns on and the callback fires during construction; a null dictionary still selects the
        // default key.
        if (null != togglesDic)
        {
            foreach (var pair in togglesDic)
            {
                AddToggle(pair.Key, pair.Value);
            }
        }

        // 选择toggle为默认值
        OnSelectToggle(_defaultKey);
    }

    public override void OnInit()
    {
        
    }
    // 获取TOGGLE
    public ToggleItem GetToggleItem(int key)
    {
        if (mTogglesDic.ContainsKey(key))
        {
            return mTogglesDic[key];
        }
        return null;
    }


    /// <summary>
    /// 切换toggle值
    /// </summary>
    public void OnSelectToggle(int value)
    {

        // A repeat of the current value is ignored only while a toggle is selected; after a reset
        // or an unknown key the same value runs again.
        if (curSelectToggle != null && this.CurValue == value)      // 选择同一个相同对象不执行
        {
            return;
        }
        // 初始化上一次的按钮状态
        if (curSelectToggle != null)
        {
            curSelectToggle.OnToggleValueOff();
            curSelectToggle = null;
        }

        // CurValue changes even for an unknown key; then nothing is on and the callback is not
        // invoked.
        this.CurValue = value;

        // 切换按钮状态为选中
        if (mTogglesDic.ContainsKey(value))
        {
            curSelectToggle = mTogglesDic[value];
            curSelectToggle.OnToggleValueOn();
            // 执行回调
            if (OnSelectToggleCallback != null)
                OnSelectToggleCallback.Invoke(value);
        }
    }

    /// <summary>
    /// 添加单个toggle切换
    /// </summary>
    public void AddToggle(int key, ToggleItem toggleItem)
    {
        if (!mTogglesDic.ContainsKey(key))
        {
            mTogglesDic.Add(key, toggleItem);
            toggleItem.SetGroup(this);
        }
        else
        {
            // The replaced toggle is detached, but its on and off objects are left as they are.
            // If it was the selected one, the selection is dropped, so selecting the key again
            // turns the new toggle on.
            if (curSelectToggle == mTogglesDic[key]) curSelectToggle = null;
            mTogglesDic[key].SetGroup(null);
            mTogglesDic[key] = toggleItem;
            mTogglesDic[key].SetGroup(this);
        }
    }

    public void RemoveToggle(int key)
    {
        if (mTogglesDic.ContainsKey(key))
        {

            // A removed selected toggle is no longer the selection, as in RemoveAllToggles.
            if (curSelectToggle == mTogglesDic[key]) curSelectToggle = null;
            mTogglesDic[key].SetGroup(null);
            mTogglesDic.Remove(key);
        }
    }

    public void ResetAllToggles()
    {
        foreach (var toggleItem in mTogglesDic)
        {
            toggleItem.Value.OnToggleValueOff();
        }
        curSelectToggle = null;
        // Resetting to 0 with no toggle selected means selecting key 0 afterwards still turns it
        // on and fires the callback.
        this.CurValue = 0;


    }

    public void RemoveAllToggles()
    {
        foreach (var toggleItem in mTogglesDic)
        {
            toggleItem.Value.SetGroup(null);
        }
        mTogglesDic.Clear();
        curSelectToggle = null;
        this.CurValue = 0;
    }
}
