/*
 * Static helpers for Unity views: a hierarchy path, a blocking WWW read, bringing a container's
 * children to a wanted count, finding descendants by name, and loading an icon into an Image.
 * CloneInner and CloneInnerItem both use the container's first child as the template, so the
 * container needs at least one child. CloneInnerItem also pairs each child with the ItemBase at
 * the same index in itemList. SetIcon goes through GameEntry.Resource, so GameEntry must have
 * started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ThePinnacleOfLife;

public static class Util
{
    #region  定义代码
    private static Transform tempChild;
    private static GameObject tempChildGO;
    #endregion
    /// <summary>
    /// 在Hierarchy视图下不显示
    /// </summary>
    /// <param name="gameObject"></param>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void HideInHierarchy(GameObject gameObject)
    {
    }

    /// <summary>
    /// Walks up the parents, prefixing each name: a child "Icon" under "Panel" under root "Canvas"
    /// gives "Canvas/Panel/Icon".
    /// </summary>
    public static string GetGameObjectPath(GameObject gameObject)
    {
        string path = gameObject.name;
        while (gameObject.transform.parent != null)
        {
            gameObject = gameObject.transform.parent.gameObject;
            path = string.Format("{0}/{1}", gameObject.name, path);
        }
        return path;
    }

    /// <summary>
    /// 同步读取（没有错误处理）
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static WWW WWW(string url)
    {
        // Steps the iterator to its end on the calling thread; its last yielded value is the
        // finished request.
        IEnumerator www = WWWCoroutine(url);
        while (www.MoveNext()) { }
        return www.Current as WWW;
    }
    /// <summary>
    /// 同步读取的实现
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    static IEnumerator WWWCoroutine(string url)
    {
        WWW www = new WWW(url);
        while (!www.isDone) { }
        yield return www;
    }


    /// <summary>
    /// Returns count active children: existing ones are reused in order, and extra ones are cloned
    /// from child 0 and appended. Example: with 3 children, count 5 reuses 3 and adds 2, while
    /// count 1 returns child 0 and hides children 1 and 2.
    /// </summary>
    public static List<Transform> CloneInner(this Component conn, int count)
    {
        List<Transform> tmpList = new List<Transform>();

        int oldCount = conn.transform.childCount;
        Transform copyCd = conn.transform.GetChild(0);
        Transform go = null;

        for (int i = 0; i < count; i++)
        {
            if (i < oldCount)
            {
                go = conn.transform.GetChild(i);
            }
            else
            {
                go = UnityEngine.Object.Instantiate(copyCd).transform;
                go.SetParent(conn.transform);
                go.localScale = Vector3.one;
            }
            go.gameObject.SetActive(true);
            tmpList.Add(go);
        }
        // Children from count onward stay but are deactivated; a negative count is treated as 0,
        // which hides them all.
        for (int i = Mathf.Max(0, count); i < oldCount; i++)
        {
            conn.transform.GetChild(i).gameObject.SetActive(false);
        }
        return tmpList;

    }

    /// <summary>
    /// Like CloneInner, but item i of itemList belongs to child i. A missing item is created with
    /// RootTrans set and OnInit called, every shown item gets OnShow, and items from count onward
    /// get OnHide.
    /// </summary>
    public static void CloneInnerItem<T>(this Component conn, int count, List<T> itemList) where T : ItemBase, new()
    {
        int oldCount = conn.transform.childCount;
        Transform copyCd = conn.transform.GetChild(0);
        // The template is deactivated first and turned back on below whenever count is at least 1.
        copyCd.gameObject.SetActive(false);

        T item = null;
        for (int i = 0; i < count; i++)
        {
            if (i >= oldCount)
            {
                // 场景中的数量不够用复制  并且place引用新增
                Transform trans = UnityEngine.Object.Instantiate(copyCd).transform;

                trans.SetParent(conn.transform);
                trans.localScale = Vector3.one;
                trans.gameObject.SetActive(true);

                item = new T();
                trans.gameObject.SetActive(true);
                item.RootTrans = trans;
                item.OnInit();
                if (!itemList.Contains(item))
                    itemList.Add(item);
            }
            else
            {
                // An existing child with no item yet gets a new T; otherwise the stored item is
                // reused without a second OnInit.
                if (itemList.Count <= i)
                {
                    //当itemList长度小于oldCount时再进行获取
                    Transform trans = conn.transform.GetChild(i);
                    item = new T();
                    trans.gameObject.SetActive(true);
                    item.RootTrans = trans;
                    item.OnInit();
                    if (!itemList.Contains(item))
                        itemList.Add(item);
                    
                }else
                    item = itemList[i];

            }
            if (item != null)
            {
                item.RootTrans.gameObject.SetActive(true);
                item.OnShow();
            }
        }
        for (int i = Mathf.Max(0, count); i < oldCount; i++)
        {
            conn.transform.GetChild(i).gameObject.SetActive(false);
        }

        // Only items already in itemList receive OnHide; their children were deactivated by the
        // loop above.
        for (int i = Mathf.Max(0, count); i < itemList.Count; i++)       
            itemList[i].OnHide();
        
    }

    /// <summary>
    /// 在from GameObject下查找名字为name的GameObject（不建议在update内使用，因为使用递归查找）
    /// </summary>
    /// <param name="from"></param>
    /// <param name="name">可以包含/来进行多层查找</param>
    /// <returns></returns>
    public static GameObject FindChild(this GameObject from, string name)
    {
        return FindChildByName(from, name);
    }

    /// <summary>
    /// Returns null when nothing matches; otherwise returns the T component on the found object,
    /// which can itself be null.
    /// </summary>
    public static T FindChild<T>(this GameObject from, string name) where T : MonoBehaviour
    {
        GameObject cd = FindChildByName(from, name);
        if (cd == null)
            return default(T);
        else
            return cd.GetComponent<T>();
    }

    /// <summary>
    /// 递归查找名字为name的GameObject（不建议在Update逻辑中使用）
    /// </summary>
    /// <param name="from"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    private static GameObject FindChildByName(GameObject from, string name)
    {
        // Checks the object's own name, then Transform.Find, which matches a direct child or a '/'
        // path. It then recurses depth-first into each grandchild, and the first match wins.
        if (from.name == name)
        {
            return from;
        }

        tempChild = from.transform.Find(name);
        if (tempChild != null)
        {
            return tempChild.gameObject;
        }

        for (int i = 0; i < from.transform.childCount; i++)
        {
            for (int j = 0; j < from.transform.GetChild(i).childCount; j++)
            {
                tempChildGO = FindChildByName(from.transform.GetChild(i).GetChild(j).gameObject, name);
                if (tempChildGO != null)
                    return tempChildGO;
            }
        }


        return null;
    }

    /// <summary>
    /// Loads "Resources/Icon/" plus iconPath as a png image asset asynchronously. On success, a
    /// sprite covering the whole texture, with its pivot at the bottom-left corner, becomes the
    /// Image's overrideSprite. The failure callback is empty, so on failure the Image keeps its
    /// current sprite.
    /// </summary>
    public static void SetIcon(this Image iconImage, string iconPath)
    {
        string rscPath = string.Format("Resources/Icon/{0}", iconPath);

        GameEntry.Resource.LoadAsset(AssetUtility.GetImageAssetName(rscPath, extension: "png"), new GameFramework.Resource.LoadAssetCallbacks(
            (assetName, asset, duration, userData) =>
            {
                Texture2D tex = asset as Texture2D;
                Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
                iconImage.overrideSprite = sp;
            },
            (assetName, status, errorMessage, userData) =>
            {

            }));
    }

    /// <summary>
    /// Same load, but the new sprite is also passed to returnAction when one is given.
    /// </summary>
    public static void SetIcon(this Image iconImage, string iconPath, Action<Sprite> returnAction)
    {
        string rscPath = string.Format("Resources/Icon/{0}", iconPath);

        GameEntry.Resource.LoadAsset(AssetUtility.GetImageAssetName(rscPath, extension: "png"), new GameFramework.Resource.LoadAssetCallbacks(
            (assetName, asset, duration, userData) =>
            {
                Texture2D tex = asset as Texture2D;
                Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));

                iconImage.overrideSprite = sp;
                if (returnAction != null)
                    returnAction(sp);

            },
            (assetName, status, errorMessage, userData) =>
            {

            }));
    }

}
