/*
 * Pre-creates inactive instances of each configured prefab and lends them out. Push activates the
 * first free instance of a prefab, found by name, and places it; Pull deactivates an instance,
 * first pulling any pooled children, and parks it under the pool. poolObjects is static and
 * index-aligned with elements. The PushedObject component added to every instance is what lets
 * Pull recognise pooled children.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ObjectsPool : MonoBehaviour {

    #region Types

    /// <summary>
    /// Editor-configured prefab and the number of instances to pre-create.
    /// </summary>
    [Serializable]
    public class PoolElement
    {
        public Transform obj;
        public int count;
    }

    /// <summary>
    /// One created instance and whether it is currently lent out.
    /// </summary>
    public class PoolObject
    {
        public Transform obj;
        public bool pushed;
    }

    #endregion

    #region Fields

    public List<PoolElement> elements;
    /// <summary>
    /// List i holds the instances of elements[i]; every method relies on this alignment.
    /// </summary>
    private static List<List<PoolObject>> poolObjects;
	public static ObjectsPool Instance;

    #endregion

    #region Methods

	void Awake ()
    {
        Initialize();
	}

    public void Initialize()
    {
        Instance = this;
        // Replaces the static list, so instances created by any earlier Initialize are no longer
        // tracked.
        poolObjects = new List<List<PoolObject>>();
        for (int i = 0; i != elements.Count; ++i)
            InitPoolElement(elements[i]);
    }

    /// <summary>
    /// Returns every lent-out instance to the pool.
    /// </summary>
    public void Restart()
    {
        foreach (var objects in poolObjects)
            foreach (var obj in objects)
                if (obj.pushed)
                    ObjectsPool.Pull(obj.obj);
    }

    void InitPoolElement(PoolElement element)
    {
        poolObjects.Add(new List<PoolObject>());

        // Checked once on the prefab; every instance then gets the texture for the current game
        // mode.
        var isSurvivalObject = element.obj.GetComponent<SurvivalObject>() != null;

        for (int i = 0; i != element.count; ++i)
        {
            var newObj = Instantiate(element.obj) as Transform;
            newObj.parent = transform;
            newObj.gameObject.AddComponent<PushedObject>().Pushed = false;
            newObj.gameObject.SetActiveRecursively(false);

            if (isSurvivalObject)
            {
                newObj.GetComponent<SurvivalObject>().SetTexture(GameController.Instance.Mode);
            }

            // Adds to the list created at the start of this method, keeping the alignment with
            // elements.
            poolObjects[poolObjects.Count - 1].Add(new PoolObject() { obj = newObj });
        }
    }

    /// <summary>
    /// Appending to both lists in the same order keeps the indices aligned.
    /// </summary>
    public void AddPoolElement(PoolElement element)
    {
        elements.Add(element);
        InitPoolElement(element);
    }

    #region Static methods

    /// <summary>
    /// Matches by name, so the first element with that name wins. Unity names instantiated copies
    /// with a "(Clone)" suffix, so passing an instance instead of the prefab returns -1.
    /// </summary>
    static int GetObjectIndex(Transform obj)
    {
        for (int i = 0; i != Instance.elements.Count; ++i)
            if (Instance.elements[i].obj.name == obj.name)
                return i;
        return -1;
    }

    public static Transform Push(Transform obj)
    {
        return Push(obj, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Returns null with a warning if the prefab isn't pooled or all of its instances are lent out.
    /// Otherwise the first free instance is activated, detached from the pool and placed.
    /// </summary>
    public static Transform Push(Transform obj, Vector3 pos, Quaternion rot)
    {
        int type = GetObjectIndex(obj);
        if (type < 0)
        {
            Debug.LogWarning(string.Format("PUSH. No such object in pool: {0}", obj.name));
            return null;
        }

        PoolObject result = null;
        for (int i = 0; i != poolObjects[type].Count; ++i)
            if (!poolObjects[type][i].pushed)
            {
                result = poolObjects[type][i];
                break;
            }

        if (result == null)
        {
            Debug.LogWarning(string.Format("PUSH. Not enought pulled objects in pool: {0}", obj.name));
            return null;
        }

        result.obj.gameObject.SetActiveRecursively(true);
        result.obj.GetComponent<PushedObject>().Pushed = true;
        result.obj.parent = null;
        result.obj.position = pos;
        result.obj.rotation = rot;
        result.pushed = true;

        return result.obj;
    }

    /// <summary>
    /// Matches by reference, so only pool instances are found.
    /// </summary>
    static PoolObject GetPoolObject(Transform obj)
    {
        foreach (var objects in poolObjects)
            foreach (var o in objects)
                if (o.obj == obj)
                    return o;

        return null;
    }

    public static void Pull(Transform obj)
    {
        // Pulling a child reparents it to the pool, which shifts the following children down one
        // index; i-- revisits the same slot.
        for(var i = 0; obj.childCount > i; i++)
        {
            var child = obj.GetChild(i);
            if (PushedObject.IsPushedObject(child.gameObject))
            {
                Pull(child);
                i--;
            }
        }

        var result = GetPoolObject(obj);
        if (result == null)
        {
            Debug.LogWarning(string.Format("PULL. No such object in pool: {0}", obj.name));
            return;
        }

        // Parked at the pool's origin, inactive and free for the next Push.
        result.obj.parent = Instance.transform;
        result.obj.localPosition = Vector3.zero;
        result.obj.gameObject.SetActiveRecursively(false);
        result.pushed = false;
    }

    #endregion

    #endregion
}
